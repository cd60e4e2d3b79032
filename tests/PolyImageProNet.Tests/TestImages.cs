/*
 * Builds a small known bitmap and saves copies of it into one temporary folder, so tests can open
 * files in a chosen format and check the colours they read back.
 */
using System.Drawing;
using System.IO;

namespace PolyImageProNet.Tests
{
    /// <summary>
    /// Images made for the tests: 8 x 6, red on the left half, blue on the right, one green pixel at (1, 4).
    /// </summary>
    static class TestImages
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "PolyImageProNet.Tests");

        public static Bitmap Bitmap()
        {
            Bitmap bm = new Bitmap(8, 6, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            for(int y = 0; y < 6; y++)
                for(int x = 0; x < 8; x++)
                    bm.SetPixel(x, y, x < 4 ? Color.FromArgb(255, 0, 0) : Color.FromArgb(0, 0, 255));
            // Set after the fill so it replaces the red pixel there, since x 1 is in the left
            // half.
            bm.SetPixel(1, 4, Color.FromArgb(0, 255, 0));
            return bm;
        }

        public static string File(string name, System.Drawing.Imaging.ImageFormat format)
        {
            // Does nothing when the folder already exists, so every call can run it.
            Directory.CreateDirectory(Folder);
            string path = Path.Combine(Folder, name);
            // The bitmap is disposed once saved, and callers get only the path.
            using(Bitmap bm = Bitmap())
                bm.Save(path, format);
            return path;
        }

        public static string Png() { return File("test.png", System.Drawing.Imaging.ImageFormat.Png); }
    }
}
