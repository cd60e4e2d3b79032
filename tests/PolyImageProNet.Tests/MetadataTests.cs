/*
 * Checks that EXIF and IPTC metadata survive reading, merging into copies and saving, with the
 * external exiftool both tagging the source JPEG and confirming what the library wrote. Reads go
 * through a loaded PolyImagePro or through Utilities directly from a file. Writes go through
 * Utilities.mergeMetaData, which copies a source file to a new path with the given blocks, or
 * through assigning EXIF_Info and IPTC_Info before save. Getters of absent fields are expected to
 * throw NoEXIFDataException or NoIPTCDataException.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

namespace PolyImageProNet.Tests
{
    public class MetadataTests
    {
        /// <summary>
        /// Runs exiftool and returns its trimmed standard output; the output is read to the end
        /// before WaitForExit so that a full pipe cannot stall the child, and a non-zero exit code
        /// fails the test.
        /// </summary>
        static string ExifTool(string args)
        {
            // Decoding as UTF-8 lets non-ASCII values such as city names compare as .NET strings.
            var info = new ProcessStartInfo("exiftool", args)
            {
                UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = System.Text.Encoding.UTF8
            };
            using(Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output.Trim();
            }
        }

        /// <summary>
        /// A JPEG made for the test, its EXIF and IPTC written by exiftool.
        /// </summary>
        static string TaggedJpeg()
        {
            // exiftool edits the file in place with -overwrite_original and keeps no backup; -q
            // silences its messages.
            string jpeg = TestImages.File("tagged.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            ExifTool("-q -overwrite_original -Make=Canon -DateTimeOriginal=\"2020:01:02 03:04:05\" -ExposureTime=1/125 " +
                     "-GPSLatitude=48.5 -GPSLatitudeRef=N -Keywords=one -Keywords=two -City=München " + jpeg);
            return jpeg;
        }

        [Fact]
        public void ExifIsReadAndWrittenBack()
        {
            string jpeg = TaggedJpeg();
            using(PolyImagePro pip = Engine.Licensed())
            {
                Assert.True(pip.load(jpeg, 0));
                EXIF_ObjectInfo exif = pip.EXIF_Info;
                Assert.Equal("Canon", exif.Make);
                Assert.Equal("2020:01:02 03:04:05", exif.DateTimeOriginal);
                // Compared to six decimal places, since 1/125 comes back as a double.
                Assert.Equal(1.0 / 125, exif.ExposureTime, 6);
                // The 48.5 degrees written as a decimal come back split into 48 degrees and 0.5 ×
                // 60 = 30 minutes.
                Assert.Equal(48, exif.GPSLatitude.degrees);
                Assert.Equal(30, exif.GPSLatitude.minutes);
                Assert.Equal("N", exif.GPSLatitudeRef);
                // Artist was never written, so its getter throws rather than returning an empty
                // value.
                Assert.Throws<NoEXIFDataException>(() => exif.Artist);
                string date;
                Assert.True(pip.getImageCameraDate(out date));
                Assert.Equal("2020:01:02 03:04:05", date);

                var utilities = new Utilities();
                EXIF_ObjectInfo fromFile;
                IPTC_ObjectInfo iptc;
                // Utilities reads the same block from the file path, with no session involved.
                Assert.True(utilities.getImageFileMetadata(jpeg, false, false, out fromFile, out iptc));
                Assert.Equal("Canon", fromFile.Make);

                EXIF_ObjectInfo mine = new EXIF_ObjectInfo();
                mine.Artist = "Me";
                mine.ISOSpeed = 400;
                mine.GPSLongitude = new GPSCoordinate(11, 15, 30.5);
                // The fourth value comes back as SubjectAreaHeight; the diameter form stays unset,
                // and its getter throws.
                mine.putSubjectAreaRect(10, 20, 30, 40);
                // Compared byte for byte after the round trip.
                mine.UserComment = new byte[] { 65, 83, 67, 73, 73, 0, 0, 0, 104, 105 };
                Assert.Throws<NoEXIFDataException>(() => mine.SubjectAreaDiameter);
                string copy = Path.Combine(TestImages.Folder, "merged.jpg"), error;
                // The null IPTC argument leaves the source's IPTC in the copy, which is why
                // keyword "two" is still found below.
                Assert.True(utilities.mergeMetaData(jpeg, copy, mine, null, out error), error);
                Assert.True(utilities.getImageFileMetadata(copy, false, false, out fromFile, out iptc));
                Assert.Equal("Me", fromFile.Artist);
                Assert.Equal(400, fromFile.ISOSpeed);
                Assert.Equal(30.5, fromFile.GPSLongitude.seconds, 6);
                Assert.Equal(40, fromFile.SubjectAreaHeight);
                Assert.Equal(mine.UserComment, fromFile.UserComment);
                Assert.Equal("two", iptc.Keyword(1));
                // exiftool reading the copy confirms that the written EXIF can be read by another
                // tool.
                Assert.Equal("Me", ExifTool("-s3 -Artist " + copy));
                string text;
                // The first separator joins a name to its value and the second joins entries,
                // giving text such as "Artist=Me; ...".
                Assert.True(fromFile.getAsString("=", "; ", out text));
                Assert.Contains("Artist=Me", text);
                string png = Path.Combine(TestImages.Folder, "merged.png"), gif = TestImages.File("test.gif", System.Drawing.Imaging.ImageFormat.Gif);
                // The IPTC read from the merged JPEG is carried into a PNG copy, so PNG must take
                // both blocks, while GIF is expected to refuse with an error.
                Assert.True(utilities.mergeMetaData(TestImages.Png(), png, mine, iptc, out error), error);
                Assert.True(utilities.getImageFileMetadata(png, false, false, out fromFile, out iptc));
                Assert.Equal("Me", fromFile.Artist);
                Assert.Equal("two", iptc.Keyword(1));
                Assert.False(utilities.mergeMetaData(gif, Path.Combine(TestImages.Folder, "merged.gif"), mine, null, out error));
                Assert.NotEmpty(error);

                pip.newImage(10, 10, Color.Red);
                mine.Orientation = 6;
                mine.XResolution = mine.YResolution = 150;
                // Assigning EXIF_Info to a new image makes save write that block, including the
                // orientation and resolution set just above.
                pip.EXIF_Info = mine;
                string saved = Path.Combine(TestImages.Folder, "with-exif.jpg");
                Assert.True(pip.save(saved, FormatType.JPG, false));
                // -s3 prints bare values, one per line, and -n keeps them numeric, so the expected
                // text is "6\n150".
                Assert.Equal("6\n150", ExifTool("-s3 -n -Orientation -XResolution " + saved));
                Assert.True(pip.load(saved, 0));
                Assert.Equal("Me", pip.EXIF_Info.Artist);
                string tiff = Path.Combine(TestImages.Folder, "with-exif.tif");
                Assert.True(pip.save(tiff, FormatType.TIFF_LZW, false));
                // TIFF output carries EXIF too, checked both by exiftool and by loading the file
                // back.
                Assert.Equal("Me", ExifTool("-s3 -Artist " + tiff));
                Assert.True(pip.load(tiff, 0));
                Assert.Equal(400, pip.EXIF_Info.ISOSpeed);
            }
        }

        [Fact]
        public void IptcIsReadAndWrittenBack()
        {
            string jpeg = TaggedJpeg();
            using(PolyImagePro pip = Engine.Licensed())
            {
                Assert.True(pip.load(jpeg, 0));
                IPTC_ObjectInfo iptc = pip.IPTC_Info;
                Assert.Equal(2, iptc.Keyword_Count);
                Assert.Equal("one", iptc.Keyword(0));
                Assert.Equal("München", iptc.City); // Latin-1, as the record declares no character set
                // Index 2 is past the two keywords, so it throws like an absent field.
                Assert.Throws<NoIPTCDataException>(() => iptc.Keyword(2));
                Assert.Throws<NoIPTCDataException>(() => iptc.Headline);

                IPTC_ObjectInfo mine = new IPTC_ObjectInfo();
                // Setting index 0 twice replaces "alpha" with "gamma" rather than adding, so the
                // merged copy holds two keywords in the order gamma, beta.
                mine.Keyword(0, "alpha");
                mine.Keyword(1, "beta");
                mine.Keyword(0, "gamma");
                mine.Headline = "Head";
                mine.City = "Zürich";
                // Record 200 and its value are read back below as a pair at index 0.
                mine.ExtendedRecord(200, "extra");
                string copy = Path.Combine(TestImages.Folder, "merged-iptc.jpg"), error;
                var utilities = new Utilities();
                // With null EXIF the source's EXIF is kept, as the Make check below confirms.
                Assert.True(utilities.mergeMetaData(jpeg, copy, null, mine, out error), error);
                EXIF_ObjectInfo exif;
                Assert.True(utilities.getImageFileMetadata(copy, false, false, out exif, out iptc));
                Assert.Equal(2, iptc.Keyword_Count);
                Assert.Equal("gamma", iptc.Keyword(0));
                Assert.Equal("Head", iptc.Headline);
                short record;
                string value;
                iptc.ExtendedRecord(0, out record, out value);
                Assert.Equal(200, record);
                Assert.Equal("extra", value);
                Assert.Equal("Canon", exif.Make);
                // exiftool joins a list with ", ", so both keywords must be separate entries, in
                // order.
                Assert.Equal("gamma, beta", ExifTool("-s3 -Keywords " + copy));
                Assert.Equal("Zürich", ExifTool("-s3 -City " + copy));
                string text;
                Assert.True(iptc.getAsString("=", "; ", out text));
                Assert.Contains("Headline=Head", text);

                pip.newImage(10, 10, Color.Red);
                pip.IPTC_Info = mine;
                string tiff = Path.Combine(TestImages.Folder, "with-iptc.tif");
                // IPTC is also written into an uncompressed TIFF through the session's save.
                Assert.True(pip.save(tiff, FormatType.TIFF_Uncompressed, false));
                Assert.True(pip.load(tiff, 0));
                Assert.Equal("Head", pip.IPTC_Info.Headline);
                Assert.Equal(2, pip.IPTC_Info.Keyword_Count);

                string pages = Path.Combine(TestImages.Folder, "pages.tif"), merged = Path.Combine(TestImages.Folder, "merged-pages.tif");
                pip.newImage(10, 10, Color.Red);
                // Only the first save passes false as the third argument, so the first page starts
                // the file and two more are appended, giving exactly three pages.
                for(int page = 0; page < 3; page++)
                    Assert.True(pip.save(pages, FormatType.TIFF_LZW, page > 0));
                // Merging into a multi-page TIFF must keep all three pages; load's second argument
                // picks the page, counting from 0.
                Assert.True(utilities.mergeMetaData(pages, merged, null, mine, out error), error);
                Assert.True(pip.load(merged, 0));
                Assert.Equal("Head", pip.IPTC_Info.Headline);
                ImageInfo info;
                Assert.True(pip.getImageInfo(out info));
                Assert.Equal(3, info.pageCount);
                Assert.True(pip.load(merged, 2));
                Assert.Throws<NoIPTCDataException>(() => pip.IPTC_Info); // the blocks stand on the first page

                using(PolyImagePro none = Engine.Licensed())
                {
                    none.newImage(4, 4, Color.White);
                    // An image made by newImage has no metadata: IPTC_Info throws, while EXIF_Info
                    // returns null instead.
                    Assert.Throws<NoIPTCDataException>(() => none.IPTC_Info);
                    Assert.Null(none.EXIF_Info);
                }
            }
        }

        [Fact]
        public void FileUtilitiesWorkWithoutASession()
        {
            var utilities = new Utilities();
            FormatType format;
            long width, height;
            byte bits;
            short pages, hBlock, vBlock;
            string description, comments, cameraInfo, cameraDate, error;
            // Reads format and size from the file alone; C# requires every out value to be
            // assigned, even though only a few are checked.
            Assert.True(utilities.getImageFileInfo(TestImages.Png(), false, out format, out width, out height, out bits, out pages,
                out description, out comments, out cameraInfo, out cameraDate, out hBlock, out vBlock, out error));
            Assert.Equal(FormatType.PNG, format);
            Assert.Equal(8, width);
            Assert.Equal(6, height);

            string jpeg = TaggedJpeg(), commented = Path.Combine(TestImages.Folder, "commented.jpg");
            // mergeComment writes a commented copy, and the camera information then reported is
            // the Make set by TaggedJpeg.
            Assert.True(utilities.mergeComment("a comment", jpeg, commented));
            Assert.True(utilities.getImageFileInfo(commented, false, out format, out width, out height, out bits, out pages,
                out description, out comments, out cameraInfo, out cameraDate, out hBlock, out vBlock, out error));
            Assert.Equal(FormatType.JPG, format);
            Assert.Equal("a comment", comments);
            Assert.Equal("Canon", cameraInfo);

            // A missing file returns false with a message rather than throwing.
            Assert.False(utilities.getImageFileInfo(Path.Combine(TestImages.Folder, "missing.png"), false, out format, out width, out height,
                out bits, out pages, out description, out comments, out cameraInfo, out cameraDate, out hBlock, out vBlock, out error));
            Assert.NotEmpty(error);

            string turned = Path.Combine(TestImages.Folder, "turned.png");
            // Rotating 8 × 6 clockwise gives 6 × 8, and old (x, y) moves to (5 − y, x), so the
            // green pixel at (1, 4) lands at (1, 1).
            Assert.True(utilities.rotateImageFile(TestImages.Png(), turned, RotateType.RotateClockwise, false, false, false, out error), error);
            using(PolyImagePro pip = Engine.Licensed())
            {
                Assert.True(pip.load(turned, 0));
                ImageInfo info;
                Assert.True(pip.getImageInfo(out info));
                Assert.Equal(6, info.width);
                Assert.Equal(8, info.height);
                ushort r, g, b;
                Assert.True(pip.getPixelColor(new Point(1, 1), out r, out g, out b));
                Assert.Equal(255, g);
            }

            // With the last argument false only the name is judged, so the upper-case photo.JPG
            // passes though it does not exist; with it true the content is read, so a text file
            // named .png fails.
            Assert.True(utilities.isSupportedImageFile("photo.JPG", false, false));
            Assert.False(utilities.isSupportedImageFile("notes.txt", false, false));
            File.WriteAllText(Path.Combine(TestImages.Folder, "fake.png"), "not an image");
            Assert.False(utilities.isSupportedImageFile(Path.Combine(TestImages.Folder, "fake.png"), false, true));
            Assert.True(utilities.isSupportedImageFile(TestImages.Png(), false, true));
        }
    }
}
