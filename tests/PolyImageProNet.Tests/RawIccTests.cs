/*
 * Checks camera raw development and ICC profile handling against inputs built inside the test: a
 * DNG assembled byte by byte, and a linear RGB profile made through lcms2 by platform invoke. The
 * raw test opens the DNG in a CameraRawObj, changes its white balance and size, and develops it
 * into a PolyImagePro again and again, comparing one pixel from each half. The profile test
 * converts, attaches, embeds and saves profiles, then reads them back from JPEG files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace PolyImageProNet.Tests
{
    public class RawIccTests
    {
        /// <summary>
        /// A minimal uncompressed linear DNG: 32 x 24, grey on the left half, green on the right, 16 bits, shot in
        /// daylight by a camera whose red and blue channels are less sensitive than its green.
        /// </summary>
        static string Dng()
        {
            // Every pixel has three 16-bit samples; divided by the neutral written below (0.55, 1,
            // 0.75), the left half's 16500, 30000 and 22500 all become 30000, a true grey, while
            // the right half's become 10000, 40000 and 20000.
            const int width = 32, height = 24;
            var pixels = new MemoryStream();
            var w = new BinaryWriter(pixels);
            for(int y = 0; y < height; y++)
                for(int x = 0; x < width; x++)
                    foreach(ushort v in x < 16 ? new ushort[] { 16500, 30000, 22500 } : new ushort[] { 5500, 40000, 15000 })
                        w.Write(v);
            var extra = new MemoryStream();
            var tags = new List<Tuple<ushort, ushort, uint, byte[]>>();
            // Entries are written in the order added, which is the ascending tag order TIFF
            // requires; values longer than four bytes go to the extra area after the directory.
            Action<ushort, ushort, uint, byte[]> tag = (t, type, count, value) => tags.Add(Tuple.Create(t, type, count, value));
            Func<uint, byte[]> u32 = BitConverter.GetBytes;
            // A 16-bit value is widened to four little-endian bytes, so it fills the inline value
            // field with the short in its first two bytes.
            Func<ushort, byte[]> u16 = v => BitConverter.GetBytes((uint)v);
            Func<string, byte[]> ascii = s => System.Text.Encoding.ASCII.GetBytes(s + "\0");
            var matrix = new MemoryStream();
            // XYZ to camera: linear sRGB, its red seen at 0.55 and its blue at 0.75.
            foreach(int v in new[] { 17823, -8455, -2742, -9689, 18758, 415, 418, -1530, 7928 })
            {
                matrix.Write(BitConverter.GetBytes(v), 0, 4);
                // Each signed rational is the integer over 10000, so 17823 stands for 1.7823.
                matrix.Write(BitConverter.GetBytes(10000), 0, 4);
            }
            var neutral = new MemoryStream();
            foreach(uint v in new uint[] { 5500, 10000, 10000, 10000, 7500, 10000 })
                neutral.Write(BitConverter.GetBytes(v), 0, 4);
            tag(254, 4, 1, u32(0));
            tag(256, 3, 1, u16(width));
            tag(257, 3, 1, u16(height));
            tag(258, 3, 3, new byte[] { 16, 0, 16, 0, 16, 0 });
            tag(259, 3, 1, u16(1));
            tag(262, 3, 1, u16(34892));
            tag(271, 2, 8, ascii("TestCam"));
            tag(272, 2, 5, ascii("Raw1"));
            // The pixel offset is unknown until the file is laid out, so this entry holds zero and
            // is patched at stripEntry.
            tag(273, 4, 1, null);
            tag(277, 3, 1, u16(3));
            tag(278, 3, 1, u16(height));
            tag(279, 4, 1, u32((uint)pixels.Length));
            tag(284, 3, 1, u16(1));
            tag(50706, 1, 4, new byte[] { 1, 4, 0, 0 });
            tag(50708, 2, 13, ascii("TestCam Raw1"));
            tag(50721, 10, 9, matrix.ToArray());
            tag(50728, 5, 3, neutral.ToArray());
            tag(50778, 3, 1, u16(21));
            // After the 8-byte header the directory takes 2 bytes of count, 12 per entry and a
            // 4-byte next offset: with 18 entries, 8 + 2 + 216 + 4 = 230.
            uint extraStart = (uint)(8 + 2 + tags.Count * 12 + 4);
            var file = new MemoryStream();
            var f = new BinaryWriter(file);
            f.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
            f.Write(8u);
            f.Write((ushort)tags.Count);
            foreach(var t in tags)
            {
                f.Write(t.Item1);
                f.Write(t.Item2);
                f.Write(t.Item3);
                if(t.Item4 == null)
                    f.Write(0u);
                else if(t.Item4.Length <= 4)
                    f.Write(t.Item4.Length == 4 ? t.Item4 : new byte[] { t.Item4[0], t.Item4.Length > 1 ? t.Item4[1] : (byte)0, 0, 0 });
                else
                {
                    f.Write(extraStart + (uint)extra.Length);
                    extra.Write(t.Item4, 0, t.Item4.Length);
                    // Odd lengths are padded so that every later value starts on an even offset;
                    // the 5-byte "Raw1" string takes 6.
                    if(extra.Length % 2 == 1) extra.WriteByte(0);
                }
            }
            f.Write(0u);
            f.Write(extra.ToArray());
            // Header, directory and 130 bytes of extra values end at 360, where the pixel data
            // starts.
            uint pixelStart = (uint)file.Length;
            f.Write(pixels.ToArray());
            byte[] bytes = file.ToArray();
            // Skips the header and count to entry 8, tag 273, and then its tag, type and count
            // fields to reach the value: 10 + 96 + 8 = 114.
            int stripEntry = 8 + 2 + tags.FindIndex(t => t.Item1 == 273) * 12 + 8;
            BitConverter.GetBytes(pixelStart).CopyTo(bytes, stripEntry);
            Directory.CreateDirectory(TestImages.Folder);
            string path = Path.Combine(TestImages.Folder, "test.dng");
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// lcms2 is bound by its Linux shared-library name, so these tests need that library
        /// present.
        /// </summary>
        [DllImport("liblcms2.so.2")] static extern IntPtr cmsBuildGamma(IntPtr context, double gamma);
        [DllImport("liblcms2.so.2")] static extern IntPtr cmsCreateRGBProfile(double[] whitePoint, double[] primaries, IntPtr[] transfer);
        [DllImport("liblcms2.so.2")] static extern int cmsSaveProfileToMem(IntPtr profile, byte[] memory, ref uint size);
        [DllImport("liblcms2.so.2")] static extern int cmsCloseProfile(IntPtr profile);

        /// <summary>
        /// An RGB profile with sRGB's primaries and D65 white, but a linear tone curve (lcms2 makes it).
        /// </summary>
        static byte[] LinearProfile()
        {
            IntPtr curve = cmsBuildGamma(IntPtr.Zero, 1.0);
            IntPtr profile = cmsCreateRGBProfile(new[] { 0.3127, 0.3290, 1.0 },
                new[] { 0.64, 0.33, 1.0, 0.30, 0.60, 1.0, 0.15, 0.06, 1.0 }, new[] { curve, curve, curve });
            uint size = 0;
            // The first call, with a null buffer, only reports the size needed; the second fills
            // the buffer.
            cmsSaveProfileToMem(profile, null, ref size);
            byte[] bytes = new byte[size];
            cmsSaveProfileToMem(profile, bytes, ref size);
            cmsCloseProfile(profile);
            return bytes;
        }

        /// <summary>
        /// Returns the channels as an array, so whole pixels can be compared with Assert.Equal and
        /// indexed by channel.
        /// </summary>
        static int[] Rgb(PolyImagePro pip, int x, int y)
        {
            ushort r, g, b;
            Assert.True(pip.getPixelColor(new Point(x, y), out r, out g, out b));
            return new int[] { r, g, b };
        }

        [Fact]
        public void CameraRawIsOpenedAndDeveloped()
        {
            var progress = new List<short>();
            using(var raw = new CameraRawObj(Dng(), RawInterpolationMethod.RI_HighPrecision))
            using(PolyImagePro pip = Engine.Licensed())
            {
                Assert.True(raw.validImage, raw.lastErrorMessage);
                Assert.Equal(32, raw.width);
                Assert.Equal(24, raw.height);

                // The as-shot temperature follows from the file's neutral and must fall in the
                // daylight range.
                int daylight = raw.colorTemperature;
                Assert.InRange(daylight, 6000, 7000);
                Assert.True(pip.developCameraRaw(raw, true, false));
                int[] grey = Rgb(pip, 4, 5);
                // The grey left half develops with red equal to blue.
                Assert.Equal(grey[0], grey[2]);
                raw.colorTemperature = daylight;
                Assert.True(pip.developCameraRaw(raw, false, false));
                // Setting the temperature back to the value read must reproduce the first result
                // within 3 per channel.
                LoadSaveTests.AssertPixel(pip, 4, 5, grey[0], grey[1], grey[2], 3);

                // Subscribed only now, so just the later developments report progress.
                raw.OperationProgress += p => progress.Add(p);
                raw.colorTemperature = 3000;
                Assert.Equal(3000, raw.colorTemperature);
                Assert.True(pip.developCameraRaw(raw, false, true));
                ImageInfo info;
                Assert.True(pip.getImageInfo(out info));
                Assert.Equal(32, info.width);
                Assert.Equal(FormatType.DNG, info.format);
                // The session keeps the temperature the raw was developed at, and the EXIF Make
                // comes from the "TestCam" string written into the DNG.
                Assert.Equal(3000, pip.imageColorTemperature);
                int[] cool = Rgb(pip, 4, 5);
                Assert.Equal("TestCam", pip.EXIF_Info.Make);

                raw.colorTemperature = 8000;
                Assert.True(pip.developCameraRaw(raw, false, false));
                int[] warm = Rgb(pip, 4, 5);
                // A higher temperature must raise red relative to blue at the same grey pixel.
                Assert.True(warm[0] - warm[2] > cool[0] - cool[2], "8000 K should give a warmer image");
                Assert.NotEmpty(progress);

                // The neutral taken from the region must make pixel (24, 5) in the green half come
                // out with red and blue within 3 of each other.
                Assert.True(raw.setNeutralFromRegion(2, 20, 4));
                Assert.True(pip.developCameraRaw(raw, false, false));
                int[] neutral = Rgb(pip, 24, 5);
                Assert.InRange(neutral[0] - neutral[2], -3, 3);
                Assert.True(pip.developCameraRaw(raw, true, false));
                Assert.Equal(grey, Rgb(pip, 4, 5)); // still with its gamma

                // rawColorTemperature applies to raw files opened through load; Dng() rebuilds the
                // file on each call.
                pip.rawColorTemperature = 5500;
                Assert.True(pip.load(Dng(), 0));
                Assert.Equal(5500, pip.imageColorTemperature);
                Assert.Equal("TestCam", pip.EXIF_Info.Make);

                // reduceSize(16, 16) shrinks the 32 × 24 raw, and the developed width is expected
                // to be 16.
                raw.reduceSize(16, 16);
                Assert.True(pip.developCameraRaw(raw, true, false));
                Assert.True(pip.getImageInfo(out info));
                Assert.Equal(16, info.width);
            }

            string text = Path.Combine(TestImages.Folder, "notraw.dng");
            File.WriteAllText(text, "not a raw file");
            // A text file gives an object that reports itself invalid, with width 0 and a message,
            // rather than a constructor that throws.
            using(var notRaw = new CameraRawObj(text, RawInterpolationMethod.RI_LowPrecision))
            {
                Assert.False(notRaw.validImage);
                Assert.NotEmpty(notRaw.lastErrorMessage);
                Assert.Equal(0, notRaw.width);
            }
        }

        [Fact]
        public void IccProfilesConvertEmbedAndTravel()
        {
            byte[] linear = LinearProfile();
            using(PolyImagePro pip = Engine.Licensed())
            {
                pip.newImage(8, 8, Color.FromArgb(128, 128, 128));
                // Applying the profile converts the pixels: 128 decoded from sRGB is about 0.216
                // in linear light, roughly 55 of 255, inside the expected 50 to 60, and the
                // profile is embedded byte for byte.
                Assert.True(pip.applyICCProfile(linear, ProfileIntentType.IntentRelativeColorimetric));
                int grey = Rgb(pip, 1, 1)[0];
                Assert.InRange(grey, 50, 60);
                byte[] embedded;
                Assert.True(pip.getImageICCProfile(out embedded));
                Assert.Equal(linear, embedded);

                pip.newImage(8, 8, Color.White);
                // A new image starts without a profile; loadICCProfile attaches one as it is.
                Assert.False(pip.getImageICCProfile(out embedded));
                Assert.True(pip.loadICCProfile(linear));
                Assert.True(pip.getImageICCProfile(out embedded));
                Assert.Equal(linear, embedded);
                // Four arbitrary bytes are rejected by both calls, and the second leaves a
                // message.
                Assert.False(pip.loadICCProfile(new byte[] { 1, 2, 3, 4 }));
                Assert.False(pip.applyICCProfile(new byte[] { 1, 2, 3, 4 }, ProfileIntentType.IntentPerceptual));
                Assert.Contains("not a valid profile", pip.lastErrorMessage);

                string with = Path.Combine(TestImages.Folder, "with-icc.jpg"), without = Path.Combine(TestImages.Folder, "without-icc.jpg");
                // saveICCProfileEnabled decides whether save embeds the attached profile, as the
                // reload of each JPEG shows.
                pip.saveICCProfileEnabled = true;
                Assert.True(pip.save(with, FormatType.JPG, false));
                pip.saveICCProfileEnabled = false;
                Assert.True(pip.save(without, FormatType.JPG, false));
                using(PolyImagePro back = Engine.Licensed())
                {
                    Assert.True(back.load(with, 0));
                    Assert.True(back.getImageICCProfile(out embedded));
                    Assert.Equal(linear, embedded);
                    Assert.True(back.load(without, 0));
                    Assert.False(back.getImageICCProfile(out embedded));
                }
            }
        }
    }
}
