/*
 * Declares the entry points of the native PolyImagePro.dll image library so managed code can call
 * them through P/Invoke. The class holds no state beyond the library name, so every call goes
 * straight to native code. Most calls pass a uint handle that an earlier call handed out: a
 * session from cNewSession, an EXIF or IPTC object from cNewEXIF or cNewIPTC, or a camera-raw
 * object from cLoadCameraRawW or cLoadCameraRawExPW. A raw object is later developed into a
 * session with cDevelopCameraRaw. Text crosses the boundary as ANSI, UTF-16 or BSTR strings,
 * depending on each parameter's attribute. Arrays go in as bare pointers with separate length
 * arguments and come back out through the SafeArrayMarshaler custom marshaler.
 */
using System;
using System.Runtime.InteropServices;

namespace PolyImageProNet
{
    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly, and all its methods are
    /// public static extern. Every DllImport names the dllName constant, so pointing the bindings
    /// at a differently named library means editing that one string. The name carries no path, so
    /// the standard Windows DLL search order decides which file loads, and it loads on the first
    /// call rather than at startup. No attribute sets CharSet or CallingConvention. The runtime
    /// defaults therefore apply: plain strings would be ANSI, and the calling convention is Winapi.
    /// </summary>
    class PolyImageProDLL
    {
		// Tell the compiler what DLL to load the functions from
		private const string dllName = "PolyImagePro.dll";

		///////////////////////////////////////////////////////////////
		// Global DLL Functions
		///////////////////////////////////////////////////////////////

		[DllImport(dllName)]
		public static extern uint cGetSupportedFileExtensions([MarshalAs(UnmanagedType.BStr)] out string AsString);

		/// <summary>
		/// Returns a new session handle as a plain uint. Most image calls below take this value as
		/// their first argument. The managed side keeps no record of which numbers are live, so the
		/// caller must pair each session with cDestroySession and must stop using the number after
		/// that call.
		/// </summary>
		[DllImport (dllName)]
		public static extern uint cNewSession();

		/// <summary>
		/// Returns nothing, so a failed teardown is not reported. After this call, the session
		/// number is no longer one the caller should hand to other entry points.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cDestroySession(uint session);

		/// <summary>
		/// Takes no session, so it can be called before any session exists. The two Int16 outs are
		/// written by native code and copied back into the caller's variables when the call
		/// returns.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cGetVersion(out Int16 major, out Int16 minor);

		/// <summary>
		/// The error text is kept per session, so it has to be read with the same session number
		/// that ran the failing call. For a BStr out parameter, the marshaler turns the returned
		/// BSTR into a managed string and frees the native copy, so the caller owns only the
		/// managed string.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cGetLastErrorMessage(UInt32 session,
										       [MarshalAs(UnmanagedType.BStr)] out String msg);

		/// <summary>
		/// The delegate is turned into a native function pointer for this call. The garbage
		/// collector does not see references that native code keeps. If the library stores this
		/// pointer past the call, the caller must keep the delegate in a field for as long as the
		/// session can invoke it; a collected delegate leaves the library calling a dead thunk. The
		/// uint arg is passed by value alongside it.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cRegisterPushUndoRedoCallback(UInt32 session, PushUndoRedoDelegate callBack, UInt32 arg);

		/// <summary>
		/// The Enable switch is a 32-bit integer rather than a marshaled bool, so the caller picks
		/// the exact value that goes across. This holds for every on/off parameter in this class
		/// that is typed UInt32 or uint.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cEnableAutoUndoRedo(UInt32 pSession, UInt32 Enable);

		/// <summary>
		/// Pop and peek return a UInt32, while the push calls further down return void. As a
		/// result, only popping and peeking report anything back to the caller about the undo
		/// stack.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cPopUndo(UInt32 pSession);

		[DllImport(dllName)]
		public static extern UInt32 cPeekUndo(UInt32 pSession);

		/// <summary>
		/// Returns void, so the caller cannot tell from this call alone whether anything was
		/// pushed. cUndoStackDepth can be read before and after the push to compare.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cPushUndo(UInt32 pSession);

		[DllImport(dllName)]
		public static extern void cPushRedo(UInt32 pSession);

		[DllImport(dllName)]
		public static extern UInt32 cPopRedo(UInt32 pSession);

		/// <summary>
		/// Sets the limit as a UInt32, while the depth queries below return Int16. A depth above
		/// 32767 therefore could not be reported, even if the limit allowed it.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cSetUndoRedoLimit(UInt32 pSession, UInt32 Limit);

		/// <summary>
		/// Returns an Int16, so a depth larger than 32767 cannot be expressed here. Compare it with
		/// cUndoDataSize, which returns UInt32, when both the count and the byte size of the undo
		/// history matter.
		/// </summary>
		[DllImport(dllName)]
		public static extern Int16 cUndoStackDepth(UInt32 pSession);

		[DllImport(dllName)]
		public static extern UInt32 cUndoDataSize(UInt32 pSession);

		[DllImport(dllName)]
		public static extern Int16 cRedoStackDepth(UInt32 pSession);

		[DllImport(dllName)]
		public static extern UInt32 cRedoDataSize(UInt32 pSession);

		/// <summary>
		/// Trim and Purge are separate entry points with the same session-only signature. Each
		/// returns void, so neither reports how much it removed; the depth and size queries above
		/// can be read afterwards to check.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cTrimUndo(UInt32 pSession);

		[DllImport(dllName)]
		public static extern void cTrimRedo(UInt32 pSession);

		[DllImport(dllName)]
		public static extern void cPurgeUndo(UInt32 pSession);

		[DllImport(dllName)]
		public static extern void cPurgeRedo(UInt32 pSession);

		/// <summary>
		/// Takes a session, like cDestroySession, but it is a different entry point. Calling it
		/// does not count as releasing the session handle itself.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cUnload(UInt32 pSession);
		
		/// <summary>
		/// The area is given as four edge coordinates rather than an origin plus a size. A caller
		/// holding x, y, width and height passes x and y for Left and Top, and adds width and
		/// height to them for Right and Bottom. Unlike the neighbouring setters, it returns a
		/// UInt32 status.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cSetOpRectangle(UInt32 pSession, Int32 Left, Int32 Top, Int32 Right, Int32 Bottom, Int16 FeatherVal);
	
		/// <summary>
		/// Each of these per-session switches returns void, so a rejected value cannot be detected
		/// from the call itself.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cSaveICCProfileEnabled(UInt32 session, UInt32 enabled);
		
		[DllImport(dllName)]
		public static extern void cSetAutodetectFormat(UInt32 session, UInt32 autoDetect);
		
		[DllImport(dllName)]
		public static extern void cSetAutoRotate(UInt32 session, UInt32 autoRotate);
		
		[DllImport(dllName)]
		public static extern void cSetEdgeFeatherValue(UInt32 session, Int16 featherValue);
		
		[DllImport(dllName)]
		public static extern void cSetInverseSelect(UInt32 session, UInt32 inverseSelect);
		
		/// <summary>
		/// The color is packed into one UInt32. Its channel layout is decided on the native side,
		/// and the same packing is expected by cNewImage, cEnlargeImage and the other UInt32 color
		/// arguments here.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cSetBackgroundColor(UInt32 pSession, UInt32 color);

		/// <summary>
		/// The marshaler matches arguments by position only. The four Int16 settings here can
		/// therefore be swapped by mistake, and the call still compiles but passes each value into
		/// the wrong slot. The three uint switches and SuppressNoiseFilter are 32-bit integer
		/// flags.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cSetCanonCRWParams(uint session, uint UseSDK, uint LinearMode, uint UseCameraDefaults,
										Int16 Contrast, Int16 ColorDepth, Int16 Enhance, Int16 LightSource, uint SuppressNoiseFilter);
		
		[DllImport(dllName)]
		public static extern void cSetGeneralRawParams(uint session, uint ApplyColorBalance, uint ApplyGamma);
		
		/// <summary>
		/// SaveQuality is an Int16, while the JPEG 2000 rate is a double. The two trailing flags
		/// are 32-bit integers, as with the other switches in this class.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cSetJPEGParams(uint session, Int16 SaveQuality, double JPEG2000SaveRate, uint BestAccuracy, uint StrictJPEGCompliance);
		
		/// <summary>
		/// Takes no session argument, so this gamma is not tied to any session handle.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cSetProcessingGamma(double gamma);
		
		[DllImport(dllName)]
		public static extern void cUseNEFSDKThumbnails(uint session, uint UseNEFSDKThumbnails);
		
		/// <summary>
		/// Also takes no session, unlike cUseNEFSDKThumbnails just above, which is set per session.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cUseNikonSDK(uint UseNikonSDK);
		
		[DllImport(dllName)]
		public static extern void cUseCIECAM02(uint session, uint useCIECAM02);

		[DllImport(dllName)]
		public static extern void cSetWriteBigEndianTIFF(uint session, uint newVal);
		
		[DllImport(dllName)]
		public static extern void cSetFastScaleThumbnails(uint session, uint FastScale);
		
		/// <summary>
		/// ProfileFolderPath is marshaled as an ANSI (LPStr) string. Characters that the active
		/// code page cannot represent are replaced during conversion, unlike the W-suffixed
		/// loaders, which use UTF-16. ExposureGain is a double, and the other options are Int16 or
		/// uint flags.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cSetKodakPDCParams(uint session, [MarshalAs(UnmanagedType.LPStr)] string ProfileFolderPath, Int16 LightSource, uint Portrait, uint ColorAccuracy, uint UseDefaultGain, double ExposureGain);
		
		[DllImport(dllName)]
		public static extern void cSetPSDParams(uint session, uint UsePSDCompositeImage);
		
		/// <summary>
		/// Loading and saving precision are set separately, so a session can read with one setting
		/// and write with the other.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cSet16BitComponentOptions(uint session, uint Load16BitPrecision, uint Save16BitPrecision);
		
		
		// Image Loading and Storage
		[DllImport(dllName)]
		public static extern UInt32 cDupSession(UInt32 fromSession);	
	
		/// <summary>
		/// Takes two session handles, and neither is released by the call. Both remain the caller's
		/// to destroy.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cSwapImage(UInt32 session1, UInt32 session2);

		/// <summary>
		/// The HBITMAP travels as a raw IntPtr that the marshaler passes through unchanged. Nothing
		/// in this declaration transfers ownership of the GDI handle, so the caller still holds it
		/// after the call.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadBitmap(UInt32 session, IntPtr hBM);	

		/// <summary>
		/// The file name is marshaled as UTF-16, so paths outside the ANSI code page reach native
		/// code intact. The callback delegate falls under the same lifetime rule as
		/// cRegisterPushUndoRedoCallback, and callbackArg is a plain uint passed alongside it.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadImageW(UInt32 session, [MarshalAs(UnmanagedType.LPWStr)] string fileName, Int16 page, PolyImageProNet.CallBackDelegate callBack, UInt32 callbackArg);

		/// <summary>
		/// An LPArray byte[] reaches native code as a pointer to the array's first element, for the
		/// duration of the call only, and carries no length. That is why DataLength is passed
		/// separately; it normally equals ImageData.Length. BoxWidth and BoxHeight are Int16, so
		/// they cannot exceed 32767. The fileType hint is passed as an ANSI string.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadDataEx(UInt32 session, [MarshalAs(UnmanagedType.LPArray)] byte[] ImageData, UInt32 DataLength, Int16 iPage,
										[MarshalAs(UnmanagedType.LPStr)] string	fileType, Int16 BoxWidth, Int16 BoxHeight, ResampleType RMethod, CallBackDelegate callBack, UInt32 callbackArg);
	
		/// <summary>
		/// Returns the count as a UInt32 for the given session. It reads state left on the session
		/// by an earlier load call, so it only has meaning after a load has run.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetScanLinesSuccessfullyRead(UInt32 session);

		/// <summary>
		/// Only a pointer to DIBData crosses the boundary, and no length argument goes with it.
		/// Native code gets no array size from this call, only the address.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadDIBArray(UInt32 session, [MarshalAs(UnmanagedType.LPArray)] byte[] DIBData, UInt32 includeAlpha);
	
		/// <summary>
		/// Unlike cLoadDIBArray, the DIB is passed as a native memory handle in an IntPtr. That
		/// memory stays allocated and owned by the caller, not by the marshaler.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadDIBHandle(UInt32 session, IntPtr hDIBData, UInt32 includeAlpha);
	
		/// <summary>
		/// The samples arrive as a pointer to a ushort array, with ImageDataLength given separately
		/// because LPArray carries no size. Width and Height are Int32 here, unlike the Int16 box
		/// sizes used elsewhere. ImageIsGray is a 32-bit flag that selects between one-channel and
		/// color data.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadImage16(UInt32 session, [MarshalAs(UnmanagedType.LPArray)] ushort[] ImageData, UInt32 ImageDataLength, Int32 Width, Int32 Height, UInt32 ImageIsGray, PolyImageProNet.CallBackDelegate callBack, UInt32 callbackArg);

		/// <summary>
		/// Same shape as cLoadImage16, but with 8-bit samples in a byte array. The caller again
		/// supplies the length, since only the pointer is marshaled.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadImage8(UInt32 session, [MarshalAs(UnmanagedType.LPArray)] byte[] ImageData, UInt32 ImageDataLength, Int32 Width, Int32 Height, UInt32 ImageIsGray, PolyImageProNet.CallBackDelegate callBack, UInt32 callbackArg);

		/// <summary>
		/// Describes a headerless pixel file entirely through arguments: the offset, the 8- or
		/// 16-bit switch, the byte order, the pad bytes, the channel count, which channel holds
		/// red, green and blue, and whether channels are interleaved. All of these must match the
		/// file exactly, because the call receives no format information from the data itself.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadRawW(UInt32 session, [MarshalAs(UnmanagedType.LPWStr)] string sName, Int32 Width, Int32 Height, Int32 ImageOffset, 
										uint Bits16, uint BigEndian, Int16 PadByteCount, Int16 Channels, Int16 RedIndex, Int16 GreenIndex, Int16 BlueIndex, uint InterleavedChannels, PolyImageProNet.CallBackDelegate callBack, UInt32 callbackArg);
		
		/// <summary>
		/// The target box is given as Int16 width and height, so the largest box is 32767 on each
		/// side. RMethod chooses the resampling used to fit the image into that box.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadThumbnailExW(uint session, [MarshalAs(UnmanagedType.LPWStr)] string sName, Int16 BoxWidth, Int16 BoxHeight, ResampleType RMethod);
		
		/// <summary>
		/// Takes only the session, so it targets whatever load is running on that session. It
		/// returns void, giving no sign of whether a load was actually stopped.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cAbortImageLoad(UInt32 session);
		
		/// <summary>
		/// The changed area comes back through an out RECT. The RECT struct's field layout must
		/// match what native code writes, because the marshaler copies the struct's bytes back as
		/// they are.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadNextAnimatedGIFPage(UInt32 pSession, out RECT ChangedArea);
		
		/// <summary>
		/// Width and Height are Int32, and Color is a packed UInt32 in the same form as
		/// cSetBackgroundColor. No status is returned.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cNewImage(UInt32 session, Int32 Width, Int32 Height, UInt32 Color);
		
		/// <summary>
		/// Unlike cLoadImageW, the output path here is marshaled as ANSI, so a file loaded from a
		/// name outside the code page may not save under the same name. Append is a 32-bit flag,
		/// and the callback follows the same lifetime rule as the load calls.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cSave(UInt32 session, [MarshalAs(UnmanagedType.LPStr)] string sName, FormatType Format, UInt32 Append, PolyImageProNet.CallBackDelegate callBack, UInt32 callbackArg);
		
		[DllImport(dllName)]
		public static extern UInt32 cSavePalette(UInt32 session, [MarshalAs(UnmanagedType.LPStr)] string sName);
		
		/// <summary>
		/// HeaderData is written from a pointer, with HeaderDataLength given separately. The other
		/// layout arguments mirror cLoadRawW, but the depth switch is phrased the other way round:
		/// a 16-bit file is loaded with Bits16 nonzero and saved with Save8BitData zero.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cSaveRaw(UInt32 session, [MarshalAs(UnmanagedType.LPStr)] string sName, [MarshalAs(UnmanagedType.LPArray)] byte[] HeaderData, UInt32 HeaderDataLength, UInt32 Save8BitData, UInt32 BigEndian, Int16 PadByteCount, Int16 RedIndex, Int16 GreenIndex, Int16 BlueIndex, UInt32 InterleavedChannels, PolyImageProNet.CallBackDelegate callBack, UInt32 callbackArg);
		
		// Clipboard
		[DllImport(dllName)]
		public static extern UInt32 cCopyToClipboard(UInt32 session, UInt32 includeAlpha);
		
		/// <summary>
		/// The two switches, preferMetafile and includeAlpha, are 32-bit integers. UInt32 and uint
		/// are the same type, written two ways on this line.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cPasteFromClipboard(UInt32 session, UInt32 preferMetafile, uint includeAlpha);
		
		/// <summary>
		/// The out array is built by SafeArrayMarshaler, not by the default marshaler. The runtime
		/// hands the MarshalCookie string "byte" to the custom marshaler's static GetInstance
		/// method, which is how the element type is chosen. Every other custom-marshaled out
		/// parameter in this class uses the same mechanism.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cSaveToMemory(uint session, FormatType Format, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] Data, CallBackDelegate callBack, uint callbackArg);

		/// <summary>
		/// Each channel's coefficients arrive as a pointer to a double array, with its count passed
		/// in a byte. For example, three red coefficients means passing a three-element array and
		/// nRed = 3; no channel can carry more than 255 coefficients.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cOpRadialDistortionAdjust2(uint session, [MarshalAs(UnmanagedType.LPArray)] double[] redCoeffs, byte nRed, [MarshalAs(UnmanagedType.LPArray)] double[] greenCoeffs, byte nGreen, [MarshalAs(UnmanagedType.LPArray)] double[] blueCoeffs, byte nBlue, ResampleType RMethod, CallBackDelegate callBack, uint callbackArg);
		
		//	 ImageDisplay
		[DllImport(dllName)]
		public static extern UInt32 cDrawImageEx(UInt32 session, IntPtr hDC, ref RECT bounds, UInt32 backColor, UInt32 autoScale, double scale, double expansionLimit, ResampleType resampleMode, double displayGamma, UInt32 showTransparencies, UInt32 centerImage, POINT origin, out Int32 resultXOffset, out Int32 resultYOffset, out double resultScale, UInt32 doTransitionEffect, TransitionEffectType effect, UInt16 effectSpeed, UInt32 dissolve, UInt32 fullyErase);

		/// <summary>
		/// cDrawImageEx, just above, takes its bounds by ref and reports the resulting offsets and
		/// scale through outs. The POINT origin is passed by value. Any display state a session
		/// keeps between draws is released with this call.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cDeleteDisplayInfo(UInt32 session);

		/// <summary>
		/// The profile path is an ANSI string, and the call returns void, so a missing or
		/// unreadable file is not reported here.
		/// </summary>
		[DllImport(dllName)]		
		public static extern void cSetAutoICCProfile(UInt32 session, [MarshalAs(UnmanagedType.LPStr)] string FileName);
		
		/// <summary>
		/// The alpha mask comes back through SafeArrayMarshaler with the "byte" cookie, in the same
		/// way as cSaveToMemory's output.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetAlphaMask(UInt32 session, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] data);
		
		/// <summary>
		/// The sensitivity and both margin settings are single bytes, so each lies between 0 and
		/// 255.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cBilevelImageIsBlank(UInt32 session, byte Sensitivity, byte DetectTBMargin, byte DetectLRMargin);
		
		/// <summary>
		/// Only the pointer value is copied out; no pixel data moves. The caller reads the memory
		/// at that address through Marshal methods or unsafe code, and that memory belongs to the
		/// native side.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetBitsPtr(UInt32 session, out IntPtr ptr);	
	
		/// <summary>
		/// Returns the header address the same way cGetBitsPtr returns the pixel address: only the
		/// pointer value is copied out.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetBITMAPINFOPtr(UInt32 session, out IntPtr ptr);		
	
		/// <summary>
		/// Unlike cGetBitsPtr, this returns the DIB as a managed byte array built by
		/// SafeArrayMarshaler. The includeAlpha switch is passed as a 32-bit integer.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetDIB(UInt32 session, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] DIB, UInt32 includeAlpha);
	
		/// <summary>
		/// This declaration and the next one bind to the same native entry point. C# picks between
		/// them by the out parameter's type, and the cookie, "byte" here, tells SafeArrayMarshaler
		/// which element type to produce.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetImage16(uint session, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] data);
	
		/// <summary>
		/// This overload requests the 16-bit data as an Int16 array through the "short" cookie.
		/// Samples above 32767 will read as negative in Int16, so callers may need to reinterpret
		/// them as ushort.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetImage16(uint session, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "short")] out Int16[] data);
	
		/// <summary>
		/// Returns four separate channel arrays, all built with the "byte" cookie. The arguments
		/// follow the order red, green, blue, alpha.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetImageChannels(UInt32 session, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] red, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] green, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] blue, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] alpha);
	
		/// <summary>
		/// This is the 16-bit overload of the same entry point. Red, green and blue use the "short"
		/// cookie, but alpha keeps the "byte" cookie and stays a byte array.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetImageChannels(UInt32 session, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "short")] out Int16[] red, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "short")] out Int16[] green, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "short")] out Int16[] blue, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] alpha);

		/// <summary>
		/// Each channel is passed as a bare pointer with no length. alphaValid is a 32-bit flag. A
		/// null alpha array is marshaled as a null pointer, which is what a caller without alpha
		/// data would pass.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadImageChannels8(UInt32 session, [MarshalAs(UnmanagedType.LPArray)] byte[] red, [MarshalAs(UnmanagedType.LPArray)] byte[] green, [MarshalAs(UnmanagedType.LPArray)] byte[] blue, UInt32 alphaValid, [MarshalAs(UnmanagedType.LPArray)] byte[] alpha);
		
		/// <summary>
		/// The 16-bit counterpart of cLoadImageChannels8. The color channels are UInt16 arrays, but
		/// alpha is still a byte array.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadImageChannels16(UInt32 session, [MarshalAs(UnmanagedType.LPArray)] UInt16[] red, [MarshalAs(UnmanagedType.LPArray)] UInt16[] green, [MarshalAs(UnmanagedType.LPArray)] UInt16[] blue, UInt32 alphaValid, [MarshalAs(UnmanagedType.LPArray)] byte[] alpha);

		/// <summary>
		/// Four int arrays come back through the "int" cookie. The trailing luminosity value is a
		/// 32-bit switch passed in, and the call returns void.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cGetImageHistogram(UInt32 session, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "int")] out int[] luminance, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "int")] out int[] red, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "int")] out int[] green, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "int")] out int[] blue, UInt32 luminosity);

		/// <summary>
		/// The temperature is returned directly as a UInt16, rather than through a status plus an
		/// out parameter.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt16 cGetImageColorTemperature(UInt32 session);
		
		/// <summary>
		/// The BSTR result is converted to a managed string and freed by the marshaler. Text
		/// getters here that return their value through a BStr out parameter get the same
		/// treatment.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetImageCameraDate(UInt32 session, [MarshalAs(UnmanagedType.BStr)] out string CameraDate);

		[DllImport(dllName)]
		public static extern UInt32 cGetImageCameraInfo(UInt32 session, [MarshalAs(UnmanagedType.BStr)] out string CameraInfo);
	
		/// <summary>
		/// The out value is a uint of the same kind as the pEXIF argument taken by the cEXIF_
		/// functions below. cPutImageEXIF_Info takes such a value back.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetImageEXIF_Info(UInt32 session, out UInt32 EXIF_Info);

		[DllImport(dllName)]
		public static extern UInt32 cPutImageEXIF_Info(UInt32 session, UInt32 EXIF_Info);

		/// <summary>
		/// The IPTC pair works the same way as the EXIF pair above, with a uint matching the pIPTC
		/// argument of the cIPTC_ functions.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetImageIPTC_Info(UInt32 session, out UInt32 IPTC_Info);

		[DllImport(dllName)]
		public static extern UInt32 cPutImageIPTC_Info(UInt32 session, UInt32 IPTC_Info);
	
		[DllImport(dllName)]
		public static extern UInt32 cGetImageComments(UInt32 session, [MarshalAs(UnmanagedType.BStr)] out string Comments);
		
		[DllImport(dllName)]
		public static extern UInt32 cGetImageDescription(UInt32 session, [MarshalAs(UnmanagedType.BStr)] out string Description);

		[DllImport(dllName)]
		public static extern UInt32 cGetImageName(UInt32 session, [MarshalAs(UnmanagedType.BStr)] out string Name);

		/// <summary>
		/// The profile comes back as a byte array. It can be fed to cLoadICCProfile or
		/// cApplyICCProfile with its Length as the profile length argument.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetImageICCProfile(UInt32 session, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] Profile);

		/// <summary>
		/// Returns void and reports the delay only through the out parameter. No status tells
		/// whether the session held a GIF.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cGetGIF_TimeDelay(UInt32 pSession, out UInt32 TimeDelay);

		/// <summary>
		/// Nine outs are filled in a single call. Width and Height are separate from OriginalWidth
		/// and OriginalHeight, BitsPerPixel is a byte, and Format comes back as the FormatType enum
		/// through its underlying integer.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetImageInfo(UInt32 pSession, out UInt32 Width, out UInt32 Height, out byte BitsPerPixel, out UInt32 OriginalWidth,
													out UInt32 OriginalHeight, out FormatType Format, out UInt32 PageCount, out UInt32 IsGray, out double Gamma);
	
		/// <summary>
		/// Both resolutions are UInt16, so values are limited to 0 through 65535.
		/// cSetPhysicalPixelsPerInch takes the same types.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetPhysicalPixelsPerInch(UInt32 session, out UInt16 DPI_X, out UInt16 DPI_Y);
		
		/// <summary>
		/// The color components are UInt16 rather than byte, so values deeper than 8 bits fit
		/// without scaling. cOpSetPixelColor takes the same types.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetPixelColor(UInt32 session, Int32 XPos, Int32 YPos, out UInt16 Red, out UInt16 Green, out UInt16 Blue);
	
		/// <summary>
		/// The color is a packed UInt32, and the tolerance is an Int16, matching
		/// cSetTransparentColorInfo.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetTransparentColorInfo(UInt32 session, out UInt32 TransparentColor, out Int16 Tolerance);

		[DllImport(dllName)]
		public static extern UInt32 cImageIsDCFOptionalColorSpace(UInt32 session);
		
	
		// Profiling
		[DllImport(dllName)]
		public static extern UInt32 cApplyICCProfile(UInt32 session, [MarshalAs(UnmanagedType.LPArray)] byte[] OutputProfile, UInt32 OutputProfileLength, ProfileIntentType Intent);
		
		/// <summary>
		/// The output and proofing profiles each arrive as a pointer plus an explicit length, and
		/// each has its own rendering intent.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cApplyProofingProfile(UInt32 session, [MarshalAs(UnmanagedType.LPArray)] byte[] OutputProfile, UInt32 OutputProfileLength, ProfileIntentType Intent,
												  [MarshalAs(UnmanagedType.LPArray)] byte[] ProofingProfile, UInt32 ProofingProfileLength, ProfileIntentType ProofingIntent);

		// Image Info and manipulation
		[DllImport(dllName)]
		public static extern UInt32 cLoadAlphaMask(UInt32 session, [MarshalAs(UnmanagedType.LPArray)] byte[] pMask);
	
		/// <summary>
		/// The mask crosses as a pointer with no length, and the call returns void.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cLoadOpMask(UInt32 session, [MarshalAs(UnmanagedType.LPArray)] byte[] opMask);
		
		/// <summary>
		/// The profile bytes are passed with their length, in the same form that
		/// cGetImageICCProfile returns them.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cLoadICCProfile(UInt32 session, [MarshalAs(UnmanagedType.LPArray)] byte[] Profile, UInt32 ProfileLength);
		
		/// <summary>
		/// LOGFONT is passed by ref, so native code receives the address of a copy laid out by the
		/// marshaler. That layout must match the native structure field for field. The text is
		/// ANSI, Opacity is a byte from 0 to 255, and Clr is a packed UInt32 color.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cDrawText(UInt32 session, Int32 X, Int32 Y, [MarshalAs(UnmanagedType.LPStr)] string Text, byte Opacity, ref LOGFONT pFont, UInt32 Clr);
	
		/// <summary>
		/// The new size is given as Int32, Position places the existing image on the larger canvas,
		/// and BackgroundColor fills the added area.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cEnlargeImage(UInt32 session, Int32 NewWidth, Int32 NewHeight, CanvasPosition Position, UInt32 BackgroundColor);
	
		[DllImport(dllName)]
		public static extern UInt32 cOpDeInterlace(UInt32 session, UInt32 DiscardEvenLines, UInt32 Interpolate);
	
		/// <summary>
		/// Takes the same Text and LOGFONT inputs as cDrawText, so a caller can measure text before
		/// drawing it. The [Out] attributes add nothing to what out already implies.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cGetTextExtent(uint session, [MarshalAs(UnmanagedType.LPStr)] string Text, ref LOGFONT pFont, [Out] out Int32 Width, [Out] out Int32 Height);
		
		/// <summary>
		/// sourceSession is a second session handle that is read from and not released. Opacity is
		/// an Int16 here, whereas cDrawText takes a byte.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cMergeImage(UInt32 session, UInt32 sourceSession, Int32 X, Int32 Y, Int16 Opacity, Int16 FeatherVal);
		
		/// <summary>
		/// The destination rectangle is given as position and size, while the source gets only its
		/// top-left corner. No separate source size is passed.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cCopyRectFrom(UInt32 session, Int32 destinationX, Int32 destinationY, Int32 destinationWidth, Int32 destinationHeight, UInt32 sourceSession, Int32 sourceX, Int32 sourceY);		
		
		[DllImport(dllName)]
		public static extern UInt32 cMergeTransparency(UInt32 session, UInt32 BackgroundColor);
	
		/// <summary>
		/// The nine UInt16 values come in red, green, blue groups, each ordered min, mid, max.
		/// Keeping that order matters, because the marshaler checks nothing beyond the types.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cOpAdjustLevels(UInt32 session, UInt16 minRed, UInt16 midRed, UInt16 maxRed, UInt16 minGreen, UInt16 midGreen, UInt16 maxGreen, UInt16 minBlue, UInt16 midBlue, UInt16 maxBlue);
		
		/// <summary>
		/// The Ex variants below share this exact signature, but they are distinct native entry
		/// points. DiscardFraction is a double.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cOpAutoContrast(UInt32 session, double DiscardFraction);

		[DllImport(dllName)]
		public static extern UInt32 cOpAutoLevel(UInt32 session, double DiscardFraction);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpAutoContrastEx(UInt32 session, double DiscardFraction);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpAutoLevelEx(UInt32 session, double DiscardFraction);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpBrightness(UInt32 session, Int16 percent);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpContrast(UInt32 session, Int16 percent);
	
		/// <summary>
		/// The kernel is a flat Int16 array passed by pointer, with its shape given by KernelCols
		/// and KernelRows. For example, a 3 by 3 kernel means passing 3 and 3 with nine values. The
		/// three biases are passed separately.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cOpConvolveEx(UInt32 session, Int16 KernelCols, Int16 KernelRows, [MarshalAs(UnmanagedType.LPArray)] Int16[] Kernel, Int16 RedBias, Int16 GreenBias, Int16 BlueBias);
		
		/// <summary>
		/// The two kernels share one pair of dimensions, so both arrays need the same shape.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cOpConvolveTwin(UInt32 session, Int16 KernelCols, Int16 KernelRows, [MarshalAs(UnmanagedType.LPArray)] Int16[] Kernel1, [MarshalAs(UnmanagedType.LPArray)] Int16[] Kernel2);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpCrop(UInt32 session);
	
		/// <summary>
		/// The border color uses UInt16 components, like cGetPixelColor, and the tolerance is a
		/// single byte.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cOpCropBorder(UInt32 session, UInt16 Red, UInt16 Green, UInt16 Blue, byte Tolerance);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpGammaAdjust(UInt32 session, double GammaFactor);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpGaussianBlurEx(UInt32 session, double Radius);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpGrayScale(UInt32 session);
	
		[DllImport(dllName)]
		public static extern UInt32 cOpHSVAdjust(UInt32 session, Int16 PercentHue, Int16 PercentSaturation,	Int16 PercentValue);
		
		/// <summary>
		/// NewBitsPerPixel is a C# int, which is the same 32-bit width as the Int32 used elsewhere.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cOpIncreaseBitsPerPixel(UInt32 session, int NewBitsPerPixel);
		
		/// <summary>
		/// nBits is an Int16, and error diffusion is a 32-bit switch. cOpReduceColors adds a color
		/// count to the same pattern.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cOpMatchStandardPalette(UInt32 session, Int16 nBits, UInt32 UseErrorDiffusion);

		/// <summary>
		/// The palette file name is ANSI, the same as the name cSavePalette writes, so a palette
		/// saved under a given name can be opened again with that name.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cOpMatchToPalette(UInt32 session, [MarshalAs(UnmanagedType.LPStr)] string PaletteFileName, UInt32 UseErrorDiffusion);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpMedianFilter(UInt32 session, Int16 Radius);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpMirror(UInt32 session);

		[DllImport(dllName)]
		public static extern UInt32 cOpNegative(UInt32 session);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpReduceColors(UInt32 session, Int16 nColors, Int16 nBits, UInt32 UseErrorDiffusion);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpRemoveRedEye(UInt32 session, byte SaturationLimit, Int16 Hue, byte ReductionPercent);
		
		/// <summary>
		/// newWidth and newHeight are Int16, unlike the Int32 sizes in cEnlargeImage and cNewImage,
		/// so the largest target is 32767. For example, a width of 40000 would need an explicit
		/// cast, and an unchecked cast wraps it to -25536.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cOpResizeEx(uint session, Int16 newWidth, Int16 newHeight, ResampleType RMethod, UInt32 keepAspect);
	
		[DllImport(dllName)]
		public static extern UInt32 cOpRGBAdjust(UInt32 session, Int16 PercentRed, Int16 PercentGreen, Int16 PercentBlue);
		
		/// <summary>
		/// The angle is a double in degrees, so fractional rotations such as 1.5 can be passed.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cOpRotateFine(UInt32 session, double degreesClockwise);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpSetColorPoint(UInt32 session, ColorPointType ColorPoint, UInt32 SetColor);
		
		/// <summary>
		/// Coordinates are Int32, and the components are UInt16, mirroring cGetPixelColor.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cOpSetPixelColor(UInt32 session, Int32 XPos, Int32 YPos, UInt16 Red, UInt16 Green, UInt16 Blue);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpSharpen(UInt32 session, Int16 Percent);
	
		[DllImport(dllName)]
		public static extern UInt32 cOpSoften(UInt32 session, Int16 Percent);
		
		[DllImport(dllName)]
		public static extern UInt32 cOpNeon(UInt32 session);
	
		[DllImport(dllName)]
		public static extern UInt32 cOpOilPaint(UInt32 session, Int16 Radius);

		/// <summary>
		/// Radius is a double, while Percentage and Threshold are bytes. Both bytes are therefore
		/// capped at 255.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cOpUnsharpMaskEx(UInt32 session, double Radius, byte Percentage, byte Threshold);
		
		/// <summary>
		/// The device context is passed as a raw IntPtr. The rectangle is given as four edges, the
		/// same way as in cSetOpRectangle, and the four trailing values are 32-bit switches.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cPrintImage(UInt32 session, IntPtr hDC, Int32 Left, Int32 Top, Int32 Right, Int32 Bottom, UInt32 PrintSelection, UInt32 FitRectangle, UInt32 Interpolate, UInt32 MinimizeTransfer);

		/// <summary>
		/// The comment text is marshaled as ANSI. cGetImageComments returns it as a BSTR, so
		/// characters outside the code page may not survive a write and read back.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cPutImageComments(UInt32 session, [MarshalAs(UnmanagedType.LPStr)] string Comments);
		
		[DllImport(dllName)]
		public static extern UInt32 cRemoveExtraInfo(UInt32 session);
		
		[DllImport(dllName)]
		public static extern UInt32 cSetPhysicalPixelsPerInch(uint session, UInt16 DPI_X, UInt16 DPI_Y);
		
		/// <summary>
		/// The color and Int16 tolerance take the same types that cGetTransparentColorInfo returns,
		/// so a value read there can be written back unchanged.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt32 cSetTransparentColorInfo(UInt32 session, UInt32 TransparentColor, Int16 Tolerance);
	
		[DllImport(dllName)]
		public static extern void cSetRawColorTemperature(UInt32 session, UInt16 RawColorTemperature);
	
		[DllImport(dllName)]
		public static extern void cSetRawInterpolationMethod(UInt32 session, RawInterpolationMethod method);
	
		/// <summary>
		/// Six byte factors give horizontal and vertical sampling for Y, Cb and Cr, in that order.
		/// For example, the common 4:2:0 layout is Y 2 and 2, with Cb and Cr each 1 and 1.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cSetJPEGChromaSubsampling(UInt32 session, byte Y_HorizFactor, byte Y_VertFactor, byte Cb_HorizFactor, byte Cb_VertFactor, byte Cr_HorizFactor, byte Cr_VertFactor);
		
		[DllImport(dllName)]
		public static extern void cUndefineTransparentColor(UInt32 session);
	
		/// <summary>
		/// Setting the index returns void, while reading it back through cGetTransparentColorIndex
		/// returns a status along with the Int16 out.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cSetTransparentColorIndex(UInt32 pSession, Int16 Index);
		
		[DllImport(dllName)]
		public static extern UInt32 cGetTransparentColorIndex(UInt32 pSession, out Int16 Index);

		[DllImport(dllName)]
		public static extern void cSetImageGamma(UInt32 session, double ImageGamma);
	
		/// <summary>
		/// Takes no session, so it changes nothing tied to any one session handle. The file type is
		/// passed as ANSI.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cAddWicFileType([MarshalAs(UnmanagedType.LPStr)] string fileType);

		/// <summary>
		/// Works on a file name without a session. Failures are reported through the ErrorMessage
		/// BSTR, because there is no session for cGetLastErrorMessage to query. HBlockSize and
		/// VBlockSize are shorts.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cGetImageFileInfo([MarshalAs(UnmanagedType.LPStr)] string ImageName, uint StrictJPEGCompliance, out FormatType Format, out uint Width, out uint Height, out byte BitsPerPixel, out uint PageCount, [MarshalAs(UnmanagedType.BStr)] out string Description, [MarshalAs(UnmanagedType.BStr)] out string Comments, [MarshalAs(UnmanagedType.BStr)] out string Camera_Info, [MarshalAs(UnmanagedType.BStr)] out string Camera_Date, out short HBlockSize, out short VBlockSize, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage);

		/// <summary>
		/// Produces two object handles through its outs, one of the kind taken by the cEXIF_ calls
		/// and one of the kind taken by the cIPTC_ calls.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cGetImageFileMetadata([MarshalAs(UnmanagedType.LPStr)] string FileName, uint StrictJPEGCompliance, uint FavorPhotoshopIPTC, out uint EXIF_Object, out uint IPTC_Object);

		/// <summary>
		/// Takes the two uint object handles of the kinds cGetImageFileMetadata produces. It writes
		/// the result to OutputFile and reports errors through a BSTR rather than through a
		/// session.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cMergeMetadata([MarshalAs(UnmanagedType.LPStr)] string InputFile, [MarshalAs(UnmanagedType.LPStr)] string OutputFile, uint EXIF_Object, uint IPTC_Object, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage);

		/// <summary>
		/// The argument order differs from cMergeMetadata: the comment text comes first, then the
		/// source file, then the output file.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cMergeComment([MarshalAs(UnmanagedType.LPStr)] string Comment, [MarshalAs(UnmanagedType.LPStr)] string JPEGFile, [MarshalAs(UnmanagedType.LPStr)] string OutputFile);

		/// <summary>
		/// Prints straight from a file name with no session, sending the output to an IntPtr device
		/// context. Errors come back through the ErrorMessage BSTR.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cPrintImageFile([MarshalAs(UnmanagedType.LPStr)] string FileName, IntPtr hDC, Int32 Left, Int32 Top, Int32 Right, Int32 Bottom, uint Interpolate, uint MinimizeTransfer, uint StrictJPEGCompliance, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage);

		/// <summary>
		/// Reads InputFile and writes OutputFile without a session. The three switches are 32-bit
		/// integers, and errors arrive through the ErrorMessage BSTR.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cRotateImageFileEx([MarshalAs(UnmanagedType.LPStr)] string InputFile, [MarshalAs(UnmanagedType.LPStr)] string OutputFile, RotateType RotateOp, uint AllowCropping, uint UseOrientation, uint NormalizeOrientation, [MarshalAs(UnmanagedType.BStr)] out string ErrorMessage);

		/// <summary>
		/// Returns a uint result without any session. VerifyContents and StrictJPEGCompliance are
		/// passed as 32-bit switches.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cIsSupportedImageFile([MarshalAs(UnmanagedType.LPStr)] string FileName, uint StrictJPEGCompliance, uint VerifyContents);

		// Functions from PolyImageEXIF.cpp

		[DllImport(dllName)]
		public static extern uint cNewEXIF();

		/// <summary>
		/// Releases a handle produced by cNewEXIF. Like session numbers, these handles are plain
		/// uints, so the caller must track which ones are still live.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cDestroyEXIF(uint pEXIF);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetThumbnail(uint pEXIF);

		/// <summary>
		/// Returns the value directly as an Int32, with no separate status.
		/// </summary>
		[DllImport(dllName)]
		public static extern Int32 cEXIF_GetJPEGBlockSize(uint pEXIF);

		/// <summary>
		/// Getters in this block return a uint status and deliver their value through an out
		/// parameter. For a string setter such as cEXIF_PutImageDescription, the marshaler builds a
		/// temporary BSTR from newVal and frees it after the call.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetImageDescription(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutImageDescription(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetMakerNoteOffset(uint pEXIF, out Int32 pVal);

		/// <summary>
		/// Binary tags such as the maker note come back as byte arrays through SafeArrayMarshaler.
		/// Their setters take the bytes as a pointer plus an explicit Length.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetMakerNote(uint pEXIF, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] pVal);

		/// <summary>
		/// Length is passed separately because the LPArray marshaling of Dta carries only the
		/// address. The same holds for every Put with a Dta and Length pair in this class.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_PutMakerNote(uint pEXIF, [MarshalAs(UnmanagedType.LPArray)] byte[] Dta, uint Length);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetColorSpace(uint pEXIF, out Int32 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutColorSpace(uint pEXIF, Int32 newVal);

		/// <summary>
		/// The EXIF version travels as a string in both directions, not as numbers.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetEXIF_Version(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutEXIF_Version(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetPixelXDimension(uint pEXIF, out Int32 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutPixelXDimension(uint pEXIF, Int32 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetPixelYDimension(uint pEXIF, out Int32 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutPixelYDimension(uint pEXIF, Int32 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetComponentConfiguration(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutComponentConfiguration(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetCompressedBitsPerPixel(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutCompressedBitsPerPixel(uint pEXIF, double newVal);

		/// <summary>
		/// The user comment is exchanged as raw bytes rather than a string, so no text conversion
		/// happens during marshaling. Any encoding the bytes carry is left to the caller.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetUserComment(uint pEXIF, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutUserComment(uint pEXIF, [MarshalAs(UnmanagedType.LPArray)] byte[] Dta, uint Length);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetRelatedSoundFile(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutRelatedSoundFile(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// This date and the other EXIF date fields cross as plain BSTR text. The marshaler
		/// performs no date parsing in either direction.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetDateTimeOriginal(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutDateTimeOriginal(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetDateTimeDigitized(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutDateTimeDigitized(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetDateTime(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutDateTime(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubsecTime(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSubsecTime(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubsecTimeOriginal(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSubsecTimeOriginal(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubsecTimeDigitized(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSubsecTimeDigitized(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// Rational tags such as exposure time cross as doubles in both directions, so callers see
		/// decimal values, not numerator and denominator pairs.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetExposureTime(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutExposureTime(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetShutterSpeed(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutShutterSpeed(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetApertureValue(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutApertureValue(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetBrightnessValue(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutBrightnessValue(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetExposureBiasValue(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutExposureBiasValue(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetMaxApertureValue(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutMaxApertureValue(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubjectDistance(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSubjectDistance(uint pEXIF, double newVal);

		/// <summary>
		/// Enumerated tags such as the metering mode cross as Int16 codes with no enum type, so
		/// callers compare raw numbers.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetMeteringMode(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutMeteringMode(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetLightSource(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutLightSource(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetFlash(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutFlash(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetFocalLength(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutFocalLength(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetFNumber(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutFNumber(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetExposureProgram(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutExposureProgram(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSpectralSensitivity(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSpectralSensitivity(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetISOSpeed(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutISOSpeed(uint pEXIF, Int16 newVal);

		/// <summary>
		/// The OECF data is opaque bytes, read and written with the same byte array and Length
		/// pattern as the maker note.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetOECF(uint pEXIF, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutOECF(uint pEXIF, [MarshalAs(UnmanagedType.LPArray)] byte[] Dta, uint Length);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetFlashEnergy(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutFlashEnergy(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSpatialFrequencyResponse(uint pEXIF, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSpatialFrequencyResponse(uint pEXIF, [MarshalAs(UnmanagedType.LPArray)] byte[] Dta, uint Length);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetFocalPlaneXResolution(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutFocalPlaneXResolution(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetFocalPlaneYResolution(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutFocalPlaneYResolution(uint pEXIF, double newVal);

		/// <summary>
		/// Subject locations are Int32, while the subject-area fields further down use Int16.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubjectXLocation(uint pEXIF, out Int32 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSubjectXLocation(uint pEXIF, Int32 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubjectYLocation(uint pEXIF, out Int32 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSubjectYLocation(uint pEXIF, Int32 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetExposureIndex(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutExposureIndex(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSensingMethod(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSensingMethod(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetFileSource(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutFileSource(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSceneType(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSceneType(uint pEXIF, Int16 newVal);

		/// <summary>
		/// The CFA pattern is raw bytes, handled with the same byte array and Length pattern as the
		/// other binary tags.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetCFAPattern(uint pEXIF, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutCFAPattern(uint pEXIF, [MarshalAs(UnmanagedType.LPArray)] byte[] Dta, uint Length);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetCopyrightNotice(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutCopyrightNotice(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetArtist(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutArtist(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetMake(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutMake(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetModel(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutModel(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// The orientation code is an Int16 in both directions.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetOrientation(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutOrientation(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetXResolution(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutXResolution(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetYResolution(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutYResolution(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetResolutionUnits(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutResolutionUnits(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSoftware(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSoftware(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// The byte-order flag is a 32-bit integer in both directions.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetBigEndian(uint pEXIF, out uint pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutBigEndian(uint pEXIF, uint newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetFocalPlaneResolutionUnit(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutFocalPlaneResolutionUnit(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubjectDistanceMax(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSubjectDistanceMax(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetCustomRendered(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutCustomRendered(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetExposureMode(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutExposureMode(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetWhiteBalance(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutWhiteBalance(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetDigitalZoomRatio(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutDigitalZoomRatio(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetFocalLengthIn35mmFilm(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutFocalLengthIn35mmFilm(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSceneCaptureType(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSceneCaptureType(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGainControl(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGainControl(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetContrast(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutContrast(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSaturation(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSaturation(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSharpness(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSharpness(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetDeviceSettingDescription(uint pEXIF, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutDeviceSettingDescription(uint pEXIF, [MarshalAs(UnmanagedType.LPArray)] byte[] Dta, uint Length);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubjectDistanceRange(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSubjectDistanceRange(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetImageUniqueID(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutImageUniqueID(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// Five separate getters read the subject area: X, Y, diameter, width and height. It is
		/// written through three forms instead: a point, a circle, or a rectangle.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubjectAreaX(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubjectAreaY(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubjectAreaDiameter(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubjectAreaWidth(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetSubjectAreaHeight(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSubjectAreaCoords(uint pEXIF, Int16 X, Int16 Y);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutSubjectAreaCircle(uint pEXIF, Int16 X, Int16 Y, Int16 Diameter);

		/// <summary>
		/// The rectangle form gives a center point plus a width and height, not corner coordinates.
		/// For example, a 100 by 40 area at the top left corner of the image would be CenterX 50,
		/// CenterY 20, Width 100, Height 40.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_PutSubjectAreaRect(uint pEXIF, Int16 CenterX, Int16 CenterY, Int16 Width, Int16 Height);

		/// <summary>
		/// The white point is given as one X and Y pair of doubles.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetWhitePoint(uint pEXIF, out double X, out double Y);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutWhitePoint(uint pEXIF, double X, double Y);

		/// <summary>
		/// The six values come as pairs in red, green, blue order, each pair giving X then Y.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetPrimaryChromaticities(uint pEXIF, out double RedX, out double RedY, out double GreenX, out double GreenY, out double BlueX, out double BlueY);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutPrimaryChromaticities(uint pEXIF, double RedX, double RedY, double GreenX, double GreenY, double BlueX, double BlueY);

		/// <summary>
		/// Three doubles, C1 to C3, are passed in one call in each direction.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetYCbCrCoefficients(uint pEXIF, out double C1, out double C2, out double C3);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutYCbCrCoefficients(uint pEXIF, double C1, double C2, double C3);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetYCbCrPositioning(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutYCbCrPositioning(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGamma(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGamma(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetInteropIndex(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutInteropIndex(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetInteropVersion(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutInteropVersion(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetInteropFileFormat(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutInteropFileFormat(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetInteropWidth(uint pEXIF, out Int32 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutInteropWidth(uint pEXIF, Int32 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetInteropHeight(uint pEXIF, out Int32 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutInteropHeight(uint pEXIF, Int32 newVal);

		/// <summary>
		/// Both separators are passed in as BSTRs and placed between names and items in the
		/// returned text, so the caller chooses the formatting of the combined string.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetAsString(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string NameSeparator, [MarshalAs(UnmanagedType.BStr)] string ItemSeparator, [MarshalAs(UnmanagedType.BStr)] out string AsString);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSVersion(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSVersion(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSLatitudeRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSLatitudeRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// Latitude is split into three doubles, while the hemisphere comes from the separate
		/// GPSLatitudeRef string. For example, 48 degrees 51 minutes 24 seconds is Degrees 48,
		/// Minutes 51, Seconds 24. That equals 48 + 51/60 + 24/3600 = 48.856667 decimal degrees.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSLatitude(uint pEXIF, out double Degrees, out double Minutes, out double Seconds);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSLatitude(uint pEXIF, double Degrees, double Minutes, double Seconds);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSLongitudeRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSLongitudeRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// Longitude follows the same degrees, minutes, seconds split as latitude, with its
		/// direction in GPSLongitudeRef.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSLongitude(uint pEXIF, out double Degrees, out double Minutes, out double Seconds);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSLongitude(uint pEXIF, double Degrees, double Minutes, double Seconds);

		/// <summary>
		/// The altitude reference is an Int16 kept apart from the altitude value. Under the EXIF
		/// standard, 0 means above and 1 means below sea level, which is how a point below sea
		/// level is recorded.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSAltitudeRef(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSAltitudeRef(uint pEXIF, Int16 newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSAltitude(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSAltitude(uint pEXIF, double newVal);

		/// <summary>
		/// The time of day is split into three doubles, so fractional seconds can be carried in
		/// Seconds.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSTimeStamp(uint pEXIF, out double Hours, out double Minutes, out double Seconds);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSTimeStamp(uint pEXIF, double Hours, double Minutes, double Seconds);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSSatellites(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSSatellites(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSStatus(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSStatus(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSMeasureMode(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSMeasureMode(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// DOP is a single double in both directions.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSDOP(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSDOP(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSSpeedRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSSpeedRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSSpeed(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSSpeed(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSTrackRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSTrackRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSTrack(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSTrack(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSImgDirectionRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSImgDirectionRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSImgDirection(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSImgDirection(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSMapDatum(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSMapDatum(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSDestLatitudeRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSDestLatitudeRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSDestLatitude(uint pEXIF, out double Degrees, out double Minutes, out double Seconds);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSDestLatitude(uint pEXIF, double Degrees, double Minutes, double Seconds);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSDestLongitudeRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSDestLongitudeRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSDestLongitude(uint pEXIF, out double Degrees, out double Minutes, out double Seconds);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSDestLongitude(uint pEXIF, double Degrees, double Minutes, double Seconds);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSDestBearingRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSDestBearingRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSDestBearing(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSDestBearing(uint pEXIF, double newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSDestDistanceRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSDestDistanceRef(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSDestDistance(uint pEXIF, out double pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSDestDistance(uint pEXIF, double newVal);

		/// <summary>
		/// The processing method is exchanged as raw bytes rather than as a string.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSProcessingMethod(uint pEXIF, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSProcessingMethod(uint pEXIF, [MarshalAs(UnmanagedType.LPArray)] byte[] Dta, uint Length);

		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSAreaInformation(uint pEXIF, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SafeArrayMarshaler), MarshalCookie = "byte")] out byte[] pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSAreaInformation(uint pEXIF, [MarshalAs(UnmanagedType.LPArray)] byte[] Dta, uint Length);

		/// <summary>
		/// The GPS date stamp is plain BSTR text, separate from the three-double time stamp.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSDateStamp(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSDateStamp(uint pEXIF, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// The differential flag is an Int16 code.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cEXIF_GetGPSDifferential(uint pEXIF, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cEXIF_PutGPSDifferential(uint pEXIF, Int16 newVal);

		// Functions from PolyImageIPTC.cpp
		[DllImport(dllName)]
		public static extern uint cNewIPTC();

		/// <summary>
		/// Releases a handle from cNewIPTC. These are uint values, so the caller tracks which ones
		/// are still live.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cDestroyIPTC(uint pIPTC);

		/// <summary>
		/// Reading by Index gives back both the record number and its value. Writing through
		/// cIPTC_PutExtendedRecord takes a record number instead of an index.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cIPTC_GetExtendedRecord(uint pIPTC, Int16 Index, out Int16 RecordNumber,
										          [MarshalAs(UnmanagedType.BStr)] out string RecordValue);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutExtendedRecord(uint pIPTC, Int16 RecordNumber, [MarshalAs(UnmanagedType.BStr)] string RecordValue);

		/// <summary>
		/// The count comes back as an Int16 out. Reading it first tells the caller how many Index
		/// values to ask cIPTC_GetExtendedRecord for.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cIPTC_GetExtendedRecord_Count(uint pIPTC, out Int16 pVal);

		/// <summary>
		/// A write-only setting: there is no matching getter, and the value is a 32-bit switch.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cIPTC_PutWriteLongTIFF(uint pIPTC, uint newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetObjectType(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutObjectType(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// Repeatable fields use three calls: a getter and a setter with an Int16 Index, plus a
		/// _Count getter. Read the count before looping over indexes.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cIPTC_GetObjectAttribute(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutObjectAttribute(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetObjectAttribute_Count(uint pIPTC, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetObjectName(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutObjectName(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetEditStatus(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutEditStatus(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetEditorialUpdate(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutEditorialUpdate(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetUrgency(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutUrgency(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// Subject references follow the same Index and _Count pattern as object attributes.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cIPTC_GetSubjectReference(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutSubjectReference(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetSubjectReference_Count(uint pIPTC, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetCategory(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutCategory(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetSupplementalCategory(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutSupplementalCategory(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetSupplementalCategory_Count(uint pIPTC, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetFixtureIdentifier(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutFixtureIdentifier(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// Keywords use the Index and _Count pattern. A caller wanting every keyword reads
		/// cIPTC_GetKeyword_Count, then requests each index within that count.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cIPTC_GetKeyword(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutKeyword(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetKeyword_Count(uint pIPTC, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetLocationCode(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutLocationCode(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetLocationCode_Count(uint pIPTC, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetLocationName(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutLocationName(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetLocationName_Count(uint pIPTC, out Int16 pVal);

		/// <summary>
		/// Dates and times are exchanged as separate BSTR fields in text form, not as combined
		/// date-time values.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cIPTC_GetReleaseDate(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutReleaseDate(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetReleaseTime(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutReleaseTime(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetExpirationDate(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutExpirationDate(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetExpirationTime(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutExpirationTime(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetSpecialInstructions(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutSpecialInstructions(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetActionAdvised(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutActionAdvised(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetReferenceService(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutReferenceService(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetReferenceService_Count(uint pIPTC, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetReferenceDate(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutReferenceDate(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetReferenceDate_Count(uint pIPTC, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetReferenceNumber(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutReferenceNumber(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetReferenceNumber_Count(uint pIPTC, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetDateCreated(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutDateCreated(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetTimeCreated(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutTimeCreated(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetDigitalCreationDate(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutDigitalCreationDate(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetDigitalCreationTime(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutDigitalCreationTime(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetOriginatingProgram(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutOriginatingProgram(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetProgramVersion(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutProgramVersion(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetObjectCycle(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutObjectCycle(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// Bylines are repeatable, using an Int16 Index with a matching _Count getter.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cIPTC_GetByLine(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutByLine(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetByLine_Count(uint pIPTC, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetByLineTitle(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutByLineTitle(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetByLineTitle_Count(uint pIPTC, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetCity(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutCity(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetSubLocation(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutSubLocation(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetProvince_State(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutProvince_State(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetCountry_Primary_LocationCode(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutCountry_Primary_LocationCode(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetCountry_Primary_LocationName(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutCountry_Primary_LocationName(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetOriginalTransmissionReference(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutOriginalTransmissionReference(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetHeadline(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutHeadline(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetCredit(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutCredit(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetSource(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutSource(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetCopyrightNotice(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutCopyrightNotice(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetContact(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutContact(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetContact_Count(uint pIPTC, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetCaption_Abstract(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutCaption_Abstract(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// Writer_Editor is a single string. Writer_Editor2, below, holds the same kind of value as
		/// an indexed list with its own count.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cIPTC_GetWriter_Editor(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutWriter_Editor(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetWriter_Editor2(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutWriter_Editor2(uint pIPTC, Int16 Index, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetWriter_Editor2_Count(uint pIPTC, out Int16 pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetImageType(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutImageType(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetImageOrientation(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutImageOrientation(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_GetLanguageIdentifier(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutLanguageIdentifier(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		/// <summary>
		/// Follows the same separator rules as cEXIF_GetAsString, applied to the IPTC object.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cIPTC_GetAsString(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string NameSeparator, [MarshalAs(UnmanagedType.BStr)] string ItemSeparator, [MarshalAs(UnmanagedType.BStr)] out string AsString);

		/// <summary>
		/// History is a single string field with one getter and one setter.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cIPTC_GetHistory(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] out string pVal);

		[DllImport(dllName)]
		public static extern uint cIPTC_PutHistory(uint pIPTC, [MarshalAs(UnmanagedType.BStr)] string newVal);

		// Functions from PolyImageRaw.cpp

		[DllImport(dllName)]
		public static extern uint cLoadCameraRawW([MarshalAs(UnmanagedType.LPWStr)] string fileName, uint highQuality, [MarshalAs(UnmanagedType.BStr)] out string errorMessage);

		/// <summary>
		/// Returns a raw-object handle as a uint without taking any session. Failures come back
		/// through the errorMessage BSTR, and the callback follows the same lifetime rule as the
		/// other callbacks in this class.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cLoadCameraRawExPW([MarshalAs(UnmanagedType.LPWStr)] string fileName, RawInterpolationMethod method, CallBackDelegate callBack, uint callbackArg, [MarshalAs(UnmanagedType.BStr)] out string errorMessage);

		/// <summary>
		/// Releases a handle from cLoadCameraRawW or cLoadCameraRawExPW. It is a separate release
		/// from cDestroySession.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cDestroyCameraRaw(uint pRaw);

		/// <summary>
		/// The raw object's temperature is a UInt16 in both directions.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt16 cRAW_GetColorTemperature(uint pRaw);

		[DllImport(dllName)]
		public static extern void cRAW_SetColorTemperature(uint pRaw, UInt16 colorTemperature);

		/// <summary>
		/// The box is given as UInt16, so each side can be as large as 65535, unlike the Int16
		/// boxes used by the session loaders.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cRAW_ReduceSize(uint pRaw, UInt16 boxWidth, UInt16 boxHeight);

		/// <summary>
		/// Width and height are returned directly as UInt16, without a status.
		/// </summary>
		[DllImport(dllName)]
		public static extern UInt16 cRAW_GetWidth(uint pRaw);

		[DllImport(dllName)]
		public static extern UInt16 cRAW_GetHeight(uint pRaw);

		/// <summary>
		/// Yb and La are doubles, and the surround is an enum. The getter returns the same three
		/// values through outs.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cRAW_SetCIECAM02Params(uint pRaw, double Yb, double La, CIECAM02_Surround surround);

		[DllImport(dllName)]
		public static extern void cRAW_GetCIECAM02Params(uint pRaw, out double Yb, out double La, out CIECAM02_Surround surround);

		/// <summary>
		/// The position is given row first, then column, which is the reverse of the X, Y order
		/// used by the session pixel calls. edgeLength sets the size of the sampled region.
		/// </summary>
		[DllImport(dllName)]
		public static extern uint cRAW_SetNeutralFromRegion(uint pRaw, uint pixelRow, uint pixelCol, uint edgeLength);

		[DllImport(dllName)]
		public static extern void cRAW_SetAutoWB(uint pRaw);

		/// <summary>
		/// The two discard percentages are bytes, and gamma is a double. The getter below returns
		/// the same three values.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cRAW_SetContrastAdjustLimits(uint pRaw, byte lowDiscardPercentage, byte highDiscardPercentage, double gamma);

		[DllImport(dllName)]
		public static extern void cRAW_GetContrastAdjustLimits(uint pRaw, out byte lowDiscardPercentage, out byte highDiscardPercentage, out double gamma);

		/// <summary>
		/// The destination handle comes first and the source second. Swapping them copies settings
		/// in the wrong direction without any error.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cRAW_CopySettings(uint pDestinationRaw, uint pSourceRaw);

		/// <summary>
		/// Takes both a session and a raw handle, and neither is released by the call. useCameraWB
		/// and copyMetadata are 32-bit switches, and the callback follows the same lifetime rule as
		/// the other callbacks in this class.
		/// </summary>
		[DllImport(dllName)]
		public static extern void cDevelopCameraRaw(uint pSession, uint pRaw, uint useCameraWB, uint copyMetadata, CallBackDelegate callBack, uint callbackArg);
    }
}
