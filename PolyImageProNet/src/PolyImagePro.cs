/*
 * Wraps a native imaging engine that keeps each image in a session identified by an unsigned
 * handle, and forwards load, edit, save, display and metadata calls to PolyImageProDLL with that
 * handle. An instance owns its session from construction until Dispose or the finalizer destroys
 * it, and copyFrom can replace it with a duplicate of another instance's session. Native progress
 * reports and undo-stack notifications arrive through two delegates stored in fields and are
 * raised again as .NET events. The wrapper itself raises LoadComplete after load calls,
 * ImageChanged after successful edits, and OpRectangleChanged whenever the operation rectangle is
 * set. getDrawingBitmap turns the session's pixel buffer into a GDI+ Bitmap by way of
 * getImageInfo, getPixelFormat, rasterLength and getColorPalette.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PolyImageProNet
{
  /// <summary>
  /// Implements IDisposable because the session is unmanaged. Callers should call Dispose and not
  /// rely on the finalizer, which runs at a time the garbage collector chooses.
  /// </summary>
  public class PolyImagePro : System.IDisposable
  {
    public delegate void ImageChangedEvent();
    public delegate void LoadCompleteEvent(bool success);
    public delegate void OpRectangleEvent(Rectangle opRectangle);
    public delegate void ProgressEvent(short percentComplete);
    public delegate void PushStackEvent(bool isUndoPush);

    /// <summary>
    /// Handle of the engine session, where zero means no session. Dispose relies on that to skip a
    /// second destroy, and putImageComments relies on it to create a fresh session.
    /// </summary>
    uint m_Session = 0;
		/// <summary>
		/// Backing delegates for the five events, null while nothing is subscribed. The private
		/// fire helpers test for null before invoking.
		/// </summary>
		ImageChangedEvent m_ImageChangedEvent = null;
		LoadCompleteEvent m_LoadCompleteEvent = null;
		OpRectangleEvent m_OpRectangleChangedEvent = null;
		ProgressEvent m_ProgressEvent = null;
		PushStackEvent m_PushStackEvent = null;

		/// <summary>
		/// Cached copies of engine settings, written by each property setter after it passes the
		/// value to the engine. The getters return these copies, so an instance made by the copy
		/// constructor or copyFrom reports these defaults, for example autoDetectFormat reads true,
		/// until a setter runs on it.
		/// </summary>
		bool m_AutoDetectFormat = true;
		bool m_AutoRotate = false;
		short m_EdgeFeatherValue = 0;
		bool m_InverseSelect = false;
		ushort m_RawColorTemperature = 0;
		bool m_SaveICCProfileEnabled = false;
		bool m_FastThumbnails = false;
		bool m_UseNEFSDKThumbs = false;
		bool m_WriteBigEndianTIFF = false;

		/// <summary>
		/// These delegates are kept in fields so they stay reachable while the engine holds them. A
		/// delegate passed to native code and referenced nowhere else can be collected by the
		/// garbage collector. m_CallBack goes to each long-running call as its progress callback,
		/// and m_PushUndoRedoCallback is registered once for every session this instance takes.
		/// </summary>
		CallBackDelegate m_CallBack;
		PushUndoRedoDelegate m_PushUndoRedoCallback = null;

		/// <summary>
		/// The accessors are Synchronized, so add and remove lock on this instance and concurrent
		/// subscriptions do not lose handlers. Raising an event through the fire helpers takes no
		/// lock.
		/// </summary>
		public event ImageChangedEvent ImageChanged
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { m_ImageChangedEvent += value; }
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { m_ImageChangedEvent -= value; }
		}
		
		/// <summary>
		/// LoadComplete is raised with the call's result after each file, data, bitmap, DIB, raw
		/// and thumbnail load, on failure as well as success. copyFrom and newImage raise it with
		/// true.
		/// </summary>
		public event LoadCompleteEvent LoadComplete
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { m_LoadCompleteEvent += value; }
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { m_LoadCompleteEvent -= value; }
		}

		/// <summary>
		/// OpRectangleChanged is raised by setOpRectangle, and through clearOpRect after a
		/// successful crop, resize or rotation. It carries the rectangle as passed, even when the
		/// engine rejected it.
		/// </summary>
		public event OpRectangleEvent OpRectangleChanged
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { m_OpRectangleChangedEvent += value; }
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { m_OpRectangleChangedEvent -= value; }
		}

		/// <summary>
		/// OperationProgress carries the percentage the engine reports through callBack during
		/// loads, saves, radial distortion and camera-raw development.
		/// </summary>
		public event ProgressEvent OperationProgress
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { m_ProgressEvent += value; }
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { m_ProgressEvent -= value; }
		}

		/// <summary>
		/// PushUndoRedoEvent forwards the engine's undo/redo push notifications, with true meaning
		/// an undo push.
		/// </summary>
		public event PushStackEvent PushUndoRedoEvent
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { m_PushStackEvent += value; }
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { m_PushStackEvent -= value; }
		}

		/// <summary>
		/// Order matters here. The session must exist before SetLicenseKey and the registration use
		/// m_Session, and both delegate fields are filled before registration so the engine
		/// receives a delegate that stays reachable.
		/// </summary>
		public PolyImagePro()
		{
			m_Session = PolyImageProDLL.cNewSession();
			m_CallBack= new CallBackDelegate(callBack);
			m_PushUndoRedoCallback = new PushUndoRedoDelegate(pushUndoRedoCallback);
			SetLicenseKey(); 
			PolyImageProDLL.cRegisterPushUndoRedoCallback(m_Session, m_PushUndoRedoCallback, 0);
		}

    /// <summary>
    /// Takes a session duplicated from other's instead of a new empty one. If cDupSession returns
    /// 0, the SetLicenseKey call reaches putImageComments, which then creates a new session in its
    /// place.
    /// </summary>
    public PolyImagePro(PolyImagePro other)
    {
      m_Session = PolyImageProDLL.cDupSession(other.m_Session);
		  m_CallBack = new CallBackDelegate(callBack);
		  m_PushUndoRedoCallback = new PushUndoRedoDelegate(pushUndoRedoCallback);
		  SetLicenseKey(); 
      PolyImageProDLL.cRegisterPushUndoRedoCallback(m_Session, m_PushUndoRedoCallback, 0);
    }

		/// <summary>
		/// Adopts a session handle created elsewhere. This instance then owns it and destroys it on
		/// Dispose, so it should not be destroyed separately.
		/// </summary>
		internal PolyImagePro(uint pSession)
		{
			m_Session = pSession;
			m_CallBack = new CallBackDelegate(callBack);
			m_PushUndoRedoCallback = new PushUndoRedoDelegate(pushUndoRedoCallback);
			SetLicenseKey(); 
			PolyImageProDLL.cRegisterPushUndoRedoCallback(m_Session, m_PushUndoRedoCallback, 0);
		}

		/// <summary>
		/// Sends a fixed string to the engine through putImageComments. Each constructor calls this
		/// before registering the undo/redo callback, and the zero-session check in
		/// putImageComments means a zero handle from cNewSession or cDupSession is followed by
		/// another cNewSession call.
		/// </summary>
		public void SetLicenseKey()
		{
      putImageComments(

        "LICENSE_KEY_PLACEHOLDER");
		}

		/// <summary>
		/// Takes no session handle. A zero native result becomes false, and extensions holds
		/// whatever the engine wrote.
		/// </summary>
		public bool GetSupportedFileExtensions(out string extensions)
		{
			return (PolyImageProDLL.cGetSupportedFileExtensions(out extensions) != 0);
		}


		/* creators/destructors */

		~PolyImagePro()
		{
			// The finalizer path passes false. Dispose(bool) destroys the session either way,
			// because there are no managed members it would need to skip.
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			// After an explicit dispose the finalizer has nothing left to do. The zero check in
			// Dispose(bool) would also make a later finalizer run do nothing.
			System.GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Checking for zero and then clearing the handle makes repeated Dispose calls, or
			// Dispose followed by the finalizer, destroy the session only once. Methods called
			// afterwards pass handle 0 to the engine.
			if(m_Session != 0)
			{
				PolyImageProDLL.cDestroySession(m_Session);
				m_Session = 0;
			}
		}

		/// <summary>
		/// Target of m_CallBack. arg receives the trailing 0 that every native call here is given,
		/// and it is not used.
		/// </summary>
		private void callBack(uint arg, short percentComplete)
		{
			if(m_ProgressEvent != null)
				m_ProgressEvent(percentComplete);
		}

		/// <summary>
		/// The engine reports the push kind as an unsigned flag, and any non-zero value becomes
		/// true.
		/// </summary>
		private void pushUndoRedoCallback(uint arg, uint isPushUndo)
		{
			if(m_PushStackEvent != null)
				m_PushStackEvent((isPushUndo != 0));
		}

		public void enableAutoUndoRedo(bool enable)
		{
			// BoolConverter.convertBool turns the managed bool into the value the native call
			// takes, as it does for every bool parameter in this class.
			PolyImageProDLL.cEnableAutoUndoRedo(m_Session, BoolConverter.convertBool(enable));
		}

		public bool popUndo()
		{
			// ImageChanged fires only when the engine reports success, so a failed pop leaves
			// subscribers untouched.
			bool success = (PolyImageProDLL.cPopUndo(m_Session) != 0);
      if(success)
        fireImageChangedEvent();
      return success;
		}

		public bool popRedo()
		{
 			bool success = (PolyImageProDLL.cPopRedo(m_Session) != 0);
      if(success)
        fireImageChangedEvent();
      return success;
		}

		public bool peekUndo()
		{
 			// Like popUndo, this raises ImageChanged on success, so displays refresh after a peek
 			// as well.
 			bool success = (PolyImageProDLL.cPeekUndo(m_Session) != 0);
      if(success)
        fireImageChangedEvent();
      return success;
		}

		public void pushUndo()
		{
			// pushUndo and pushRedo read no native result and raise no event, so a failed push is
			// not reported here.
			PolyImageProDLL.cPushUndo(m_Session);
		}

		public void pushRedo()
		{
			PolyImageProDLL.cPushRedo(m_Session);
		}

		public void setUndoRedoLimit(uint limit)
		{
			PolyImageProDLL.cSetUndoRedoLimit(m_Session, limit);
		}

		public short undoStackDepth()
		{
			// The depths come back as short and the sizes as uint, straight from the engine and
			// with no caching.
			return PolyImageProDLL.cUndoStackDepth(m_Session);
		}

		public uint undoDataSize()
		{
			return PolyImageProDLL.cUndoDataSize(m_Session);
		}

		public short redoStackDepth()
		{
			return PolyImageProDLL.cRedoStackDepth(m_Session);
		}

		public uint redoDataSize()
		{
			return PolyImageProDLL.cRedoDataSize(m_Session);
		}


		public void trimRedo()
		{
			// The trim and purge calls return nothing and raise no event. What each one removes is
			// decided by the engine.
			PolyImageProDLL.cTrimRedo(m_Session);
		}

		public void trimUndo()
		{
			PolyImageProDLL.cTrimUndo(m_Session);
		}

		public void purgeRedo()
		{
			PolyImageProDLL.cPurgeRedo(m_Session);
		}
		public void purgeUndo()
		{
			PolyImageProDLL.cPurgeUndo(m_Session);
		}



		public bool drawImage(IntPtr hDC, Rectangle bounds, Color backColor, bool autoScale,
													double scale, double expansionLimit, ResampleType resampleMode, double displayGamma,
													bool showTransparencies, bool centerImage, Point origin, out Point resultOffset,
													out double resultScale, bool doTransitionEffect, TransitionEffectType effect, 
													int effectSpeed, bool dissolve, bool fullyErase)
		{
			// RECT takes right and bottom edges, not width and height. bounds (10, 20, 100, 50)
			// gives left 10, top 20, right 110 and bottom 70.
			RECT r = new RECT();
			r.left = bounds.Left;
			r.right = bounds.Right;
			r.top = bounds.Top;
			r.bottom = bounds.Bottom;

			POINT o = new POINT();
			o.x = origin.X;
			o.y = origin.Y;

			int outX, outY;
			// Colours are packed by RGB, and effectSpeed is cast to ushort, which keeps only its
			// low 16 bits, so -1 becomes 65535. resultScale is written by the native call
			// directly.
			bool success =  (PolyImageProDLL.cDrawImageEx(m_Session, hDC, ref r, RGB(backColor),
																										BoolConverter.convertBool(autoScale), scale, expansionLimit,
																										resampleMode, displayGamma, BoolConverter.convertBool(showTransparencies),
																										BoolConverter.convertBool(centerImage), 
																										o, out outX, out outY, out resultScale,
																										BoolConverter.convertBool(doTransitionEffect), 
																										effect, (ushort)effectSpeed,
																										BoolConverter.convertBool(dissolve), BoolConverter.convertBool(fullyErase)) != 0);
			// resultOffset is built from whatever the engine wrote to outX and outY, even when the
			// call failed.
			resultOffset = new Point(outX, outY);
			return success;
		}

		public void deleteDisplayInfo()
		{
			PolyImageProDLL.cDeleteDisplayInfo(m_Session);
		}

		public void setAutoDisplayICCProfile(string fileName)
		{
			// ImageChanged fires without checking anything, because the native call's result is
			// not read.
			PolyImageProDLL.cSetAutoICCProfile(m_Session, fileName);
			fireImageChangedEvent();
		}
		
		public void getVersion(out short major, out short minor)
		{
			PolyImageProDLL.cGetVersion(out major,  out minor);
		}

		public string lastErrorMessage
		{
			get
			{
				// Read from the engine each time the property is read, for this session only.
				string msg;
        PolyImageProDLL.cGetLastErrorMessage(m_Session, out msg);
				return msg;
			}
		}

		public bool setOpRectangle(Rectangle rect)
		{
			// The engine receives left, top, right and bottom edges together with the cached
			// m_EdgeFeatherValue. The feather used is therefore the last value given to
			// edgeFeatherValue.
			bool success = (PolyImageProDLL.cSetOpRectangle(m_Session, rect.Left, rect.Top,
							rect.Right, rect.Bottom, m_EdgeFeatherValue) != 0);
			// Raised whatever success is, so listeners see the requested rectangle even when the
			// engine refused it.
			fireOpRectChangedEvent(rect);
			return success;
		}

		public bool saveICCProfileEnabled
		{
			set
			{
				// The engine is told first and the cache is written second, so if the native call
				// throws, the getter keeps reporting the previous value. The other cached setters
				// below follow the same order.
				PolyImageProDLL.cSaveICCProfileEnabled(m_Session, BoolConverter.convertBool(value));
				m_SaveICCProfileEnabled = value;
			}
			get
			{
				return m_SaveICCProfileEnabled;
			}
		}

		public bool fastScaleThumbnails
		{
			set 
			{
				PolyImageProDLL.cSetFastScaleThumbnails(m_Session, BoolConverter.convertBool(value));
				m_FastThumbnails = value;
			}
			get
			{
				return m_FastThumbnails;
			}
		}

		public bool useNEFSDKThumbnails
		{
			set 
			{
				PolyImageProDLL.cUseNEFSDKThumbnails(m_Session, BoolConverter.convertBool(value));
				m_UseNEFSDKThumbs = value;
			}
			get
			{
				return m_UseNEFSDKThumbs;
			}
		}

		public bool useNikonSDK
		{
			set
			{
				// Write-only and takes no session handle, unlike the settings around it. Nothing
				// is cached, so there is no getter.
				PolyImageProDLL.cUseNikonSDK(BoolConverter.convertBool(value));
			}
		}

		public ushort rawColorTemperature
		{
			set
			{
				PolyImageProDLL.cSetRawColorTemperature(m_Session, value);
				m_RawColorTemperature = value;
			}
			get
			{
				return m_RawColorTemperature;
			}
		}

		public RawInterpolationMethod rawInterpolation
		{
			set
			{
				// rawInterpolation and useCIECAM02 are write-only and keep no cached value, so
				// their current setting cannot be read back through this class.
				PolyImageProDLL.cSetRawInterpolationMethod(m_Session, value);
			}
		}

		public bool useCIECAM02
		{
			set
			{
				PolyImageProDLL.cUseCIECAM02(m_Session, BoolConverter.convertBool(value));
			}
		}

		public bool writeBigEndianTIFF
		{
			set
			{
				PolyImageProDLL.cSetWriteBigEndianTIFF(m_Session, BoolConverter.convertBool(value));
				m_WriteBigEndianTIFF = value;
			}
			get
			{
				return m_WriteBigEndianTIFF;
			}
		}

		public bool autoDetectFormat
		{
			set
			{
				PolyImageProDLL.cSetAutodetectFormat(m_Session, BoolConverter.convertBool(value));
				m_AutoDetectFormat = value;
			}
			get
			{
				return m_AutoDetectFormat;
			}
		}

		public bool autoRotate
		{
			set
			{
				PolyImageProDLL.cSetAutoRotate(m_Session, BoolConverter.convertBool(value));
				m_AutoRotate = value;
			}
			get
			{
				return m_AutoRotate;
			}
		}

		public EXIF_ObjectInfo EXIF_Info
		{
			get
			{
				uint handle;
				// When the engine reports no EXIF data the getter returns null. A returned object
				// wraps the native handle the engine supplied.
				if(PolyImageProDLL.cGetImageEXIF_Info(m_Session, out handle) != 0)
				{
					return new EXIF_ObjectInfo(handle);
				}
				else
				{
					return null;
				}
			}
			set
			{
				// Reads value.handle, so assigning null throws NullReferenceException before the
				// engine is called.
				PolyImageProDLL.cPutImageEXIF_Info(m_Session, value.handle);
			}
		}

		public ushort imageColorTemperature
		{
			get
			{
				// Read from the engine on every access, unlike rawColorTemperature, which returns
				// the value last set through this wrapper.
				return PolyImageProDLL.cGetImageColorTemperature(m_Session);
			}
		}


		public IPTC_ObjectInfo IPTC_Info
		{
			get
			{
				uint handle;
				if(PolyImageProDLL.cGetImageIPTC_Info(m_Session, out handle) != 0)
				{
					return new IPTC_ObjectInfo(handle);
				}
				else
				{
					// Unlike EXIF_Info, a missing IPTC block raises NoIPTCDataException instead of
					// returning null, so callers need a try block here.
					throw new NoIPTCDataException();
				}
			}
			set
			{
				PolyImageProDLL.cPutImageIPTC_Info(m_Session, value.handle);
			}
		}

		public short edgeFeatherValue
		{
			get
			{
				return m_EdgeFeatherValue;
			}
			set
			{
				// Besides reaching the engine here, the cached value is resent with every
				// setOpRectangle call.
				PolyImageProDLL.cSetEdgeFeatherValue(m_Session, value);
				m_EdgeFeatherValue = value;
			}
		}

		public bool inverseSelect
		{
			get
			{
				return m_InverseSelect;
			}
			set
			{
				PolyImageProDLL.cSetInverseSelect(m_Session, BoolConverter.convertBool(value));
				m_InverseSelect = value;
			}
		}

		public void setJPEGChromaSubsampling(byte Y_HorizFactor, byte Y_VertFactor, byte Cb_HorizFactor, byte Cb_VertFactor,
			byte Cr_HorizFactor, byte Cr_VertFactor)
		{
			// The six sampling factors pass through unchanged. Any validation is left to the
			// engine.
			PolyImageProDLL.cSetJPEGChromaSubsampling(m_Session, Y_HorizFactor, Y_VertFactor, Cb_HorizFactor,  Cb_VertFactor,
				Cr_HorizFactor, Cr_VertFactor);
		}

		public void setCanonCRWParams(bool useSDK, bool linearMode, bool useCameraDefaults, short contrast,
			short colorDepth, short enhance, short lightSource, bool suppressNoiseFilter)
		{
			// Each bool goes through BoolConverter.convertBool. The short values pass unchanged,
			// and no result is read.
			PolyImageProDLL.cSetCanonCRWParams(m_Session, BoolConverter.convertBool(useSDK), BoolConverter.convertBool(linearMode), BoolConverter.convertBool(useCameraDefaults),
				contrast, colorDepth, enhance, lightSource, BoolConverter.convertBool(suppressNoiseFilter));
		}

		public void setGeneralRawParams(bool applyColorBalance, bool applyGamma)
		{
			PolyImageProDLL.cSetGeneralRawParams(m_Session, BoolConverter.convertBool(applyColorBalance), BoolConverter.convertBool(applyGamma));
		}

		public void setProcessingGamma(double gamma)
		{
			// Takes no session handle, unlike setImageGamma just below, which applies to this
			// session.
			PolyImageProDLL.cSetProcessingGamma(gamma);
		}

		public void setImageGamma(double gamma)
		{
			PolyImageProDLL.cSetImageGamma(m_Session, gamma);
		}

		public void setJPEGParams(short saveQuality, double JPEG2000SaveRate, bool bestAccuracy, bool strictJPEGCompliance)
		{

			PolyImageProDLL.cSetJPEGParams(m_Session, saveQuality, JPEG2000SaveRate, BoolConverter.convertBool(bestAccuracy), BoolConverter.convertBool(strictJPEGCompliance));
		}

		public void setKodakPDCParams(string profileFolderPath, short lightSource,
							bool portrait, bool colorAccuracy, bool useDefaultGain, double exposureGain)
		{
			PolyImageProDLL.cSetKodakPDCParams(m_Session, profileFolderPath, lightSource,
													BoolConverter.convertBool(portrait), BoolConverter.convertBool(colorAccuracy), BoolConverter.convertBool(useDefaultGain),
													exposureGain);
		}

		public void setPSDParams(bool useCompositeImage)
		{
			PolyImageProDLL.cSetPSDParams(m_Session, BoolConverter.convertBool(useCompositeImage));
		}

		public void set16BitComponentOptions(bool load16BitPrecision, bool save16BitPrecision)
		{
			PolyImageProDLL.cSet16BitComponentOptions(m_Session, BoolConverter.convertBool(load16BitPrecision), BoolConverter.convertBool(save16BitPrecision));
		}


		/* clipboard functions */

		public bool copyToClipboard(bool includeAlpha)
		{
			// Reading the clipboard image back is done by pasteFromClipboard, which also notifies
			// listeners.
			return (PolyImageProDLL.cCopyToClipboard(m_Session, BoolConverter.convertBool(includeAlpha)) != 0);
		}

		public bool pasteFromClipboard(bool preferMetafile, bool includeAlpha)
		{
			// A paste changes the image, so it raises ImageChanged on success and not
			// LoadComplete, unlike the load methods.
			bool success =  (PolyImageProDLL.cPasteFromClipboard(m_Session, BoolConverter.convertBool(preferMetafile), BoolConverter.convertBool(includeAlpha)) != 0);
			if(success)
			{
				fireImageChangedEvent();
				return success;
			}
			else
				return false;
		}

		public bool loadDrawingBitmap(Bitmap bm)
		{
			bool success = false;

			// The Bitmap is encoded as PNG into memory and handed to the engine as a PNG file
			// image. The caller's Bitmap is only read and stays owned by the caller.
			MemoryStream stream = new MemoryStream();
			try
			{
				bm.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				// loadStream sizes its buffer from the current Position, so the stream is rewound
				// after Save or nothing would be read.
				stream.Seek(0, System.IO.SeekOrigin.Begin);
				success = loadStream(stream, "png");
			}
			finally
			{
				// Closing in finally frees the buffer even when Save or the load throws.
				stream.Close();
			}
			return success;
		}

		public bool loadStream(System.IO.Stream st, string fileType)
		{
			// The buffer is sized to the rest of the stream, so the stream must support Length, and
			// it is read until full, since one read may return fewer bytes.
			byte[] data =  new byte[st.Length - st.Position];
			int read = 0, n;
			while(read < data.Length && (n = st.Read(data, read, data.Length - read)) > 0)
				read += n;

			// Loads page 0 with a 0 by 0 box and bilinear resampling, so each call to loadStream
			// goes through loadData and raises LoadComplete there.
			return loadData(data, 0, fileType, 0, 0, ResampleType.Bilinear);
		}


		public bool loadBitmap(IntPtr hBM)
		{
			// As with every load, LoadComplete is raised with the result, including false.
			bool success = (PolyImageProDLL.cLoadBitmap(m_Session, hBM) != 0);
			fireLoadCompleteEvent(success);
			return success;
		}

		public bool loadData(byte[] data, short page, string fileType, long boxWidth, long boxHeight, 
												ResampleType resample)
		{
			// boxWidth and boxHeight are long but go to the engine as short, keeping only their
			// low 16 bits, so 40000 becomes -25536. Null data throws at GetLength before the
			// native call.
			bool success = (PolyImageProDLL.cLoadDataEx(m_Session, data, (uint)data.GetLength(0), page,
											fileType, (short)boxWidth, (short)boxHeight, resample, m_CallBack, 0) != 0);

			fireLoadCompleteEvent(success);
			return success;
		}

		public bool load(string fileName, short page)
		{
			// Progress arrives through m_CallBack and is raised as OperationProgress while the
			// call runs.
			bool success = (PolyImageProDLL.cLoadImageW(m_Session, fileName, page, m_CallBack, 0) != 0);
			fireLoadCompleteEvent(success);
			return success;
		}

		public UInt64 scanLinesSuccessfullyRead
		{
			get
			{
				// Read directly from the engine and not cached.
				return PolyImageProDLL.cGetScanLinesSuccessfullyRead(m_Session);
			}
		}

		public void abortImageLoad()
		{
			// Forwards the request to the engine. No event is raised here.
			PolyImageProDLL.cAbortImageLoad(m_Session);
		}

		public bool loadDIB(byte[] DIBData, bool includeAlpha)
		{
			// The two overloads differ only in taking the DIB as a managed array or as a handle.
			// Both raise LoadComplete with the result.
			bool success = (PolyImageProDLL.cLoadDIBArray(m_Session, DIBData, BoolConverter.convertBool(includeAlpha)) != 0);
			fireLoadCompleteEvent(success);
			return success;
		}
		public bool loadDIB(IntPtr hDIBData, bool includeAlpha)
		{
			bool success = (PolyImageProDLL.cLoadDIBHandle(m_Session, hDIBData, BoolConverter.convertBool(includeAlpha)) != 0);
			fireLoadCompleteEvent(success);
			return success;
		}

		public bool loadImageChannels(byte[] red, byte[] green, byte[] blue, byte[] alpha)
		{
			// The has-alpha flag is true only when the alpha array is non-empty, so pass an empty
			// array for no alpha. A null alpha throws at GetLength. Success raises ImageChanged,
			// not LoadComplete.
			bool success =  (PolyImageProDLL.cLoadImageChannels8(m_Session, red, green, blue, BoolConverter.convertBool(alpha.GetLength(0) > 0), alpha) != 0);
			if(success)
			{
				fireImageChangedEvent();
				return success;
			}
			else
				return false;
		}

		public bool loadImageChannels(UInt16[] red, UInt16[] green, UInt16[] blue, byte[] alpha)
		{
			// Same rules as the 8-bit overload, with 16-bit colour channels and an 8-bit alpha
			// array.
			bool success =  (PolyImageProDLL.cLoadImageChannels16(m_Session, red, green, blue, BoolConverter.convertBool(alpha.GetLength(0) > 0), alpha) != 0);
			if(success)
			{
				fireImageChangedEvent();
				return success;
			}
			else
				return false;
		}

		public bool loadImage16(ushort[] imageData, long width, long height, bool imageIsGray)
		{
			// The length sent is imageData.Length, an element count and not a byte count. Width
			// and height are cast from long to int.
			bool success = (PolyImageProDLL.cLoadImage16(m_Session, imageData, (uint)imageData.Length, 
										(int)width, (int)height, BoolConverter.convertBool(imageIsGray),
										m_CallBack, 0) != 0);
			fireLoadCompleteEvent(success);
			return success;
		}

		public bool loadImage8(byte[] imageData, long width, long height, bool imageIsGray)
		{
			// Same as loadImage16 with byte samples. The gray flag goes through BoolConverter.
			bool success = (PolyImageProDLL.cLoadImage8(m_Session, imageData, (uint)imageData.Length,
										(int)width, (int)height, BoolConverter.convertBool(imageIsGray),
										m_CallBack, 0) != 0);
			fireLoadCompleteEvent(success);
			return success;
		}


		public bool loadRaw(string sName, long width, long height, long imageOffset,
											bool bits16, bool bigEndian, short padByteCount, short channels,
											short redIndex, short greenIndex, short blueIndex,
											bool interleavedChannels)
		{
			// The long arguments are cast to int, which keeps only their low 32 bits. Progress
			// goes through m_CallBack.
			bool success = (PolyImageProDLL.cLoadRawW(m_Session, sName, (int)width, (int)height,
										(int)imageOffset, BoolConverter.convertBool(bits16), BoolConverter.convertBool(bigEndian),
										padByteCount, channels, redIndex, greenIndex, blueIndex,
										BoolConverter.convertBool(interleavedChannels), m_CallBack, 0) != 0);

			fireLoadCompleteEvent(success);
			return success;
		}

		public bool loadThumbnail(string sName, long boxWidth, long boxHeight, ResampleType RMethod)
		{
			// The box sizes are cast to short, as in loadData.
			bool success = (PolyImageProDLL.cLoadThumbnailExW(m_Session, sName, (short)boxWidth,
															(short)boxHeight, RMethod) != 0);
			fireLoadCompleteEvent(success);
			return success;
		}

		public bool loadNextAnimatedGIFPage(Color color)
		{
			// The background colour is set on the session before the next page is loaded. The RECT
			// the engine fills is discarded, and no event is raised.
			PolyImageProDLL.cSetBackgroundColor(m_Session, RGB(color));
			RECT r = new RECT();
			return (PolyImageProDLL.cLoadNextAnimatedGIFPage(m_Session, out r) != 0);
		}


		public bool copyFrom(PolyImagePro PIP)
		{
			// The duplicate is made first, and the old session is destroyed only when duplication
			// returns a non-zero handle. A failed copy therefore leaves this instance as it was.
			uint session = PolyImageProDLL.cDupSession(PIP.m_Session);
			if(session != 0)
			{
				PolyImageProDLL.cDestroySession(m_Session);
				m_Session = session;
				// Registration belongs to a session, so the new session needs the callback
				// registered again.
				PolyImageProDLL.cRegisterPushUndoRedoCallback(m_Session, m_PushUndoRedoCallback, 0);
				fireLoadCompleteEvent(true);
				return true;
			}
			else
				return false;
		}

		public bool swapImage(PolyImagePro PIP)
		{
			// Only this instance raises ImageChanged. Subscribers of PIP are not notified,
			// although its session was passed to the swap.
			bool success = (PolyImageProDLL.cSwapImage(m_Session, PIP.m_Session) != 0);
			if(success)
			{
				fireImageChangedEvent();
				return success;
			}
			else
				return false;
		}

		public void newImage(long width, long height, Color color)
		{
			// The native result is not read, so LoadComplete always reports true.
			PolyImageProDLL.cNewImage(m_Session, (int)width, (int)height, RGB(color));
			fireLoadCompleteEvent(true);
		}


		public bool save(string sName, FormatType format, bool append)
		{
			// Saving raises no event. m_CallBack reports progress during the write.
			return (PolyImageProDLL.cSave(m_Session, sName, format, BoolConverter.convertBool(append),
																		m_CallBack, 0) != 0);
		}

		public bool savePalette(string sName)
		{
			return (PolyImageProDLL.cSavePalette(m_Session, sName) != 0);
		}


		public bool saveRaw(string sName, byte[] headerData, bool save8BitData, bool bigEndian,
										short padByteCount, short redIndex, short greenIndex, short blueIndex, 
										bool interleavedChannels)
		{
			// headerData.Length is sent as the header size, so pass an empty array for no header.
			// Null throws.
			return (PolyImageProDLL.cSaveRaw(m_Session, sName, headerData, (uint)headerData.Length,
								BoolConverter.convertBool(save8BitData), BoolConverter.convertBool(bigEndian), padByteCount,
								redIndex, greenIndex, blueIndex, BoolConverter.convertBool(interleavedChannels),
								m_CallBack, 0) != 0);
		}


		public bool saveToMemory(FormatType format, out byte[] data)
		{
			// On success data holds the encoded bytes the engine produced.
			return (PolyImageProDLL.cSaveToMemory(m_Session, format, out data, m_CallBack, 0) != 0);
		}


		public bool getAlphaMask(out byte[] data)
		{
			return (PolyImageProDLL.cGetAlphaMask(m_Session, out data) != 0);
		}

		public bool biLevelImageIsBlank(byte Sensitivity, byte detectTBMargin, byte detectLRMargin)
		{
			// The three bytes pass through unchanged, and a non-zero native result means the
			// engine judged the image blank.
			return (PolyImageProDLL.cBilevelImageIsBlank(m_Session, Sensitivity, detectTBMargin, detectLRMargin) != 0);
		}

		public bool getDIB(out byte[] DIB)
		{
			// Always passes true for the native call's final flag.
			return (PolyImageProDLL.cGetDIB(m_Session, out DIB, BoolConverter.convertBool(true)) != 0);
		}

		public bool getImage8(out byte[] data)
		{
			return (PolyImageProDLL.cGetImage16(m_Session, out data) != 0);
		}
			
		public bool getImage16(out Int16[] data)
		{
			return (PolyImageProDLL.cGetImage16(m_Session, out data) != 0);
		}
			
		public bool getImageChannels8(out byte[] red, out byte[] green, out byte[] blue, out byte[] alpha)
		{
			return (PolyImageProDLL.cGetImageChannels(m_Session, out red, out green, out blue, out alpha) != 0);
		}

		public bool getImageChannels16(out Int16[] red, out Int16[] green, out Int16[] blue, out byte[] alpha)
		{
			return (PolyImageProDLL.cGetImageChannels(m_Session, out red, out green, out blue, out alpha) != 0);
		}


		public Bitmap getDrawingBitmap()
		{ 
			IntPtr bitsPtr;
			ImageInfo info;
			System.Drawing.Imaging.PixelFormat format;

			// A failed pointer request means no pixel buffer, and the method returns null.
			bool success =  (PolyImageProDLL.cGetBitsPtr(m_Session, out bitsPtr) != 0);

			if(!success)
				return null;

        // The result of getImageInfo is not checked here. An unusable bit depth is caught by
        // getPixelFormat instead.
        getImageInfo(out info);

				// Starting at Undefined lets getPixelFormat signal a depth it does not handle,
				// such as 32 bpp, by leaving the value unchanged.
				format = System.Drawing.Imaging.PixelFormat.Undefined;

				getPixelFormat(ref info, ref format);

				success = (format != System.Drawing.Imaging.PixelFormat.Undefined);

			if(!success)
      {
				return null;
      }


        // On success the caller owns the returned Bitmap and should dispose it.
        return getBitmapFromBitsPtr(bitsPtr, ref info, format);
    }

		/// <summary>
		/// Copies the engine's pixel buffer into a bitmap that GDI+ owns and returns it. A bitmap
		/// left unfinished by a failure is disposed.
		/// </summary>
		private Bitmap getBitmapFromBitsPtr(IntPtr bitsPtr, ref ImageInfo info, System.Drawing.Imaging.PixelFormat format)
		{
			// bm holds the bitmap while it is built, and result receives it only after every step
			// has succeeded.
			Bitmap bm = null;
			Bitmap result = null;

			try
			{

				// The rows are copied through LockBits, the engine's bottom row first, since libgdiplus
				// takes a 24 bpp buffer handed to the Scan0 constructor as 4 bytes a pixel, and neither
				// clones nor flips 1 bpp bitmaps whole. Each row is the 4-byte-aligned length.
				bm = new Bitmap((int)info.width, (int)info.height, format);
				// Locked write-only in the bitmap's own format. data.Stride is GDI+'s row pitch,
				// which may differ from the engine's row length.
				System.Drawing.Imaging.BitmapData data = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, format);
				// One row of the engine's buffer, with the length from rasterLength, for example
				// 32 bytes for a 10-pixel row at 24 bpp.
				byte[] row = new byte[rasterLength(info)];
				for(int y = 0; y < bm.Height; y++)
				{
					// Engine row y starts at bitsPtr + y * row.Length and lands in bitmap row
					// Height - 1 - y. For a height of 3, engine rows 0, 1 and 2 fill bitmap rows
					// 2, 1 and 0. The copy length is capped by the absolute stride.
					System.Runtime.InteropServices.Marshal.Copy(new IntPtr(bitsPtr.ToInt64() + y * row.Length), row, 0, row.Length);
					System.Runtime.InteropServices.Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + (bm.Height - 1 - y) * data.Stride), Math.Min(row.Length, Math.Abs(data.Stride)));
				}
				// If anything throws between LockBits and this call, the finally block disposes
				// bm, so the bitmap is not left locked and returned.
				bm.UnlockBits(data);

				// Indexed formats need the session's colour table, through which their pixels are
				// read.
				if(info.bitsPerPixel <= 8)
				{
					// Palette entries are filled after UnlockBits, from the session's BITMAPINFO.
					getColorPalette(info, ref bm);
				}

				// The bitmap owns its copy of the rows, already the right way up, so later edits to the
				// session do not alter a bitmap already returned.
				result = bm;
				// Clearing bm hands ownership to result, so the finally block disposes a bitmap
				// only when an exception stopped the method before this point.
				bm = null;

			}
			finally
			{
				if(bm != null)
					bm.Dispose();
      }

			return result;
		}

		private static void getPixelFormat(ref ImageInfo info, ref System.Drawing.Imaging.PixelFormat format)
		{
			// The switch has no default, so depths other than 24, 8, 4 and 1 leave format
			// unchanged.
			switch(info.bitsPerPixel)
			{
				case 24:
					format = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
					break;
				case 8:
					format = System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
					break;
				case 4:
					format = System.Drawing.Imaging.PixelFormat.Format4bppIndexed;
					break;
				case 1:
					format = System.Drawing.Imaging.PixelFormat.Format1bppIndexed;
					break;
			}
		}

		public void getImageHistogram(out int[] luminance, out int[] red, out int[] green, out int[] blue,
			bool luminosity)
		{
			// All four arrays come back from the engine. luminosity selects the mode the native
			// call uses.
			PolyImageProDLL.cGetImageHistogram(m_Session, out luminance, out red, out green, out blue, BoolConverter.convertBool(luminosity));
		}

		public bool getImageCameraDate(out string cameraDate)
		{
			// Each of these metadata getters returns false when the native call reports zero. Its
			// out string holds whatever the engine wrote.
			return (PolyImageProDLL.cGetImageCameraDate(m_Session, out cameraDate) != 0);
		}

		public bool getImageCameraInfo(out string cameraInfo)
		{
			return (PolyImageProDLL.cGetImageCameraInfo(m_Session, out cameraInfo) != 0);
		}

		public bool getImageComments(out string comments)
		{
			return (PolyImageProDLL.cGetImageComments(m_Session,  out comments) != 0);
		}

		public bool getImageDescription(out string description)
		{
			return (PolyImageProDLL.cGetImageDescription(m_Session,  out description) != 0);
		}

		public bool getImageName(out string name)
		{
			return (PolyImageProDLL.cGetImageName(m_Session,  out name) != 0);
		}

		public bool getImageICCProfile(out byte[] profile)
		{
			// The profile bytes are copied out as a managed array.
			return (PolyImageProDLL.cGetImageICCProfile(m_Session,  out profile) != 0);
		}


		public long getGIF_TimeDelay()
		{
			uint v;
			// The native result is not read. The uint is widened to long, so values above
			// int.MaxValue stay positive.
			PolyImageProDLL.cGetGIF_TimeDelay(m_Session, out v);
			return v;
		}

		public bool getImageInfo(out ImageInfo info)
		{
			uint w, h,  ow, oh, pc, iig;

			// bitsPerPixel, format and gamma are written into info directly. The uint values pass
			// through locals because the native call fills separate out parameters.
			bool success = (PolyImageProDLL.cGetImageInfo(m_Session, out w,  
				out h, out info.bitsPerPixel, out ow, out oh, out info.format, 
				out pc, out iig, out info.gamma) != 0);
      
			// The fields are filled even when the call fails, so callers must check the returned
			// bool before trusting them.
			info.width = w;
			info.height = h;
			info.originalWidth = ow;
			info.originalHeight = oh;
			info.pageCount = pc;
			// The engine's gray flag becomes true for any non-zero value.
			info.isGray = (iig != 0);
			return success;
		}

		public bool DCFOptionalColorSpace
		{
			get
			{
				// Asked of the engine on every read, not cached.
				return (PolyImageProDLL.cImageIsDCFOptionalColorSpace(m_Session) != 0);
			}
		}

		public bool getPhysicalPixelsPerInch(out ushort DPI_X, out ushort DPI_Y)
		{
			return (PolyImageProDLL.cGetPhysicalPixelsPerInch(m_Session, out DPI_X, out DPI_Y) != 0);
		}

		public bool getPixelColor(Point imagePos, out ushort red, out ushort green, out ushort blue)
		{
			// The channels come back as ushort. The point is passed as separate x and y values.
			return (PolyImageProDLL.cGetPixelColor(m_Session, imagePos.X, imagePos.Y, out red, out green, out blue) != 0);
		}

		public bool getTransparentColorInfo(out Color color, out short tolerance)
		{
			uint t;
			bool success = (PolyImageProDLL.cGetTransparentColorInfo(m_Session, out t, out tolerance) != 0);
			// The colour is unpacked from t by red, green and blue even on failure. t 0x00563412
			// gives R 0x12, G 0x34, B 0x56, and alpha is 255 from FromArgb.
			color = Color.FromArgb(red(t), green(t), blue(t));
			return success;
		}

		public bool applyICCProfile(byte[] outputProfile, ProfileIntentType intent)
		{
			// The profile length comes from outputProfile.Length, so a null profile throws before
			// the native call.
			bool success = (PolyImageProDLL.cApplyICCProfile(m_Session, outputProfile, (uint)outputProfile.Length, intent) != 0);
			if(success)
				fireImageChangedEvent();
			return success;
		}

		public bool applyProofingProfile(byte[] outputProfile, ProfileIntentType intent,
			byte[] proofingProfile, ProfileIntentType proofingIntent)
		{
			// Both profile arrays must be non-null, because their lengths are read here.
			bool success = (PolyImageProDLL.cApplyProofingProfile(m_Session, outputProfile, (uint)outputProfile.Length, intent, 
					proofingProfile, (uint)proofingProfile.Length, proofingIntent) != 0);
			if(success)
				fireImageChangedEvent();
			return success;
		}


		private static uint RGB(System.Drawing.Color val)
		{
			// Red goes in the low byte, green next and blue third, and alpha is dropped. Color
			// (0x12, 0x34, 0x56) packs to 0x00563412. red, green and blue below reverse this.
			return (uint)val.R | ((uint)val.G << 8) | ((uint)val.B << 16);
		}

		private static byte red(uint color)
		{
			return (byte)(color & 0xFF);
		}

		private static byte green(uint color)
		{
			return (byte)((color >> 8)  & 0xFF);
		}

		private static byte blue(uint color)
		{
			return (byte)((color >> 16) & 0xFF);
		}


		public bool loadAlphaMask(byte[] mask)
		{
			// The mask changes the image's alpha, so success raises ImageChanged.
			bool success = (PolyImageProDLL.cLoadAlphaMask(m_Session, mask) != 0);
			if(success)
			{
				fireImageChangedEvent();
				return success;
			}
			else
				return false;
		}

		public void loadOpMask(byte[] mask)
		{
			// Returns nothing and raises no event, so a rejected mask goes unreported.
			PolyImageProDLL.cLoadOpMask(m_Session, mask);
		}

		public bool loadICCProfile(byte[] profile)
		{
			// The profile length comes from the array, and success raises ImageChanged.
			bool success = (PolyImageProDLL.cLoadICCProfile(m_Session, profile, (uint)profile.Length) != 0);
			if(success)
			{
				fireImageChangedEvent();
				return success;
			}
			else
				return false;
		}

		public bool drawText(Point imagePos, string text, byte opacity, Font font, Color color)
		{
			// ToLogFont fills the LOGFONT from the managed Font. The structure then goes to the
			// engine by reference together with the packed colour.
			LOGFONT lf = new LOGFONT();
			font.ToLogFont(lf);

			bool success = (PolyImageProDLL.cDrawText(m_Session, imagePos.X, imagePos.Y, text, opacity,
					ref lf, RGB(color)) != 0);

			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool enlargeImage(long newWidth, long newHeight, CanvasPosition position, Color color)
		{
			// The new size is cast from long to int, and the fill colour is packed by RGB.
			bool success = (PolyImageProDLL.cEnlargeImage(m_Session, (int)newWidth, (int)newHeight, 
							position, RGB(color)) != 0);

			if(success)
				fireImageChangedEvent();
		
			return success;
		}

    public bool opDeInterlace(bool discardEvenLines, bool interpolate)
    {
			// Both flags go through BoolConverter, and ImageChanged follows only on success.
			bool success = (PolyImageProDLL.cOpDeInterlace(m_Session, BoolConverter.convertBool(discardEvenLines), BoolConverter.convertBool(interpolate)) != 0);

			if(success)
				fireImageChangedEvent();
		
			return success;
    }

		public bool getTextExtent(string text, Font font, out long width, out long height)
		{
			LOGFONT lf = new LOGFONT();
			font.ToLogFont(lf);

			int w, h;
			// w and h are copied into the long outputs even when the call fails.
			bool success = (PolyImageProDLL.cGetTextExtent(m_Session, text, 
							ref lf, out w, out h) != 0);

			width = w;
			height = h;

			return success;
		}

		public bool mergeImage(PolyImagePro sourceImage, Point imagePoint, short opacity, short featherValue)
		{
			// The source session is read directly from the other instance, and only this instance
			// raises ImageChanged.
			bool success = (PolyImageProDLL.cMergeImage(m_Session, 
										sourceImage.m_Session, imagePoint.X, imagePoint.Y, opacity, featherValue) != 0);

			if(success)
				fireImageChangedEvent();
		
			return success;
		}

		public bool copyRectFrom(Rectangle destination, PolyImagePro sourceImage, Point sourcePoint)
		{
			// The destination is sent as left, top, width and height, not right and bottom as
			// setOpRectangle sends.
			bool success = (PolyImageProDLL.cCopyRectFrom(m_Session, 
								destination.Left, destination.Top, destination.Width, destination.Height,
								sourceImage.m_Session, sourcePoint.X, sourcePoint.Y) != 0);

			if(success)
				fireImageChangedEvent();
		
			return success;
		}

		public bool mergeTransparency(Color backColor)
		{
			// The background colour is packed by RGB before the transparency is merged into it.
			bool success = (PolyImageProDLL.cMergeTransparency(m_Session, RGB(backColor)) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opAdjustLevels(ushort minRed, ushort midRed, ushort maxRed, ushort minGreen,
				ushort midGreen, ushort maxGreen, ushort minBlue, ushort midBlue, ushort maxBlue)
		{
			// Nine levels, minimum, middle and maximum for each channel, pass unchanged.
			bool success = (PolyImageProDLL.cOpAdjustLevels(m_Session, minRed, midRed, maxRed, minGreen, midGreen, maxGreen,
							minBlue, midBlue, maxBlue) != 0);

			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opAutoContrast(double discardFraction)
		{
			// The fraction passes unchanged. The Ex variants below call different native entry
			// points with the same argument.
			bool success = (PolyImageProDLL.cOpAutoContrast(m_Session, discardFraction) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opAutoLevel(double discardFraction)
		{
			bool success = (PolyImageProDLL.cOpAutoLevel(m_Session, discardFraction) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}
 
		public bool opAutoContrastEx(double discardFraction)
		{
			bool success = (PolyImageProDLL.cOpAutoContrastEx(m_Session, discardFraction) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opAutoLevelEx(double discardFraction)
		{
			bool success = (PolyImageProDLL.cOpAutoLevelEx(m_Session, discardFraction) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opBrightness(short percent)
		{
			// The percentage passes unchanged. Every op method from here on raises ImageChanged
			// only on success.
			bool success = (PolyImageProDLL.cOpBrightness(m_Session, percent) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opContrast(short percent)
		{
			bool success = (PolyImageProDLL.cOpContrast(m_Session, percent) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opConvolve(short kernelCols, short kernelRows, Int16[] kernel, 
											short redBias, short greenBias, short blueBias)
		{
			// The kernel array is sent with its column and row counts. The counts are not checked
			// against its length here.
			bool success = (PolyImageProDLL.cOpConvolveEx(m_Session, 
			kernelCols, kernelRows, kernel, redBias, greenBias, blueBias) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opConvolveTwin(short kernelCols, short kernelRows, Int16[] kernel1,
													Int16[] kernel2)
		{
			bool success = (PolyImageProDLL.cOpConvolveTwin(m_Session, 
													kernelCols, kernelRows, kernel1, kernel2) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opCrop()
		{
			// Geometry changes reset the op rectangle through clearOpRect, which raises
			// OpRectangleChanged before ImageChanged.
			bool success = (PolyImageProDLL.cOpCrop(m_Session) != 0);
			if(success)
			{
				clearOpRect();
				fireImageChangedEvent();
			}

			return success;
		}


		public bool opCropBorder(ushort red, ushort green, ushort blue, byte tolerance)
		{

			// The border colour is given as three ushort components with a byte tolerance. Success
			// resets the op rectangle as opCrop does.
			bool success = (PolyImageProDLL.cOpCropBorder(m_Session, red, green, blue, tolerance)!=0);
			if(success)
			{
				clearOpRect();
				fireImageChangedEvent();
			}

			return success;
		}

		public bool opGammaAdjust(double gamma)
		{
			bool success = (PolyImageProDLL.cOpGammaAdjust(m_Session, gamma) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opGaussianBlur(double radius)
		{
			bool success = (PolyImageProDLL.cOpGaussianBlurEx(m_Session, radius) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opGrayScale()
		{
			bool success = (PolyImageProDLL.cOpGrayScale(m_Session) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opHSVAdjust(short percentHue, short percentSaturation, short percentValue)
		{
			bool success = (PolyImageProDLL.cOpHSVAdjust(m_Session, percentHue, 
								percentSaturation, percentValue) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opIncreaseBitsPerPixel(byte newBitsPerPixel)
		{
			// The target depth passes unchanged. A later getDrawingBitmap needs it to be 1, 4, 8
			// or 24.
			bool success = (PolyImageProDLL.cOpIncreaseBitsPerPixel(m_Session, newBitsPerPixel) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opMatchStandardPalette(short nBits, bool useErrorDiffusion)
		{
			bool success = (PolyImageProDLL.cOpMatchStandardPalette(m_Session, nBits, 
								BoolConverter.convertBool(useErrorDiffusion)) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opMatchToPalette(string paletteFileName, bool useErrorDiffusion)
		{
			// The palette is read by the engine from the named file.
			bool success = (PolyImageProDLL.cOpMatchToPalette(m_Session, paletteFileName, BoolConverter.convertBool(useErrorDiffusion)) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opMedianFilter(short radius)
		{
			bool success = (PolyImageProDLL.cOpMedianFilter(m_Session, radius) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opMirror()
		{
			bool success = (PolyImageProDLL.cOpMirror(m_Session) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opNegative()
		{
			bool success = (PolyImageProDLL.cOpNegative(m_Session) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opReduceColors(short nColors, short nBits, bool useErrorDiffusion)
		{
			bool success = (PolyImageProDLL.cOpReduceColors(m_Session, nColors, nBits,
								BoolConverter.convertBool(useErrorDiffusion)) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opRemoveRedEye(byte saturationLimit, short hue, byte reductionPercent)
		{
			bool success = (PolyImageProDLL.cOpRemoveRedEye(m_Session, saturationLimit, hue, reductionPercent) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opResize(long newWidth, long newHeight, ResampleType resampleMethod, bool keepAspect)
		{
			// The new size is cast to short, keeping only 16 bits, so 40000 becomes -25536.
			// Success resets the op rectangle.
			bool success = (PolyImageProDLL.cOpResizeEx(m_Session, (short)newWidth, (short)newHeight,
								resampleMethod, BoolConverter.convertBool(keepAspect)) != 0);
			if(success)
			{
				clearOpRect();
				fireImageChangedEvent();
			}

			return success;
		}

    public bool opRadialDistortionAdjust(double[] redCoeffs, double[] greenCoeffs, double[] blueCoeffs, ResampleType resampleMethod)
    {

			int redLen = redCoeffs.GetLength(0);
			int greenLen = greenCoeffs.GetLength(0);
			int blueLen = blueCoeffs.GetLength(0);

			// Each count is cast to byte, keeping only its low 8 bits, so 256 coefficients would
			// be sent as 0.
			bool success = (PolyImageProDLL.cOpRadialDistortionAdjust2(m_Session, redCoeffs, (byte)redLen,
				greenCoeffs, (byte)greenLen, blueCoeffs, (byte)blueLen, resampleMethod, m_CallBack, 0) != 0);

			if(success)
				fireImageChangedEvent();

			return success;
    }

		public bool opRadialDistortionAdjust(double[] coeffs, ResampleType resampleMethod)
		{

			int len = coeffs.GetLength(0);
			// The single array goes in the red slot. Green and blue each get a one-element array
			// with a count of 0.
			bool success = (PolyImageProDLL.cOpRadialDistortionAdjust2(m_Session, coeffs, (byte)len,
				new double[1], 0, new double[1], 0, resampleMethod, m_CallBack, 0) != 0);

			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opRGBAdjust(short percentRed, short percentGreen, short percentBlue)
		{
			bool success = (PolyImageProDLL.cOpRGBAdjust(m_Session, percentRed, percentGreen, percentBlue) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opRotate(double degreesClockwise)
		{
			// Any angle is sent to the fine-rotation call. Success resets the op rectangle.
			bool success = (PolyImageProDLL.cOpRotateFine(m_Session, degreesClockwise) != 0);
			if(success)
			{
				clearOpRect();
				fireImageChangedEvent();
			}

			return success;
		}

		public bool opSetColorPoint(ColorPointType colorPoint, Color setColor)
		{
			// The colour is packed by RGB. Success raises ImageChanged.
			bool success = (PolyImageProDLL.cOpSetColorPoint(m_Session, colorPoint, RGB(setColor)) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opSetPixelColor(Point imagePos, ushort red, ushort green, ushort blue)
		{
			// The point is sent as x and y with three ushort channels.
			bool success = (PolyImageProDLL.cOpSetPixelColor(m_Session, imagePos.X, imagePos.Y,
														red, green, blue) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opNeon()
		{
			bool success = (PolyImageProDLL.cOpNeon(m_Session) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opOilPaint(short radius)
		{
			bool success = (PolyImageProDLL.cOpOilPaint(m_Session, radius) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opSharpen(short percent)
		{
			bool success = (PolyImageProDLL.cOpSharpen(m_Session, percent) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opSoften(short percent)
		{
			bool success = (PolyImageProDLL.cOpSoften(m_Session, percent) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool opUnsharpMask(double radius, byte percentage, byte threshold)
		{
			bool success = (PolyImageProDLL.cOpUnsharpMaskEx(m_Session, radius, percentage, threshold) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}

		public bool putImageComments(string comments)
		{
			// m_Session is checked only after the native call. If it is zero, a new session is
			// created and the callback registered, so this is where a missing session is replaced.
			bool success = (PolyImageProDLL.cPutImageComments(m_Session, comments) != 0);

			if(m_Session == 0)
			{
				m_Session = PolyImageProDLL.cNewSession();
				PolyImageProDLL.cRegisterPushUndoRedoCallback(m_Session, m_PushUndoRedoCallback, 0);
			}
			return success;
		}


		public bool printImage(IntPtr hDC, Rectangle pagePos, bool printSelection, 
			bool fitRectangle, bool interpolate, bool minimizeTransfer)
		{
			// The page position is sent as left, top, right and bottom edges, and no event is
			// raised.
			return (PolyImageProDLL.cPrintImage(m_Session, hDC, pagePos.Left, pagePos.Top, pagePos.Right, pagePos.Bottom,
														BoolConverter.convertBool(printSelection), BoolConverter.convertBool(fitRectangle), 
														BoolConverter.convertBool(interpolate),
														BoolConverter.convertBool(minimizeTransfer)) != 0);
		}

		public bool removeExtraInfo()
		{
			// Removing extra data raises ImageChanged on success.
			bool success = (PolyImageProDLL.cRemoveExtraInfo(m_Session) != 0);
			if(success)
				fireImageChangedEvent();

			return success;
		}


		public bool setPhysicalPixelsPerInch(ushort DPI_X, ushort DPI_Y)
		{
			// Returns the engine's result and raises no event.
			return (PolyImageProDLL.cSetPhysicalPixelsPerInch(m_Session, DPI_X, DPI_Y) != 0);
		}


		public bool setTransparentColorInfo(Color transparentColor, short tolerance)
		{
			bool success = (PolyImageProDLL.cSetTransparentColorInfo(m_Session, RGB(transparentColor), tolerance) != 0);
			if(success)
				fireImageChangedEvent();
		
			return success;
		}

		public void undefineTransparentColor()
		{
			// Returns nothing, and ImageChanged fires unconditionally.
			PolyImageProDLL.cUndefineTransparentColor(m_Session);
			fireImageChangedEvent();
		}


		public void setTransparentColorIndex(short index)
		{
			// ImageChanged fires without checking a result, which this call does not return.
			PolyImageProDLL.cSetTransparentColorIndex(m_Session, index);
			fireImageChangedEvent();
		}

		public bool getTransparentColorIndex(out short index)
		{
			return (PolyImageProDLL.cGetTransparentColorIndex(m_Session, out index) != 0);
		}


		public void unload()
		{
			// ImageChanged fires even though the engine's result is not read, so listeners should
			// expect an empty image.
			PolyImageProDLL.cUnload(m_Session);
			fireImageChangedEvent();
		}

    public bool developCameraRaw(CameraRawObj cameraRaw, bool useCameraWB, bool copyMetadata)
    {
			// success comes only from cameraRaw.validImage. The native develop call's result is
			// not read, so true means a valid raw object was handed over.
			bool success = cameraRaw.validImage;

			if(success)
				PolyImageProDLL.cDevelopCameraRaw(m_Session,  cameraRaw.handle, BoolConverter.convertBool(useCameraWB), BoolConverter.convertBool(copyMetadata), m_CallBack, 0);

			if(success)
				fireImageChangedEvent();

			return success;
    }

		private void getColorPalette(ImageInfo info, ref Bitmap bm )
		{
			IntPtr BIPtr;
			PolyImageProDLL.cGetBITMAPINFOPtr(m_Session, out BIPtr);

			// The first Int32 of a BITMAPINFO is the header size, so offset skips the header and
			// points at the colour table.
			int offset = System.Runtime.InteropServices.Marshal.ReadInt32(BIPtr);

			// GDI+ returns a copy of the palette, so it is edited here and assigned back at the
			// end.
			System.Drawing.Imaging.ColorPalette pal = bm.Palette;

			int n = 0;

			// Entry counts follow the depth, for example 2 entries at 1 bpp. Any other depth
			// leaves n at 0 and the palette untouched.
			switch(info.bitsPerPixel)
			{
				case 8:
					n = 256;
					break;
				case 4:
					n = 16;
					break;
				case 1:
					n = 2;
					break;
			}

			for(int i = 0; i < n; i++)
			{
				// Each table entry is four bytes in blue, green, red, reserved order, hence red at
				// +2, green at +1 and blue at +0.
				Color c = 
				Color.FromArgb(System.Runtime.InteropServices.Marshal.ReadByte(BIPtr, offset + i * 4 + 2),
												System.Runtime.InteropServices.Marshal.ReadByte(BIPtr, offset + i * 4 + 1),
												System.Runtime.InteropServices.Marshal.ReadByte(BIPtr, offset + i * 4));


				pal.Entries[i] = c;
			}

			bm.Palette = pal;
		}

		/// <summary>
		/// Returns a zero length for depths other than 24, 8, 4 and 1.
		/// </summary>
		private static long rasterLength(ImageInfo info)
		{
			long rl = 0;

			switch(info.bitsPerPixel)
			{
				case 24:
					rl = info.width * 3;
					break;
				case 8:
					rl = info.width;
					break;
				case 4:
					// Rounds up to whole bytes. 5 pixels at 4 bpp need 3 bytes, and 20 pixels at 1
					// bpp also need 3.
					rl = (info.width + 1) / 2;
					break;
				case 1:
					rl = (info.width + 7) / 8;
					break;
			}

			// Pads to a multiple of 4. 30 becomes 32, and 3 becomes 4.
			if(rl % 4 != 0)
				rl += (4 - (rl % 4));

			return rl;
		}

		private void fireLoadCompleteEvent(bool result)
		{
			// Handlers run synchronously on the calling thread before the method that raised the
			// event returns.
			if(m_LoadCompleteEvent != null)
				m_LoadCompleteEvent(result);
		}

		private void fireImageChangedEvent()
		{
			if(m_ImageChangedEvent != null)
				m_ImageChangedEvent();
		}

		private void fireOpRectChangedEvent(Rectangle rect)
		{
			if(m_OpRectangleChangedEvent != null)
				m_OpRectangleChangedEvent(rect);
		}

		private void clearOpRect()
		{
			// Rectangle(-1, -1, 0, 0) has Right and Bottom of -1, so the engine receives -1 for
			// all four edges, and OpRectangleChanged carries this rectangle.
			Rectangle r = new Rectangle(-1,-1, 0, 0);
			setOpRectangle(r);
		}
	}
}
