/*
 * Wraps PolyImageProDLL functions in instance methods that take .NET types, converting bool flags
 * with BoolConverter.convertBool and turning a nonzero return into true. Metadata travels as
 * numeric handles: getImageFileMetadata wraps them in EXIF_ObjectInfo and IPTC_ObjectInfo objects,
 * and mergeMetaData unwraps them back, with 0 standing for none. The class keeps no state of its
 * own, so its methods can be called in any order.
 */
using System;
using System.Drawing;

namespace PolyImageProNet
{
	public class Utilities
	{
        //
        // Windows Imaging Component file type support
        //

        public void addWicFileType (string fileType)
        {
            // The file type string is passed on unchanged, and nothing is returned to the caller.
            PolyImageProDLL.cAddWicFileType(fileType);
        }

        //
        // Image File information
        //

        public bool getImageFileInfo (
                          string fileName,
                          bool strictJPEGCompliance, 
                          out FormatType format,
                          out long width,
                          out long height,
                          out byte bitsPerPixel,
                          out short pageCount,
                          out string description,
                          out string comments,
                          out string cameraInfo,
                          out string cameraDate,
                          out short HBlockSize,
                          out short VBlockSize,
                          out string errorMessage)
        {
	        // The call reports width, height and page count as uint, and they are copied into the
	        // long and short out parameters afterwards.
	        uint UINTwidth;
	        uint UINTheight;
            uint pageCountTemp;

			bool retval = (0 != PolyImageProDLL.cGetImageFileInfo(
                                                fileName,
                                                BoolConverter.convertBool(strictJPEGCompliance),
                                                out format,
                                                out UINTwidth,
                                                out UINTheight,
                                                out bitsPerPixel,
                                                out pageCountTemp,
                                                out description,
                                                out comments,
                                                out cameraInfo,
                                                out cameraDate,
                                                out HBlockSize,
                                                out VBlockSize,
                                                out errorMessage));

            // These are assigned whether or not the call succeeded, because out parameters must
            // always be set, so callers should check the return value before using them.
            width = UINTwidth;
            height = UINTheight;
            // The cast is unchecked by default, so only the low 16 bits of the count carry over.
            pageCount = (short)pageCountTemp;

			return retval;
        }

        public bool getImageFileMetadata  (
                          string fileName,
                          bool strictJPEGCompliance, 
                          bool favorPhotoshopIPTC,
                          out EXIF_ObjectInfo exif,
                          out IPTC_ObjectInfo iptc)
        {
	        // A handle of 0 means that kind of metadata was not found, and only nonzero handles
	        // get wrapped in objects.
	        uint exifHandle;
	        uint iptcHandle;

			bool retval = (0 != PolyImageProDLL.cGetImageFileMetadata(
											  fileName,
												BoolConverter.convertBool(strictJPEGCompliance),
                                                BoolConverter.convertBool(favorPhotoshopIPTC),
                                                out exifHandle,
                                                out iptcHandle));

			// On failure both outputs are null, so a null exif or iptc can mean either a failed
			// read or metadata the file does not have.
			if (retval)
			{
				if (0 != exifHandle)
					exif = new EXIF_ObjectInfo(exifHandle);
				else
					exif = null;

				if (0 != iptcHandle)
					iptc = new IPTC_ObjectInfo(iptcHandle);
				else
					iptc = null;
			}
			else
			{
				exif = null;
				iptc = null;
			}

			return retval;
		}

		public bool mergeMetaData (
							string inputFile, 
							string outputFile,
							EXIF_ObjectInfo exif,
							IPTC_ObjectInfo iptc,
                            out string errorMessage)
		{
			uint exifHandle;
			uint iptcHandle;

			// A null object is sent as handle 0, the same value getImageFileMetadata gets for
			// missing metadata, so a pair read from one file can be passed straight back here.
			if (null != exif)
				exifHandle = exif.handle;
			else
				exifHandle = 0;

			if (null != iptc)
				iptcHandle = iptc.handle;
			else
				iptcHandle = 0;
				
			return (0 != PolyImageProDLL.cMergeMetadata(
							inputFile, 
							outputFile,
							exifHandle,
							iptcHandle,
                            out errorMessage));
		}

		public bool mergeComment (
							string comment,
							string JPEGFile, 
							string outputFile)
		{
			// Unlike most methods here, this one has no error message output, so a failure is
			// reported only as false.
			return (0 != PolyImageProDLL.cMergeComment(
							comment,
							JPEGFile,
							outputFile));
		}
        //
        // Printing
        //

		public bool printImageFile (
                          string fileName,
                          IntPtr hDC,
                          Rectangle pagePos,
                          bool interpolate,
                          bool minimizeTransfer, 
                          bool strictJPEGCompliance,
                          out string errorMessage)
        {
			// The rectangle is passed as its four edges, with Right as Left plus Width and Bottom
			// as Top plus Height, so a rectangle at 10,20 sized 100 by 50 sends 10, 20, 110, 70.
			return (0 != PolyImageProDLL.cPrintImageFile (
                                            fileName,
                                            hDC,
                                            pagePos.Left,
                                            pagePos.Top,
                                            pagePos.Right, 
                                            pagePos.Bottom,
                                            BoolConverter.convertBool (interpolate),
                                            BoolConverter.convertBool (minimizeTransfer), 
                                            BoolConverter.convertBool(strictJPEGCompliance),
                                            out errorMessage));
        }

		// Rotation
		public bool rotateImageFile (
                          string inputFile,
                          string outputFile,
                          RotateType rotateOp,
                          bool allowCropping, 
                          bool useOrientation, 
                          bool normalizeOrientation, 
                          out string errorMessage)
		{
            // Uses the extended rotate call, passing the RotateType value unchanged along with the
            // three converted flags.
            return (0 != PolyImageProDLL.cRotateImageFileEx (
                                            inputFile,
                                            outputFile,
                                            rotateOp,
                                            BoolConverter.convertBool (allowCropping),
                                            BoolConverter.convertBool (useOrientation), 
                                            BoolConverter.convertBool (normalizeOrientation), 
                                            out errorMessage));
        }

        //
        // Misc
        //

        public bool isSupportedImageFile (string fileName, bool strictJPEGCompliance, bool verifyContents)
        {
            // With verifyContents false, the result is based only on what the call checks without
            // that flag, so a true answer may not mean the file can be read.
            return (0 != PolyImageProDLL.cIsSupportedImageFile (fileName,
                                                                BoolConverter.convertBool(strictJPEGCompliance),
                                                                BoolConverter.convertBool (verifyContents)));
        }

        /// <summary>
        /// The property has a setter but no getter, so the value chosen cannot be read back through
        /// this class.
        /// </summary>
        public bool useNikonSDK
        {
            set 
            { 
                PolyImageProDLL.cUseNikonSDK(BoolConverter.convertBool(value)); 
            }
        }
	}
}
