/*
 * Checks that a PolyImagePro created directly refuses to work and says why, while one from
 * Engine.Licensed reports no image until newImage builds one and raises LoadComplete with true.
 * Test parallelization is off for the whole assembly, so tests that write the same fixed file
 * names never run at once.
 */
using System.Drawing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PolyImageProNet.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void WithoutLicenceNoSessionOpens_BehindItNewImageWorks()
        {
            using (var refused = new PolyImagePro())
            {
                ImageInfo none;
                Assert.False(refused.getImageInfo(out none));
                Assert.Contains("not licensed", refused.lastErrorMessage);
            }

            using (var pip = Engine.Licensed())
            {
                bool? loaded = null;
                pip.LoadComplete += ok => loaded = ok;
                ImageInfo info;
                Assert.False(pip.getImageInfo(out info));
                pip.newImage(40, 30, Color.Red);
                Assert.True(loaded);
                Assert.True(pip.getImageInfo(out info));
                Assert.Equal(40, info.width);
                Assert.Equal(30, info.height);
            }
        }
    }
}
