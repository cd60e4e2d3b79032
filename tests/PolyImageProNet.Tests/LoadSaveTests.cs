/*
 * Exercises loading, saving and pixel export against an 8 × 6 test image whose known pixels are
 * red at (0, 0), green at (1, 4) and blue at (7, 5). Images come in from files, byte arrays,
 * System.Drawing bitmaps and DIBs, and go out to files, memory, bitmaps and raw sample arrays.
 * Each path is checked by reading those pixels back through AssertPixel. Failing calls are
 * expected to return false and fill lastErrorMessage rather than throw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Xunit;

namespace PolyImageProNet.Tests
{
    public class LoadSaveTests
    {
        /// <summary>
        /// Also used by the raw tests: the pixel must be readable, and each channel must lie within
        /// ±tolerance of the expected value, so with tolerance 40 and an expected 255 any value
        /// from 215 up passes.
        /// </summary>
        internal static void AssertPixel(PolyImagePro pip, int x, int y, int r, int g, int b, int tolerance = 0)
        {
            ushort pr, pg, pb;
            Assert.True(pip.getPixelColor(new Point(x, y), out pr, out pg, out pb));
            Assert.InRange(pr, r - tolerance, r + tolerance);
            Assert.InRange(pg, g - tolerance, g + tolerance);
            Assert.InRange(pb, b - tolerance, b + tolerance);
        }

        [Fact]
        public void LoadsFilesAndMemory()
        {
            using(PolyImagePro pip = Engine.Licensed())
            {
                var loads = new List<bool>();
                var progress = new List<short>();
                // Each successful load should raise LoadComplete once with true; the list is
                // compared at the end against four entries, one per load.
                pip.LoadComplete += ok => loads.Add(ok);
                pip.OperationProgress += p => progress.Add(p);

                Assert.True(pip.load(TestImages.Png(), 0));
                ImageInfo info;
                Assert.True(pip.getImageInfo(out info));
                Assert.Equal(8, info.width);
                Assert.Equal(6, info.height);
                Assert.Equal(FormatType.PNG, info.format);
                AssertPixel(pip, 0, 0, 255, 0, 0);
                AssertPixel(pip, 1, 4, 0, 255, 0);
                AssertPixel(pip, 7, 5, 0, 0, 255);
                // At least one OperationProgress report during the PNG load must reach 100.
                Assert.Contains((short)100, progress);

                // JPEG is lossy, so only the red corner is checked, with a tolerance of 40.
                Assert.True(pip.load(TestImages.File("test.jpg", System.Drawing.Imaging.ImageFormat.Jpeg), 0));
                Assert.True(pip.getImageInfo(out info));
                Assert.Equal(FormatType.JPG, info.format);
                AssertPixel(pip, 0, 0, 255, 0, 0, 40);

                Assert.True(pip.loadData(File.ReadAllBytes(TestImages.Png()), 0, "png", 0, 0, ResampleType.Bilinear));
                AssertPixel(pip, 7, 5, 0, 0, 255);
                using(Bitmap bm = TestImages.Bitmap())
                    Assert.True(pip.loadDrawingBitmap(bm));
                AssertPixel(pip, 1, 4, 0, 255, 0);
                Assert.Equal(new[] { true, true, true, true }, loads);
            }
        }

        [Fact]
        public void SavedImagesLoadBack()
        {
            using(PolyImagePro pip = Engine.Licensed())
            using(PolyImagePro back = Engine.Licensed())
            {
                Assert.True(pip.load(TestImages.Png(), 0));
                foreach(var f in new[] { FormatType.BMP_Uncompressed, FormatType.PNG, FormatType.TIFF_LZW, FormatType.JPG })
                {
                    // The extension is the enum member's name, such as saved.TIFF_LZW, and the
                    // second session reloads each format in turn.
                    string path = Path.Combine(TestImages.Folder, "saved." + f);
                    Assert.True(pip.save(path, f, false), pip.lastErrorMessage);
                    Assert.True(back.load(path, 0), back.lastErrorMessage);
                    int tolerance = f == FormatType.JPG ? 60 : 0;
                    AssertPixel(back, 0, 0, 255, 0, 0, tolerance);
                    AssertPixel(back, 7, 5, 0, 0, 255, tolerance);
                    // For JPEG the green pixel is left unchecked, and only the two corners are
                    // compared, with a tolerance of 60.
                    if(f != FormatType.JPG)
                        AssertPixel(back, 1, 4, 0, 255, 0);
                }

                byte[] data;
                Assert.True(pip.saveToMemory(FormatType.PNG, out data));
                // An empty format hint is given, so the load must succeed from the PNG bytes
                // alone.
                Assert.True(back.loadData(data, 0, "", 0, 0, ResampleType.Bilinear));
                AssertPixel(back, 1, 4, 0, 255, 0);
            }
        }

        [Fact]
        public void PixelsComeBackToDotNet()
        {
            using(PolyImagePro pip = Engine.Licensed())
            {
                Assert.True(pip.load(TestImages.Png(), 0));
                using(Bitmap bm = pip.getDrawingBitmap())
                {
                    Assert.Equal(new Size(8, 6), bm.Size);
                    Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), bm.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), bm.GetPixel(1, 4).ToArgb());
                    Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), bm.GetPixel(7, 5).ToArgb());
                }

                byte[] samples;
                Assert.True(pip.getImage8(out samples));
                // Samples are 3 bytes per pixel, row after row: 8 × 6 × 3 = 144, and pixel (1, 4)
                // starts at (4 × 8 + 1) × 3 = 99, with green in its middle byte.
                Assert.Equal(8 * 6 * 3, samples.Length);
                Assert.Equal(new byte[] { 0, 255, 0 }, new[] { samples[(4 * 8 + 1) * 3], samples[(4 * 8 + 1) * 3 + 1], samples[(4 * 8 + 1) * 3 + 2] });

                int[] lum, red, green, blue;
                pip.getImageHistogram(out lum, out red, out green, out blue, true);
                // These are counts of pixels with that channel at 255, and 23 + 1 + 24 adds up to
                // the 48 pixels of the image.
                Assert.Equal(23, red[255]);
                Assert.Equal(1, green[255]);
                Assert.Equal(24, blue[255]);

                byte[] dib;
                Assert.True(pip.getDIB(out dib));
                using(PolyImagePro copy = Engine.Licensed())
                {
                    // A DIB taken from one session must rebuild the same pixels in another.
                    Assert.True(copy.loadDIB(dib, true));
                    AssertPixel(copy, 1, 4, 0, 255, 0);
                }
            }
        }

        [Fact]
        public void FailuresLeaveAMessage()
        {
            using(PolyImagePro pip = Engine.Licensed())
            {
                bool? loaded = null;
                pip.LoadComplete += ok => loaded = ok;
                Assert.False(pip.load(Path.Combine(TestImages.Folder, "missing.png"), 0));
                // A failed load still raises LoadComplete, but with false.
                Assert.False(loaded);
                Assert.NotEmpty(pip.lastErrorMessage);

                Assert.False(pip.loadData(new byte[] { 1, 2, 3, 4, 5 }, 0, "", 0, 0, ResampleType.Bilinear));
                Assert.NotEmpty(pip.lastErrorMessage);

                // Only failed loads came before, so the session has no image and saving must fail
                // with a message saying so.
                Assert.False(pip.save(Path.Combine(TestImages.Folder, "none.png"), FormatType.PNG, false));
                Assert.Contains("no image", pip.lastErrorMessage);

                pip.newImage(4, 4, Color.White);
                // AWD is refused for writing even when an image is present.
                Assert.False(pip.save(Path.Combine(TestImages.Folder, "x.awd"), FormatType.AWD, false));
                Assert.Contains("cannot be written", pip.lastErrorMessage);
            }
        }
    }
}
