/*
 * Declares types shared across the native boundary: the progress callback signature, numeric
 * format codes, enums for transitions, canvas placement, color points, profile intents, rotation
 * and resampling, and a struct of image properties. Each enum is int-based with explicit values,
 * so the numbers, rather than the names or the listing order, are what must stay fixed.
 */
using System;
using System.Windows.Forms;

namespace PolyImageProNet
{
    /// <summary>
    /// Signature required of progress callbacks. CameraRawObj.callBack matches it, and an instance
    /// is passed to the native raw loader.
    /// </summary>
    delegate void CallBackDelegate(uint arg, short percentComplete);
    
    /// <summary>
    /// Members are listed alphabetically but numbered out of order, with UNKNOWN = 30 in the middle
    /// of the range. A new format needs an unused number, and existing numbers must not be changed.
    /// </summary>
    public enum FormatType : int
    {
        AWD = 49,
        BMP_Compressed = 0,
        BMP_FieldMapped = 1,
        BMP_Uncompressed = 2,
        BROOK_TROUT = 37,
        CALS = 36,
        CRW = 52,
        DCS = 48,
        DCX = 3,
        DNG = 70,
        DPX = 75,
        ERF = 74,
        FOV = 60,
        FPX = 34,
        GIF = 66,
        GIF_Interlaced = 67,
        ICO = 42,
        IFF = 35,
        JPG = 4,
        JPG_Progressive = 5,
        JP2 = 56,
        KDC = 72,
        KPDC = 53,
        LASERVIEW = 38,
        LEICA = 64,
        MBM_Uncompressed = 50,
        MBM_Compressed = 51,
        MRW = 55,
        NEF = 47,
        ORF = 57,
        PCD = 6,
        PBM = 7,
        PCX = 8,
        PDMC = 65,
        PEF = 61,
        PGM = 9,
        PICT = 33,
        PMP = 10,
        PNG = 11,
        PNG_Interlaced = 12,
        PPM = 13,
        PSD = 31,
        PSP = 40,
        QV10 = 46,
        RAD = 73,
        RAF = 58,
        RAF20 = 71,
        RAF2 = 68,
        RAF7 = 69,
        RAW = 59,
        SFW = 14,
        SGI = 15,
        SRF = 63,
        SUN = 32,
        TGA_Uncompressed = 16,
        TGA_Compressed = 17,
        TIFF_Uncompressed = 18,
        TIFF_CCITTRLE = 19,
        TIFF_CCITTFAX3 = 20,
        TIFF_CCITTFAX4 = 21,
        TIFF_CCITTRLEW = 22,
        TIFF_JPEG = 23,
        TIFF_LZW = 24,
        TIFF_NEXT = 25,
        TIFF_Old_JPEG = 26,
        TIFF_PACKBITS = 27,
        TIFF_THUNDERSCAN = 28,
        TIFF_ZIP = 54,
        WBMP = 41,
        WIC = 76,
        WINFAX = 39,
        WMF = 29,
        WTHDB = 62,
        XBM = 43,
        XPM = 44,
        XWD = 45,
        UNKNOWN = 30,
    }

    public enum TransitionEffectType : int
    {
        BlindsEffect = 0,
        BlocksEffect = 1,
        CenterEffect = 2,
        LouvresEffect = 3,
        RandomBlocksEffect = 4,
        SprinkleEffect = 5,
        SquaresInEffect = 6,
        SquaresOutEffect = 7,
        WipeFromBottomEffect = 8,
        WipeFromLeftEffect = 9,
        WipeFromRightEffect = 10,
        WipeFromTopEffect = 11,
        ZigZagEffect = 12,
        /// <summary>
        /// The value 99 stands apart from the 0 to 12 run of the other effects, so iterating over
        /// that run does not reach it.
        /// </summary>
        RandomEffect = 99,
    }

    public enum CanvasPosition : int
    {
        UpperLeftPos = 0,
        CenterPos = 1,
        TiledPos = 2,
    }

    public enum ColorPointType : int
    {
        WhitePoint = 0,
        GrayPoint = 1,
        BlackPoint = 2,
    }

    public enum ProfileIntentType : int
    {
        IntentPerceptual = 0,
        IntentRelativeColorimetric = 1,
        IntentSaturation = 2,
        IntentAbsoluteColorimetric = 3,
    }

    public enum RotateType : int
    {
        RotateClockwise = 0,
        RotateCounterClockwise = 1,
        Flip = 2,
        Mirror = 3,
    }

    /// <summary>
    /// Numbered 0 to 7 in listed order, and the numbers are what the underlying int carries.
    /// </summary>
    public enum ResampleType : int
    {
        NearestNeighbor = 0,
        PreserveBlack = 1,
        PreserveWhite = 2,
        Bilinear = 3,
        Cubic = 4,
        Mitchell = 5,
        Lanczos = 6,
        Sinc = 7,
    }

    /// <summary>
    /// Plain value struct with no layout attribute. The dimensions and pageCount are Int64, while
    /// bitsPerPixel fits in a byte.
    /// </summary>
    public struct ImageInfo
    {
        public Int64 width;
        public Int64 height;
        public byte bitsPerPixel;
        public Int64 originalWidth;
        public Int64 originalHeight;
        public FormatType format;
        public Int64 pageCount;
        public bool isGray;
        public double gamma;
    }
}
