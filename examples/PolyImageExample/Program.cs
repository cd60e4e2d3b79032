using System;
using PolyImageProNet;

namespace PolyImageExample
{
    /// <summary>
    /// Uses the library as a caller would: the engine opens no session until it is licensed.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            using (PolyImagePro pip = new PolyImagePro())
            {
                short major, minor;
                pip.getVersion(out major, out minor);
                Console.WriteLine("Engine version " + major + "." + minor);

                ImageInfo info;
                pip.newImage(64, 48, System.Drawing.Color.White);
                if (pip.getImageInfo(out info))
                    Console.WriteLine("New image: " + info.width + " x " + info.height);
                else
                    Console.WriteLine("The engine refused: " + pip.lastErrorMessage);

            }
            return 0;
        }
    }
}
