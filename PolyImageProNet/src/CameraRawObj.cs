/*
 * Wraps a camera raw image held by native code behind a uint handle. The constructor loads the
 * file through the native library and keeps the handle, and each accessor passes that handle to a
 * matching native call. A zero handle means the load failed, and most members then do nothing or
 * return zero defaults. Progress from the native load reaches callers through the
 * OperationProgress event by way of a stored callback delegate. Dispose or the finalizer destroys
 * the native image and zeroes the handle, so a second release does nothing.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace PolyImageProNet
{
    /// <summary>
    /// Sequential layout keeps x and then y in declared order, so the struct matches a native point
    /// of two ints.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct POINT
    {
        public int x;
        public int y;
    }
    /// <summary>
    /// Sequential layout fixes four ints in the order left, top, right, bottom, as a native
    /// rectangle of this shape expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// The underlying values are 0, 1 and 2 in the listed order, and the constructor passes the
    /// chosen value straight to the native loader.
    /// </summary>
    public enum RawInterpolationMethod : int {RI_LowPrecision, RI_MediumPrecision, RI_HighPrecision};

    /// <summary>
    /// Numbering starts at 1, so Average_Surround is 1, Dim_Surround 2 and Dark_Surround 3, and no
    /// member has the value 0.
    /// </summary>
    public enum CIECAM02_Surround : int {Average_Surround = 1, Dim_Surround, Dark_Surround};

    public class CameraRawObj : System.IDisposable
    {
        public delegate void LoadCompleteEvent(bool success);
        public event LoadCompleteEvent LoadComplete;
        public delegate void ProgressEvent(short percentComplete);
        public event ProgressEvent OperationProgress;

        private string m_ErrorMessage;
        /// <summary>
        /// Keeping the delegate in a field keeps it reachable while this object lives, so native
        /// code still has a live delegate to call back into after the constructor returns.
        /// </summary>
        private CallBackDelegate m_CallBack;

        public CameraRawObj(string fileName, RawInterpolationMethod method)
        {
            m_CallBack = new CallBackDelegate(callBack);
            // On failure the native loader returns 0, which validImage reports as false, and its
            // out string becomes what lastErrorMessage returns.
            m_Raw = PolyImageProDLL.cLoadCameraRawExPW(fileName, method, m_CallBack, 0, out m_ErrorMessage);
        }

        ~CameraRawObj()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the native image on both the Dispose path and the finalizer path, because the
        /// handle is unmanaged either way. Zeroing it afterwards makes a repeated call a no-op.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_Raw != 0)
            {
                PolyImageProDLL.cDestroyCameraRaw(m_Raw);
                m_Raw = 0;
            }
        }

        public bool validImage
        {
            get
            {
                return m_Raw != 0;
            }
        }

        public uint handle
        {
            get
            {
                return m_Raw;
            }
        }

        public string lastErrorMessage
        {
            get
            {
                return m_ErrorMessage;
            }
        }

        /// <summary>
        /// Native image handle, shared by every member. It is 0 when loading failed or after
        /// Dispose. This initializer runs before the constructor body assigns the loader's result.
        /// </summary>
        private uint m_Raw = 0;

        public int colorTemperature
        {
            get
            {
                if (this.validImage)
                {
                    return PolyImageProDLL.cRAW_GetColorTemperature(m_Raw);
                }
                else { return 0; }
            }
            set
            {
                if (this.validImage)
                {
                    // The cast to ushort wraps in an unchecked context, so setting 70000 sends
                    // 4464 (70000 − 65536).
                    PolyImageProDLL.cRAW_SetColorTemperature(m_Raw, (ushort)(value));
                }
            }
        }
        public void reduceSize(int boxWidth, int boxHeight)
        {
            if (this.validImage)
            {
                // Both sizes are narrowed to ushort in the same way, so values above 65535 wrap
                // before they reach the native call.
                PolyImageProDLL.cRAW_ReduceSize(m_Raw, (ushort)(boxWidth), (ushort)(boxHeight));
            }
        }

        public void setCIECAM02Params(double Yb, double La, CIECAM02_Surround surround)
        {
            if (this.validImage)
            {
                PolyImageProDLL.cRAW_SetCIECAM02Params(m_Raw, Yb, La, surround);
            }
        }

        public void getCIECAM02Params(out double Yb, out double La, out CIECAM02_Surround surround)
        {
            if (this.validImage)
            {
                PolyImageProDLL.cRAW_GetCIECAM02Params(m_Raw, out Yb, out La, out surround);
            }
            else
            {
                // Out parameters must be assigned on every path, so an invalid image yields Yb 0,
                // La 0 and Average_Surround.
                Yb = 0.0;
                La = 0.0;
                surround = CIECAM02_Surround.Average_Surround;
            }
        }

        public bool setNeutralFromRegion(long pixelRow, long pixelCol, long edgeLength)
        {
            // Each long is narrowed to uint, keeping only its low 32 bits, and any nonzero native
            // result becomes true.
            return (0 != PolyImageProDLL.cRAW_SetNeutralFromRegion(m_Raw, (uint)(pixelRow), (uint)(pixelCol), (uint)(edgeLength)));
        }

        public void setAutoWB()
        {
            PolyImageProDLL.cRAW_SetAutoWB(m_Raw);
        }

        public int width
        {
            get
            {
                if (this.validImage)
                {
                    return PolyImageProDLL.cRAW_GetWidth(m_Raw);
                }
                else { return 0; }
            }
        }
        public int height
        {
            get
            {
                if (this.validImage)
                {
                    return PolyImageProDLL.cRAW_GetHeight(m_Raw);
                }
                else { return 0; }
            }
        }

        public void setContrastAdjustLimits(byte lowDiscardPercentage, byte highDiscardPercentage, double gamma)
        {
            if (this.validImage)
            {
                PolyImageProDLL.cRAW_SetContrastAdjustLimits(m_Raw, lowDiscardPercentage, highDiscardPercentage, gamma);
            }
        }

        public void getContrastAdjustLimits(out byte lowDiscardPercentage, out byte highDiscardPercentage, out double gamma)
        {
            if (this.validImage)
            {
                PolyImageProDLL.cRAW_GetContrastAdjustLimits(m_Raw, out lowDiscardPercentage, out highDiscardPercentage, out gamma);
            }
            else
            {
                // When there is no image, all three limits come back as zero, including a gamma of
                // 0.0.
                lowDiscardPercentage = 0;
                highDiscardPercentage = 0;
                gamma = 0.0;
            }
        }

        public void copySettings(CameraRawObj cameraRaw)
        {
            // Both images must be valid or nothing is copied. Because && short-circuits, cameraRaw
            // is dereferenced only when this image is valid, and a null argument throws at that
            // point.
            if ((this.validImage) && (cameraRaw.validImage))
            {
                PolyImageProDLL.cRAW_CopySettings(m_Raw, cameraRaw.m_Raw);
            }
        }

        private void fireLoadCompleteEvent(bool result)
        {
            if (LoadComplete != null)
            {
                LoadComplete(result);
            }
        }

        /// <summary>
        /// Matches CallBackDelegate. The arg value is ignored, only percentComplete is forwarded,
        /// and nothing is raised when the event has no subscribers.
        /// </summary>
        private void callBack(uint arg, short percentComplete)
        {
            if (OperationProgress != null)
            {
                OperationProgress(percentComplete);
            }
        }
    }
}
