using System;
using System.Drawing;

namespace PolyImageProNet
{
	/// <summary>
	/// This is the .NET wrapper for the PolyImagePro EXIF_ObjectInfo functions. It simply maintains a uint32, which is a
	/// COM handle to a Class object in the C library. There is no actual "EXIF_ObjectInfo" class in the C library, so all we do
	/// is handle an EXIF object handle here. These are created and returned by the PolyImagePro class: getEXIF.
	/// </summary>
	public class EXIF_ObjectInfo : IDisposable
	{
		/// <summary>
		/// The COM handle, which will be passed to each call to the C library. This handle is initialized in the constructors
		/// and eliminated when the object is disposed or deleted. Careful that none of these object are released from under
		/// you by an error in your application! The PolyImagePro which returns this object will refer to it, but even
		/// if the .NET garbage collector destroys those, your EXIF_ObjectInfo could be garbage collected.
		/// </summary>
		private uint m_E = 0;
	
		/// <summary>
		/// Construct an initialized extended EXIF data object.
		/// </summary>
		public EXIF_ObjectInfo()
		{
			m_E = PolyImageProDLL.cNewEXIF();
		}
	

		/// <summary>
		/// This constructor uses an existing COM handle, and should never be used by clients.
		/// It is used by other members of this object to instantiate instances of the object as the
		/// result of method calls on other objects. If you use it incorrectly, you will create an
		/// unstable object.
		/// </summary>
		/// <param name="E">COM handle of a C_EXIF_ObjectInfo Class object</param>
		public EXIF_ObjectInfo(uint E)
		{
			m_E = E;
		}
		
		/// <summary>
		/// Garbage collected object destructor.
		/// </summary>
		~EXIF_ObjectInfo()
		{
			Dispose( false );
		}


		/// <summary>
		/// Call this to deterministically destroy this object and free all its resources.
		/// </summary>
		public void Dispose()
		{
			Dispose( true );

			// Take yourself off of the list to be finalized by the garbage collector
			System.GC.SuppressFinalize( this );
		}


		/// <summary>
		/// Releases the C library object held by this wrapper.
		/// Called by Dispose and by the destructor.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			// Make sure you release the C library object here...
			if( m_E != 0 )
			{
				PolyImageProDLL.cDestroyEXIF( m_E );
				m_E = 0;
			}
		}


		/// <summary>
		/// Get the underlying COM handle to the object. Needed to pass the object as a parameter to a function.
		/// </summary>
		public uint handle { get { return m_E; } }

		/// <summary>
		/// TIFF Byte Order.
		/// Set to TRUE for big endian (Motorola style), FALSE for little endian.
		/// Returns TRUE if the data is big endian, else FALSE.
		/// </summary>
		///
		public bool BigEndian
		{
            set {
				PolyImageProDLL.cEXIF_PutBigEndian( m_E, BoolConverter.convertBool(value) );
			}
			get
			{
				uint retVal;
				if( 0 != PolyImageProDLL.cEXIF_GetBigEndian( m_E, out retVal ) )
				{
					return ( 0 != retVal );
				}
				else
				{
					throw new NoEXIFDataException ();
				}
			}
		}        
        
       
        public PolyImagePro getThumbnail() {
            uint retVal = PolyImageProDLL.cEXIF_GetThumbnail(m_E);
			if (retVal != 0){
				return new PolyImagePro( retVal );
			} else {
				throw new NoEXIFDataException ();
			}
        }

        /// <summary>
        ///ImageDescription	
        ///A description of the image.
        ///Type == String
        ///Tag == 0x010e  
        /// </summary>
        public string ImageDescription {
			get {
				string s;
				if( 0 != PolyImageProDLL.cEXIF_GetImageDescription( m_E, out s ) )
				{
					return s;
				}
				else
				{
					throw new NoEXIFDataException ();
				}
			}
			set {
				PolyImageProDLL.cEXIF_PutImageDescription( m_E, value );
			}
		}
		
		/// <summary>
		/// Offset of the maker note within the EXIF data. Read only.
		/// </summary>
		public long MakerNoteOffset {
			get {
				int t;
				if( 0 != PolyImageProDLL.cEXIF_GetMakerNoteOffset( m_E, out t ) )
				{
					return t;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
		}	
		
		        /// <summary>
        /// MakerNote	exif   Manufacturer specific information.	T,RW/UNDEFINED
        /// Type == UBYTE[]
        /// Tag == 0x927c
        /// Uses a property to get/set the buffer that holds the
        /// Makernote.
        /// If the C library has no data, an exception is thrown.
        /// </summary>
		public byte[] MakerNote {
			get {
				byte[] value;
				if( 0 != PolyImageProDLL.cEXIF_GetMakerNote( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set {
				uint length = (uint)value.GetLength(0);
				PolyImageProDLL.cEXIF_PutMakerNote(m_E, value,length );
			}
		}	

		
			
		//from here on down, there are self explanatory read-write integer identifiers.
		//Don't know why this is an int vs an enumeration, but the spec doesn't say how to get
		//from the value to enumerated names.
		public long ColorSpace {
			get {
				int value;
				if( 0 != PolyImageProDLL.cEXIF_GetColorSpace( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set {				
				PolyImageProDLL.cEXIF_PutColorSpace( m_E, (int) value);
			}
		}
		
		/// <summary>
		///EXIF_Version	exif   Exif version	yes    M UNDEFINED 4 0x9000
		/// The Exif format version, presumably used to identify which Exif version standard a given file adheres to. Typically this number falls within the range 01.00 to 99.99.  
		/// Type == String
		/// Tag == 0x9000
		/// </summary>
		public string EXIF_Version
		{
			get
			{
				string s;
				if( 0 != PolyImageProDLL.cEXIF_GetEXIF_Version( m_E, out s ) )
				{
					return s;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutEXIF_Version( m_E, value );
			}
		}


		/// <summary>
		/// PixelXDimension	exif   Valid image width	T SHORT/LONG image width  
		///        Type == long
		///        Tag == 0xa002  
		/// </summary>
		public long PixelXDimension
		{
			get
			{
				int v;
				if( 0 != PolyImageProDLL.cEXIF_GetPixelXDimension( m_E, out v ) )
				{
					return v;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutPixelXDimension( m_E, (int)value );
			}
		}



		/// <summary>
		/// PixelYDimension  	exif   Valid image height	T SHORT/LONG   image height Type == long   Tag == 0xa003  
		/// </summary>
		public long PixelYDimension
		{
			get
			{
				int v;
				if( 0 != PolyImageProDLL.cEXIF_GetPixelYDimension( m_E, out v ) )
				{
					return v;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutPixelYDimension( m_E, (int)value );
			}
		}




		/// <summary>
		/// ComponentConfiguration 	exif   Information specific to compressed data.	T UNDEFINED 4  Type == String   Tag == 0x9101
		/// </summary>
		public string ComponentConfiguration
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetComponentConfiguration( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutComponentConfiguration( m_E, value );
			}
		}

		/// <summary>
		/// CompressedBitsPerPixel 	exif   Image Compression Mode	T RATIONAL   Compression mode used for a compressed image are indicated in unit bits per pixel. Type == float   Tag == 0x9102  
		/// </summary>
		public double CompressedBitsPerPixel
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetCompressedBitsPerPixel( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutCompressedBitsPerPixel( m_E, value );
			}
		}




		/// <summary>
		/// UserComment	exif   User comments	Keywords or comments on the image; complements ImageDescription tag. The first 8 bytes identify the character code used.
		/// 
		/// Bytetype.  Return is a byte array, use GetLength or its' equivalent not Length.
		/// Type == UBYTE[]
		/// Tag == 0x9286
		/// If the C library has no data, an exception is thrown.
		/// </summary>
		///
		public byte[] UserComment
		{
			get
			{
				byte[] value;
				if( 0 != PolyImageProDLL.cEXIF_GetUserComment( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				uint length = (uint)value.GetLength(0);
				PolyImageProDLL.cEXIF_PutUserComment(m_E, value,length);
			}
		}





		/// <summary>
		/// RelatedSoundFile 	exif   Related audio file	Type == String   Tag == 0xa004  
		/// </summary>
		public string RelatedSoundFile
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetRelatedSoundFile( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutRelatedSoundFile( m_E, value );
			}
		}





		/// <summary>
		/// DateTimeOriginal  	exif   Date/Time of image being captured	T   DateTimeOriginal is the date/time when the original image data was generated. For a DSC the date/time the picture was taken are recorded.  Type == String   Tag == 0x9003  
		/// </summary>
		public string DateTimeOriginal
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetDateTimeOriginal( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutDateTimeOriginal( m_E, value );
			}
		}




		/// <summary>
		/// DateTimeDigitized  	exif   Date/Time of image being digitized	RW   Digitization was  the date/time when the image was stored as digital data. If not digitized, then is the same as DateTimeOriginal. Type == String   Tag == 0x9004  
		/// </summary>
		public string DateTimeDigitized
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetDateTimeDigitized( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutDateTimeDigitized( m_E, value );
			}
		}

		/// <summary>
		///DateTime 	exif   Date/Time of image creation	T   The date and time of image creation. In this standard it is the date and time the file was changed.  
		///Type == String
		///Tag == 0x0132  
		/// </summary>
		///
		public string  DateTime
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetDateTime( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutDateTime( m_E, value );
			}
		}



		/// <summary>
		/// SubsecTime 	exif   Fractions of seconds for DateTime	RW   A tag used to record fractions of seconds for DateTime.  Type == string   Tag == 0x9290  
		/// </summary>
		public string SubsecTime
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetSubsecTime( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSubsecTime( m_E, value );
			}
		}


		/// <summary>
		/// SubsecTimeOriginal  	exif   Fractions of seconds for DateTimeOriginal	RW   A tag used to record fractions of seconds for the DateTimeOriginal tag.  Type == string   Tag == 0x9291  
		/// </summary>
		public string SubsecTimeOriginal
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetSubsecTimeOriginal( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSubsecTimeOriginal( m_E, value );
			}
		}




		/// <summary>
		/// SubsecTimeDigitized  	exif   Fractions of seconds for DateTimeDigitized	RW   A tag used to record fractions of seconds for the DateTimeDigitized tag.  Type == string   Tag == 0x9292  
		/// </summary>
		public string SubsecTimeDigitized
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetSubsecTimeDigitized( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSubsecTimeDigitized( m_E, value );
			}
		}

		/// <summary>
		/// ExposureTime  	exif   Exposure time	T RATIONAL  Raw exposure time expressed as fraction of a second.  Type == float   Tag == 0x829a  
		/// </summary>
		public double ExposureTime
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetExposureTime( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutExposureTime( m_E, value );
			}
		}




		/// <summary>
		/// ShutterSpeed  	exif   Shutter speed	T SRATIONAL   Shutter speed. Exif uses lOG2  Type == float   Tag == 0x9201  
		/// </summary>
		public double ShutterSpeed
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetShutterSpeed( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutShutterSpeed( m_E, value );
			}
		}




		/// <summary>
		/// ApertureValue  	exif   F-number	T   F-number represents the Aperture, the amount of light passing thru the lens. It is expressed as fNumber.  Type == float   Tag == 0x9202  
		/// </summary>
		public double ApertureValue
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetApertureValue( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutApertureValue( m_E, value );
			}
		}




		/// <summary>
		/// BrightnessValue  	exif   Brightness	T SRATIONAL  Brightness value of the image in EV units.  Type == float   Tag == 0x9203  
		/// </summary>
		public double BrightnessValue
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetBrightnessValue( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutBrightnessValue( m_E, value );
			}
		}




		/// <summary>
		/// ExposureBiasValue  	exif   Exposure bias	T SRATIONAL   Bias of exposure. Shall be negative or positive.   Type == float   Tag == 0x9204  
		/// </summary>
		public double ExposureBiasValue
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetExposureBiasValue( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutExposureBiasValue( m_E, value );
			}
		}

		/// <summary>
		/// MaxApertureValue  	exif   Maximum lens aperture	RW RATIONAL  Maximum aperture value of the lens.  Type == float   Tag == 0x9205  
		/// </summary>
		public double MaxApertureValue
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetMaxApertureValue( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutMaxApertureValue( m_E, value );
			}
		}




		/// <summary>
		/// SubjectDistance  	exif   Subject distance	T RATIONAL   The distance to the subject. From the lens.  Type == float   Tag == 0x9206  
		/// </summary>
		///
		public double SubjectDistance
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetSubjectDistance( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSubjectDistance( m_E, value );
			}
		}





		/// <summary>
		/// LightSource  	exif   Light source	T SHORT   Numerical code that identifies the lighting condition of the camera when the shutter was tripped.  Type == WORD   Tag == 0x9208  
		/// </summary>
		///
		public short LightSource
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetLightSource( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutLightSource( m_E, value );
			}
		}




		/// <summary>
		/// Flash  	exif   Flash	T   Whether or not the flash fired, as a combination of bitfields.  Type == WORD   Tag == 0x9209  
		/// 
		/// 
		/// 0   Flash did not fire.
		/// 1   Flash fired.
		/// 
		/// </summary>
		public short Flash
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetFlash( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutFlash( m_E, value );
			}
		}





		/// <summary>
		/// FocalLength  	exif   Lens focal length	T RATIONAL   Actual focal length of the lens.  Type == float   Tag == 0x920a  
		/// </summary>
		public double FocalLength
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetFocalLength( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutFocalLength( m_E, value );
			}
		}




		/// <summary>
		/// FNumber  	exif   Aperture	T RATIONAL  The F-number of the lens.  Type == float   Tag == 0x829d  
		/// </summary>
		public double FNumber
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetFNumber( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutFNumber( m_E, value );
			}
		}





		/// <summary>
		/// ExposureProgram 	exif   Exposure program	RW SHORT   Program mode of exposure: manual, normal, aperture priority, etc.  Type == WORD   Tag == 0x8822  
		/// </summary>
		public short ExposureProgram
		{
			get
			{
				short retVal;
				if( 0 != PolyImageProDLL.cEXIF_GetExposureProgram( m_E, out retVal ) )
				{
					return retVal;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutExposureProgram( m_E, value );
			}
		}




		/// <summary>
		/// SpectralSensitivity 	exif   Spectral sensitivity	RW   Indicates the spectral sensitivity of each channel of the camera used  Type == string   Tag == 0x8824  
		/// </summary>
		public string SpectralSensitivity
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetSpectralSensitivity( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSpectralSensitivity( m_E, value );
			}
		}



		/// <summary>
		/// ISOSpeed  	exif   ISO speed rating	T SHORT   Speed of the selected CCD or film indicated as an ISO Speed. In photography, these are called simply ISO.  Type == WORD   Tag == 0x8827  
		/// </summary>
		///
		public short ISOSpeed
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetISOSpeed( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutISOSpeed( m_E, value );
			}
		}



		/// <summary>
		/// OECF  	exif   Opto-electronic conversion function	T UNDEFINED   Describes photometric characteristics of the exposure control system.  Type == UBYTE[]   Tag == 0x8828  
		/// 
		/// Bytetype.  Return is a byte array, use GetLength or its' equivalent not Length.
		/// If the C library has no data, an exception is thrown.
		/// </summary>
		public byte[] OECF
		{
			get
			{
				byte[] value;
				if( 0 != PolyImageProDLL.cEXIF_GetOECF( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				uint length = (uint)value.GetLength(0);
				PolyImageProDLL.cEXIF_PutOECF(m_E, value,length);
			}
		}




		/// <summary>
		/// SpatialFrequencyResponse 	exif   Spatial frequency response	T UNDEFINED   Spatial frequency table and SFR values in X-axis and Y-axis direction on the image plane.  Type == UBYTE[]   Tag == 0x8830  
		/// 
		/// Bytetype.  Return is a byte array, use GetLength or its' equivalent not Length.
		/// If the C library has no data, an exception is thrown.
        /// </summary>
		///
		public byte[] SpatialFrequencyResponse
		{
			get
			{
				byte[] value;
				if( 0 != PolyImageProDLL.cEXIF_GetSpatialFrequencyResponse( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				uint length = (uint)value.GetLength(0);
				PolyImageProDLL.cEXIF_PutSpatialFrequencyResponse(m_E, value,length);
			}
		}





		/// <summary>
		/// FlashEnergy  	exif   Flash energy	T RATIONAL  Amount of light produced by the flash.  Type == float   Tag == 0x920b  
		/// </summary>
		///
		public double FlashEnergy
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetFlashEnergy( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutFlashEnergy( m_E, value );
			}
		}





		/// <summary>
		/// FocalPlaneXResolution 	exif   CCD x-axis resolution	T RATIONAL   CCD x-axis pixels per focal plane resolution unit.  Type == float   Tag == 0xa20e  
		/// </summary>
		public double FocalPlaneXResolution
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetFocalPlaneXResolution( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutFocalPlaneXResolution( m_E, value );
			}
		}




		/// <summary>
		/// FocalPlaneYResolution 	exif   CCD y-axis resolution	T RATIONAL   CCD y-axis pixels per focal plane resolution unit.  Type == float   Tag == 0xa20f  
		/// </summary>
		public double FocalPlaneYResolution
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetFocalPlaneYResolution( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutFocalPlaneYResolution( m_E, value );
			}
		}




		/// <summary>
		/// FocalPlaneResolutionUnit	exif   CCD Resolution unit	T SHORT   Unit of measurement for FocalPlaneXResolution and FocalPlaneYResolution.  Type == WORD   Tag == 0xa210  
		/// </summary>
		///
		public short FocalPlaneResolutionUnit
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetFocalPlaneResolutionUnit( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutFocalPlaneResolutionUnit( m_E, value );
			}
		}







		/// <summary>
		/// SubjectXLocation 	exif   Subject location	RW SHORT  Indicates the location of the main subject in the scene.  Type == WORD   Tag == 0xa214  
		/// </summary>
		public long SubjectXLocation
		{
			get
			{
				int value;
				if( 0 != PolyImageProDLL.cEXIF_GetSubjectXLocation( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSubjectXLocation( m_E, (int)value );
			}
		}




		/// <summary>
		/// SubjectYLocation	exif   Subject location	RW SHORT  Indicates the location of the main subject in the scene.  Type == WORD   Tag == 0xa214  
		/// </summary>
		public long SubjectYLocation
		{
			get
			{
				int value;
				if( 0 != PolyImageProDLL.cEXIF_GetSubjectYLocation( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSubjectYLocation( m_E, (int)value );
			}
		}




		/// <summary>
		/// ExposureIndex	exif   Exposure index (EI) set on camera.	T   Exposure index already at ISO setting.
		/// </summary>
		public double ExposureIndex
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetExposureIndex( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutExposureIndex( m_E, value );
			}
		}

		/// <summary>
		/// SensingMethod exif Type of image sensor.
		/// T
		/// SHORT or one of its' values.
		/// Type == WORD
		/// Tag == 0xa217 
		/// </summary>
		public short SensingMethod
		{
			get
			{
				short retVal;
				if( 0 != PolyImageProDLL.cEXIF_GetSensingMethod( m_E,out retVal ) )
				{
					return retVal;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSensingMethod(m_E, value );
			}
		}

		/// <summary>
		/// FileSource	exif   Image source	RW UNDEFINED 
		/// 0x03  Directly photographed image         
		///        Type == byte
		///        Tag == 0xa300  
		/// </summary>
		public short FileSource
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetFileSource( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutFileSource(m_E, value );
			}
		}




		/// <summary>
		/// SceneType	exif   Scene type	Indicates the type of image source. If a DSC recorded the image, its value is 1.
		/// </summary>
		///
		public short SceneType
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetSceneType( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSceneType(m_E, value );
			}
		}





		/// <summary>
		/// CFAPattern	exif    CFA Pattern	T UNDEFINED  Indicates the color filter array (CFA) geometric pattern of the image sensor when a one-chip color area sensor is used. It is not necessary to define this item when a three-chip or other two-chip camera is used.  Type == UBYTE Tag == 0xa302  
		/// 
		/// These are the primaries or colors:
		///0 = red
		///1 = green
		///2 = blue
		///3 = cyan
		///4 = magenta
		///5 = yellow
		///6 = white.
		///
		/// 
		/// Bytetype.  Return is a byte array, use GetLength or its' equivalent not Length.
		/// If the C library has no data, an exception is thrown.
        /// Type == UBYTE array
        /// Tag == 0xa302 
		/// </summary>
		public byte[] CFAPattern
		{
			get
			{
				byte[] value;
				if( 0 != PolyImageProDLL.cEXIF_GetCFAPattern( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				uint length = (uint)value.GetLength(0);
				PolyImageProDLL.cEXIF_PutCFAPattern(m_E, value,length);
			}
		}

		/// <summary>
		/// CopyrightNotice	exif   Copyright holder	RW   Shows the copyright holder as an ASCII string terminated by NUL.  Type == String   Tag == 0x8298  
		/// </summary>
		public string CopyrightNotice
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetCopyrightNotice( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutCopyrightNotice( m_E, value );
			}
		}




		/// <summary>
		/// Artist	exif   Artist	T,RW   The author of the image.  Tag == 0x13b  
		/// Reportedly this can be blank padded in some of the TIFF and jpeg files your machine
		/// will be reading.
		/// </summary>
		public string Artist
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetArtist( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutArtist( m_E, value );
			}
		}




		/// <summary>
		/// Make	exif   Manufacturer	T, RW  The camera make
		/// </summary>
		///
		public string Make
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetMake( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutMake( m_E, value );
			}
		}




		/// <summary>
		/// Model	exif   Model name or id	T, RW  The name (model) of the camera.
		/// </summary>
		///
		public string Model
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetModel( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutModel( m_E, value );
			}
		}
		 
		 /// <summary>
		 /// Tag = 0x112; This shows the orientation of the picture relative to the scene
		 /// when the image was captured.
		 ///<table>
		 /// <caption id="multi_row">EXIF 1.0-2.0: Orientation</caption>
		 /// <tr><th>Value       <th>0th Row       <th>0th Column
		 /// <tr><td>1       <td>top     <td>left side
		 /// <tr><td>2       <td>top     <td>right side
		 /// <tr><td>3       <td>bottom  <td>right side
		 /// <tr><td>4       <td>bottom  <td>left side
		 /// <tr><td>5       <td>left side       <td>top
		 /// <tr><td>6       <td>right side      <td>top
		 /// <tr><td>7       <td>right side      <td>bottom
		 /// <tr><td>8       <td>left side       <td>bottom
		 ///</table>
		 ///
		 /// Type == WORD 
		 /// </summary>
		 ///
		public short  Orientation
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetOrientation( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutOrientation( m_E, value );
			}
		}



		/// <summary>
		/// The horizontal image resolution, in pixels per ResolutionUnits.
		/// Type == float
		/// Tag == 0x11a
		/// </summary>
		public double XResolution
		{
			get
			{
				double y;
				if( 0 != PolyImageProDLL.cEXIF_GetXResolution( m_E, out y ) )
				{
					return y;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutXResolution( m_E, value );
			}
		}




		/// <summary>
		/// Gets the device's vertical resolution.  Same as XResolution.
		/// </summary>
		///
		public double YResolution
		{
			get
			{
				double y;
				if( 0 != PolyImageProDLL.cEXIF_GetYResolution( m_E, out y ) )
				{
					return y;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutYResolution( m_E, value );
			}
		}



		/// <summary>
		/// Gets the resolution units.  2 = pixels per inch.  3 = pixels per centimeter.
	    /// Type == WORD
	    /// Tag == 0x128
	    /// </summary>
		///
		///
		public short ResolutionUnits {
			get {
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetResolutionUnits( m_E,out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			 set {
				 PolyImageProDLL.cEXIF_PutResolutionUnits( m_E, value );
			 }
		}

		/// <summary>
		/// Software	exif   Software used	T, RW                  The software name and version.   Tag == 0x131  
		/// </summary>
		public string Software
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetSoftware( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSoftware( m_E, value );
			}
		}

		/// <summary>
		/// SubjectDistanceMax	exif   Maximum subject distance RW RATIONAL Maximum     Type == float   Tag == 0xa215  
		/// </summary>
		///
		public double SubjectDistanceMax
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetSubjectDistanceMax( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSubjectDistanceMax( m_E, value );
			}
		}

		 /// <summary>
		 /// CustomRendered	exif   Custom image processing	RW   0 = normal process, 1 = custom process.   Type == WORD   Tag == 0xa401  
		 /// </summary>
		public short  CustomRendered
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetCustomRendered( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutCustomRendered( m_E, value );
			}
		}




		/// <summary>
		/// ExposureMode	exif   Exposure mode	RW SHORT 
		/// 
		///  Exposure mode set when the image was shot. In auto-bracketing, the camera shoots a series of frames of the same scene at different exposure settings.   Type == WORD   Tag == 0xa402  
		/// </summary>
		///
		public short ExposureMode
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetExposureMode( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutExposureMode( m_E, value );
			}
		}




		/// <summary>
		/// WhiteBalance	exif   White balance	RW SHORT   White balance mode set when the image was shot.   Type == WORD  
		///
		/// 
		/// <table> <caption id="multi_row">EXIF 1.0-2.0: WhiteBalance</caption>
		/// <tr><th>Value
		/// <th>WhiteBalance
		/// <tr><td>0   
		/// <td>Auto white balance
		/// <tr><td>1   
		/// <td>Manual white balance
		/// </table>
		/// 
		/// </summary>
		///
		public short WhiteBalance
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetWhiteBalance( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutWhiteBalance( m_E, value );
			}
		}




		/// <summary>
		/// DigitalZoomRatio	exif   Digital zoom ratio	digital zoom ratio when the image was shot. 	T   Type == float   Tag == 0xa404  
		/// </summary>
		///
		public double DigitalZoomRatio
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetDigitalZoomRatio( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutDigitalZoomRatio( m_E, value );
			}
		}




		/// <summary>
		/// FocalLengthIn35mmFilm  	exif   Focal length in 35mm film	RW   The equivalent focal length assuming a 35mm film camera.  Type == WORD   Tag == 0xa405  
		/// </summary> 
		///
		public short FocalLengthIn35mmFilm
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetFocalLengthIn35mmFilm( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutFocalLengthIn35mmFilm( m_E, value );
			}
		}




		/// <summary>
		/// SceneCaptureType  	exif   Scene capture type	RW SHORT  Scene type when the image was shot.  Type == WORD   Tag == 0xa406  
		/// </summary>
		public short SceneCaptureType
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetSceneCaptureType( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSceneCaptureType( m_E, value );
			}
		}




		/// <summary>
		/// GainControl	exif   Gain control	T SHORT   Degree of overall image gain adjustment.   Type == WORD   Tag == 0xa407  
		/// </summary>
		public short GainControl
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetGainControl( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGainControl( m_E, value );
			}
		}




		/// <summary>
		/// Contrast	exif   Direction of contrast processing	T SHORT   Direction of contrast processing applied by the camera.   Type == WORD   Tag == 0xa408  
		/// </summary>
		public short Contrast
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetContrast( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutContrast( m_E, value );
			}
		}




		/// <summary>
		/// Saturation	exif   Saturation	T SHORT   Direction of saturation processing applied by the camera.  Type == WORD   Tag == 0xa409  
		/// </summary>
		public short Saturation
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetSaturation( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSaturation( m_E, value );
			}
		}




		/// <summary>
		/// Sharpness	exif   Sharpness	T SHORT   Direction of sharpness processing.   Type == WORD   Tag == 0xa40a  
		/// </summary>
		public short Sharpness
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetSharpness( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSharpness( m_E, value );
			}
		}

		/// <summary>
		/// DeviceSettingDescription	exif   Device setting description	T   Describes the camera settings when the image was shot.  Type == UBYTE[]   Tag == 0xa40b 
		/// 
		/// Uses a byte array. Have to use GetLength(0) to get the actual length
		/// of the array.
		/// If the C library has no data, an exception is thrown.
        /// </summary>
		///
		public byte[] DeviceSettingDescription
		{
			get
			{
				byte[] value;
				if( 0 != PolyImageProDLL.cEXIF_GetDeviceSettingDescription( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				uint length = (uint)value.GetLength(0);
				PolyImageProDLL.cEXIF_PutDeviceSettingDescription(m_E,value,length);
			}
		}




		/// <summary>
		/// SubjectDistanceRange	exif   Subject distance	RW SHORT  Subject distance range of the image taken. Type == WORD   Tag == 0xa40c  
		/// </summary>
		public short SubjectDistanceRange
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetSubjectDistanceRange( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutSubjectDistanceRange( m_E, value );
			}
		}




		/// <summary>
		/// ImageUniqueID	exif   Unique image ID	RW   An identification number which is unique for each image.   Type == String   Tag == 0xa420  
        /// </summary>
		public string ImageUniqueID
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetImageUniqueID( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutImageUniqueID( m_E, value );
			}
		}

		/// <summary>
		/// SubjectAreaX	exif   Subject area	Indicates the location and area of the main subject in the overall scene..
		///  Tag = 0xa214
		/// </summary>
		///
		///
		public short SubjectAreaX
		{
			get
			{
				short x;
				if( 0 != PolyImageProDLL.cEXIF_GetSubjectAreaX( m_E,out x ) )
				{
					return x;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
		}

		/// <summary>
		/// SubjectAreaY	exif   Y coordinate of the subject area.
		/// Tag == 0xa214
		/// </summary>
		///
		public short SubjectAreaY
		{
			get
			{
				short y;
				if( 0 != PolyImageProDLL.cEXIF_GetSubjectAreaY( m_E, out y ) )
				{
					return y;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
		}

		/// <summary>
		/// Resolves the Diameter from Tag == 0xa214.
		/// </summary>
		public short SubjectAreaDiameter
		{
			get
			{
				short diameter;
				if( 0 != PolyImageProDLL.cEXIF_GetSubjectAreaDiameter( m_E,out diameter ) )
				{
					return diameter;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
		}


		/// <summary>
		/// SubjectAreaWidth	Resolves the Width from Tag == 0xa214
		/// </summary>
		public short SubjectAreaWidth
		{
			get
			{
				short width;
				if( 0 != PolyImageProDLL.cEXIF_GetSubjectAreaWidth( m_E,out width ) )
				{
					return width;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
		}

		/// <summary>
		/// SubjectAreaHeight	Resolves the Height from Tag == 0xa214
		/// </summary>
		public short SubjectAreaHeight
		{
			get
			{
				short height;
				if( 0 != PolyImageProDLL.cEXIF_GetSubjectAreaHeight( m_E, out height ) )
				{
					return height;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
		}

		/// <summary>
		/// exif subject area as a point.
		/// Tag is 0xa214
		/// </summary>
		///
		/// <param name="X">
		/// The x coordinate of the subject.
		///</param>
		///
		/// <param name="Y">
		/// The y coordinate of the subject.
		///</param>
		///
		public void putSubjectAreaCoords( short X, short Y )
		{
			PolyImageProDLL.cEXIF_PutSubjectAreaCoords( m_E,X,Y );
		}                                                            

                                                                               

		/// <summary>
		/// exif subject area as a circle.
		/// </summary>
		/// <param name="centerX">
		/// The x coordinate of the center of the circle.
		///</param>
		///
		/// <param name="centerY">
		/// The y coordinate of the center of the circle.
		///</param>
		///
		/// <param name="diameter">
		/// The diameter of the circle.
		///</param>
		///
		public void putSubjectAreaCircle( short centerX,short centerY,short diameter )
		{
			PolyImageProDLL.cEXIF_PutSubjectAreaCircle( m_E,centerX,centerY,diameter );
		}   
		




		/// <summary>
		/// exif subject area as a rectangle.
		/// </summary>
		/// <param name="centerX">
		/// The x coordinate of the center of the rectangle.
		///</param>
		///
		/// <param name="centerY">
		/// The y coordinate of the center of the rectangle.
		///</param>
		///
		/// <param name="width">
		/// The width of the rectangle.
		///</param>
		///
		/// <param name="height">
		/// The height of the rectangle.
		///</param>
		///
		public void putSubjectAreaRect( short centerX,short centerY,short width,short height )
		{
			PolyImageProDLL.cEXIF_PutSubjectAreaRect(m_E,centerX,centerY,width,height );
		}
              
                                                                          

		/// <summary>
		/// WhitePoint	exif   White point chromaticity	T RATIONAL   Chomaticity of white point of the image.  Type == float array[2]   Tag == 0x13e  
		///  
		/// </summary>
		public void  getWhitePoint( out double X, out double Y )
		{
			if( 0 == PolyImageProDLL.cEXIF_GetWhitePoint( m_E, out X, out Y ) )
			{
				throw new NoEXIFDataException();
			}
		}




		/// <summary>
		/// WhitePoint	exif   White point chromaticity	T RATIONAL   
		/// Type == RATIONAL[]
		/// Tag == 0x13e  
		/// @see getWhitePoint 
		/// </summary>
		///
		public void putWhitePoint( double X, double Y )
		{
			PolyImageProDLL.cEXIF_PutWhitePoint( m_E, X, Y );
		}




		/// <summary>
		/// PrimaryChromaticities  	exif   Chromaticities of primaries	T RATIONAL   Chromaticity of the image's primaries.    Type == float array[6]   Tag == 0x13f  
		///primaries fetcher
		/// </summary>
		///
		public void getPrimaryChromaticities( out double redX, out double redY, out double greenX, out double greenY, out double blueX, out double blueY )
		{
			if( 0 == PolyImageProDLL.cEXIF_GetPrimaryChromaticities(m_E, out redX, out redY, out greenX, out greenY, out blueX, out blueY ) )
			{
				throw new NoEXIFDataException();
			}
		}




		/// <summary>
		/// PrimaryChromaticities  	exif   Chromaticities of primaries	T RATIONAL
		///    Type == RATIONAL[]   Tag == 0x13f  
		/// @see getPrimaryChromaticities 
		/// </summary>
		///
		public void putPrimaryChromaticities( double redX, double redY, double greenX, double greenY, double blueX, double blueY )
		{
			PolyImageProDLL.cEXIF_PutPrimaryChromaticities( m_E, redX, redY, greenX, greenY, blueX,blueY );
		}      
                                                                            




		/// <summary>
		/// YCbCrCoefficients	exif   Color space transformation matrix coefficients	T RATIONAL  Matrix coefficients for transformation from RGB to YCbCr image data.   Type == float array[3]   Tag == 0x0211  
		///get YCbCr Coefficients
		/// </summary>
		///
		public void getYCbCrCoefficients( out double C1, out double C2, out double C3 )
		{
			if( 0 == PolyImageProDLL.cEXIF_GetYCbCrCoefficients(m_E, out C1, out C2, out C3 ) )
			{
				throw new NoEXIFDataException();
			}
		}




		/// <summary>
		/// YCbCrCoefficients	exif   Color space transformation matrix coefficients	T RATIONAL  Matrix coefficients for transformation from RGB to YCbCr image data.   Type == float array[3]   Tag == 0x0211  
		/// </summary>
		public void putYCbCrCoefficients( double C1, double C2, double C3 )
		{
			PolyImageProDLL.cEXIF_PutYCbCrCoefficients( m_E, C1, C2, C3 );
		}      
		




		/// <summary>
		/// YCbCrPositioning	exif   Positioning of chrominance components	RW SHORT   Position of Y, Cb and Cr samples  Type == WORD   Tag == 0x0213  
		/// 
		/// 
		/// <table> <caption id="multi_row">Y cb cr positioning</caption>
		/// <tr><th>Value       <th>Positioning
		/// <tr><td>1       <td>Centered
		/// <tr><td>2       <td>Co-sited
		/// </table>
		/// </summary>
		public short YCbCrPositioning
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetYCbCrPositioning( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutYCbCrPositioning( m_E, value );
			}
		}




		/// <summary>
		/// Gamma	exif   Gamma value.	T RATIONAL   Type == float   Tag == 0xa500 ( 42496 ) 
		/// </summary>
		public double Gamma
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetGamma( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGamma( m_E, value );
			}
		}

		 /// <summary>InteropIndex	exif  Compatibility Identification display.	T   Indication of interoperability rule. &quot;R98&quot; for ExifR98 rules, &quot;THM&quot; for DCF thumbnail file.
		 /// 
		 /// 
		 /// Type == String
		 /// Tag == 0x0001 ( 01 )
		 /// </summary>
		public string InteropIndex
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetInteropIndex( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutInteropIndex( m_E, value );
			}
		}




		/// <summary>
		/// InteropVersion	exif   Interoperability version	T UNDEFINED   Interoperability version  Type == UNDEFINED   Tag == 0x0002  
		/// </summary>
		///
		public string InteropVersion
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetInteropVersion( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutInteropVersion( m_E, value );
			}
		}


		 /// <summary>
		 ///InteropFileFormat	exif   Compatibility format spec identification display.	T ASCII   File format information of object image data.   Type == string  
		 /// 
		 /// </summary>
		public string InteropFileFormat
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetInteropFileFormat( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutInteropFileFormat( m_E, value );
			}
		}




		/// <summary>
		/// InteropWidth	exif   Interoperability width	 T,RW
		///   Width of the associated image in pixels.  Type == long
		/// </summary>
		public long InteropWidth
		{
			get
			{
				int value;
				if( 0 != PolyImageProDLL.cEXIF_GetInteropWidth( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutInteropWidth( m_E,(int)value );
			}
		}


		/// <summary>
		/// InteropHeight	exif   Interoperability height	T,RW   Height of the associated image in pixels.  Type == long  
		/// </summary>
		public long InteropHeight
		{
			get
			{
				int value;
				if( 0 != PolyImageProDLL.cEXIF_GetInteropHeight( m_E, out value ) )
				{
					return value;
					
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutInteropHeight( m_E, (int)value );
			}
		}




		/// <summary>
		/// GPSVersion	exif   GPS Version ID
		/// </summary>
		///
		public string GPSVersion
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSVersion( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSVersion( m_E, value );
			}
		}




		/// <summary>
		/// GPSLatitudeRef	exif   North or South Latitude.	T   Indicates whether the latitude is north or south latitude   'N'   north latitude   'S'   south latitude  
		/// </summary>
		///
		public string GPSLatitudeRef
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSLatitudeRef( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSLatitudeRef( m_E, value );
			}
		}




		/// <summary>
		/// GPSLatitude	exif   Latitude of your image.	T   Latitude as degrees, minutes and seconds. GPSLatitudeRef tells north or south.
		/// </summary>
		///
		public GPSCoordinate GPSLatitude
		{
			get
			{
				GPSCoordinate GPSCoord = new GPSCoordinate();
				if( 0 != PolyImageProDLL.cEXIF_GetGPSLatitude( m_E,out GPSCoord.degrees, out GPSCoord.minutes, out GPSCoord.seconds ) )
				{
					return GPSCoord;
				}
				else
				{
					throw new NoEXIFDataException ();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSLatitude( m_E,value.degrees,value.minutes,value.seconds );
			}
		}




		/// <summary>
		/// GPSLongitudeRef	exif   GPS east or west.	T   Indicates whether the longitude is east or west longitude.   'E'   east longitude   'W'   west longitude  
		/// </summary>
		///
		public string GPSLongitudeRef
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSLongitudeRef( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSLongitudeRef( m_E, value );
			}
		}




		/// <summary>
		/// GPSLongitude	exif   Longitude of your image.	T , RW  Longitude as degrees, minutes and seconds. GPSLongitudeRef tells east or west.   Tag == 0x4   ( 4 )  
		///      
		/// </summary>
		///
		public GPSCoordinate GPSLongitude
		{
			get
			{
				GPSCoordinate GPSCoord = new GPSCoordinate();
				if( 0 != PolyImageProDLL.cEXIF_GetGPSLongitude( m_E,out GPSCoord.degrees, out GPSCoord.minutes, out GPSCoord.seconds ) )
				{
					return GPSCoord;
				}
				else
				{
					throw new NoEXIFDataException ();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSLongitude( m_E,value.degrees,value.minutes,value.seconds );
			}
		}




		/// <summary>
		/// GPSAltitudeRef	exif   Altitude reference	T   0   Above sea level   1   Below sea level  
		/// </summary>
		///
		public short GPSAltitudeRef
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSAltitudeRef( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSAltitudeRef( m_E, value );
			}
		}




		/// <summary>
		/// GPSAltitude	exif   Altitude	T   Altitude relative to sea level, see GPSAltitudeRef.  Type == float   Tag == 0x6   ( 6 )  
		/// </summary>
		///
		public double GPSAltitude
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSAltitude( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSAltitude( m_E, value );
			}
		}




		/// <summary>
		/// GPSTimeStamp	exif   GPS time stamp	T,RW   Universal time as hours, minutes and seconds.  
		/// </summary>
		///
		public GPSTime GPSTimeStamp
		{
			get
			{
				GPSTime GPSreadout = new GPSTime();
				if( 0 != PolyImageProDLL.cEXIF_GetGPSTimeStamp( m_E, out GPSreadout.hours, out GPSreadout.minutes, out GPSreadout.seconds ) )
				{
					return GPSreadout;
				}
				else
				{
					throw new NoEXIFDataException ();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSTimeStamp( m_E, value.hours, value.minutes, value.seconds );
			}
		}





		/// <summary>
		/// GPSSatellites	exif   GPS satellites.	T   GPS satellites used for measurement.   Type == String   Tag == 0x8   ( 8 )  
		/// </summary>
		///
		public string GPSSatellites
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSSatellites( m_E,out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSSatellites( m_E, value );
			}
		}




		/// <summary>
		/// GPSStatus	exif   GPS receiver status.
		/// </summary>
		///
		public string GPSStatus
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSStatus( m_E,out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSStatus( m_E, value );
			}
		}




		/// <summary>
		/// GPSMeasureMode	exif   GPS measure mode	T   '2' two dimensional, '3' three dimensional measurement.   Type == String   Tag == 0xA   ( 10 )  
		/// </summary>
		///
		public string GPSMeasureMode
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSMeasureMode( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSMeasureMode( m_E, value );
			}
		}




		/// <summary>
		/// DOP	exif   GPS measurement precision.	T,RW   Dilution Of Precision.  Type == float   Tag == 0xB   ( 11 )  
		/// </summary>
		///
		public double GPSDOP
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSDOP( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSDOP( m_E, value );
			}
		}




		/// <summary>
		/// GPSSpeedRef	exif   Speed unit.	T,RW   &lt;speed unit&gt;, 'K' k/h, 'M' miles/h, 'N' knots.   Type == String   Tag == 0xC   ( 12 )  
		/// </summary>
		///
		public string GPSSpeedRef
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSSpeedRef( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSSpeedRef( m_E, value );
			}
		}




		/// <summary>
		/// GPSSpeed	exif   Speed of device during image capture.	T   Type == float   Tag == 0xD   ( 13 )  
		/// </summary>
		///
		public double GPSSpeed
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSSpeed( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSSpeed( m_E, value );
			}
		}




		/// <summary>
		/// GPSTrackRef	exif   Reference for direction of movement.	T,RW   T = true direction, M = magnetic direction.   Type == STring   Tag == 0xE   ( 14 )  
		/// </summary>
		///
		public string GPSTrackRef
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSTrackRef( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSTrackRef( m_E, value );
			}
		}




		/// <summary>
		/// GPSTrack	exif   Direction of movement	T   The direction of movement in degrees.   Type == float   Tag == 0xF   ( 15 )  
		/// </summary>
		///
		public double GPSTrack
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSTrack( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSTrack( m_E, value );
			}
		}




		/// <summary>
		/// GPSImgDirectionRef	exif   Reference for direction of image.	T   T = true direction, M = magnetic direction.   Type == STring   Tag == 0x10   ( 16 )  
		/// </summary>
		///
		public string GPSImgDirectionRef
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSImgDirectionRef( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSImgDirectionRef( m_E, value );
			}
		}




		/// <summary>
		/// GPSImgDirection	exif   Direction of the image	T   The direction of the image in degrees.   Type == float   Tag == 0x11   ( 17 )  
		/// </summary>
		///
		public double GPSImgDirection
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSImgDirection( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSImgDirection( m_E, value );
			}
		}




		/// <summary>
		/// GPSMapDatum	exif   Geodetic survey data used	T   Type == String   Tag == 0x12   ( 18 )  
		/// </summary>
		///
		public string GPSMapDatum
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSMapDatum( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSMapDatum( m_E, value );
			}
		}




		/// <summary>
		/// GPSDestLatitudeRef	exif   North-south latitude of the target.	T   'N' north latitude, 'S' south latitude.   Type == string   Tag == 0x13   ( 19 )  
		/// </summary>
		///
		public string GPSDestLatitudeRef
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSDestLatitudeRef( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSDestLatitudeRef( m_E, value );
			}
		}




		/// <summary>
		/// GPSDestLatitude	exif   Latitude of the destination.	Type == rational   Tag == 0x14   ( 20 )  
		/// </summary>
		///
		public GPSCoordinate GPSDestLatitude
		{
			get
			{
				GPSCoordinate retVal = new GPSCoordinate();
				if( 0 != PolyImageProDLL.cEXIF_GetGPSDestLatitude(m_E, out retVal.degrees,out retVal.minutes,out retVal.seconds ) )
				{
					return retVal;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSDestLatitude(m_E, value.degrees,value.minutes, value.seconds );
			}
		}




		/// <summary>
		/// GPSDestLongitudeRef	exif   East/west longitude of the target. 	T   'E' east longitude, 'W' west longitude.   Type == String   Tag == 0x15   ( 21 )  
		/// </summary>
		public string GPSDestLongitudeRef
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSDestLongitudeRef( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSDestLongitudeRef( m_E, value );
			}
		}




		/// <summary>
		/// GPSDestLongitude	exif   Longitude of the destination.	Type == rational   Tag == 0x16   ( 22 )   
		/// </summary>
		///
		public GPSCoordinate GPSDestLongitude
		{
			get
			{
				GPSCoordinate retVal = new GPSCoordinate();
				if( 0 != PolyImageProDLL.cEXIF_GetGPSDestLongitude( m_E, out retVal.degrees, out retVal.minutes, out retVal.seconds ) )
				{
					return retVal;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSDestLongitude( m_E, value.degrees, value.minutes, value.seconds );
			}
		}




		/// <summary>
		/// GPSDestBearingRef	exif   Bearing reference of the target.	T   T = true direction, M = magnetic direction.   Type == String   Tag == 0x17   ( 23 )  
		/// </summary>
		///
		public string GPSDestBearingRef
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSDestBearingRef( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSDestBearingRef( m_E, value );
			}
		}




		/// <summary>
		/// GPSDestBearing	exif   Bearing of the GPS destination.	T   ( 0 ) to ( 359.99... ) in degrees.   Type == float   Tag == 0x18   ( 24 )  
		/// </summary>
		///
		public double GPSDestBearing
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSDestBearing( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSDestBearing( m_E, value );
			}
		}




		/// <summary>
		/// GPSDestDistanceRef	exif   Unit of the distance to the target.	T   'K' kilometers, 'M' miles, 'N' knots.   Type == String   Tag == 0x19 ( 25 )  
		/// </summary>
		///
		public string GPSDestDistanceRef
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSDestDistanceRef( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSDestDistanceRef( m_E, value );
			}
		}




		/// <summary>
		/// GPSDestDistance	exif   Distance to the destination.	T   Distance to the target destination.   Type == float   Tag == 0x1A ( 26 )  
		/// </summary>
		///
		public double GPSDestDistance
		{
			get
			{
				double value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSDestDistance( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSDestDistance( m_E, value );
			}
		}

		/// <summary>GPSProcessingMethod		exif   Name of the GPS processing method	T,RW   A character string recording the name of the method used for location finding.   Type == UNDEFINED   Tag == 0x1B ( 27 )  
		///
		///Bytetype.  Return is a byte array, use GetLength or its' equivalent not Length.
		/// If the C library has no data, an exception is thrown.
        /// 
        ///  Type == UBYTE array
        ///  Tag == 0x1B ( 27 ) 
        /// </summary>
		///
		public byte[] GPSProcessingMethod
		{
			get
			{
				byte[] value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSProcessingMethod( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				uint length = (uint)value.GetLength(0);
				PolyImageProDLL.cEXIF_PutGPSProcessingMethod(m_E, value,length);
			}
		}




		/// <summary>
		/// GPSAreaInformation	exif   Name of GPS area	T,RW   A character string recording the name of the GPS area.   Type == UNDEFINED   Tag == 0x1C ( 28 )  
		///
		///
		///Bytetype.  Return is a byte array, use GetLength or its' equivalent not Length.
		/// Type == UBYTE[]
		/// Tag == 0x1C ( 28 )
		/// If the C library has no data, an exception is thrown.
		/// </summary>
		public byte[] GPSAreaInformation
		{
			get
			{
				byte[] value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSAreaInformation( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				uint length = (uint)value.GetLength(0);
				PolyImageProDLL.cEXIF_PutGPSAreaInformation(m_E, value,length);
			}
		}




		/// <summary>
		/// GPSDateStamp	exif   GPS date stamp.	T,RW   &lt;GPS date stamp&gt;.   Type == String   Tag == 0x1D ( 29 )  
		/// </summary>
		public string GPSDateStamp
		{
			get
			{
				string value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSDateStamp( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSDateStamp( m_E, value );
			}
		}




		/// <summary>
		/// GPSDifferential	exif   GPS differential correction.	T,RW   Whether differential correction was applied.  Type == WORD   Tag == 0x1E ( 30 )  
		/// </summary>
		///
		public short GPSDifferential
		{
			get
			{
				short value;
				if( 0 != PolyImageProDLL.cEXIF_GetGPSDifferential( m_E, out value ) )
				{
					return value;
				}
				else
				{
					throw new NoEXIFDataException();
				}
			}
			set
			{
				PolyImageProDLL.cEXIF_PutGPSDifferential( m_E, value );
			}
		}

		/// <summary>
		/// Calls down to the C library to get this EXIF as a string.
		/// </summary>
		///
		public bool getAsString( string nameSeparator, string itemSeparator, out string asString )
		{
			return (0 != PolyImageProDLL.cEXIF_GetAsString( m_E,nameSeparator,itemSeparator,out asString ) );
		}                                                                          
    }
}
