/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): saving, handed on to
   MagickWand's encoders. */
#include "pip.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct { int format; const char *magick; CompressionType compression; int interlace; } Encoder;

static const Encoder encoders[] = {
    {0, "BMP", RLECompression, 0}, {1, "BMP", NoCompression, 0}, {2, "BMP", NoCompression, 0},
    {3, "DCX", UndefinedCompression, 0}, {4, "JPEG", JPEGCompression, 0}, {5, "JPEG", JPEGCompression, 1},
    {6, "PCD", UndefinedCompression, 0}, {7, "PBM", UndefinedCompression, 0}, {8, "PCX", UndefinedCompression, 0},
    {9, "PGM", UndefinedCompression, 0}, {11, "PNG", UndefinedCompression, 0}, {12, "PNG", UndefinedCompression, 1},
    {13, "PPM", UndefinedCompression, 0}, {15, "SGI", UndefinedCompression, 0}, {16, "TGA", NoCompression, 0},
    {17, "TGA", RLECompression, 0}, {18, "TIFF", NoCompression, 0},
    {20, "TIFF", FaxCompression, 0}, {21, "TIFF", Group4Compression, 0},
    {23, "TIFF", JPEGCompression, 0}, {24, "TIFF", LZWCompression, 0}, {27, "TIFF", RLECompression, 0},
    {54, "TIFF", ZipCompression, 0}, {31, "PSD", UndefinedCompression, 0}, {32, "SUN", UndefinedCompression, 0},
    {33, "PICT", UndefinedCompression, 0}, {36, "CALS", UndefinedCompression, 0}, {41, "WBMP", UndefinedCompression, 0},
    {42, "ICO", UndefinedCompression, 0}, {43, "XBM", UndefinedCompression, 0}, {44, "XPM", UndefinedCompression, 0},
    {45, "XWD", UndefinedCompression, 0}, {56, "JP2", UndefinedCompression, 0}, {66, "GIF", UndefinedCompression, 0},
    {67, "GIF", UndefinedCompression, 1}, {73, "HDR", UndefinedCompression, 0}, {75, "DPX", UndefinedCompression, 0},
    {-1, NULL, UndefinedCompression, 0}};

/* The session's save settings, as the encoders read them from the wand. */
static void set_options(Session *s, MagickWand *w)
{
    MagickSetImageCompressionQuality(w, (size_t)s->jpegQuality);
    if (s->jpegBestAccuracy)
        MagickSetOption(w, "jpeg:dct-method", "float");
    if (*s->sampling)
        MagickSetOption(w, "jpeg:sampling-factor", s->sampling);
    if (s->jpeg2000Rate > 0)
    {
        char rate[32];
        snprintf(rate, sizeof rate, "%g", s->jpeg2000Rate);
        MagickSetOption(w, "jp2:rate", rate);
    }
    MagickSetOption(w, "tiff:endian", s->bigEndianTIFF ? "msb" : "lsb");
}

/* A copy of the image made ready for the encoder of format, or NULL with a message. */
static MagickWand *prepare(Session *s, int format)
{
    const Encoder *e = encoders;
    while (e->magick && e->format != format)
        e++;
    ExceptionInfo *x = AcquireExceptionInfo();
    const MagickInfo *info = e->magick ? GetMagickInfo(e->magick, x) : NULL;
    DestroyExceptionInfo(x);
    if (!info || !info->encoder)
    {
        pip_error(s, "Save: format %d cannot be written.", format);
        return NULL;
    }
    MagickWand *w = CloneMagickWand(s->wand);
    MagickSetImageFormat(w, e->magick);
    if (e->compression != UndefinedCompression)
        MagickSetImageCompression(w, e->compression);
    if (e->compression == FaxCompression || e->compression == Group4Compression ||
        e->format == 7 || e->format == 41 || e->format == 43)
        MagickSetImageType(w, BilevelType);
    if (e->interlace)
        MagickSetInterlaceScheme(w, e->format == 11 || e->format == 12 ? PNGInterlace : e->format >= 66 ? GIFInterlace : PlaneInterlace);
    set_options(s, w);
    MagickSetImageDepth(w, s->save16 && MagickGetImageDepth(s->wand) > 8 ? 16 : 8);
    if (!s->saveICC)
        MagickProfileImage(w, "icc", NULL, 0);
    pip_paint_transparent(s, w);
    return w;
}

uint32_t cSave(uint32_t handle, const char *name, int32_t format, uint32_t append, ProgressCallback cb, uint32_t arg)
{
    Session *s = pip_image(handle);
    if (!s)
        return 0;
    MagickWand *w = prepare(s, format);
    if (!w)
        return 0;
    pip_progress(cb, arg, 0);
    MagickWand *all = w;
    if (append && access(name, F_OK) == 0)
    {
        all = NewMagickWand();
        if (MagickReadImage(all, name) == MagickFalse)
        {
            pip_wand_error(s, all, name);
            DestroyMagickWand(all);
            DestroyMagickWand(w);
            return 0;
        }
        MagickSetLastIterator(all);
        MagickAddImage(all, w);
        MagickSetImageFormat(all, MagickGetImageFormat(w));
        set_options(s, all);
    }
    int ok = pip_write_images(all, name, w);
    if (!ok)
        pip_wand_error(s, all, name);
    if (all != w)
        DestroyMagickWand(all);
    DestroyMagickWand(w);
    pip_progress(cb, arg, 100);
    return ok;
}

uint32_t cSaveToMemory(uint32_t handle, int32_t format, void **data, ProgressCallback cb, uint32_t arg)
{
    Session *s = pip_image(handle);
    *data = NULL;
    if (!s)
        return 0;
    MagickWand *w = prepare(s, format);
    if (!w)
        return 0;
    pip_progress(cb, arg, 0);
    size_t length = 0;
    unsigned char *blob = MagickGetImageBlob(w, &length);
    if (!blob)
        pip_wand_error(s, w, "Save to memory");
    else
        *data = pip_safearray(blob, (uint32_t)length, 1);
    MagickRelinquishMemory(blob);
    DestroyMagickWand(w);
    pip_progress(cb, arg, 100);
    return blob != NULL;
}

/* The header, then the samples (grey, or red, green and blue at their indexes), interleaved or in
   planes, each row followed by padByteCount zero bytes. */
uint32_t cSaveRaw(uint32_t handle, const char *name, const unsigned char *header, uint32_t headerLength,
                  uint32_t save8Bit, uint32_t bigEndian, int16_t pad, int16_t redIndex, int16_t greenIndex,
                  int16_t blueIndex, uint32_t interleaved, ProgressCallback cb, uint32_t arg)
{
    Session *s = pip_image(handle);
    if (!s)
        return 0;
    FILE *f = fopen(name, "wb");
    if (!f)
    {
        pip_error(s, "Save raw %s: cannot write the file.", name);
        return 0;
    }
    size_t width = MagickGetImageWidth(s->wand), height = MagickGetImageHeight(s->wand);
    ImageType t = MagickGetImageType(s->wand);
    int gray = t == BilevelType || t == GrayscaleType || t == GrayscaleMatteType, channels = gray ? 1 : 3;
    int index[3] = {redIndex, greenIndex, blueIndex};
    uint16_t *pixels = malloc(width * height * channels * sizeof *pixels);
    MagickExportImagePixels(s->wand, 0, 0, width, height, gray ? "I" : "RGB", ShortPixel, pixels);
    size_t sample = save8Bit ? 1 : 2, row = (interleaved ? width * channels : width) * sample + pad;
    size_t rows = interleaved ? height : height * channels;
    unsigned char *raw = calloc(rows, row);
    for (size_t y = 0; y < height; y++)
        for (size_t x = 0; x < width; x++)
            for (int c = 0; c < channels; c++)
            {
                int ch = gray ? 0 : index[c] % channels;
                uint16_t v = pixels[(y * width + x) * channels + c];
                unsigned char *p = interleaved ? raw + y * row + (x * channels + ch) * sample
                                               : raw + (ch * height + y) * row + x * sample;
                if (save8Bit)
                    p[0] = (unsigned char)(v >> 8);
                else
                    p[bigEndian ? 0 : 1] = (unsigned char)(v >> 8), p[bigEndian ? 1 : 0] = (unsigned char)v;
            }
    pip_progress(cb, arg, 0);
    int ok = fwrite(header, 1, headerLength, f) == headerLength && fwrite(raw, row, rows, f) == rows;
    ok = fclose(f) == 0 && ok;
    if (!ok)
        pip_error(s, "Save raw %s: cannot write the file.", name);
    pip_progress(cb, arg, 100);
    free(raw);
    free(pixels);
    return ok;
}

/* The image's colour table as a JASC palette file. */
uint32_t cSavePalette(uint32_t handle, const char *name)
{
    Session *s = pip_image(handle);
    if (!s)
        return 0;
    if (MagickGetImageType(s->wand) != PaletteType && MagickGetImageType(s->wand) != BilevelType &&
        MagickGetImageType(s->wand) != GrayscaleType)
    {
        pip_error(s, "Save palette: the image has no palette.");
        return 0;
    }
    MagickWand *w = CloneMagickWand(s->wand);
    MagickSetImageType(w, PaletteType);
    size_t n = MagickGetImageColors(w);
    FILE *f = fopen(name, "w");
    if (!f)
    {
        pip_error(s, "Save palette %s: cannot write the file.", name);
        DestroyMagickWand(w);
        return 0;
    }
    fprintf(f, "JASC-PAL\n0100\n%zu\n", n);
    PixelWand *p = NewPixelWand();
    for (size_t i = 0; i < n; i++)
    {
        MagickGetImageColormapColor(w, i, p);
        fprintf(f, "%d %d %d\n", (int)(PixelGetRed(p) * 255 + 0.5), (int)(PixelGetGreen(p) * 255 + 0.5),
                (int)(PixelGetBlue(p) * 255 + 0.5));
    }
    DestroyPixelWand(p);
    DestroyMagickWand(w);
    return fclose(f) == 0;
}
