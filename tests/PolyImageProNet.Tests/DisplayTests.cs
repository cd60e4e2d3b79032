/*
 * Checks how an engine image is drawn on a device context, and how the PolyImageBox control
 * handles mouse selection, resizing, scrolling and a copied image. It also covers animated GIF
 * paging, clipboard round trips, and printing to a preview and to a file. Sessions come from
 * Engine.Licensed, and a box opens its own session when constructed, so each box is built while
 * Engine.Grant(true) holds. Pixels are compared through At, which ignores alpha. The checks rely
 * on the 8×6 test PNG, whose pixels (0,0), (1,4) and (7,5) are red, green and blue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PolyImageProNet.Tests
{
    public class DisplayTests
    {
        /// <summary>
        /// Opens the control's mouse handlers to the test.
        /// </summary>
        class TestBox : PolyImageBox
        {
            /// <summary>
            /// Any word other than "down" or "move" counts as a release. Each event is a single
            /// left-button click with no wheel movement.
            /// </summary>
            public void Mouse(string what, int x, int y)
            {
                var e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                if(what == "down") OnMouseDown(e);
                else if(what == "move") OnMouseMove(e);
                else OnMouseUp(e);
            }
        }

        /// <summary>
        /// Drops alpha, so a pixel compares equal to an opaque Color.FromArgb(r, g, b) whatever
        /// alpha it stored.
        /// </summary>
        static Color At(Bitmap bm, int x, int y)
        {
            Color c = bm.GetPixel(x, y);
            return Color.FromArgb(c.R, c.G, c.B);
        }

        [Fact]
        public void DrawsTheImageFittedAndCentred()
        {
            using(PolyImagePro pip = Engine.Licensed())
            using(Bitmap bm = new Bitmap(40, 40))
            {
                Assert.True(pip.load(TestImages.Png(), 0));
                Point offset;
                double scale;
                using(Graphics g = Graphics.FromImage(bm))
                {
                    IntPtr hdc = g.GetHdc();
                    Assert.True(pip.drawImage(hdc, new Rectangle(0, 0, 40, 40), Color.Gray, true, 1, 10,
                        ResampleType.NearestNeighbor, 1, false, true, Point.Empty, out offset, out scale,
                        false, TransitionEffectType.BlindsEffect, 0, false, true));
                    g.ReleaseHdc(hdc);
                }
                // Fitting the 8×6 image into 40×40 takes the smaller of 40/8 and 40/6, giving
                // scale 5 and a 40×30 picture. Centring leaves (40-30)/2 = 5 rows above it, hence
                // offset (0, 5).
                Assert.Equal(5.0, scale);
                Assert.Equal(new Point(0, 5), offset);
                // Rows 2 and 37 lie in the gray bands left above and below the centred picture.
                Assert.Equal(Color.FromArgb(128, 128, 128), At(bm, 20, 2));
                // Bitmap (2,6) maps back to image (2/5, (6-5)/5) = (0,0), which is red; (7,27)
                // maps to (1,4), green; (38,33) maps to (7,5), blue.
                Assert.Equal(Color.FromArgb(255, 0, 0), At(bm, 2, 6));
                Assert.Equal(Color.FromArgb(0, 255, 0), At(bm, 7, 27));
                Assert.Equal(Color.FromArgb(0, 0, 255), At(bm, 38, 33));
                Assert.Equal(Color.FromArgb(128, 128, 128), At(bm, 20, 37));
            }
        }

        [Fact]
        public void DraggingSelectsAnAreaInImagePixels()
        {
            Engine.Grant(true);
            TestBox box = new TestBox();
            // The grant is revoked before any other call, so everything after runs on the session
            // the box opened during construction.
            Engine.Grant(false);
            using(Form form = new Form())
            {
                form.ClientSize = new Size(200, 150);
                box.Dock = DockStyle.Fill;
                form.Controls.Add(box);
                form.Show();
                box.PIP.newImage(100, 75, Color.White);
                box.autoScaleDisplay = false;
                // With automatic scaling off and scale 2, control point (x, y) is image point
                // (x/2, y/2). The drag from (20,40) to (120,140) therefore spans image (10,20) to
                // (60,70).
                box.displayScale = 2;
                box.MouseFunction = PolyImageBox.MouseFunctionType.AreaSelectFunction;
                // Lets the shown form lay out the box before the mouse events arrive.
                Application.DoEvents();

                var rects = new List<Rectangle>();
                var ups = new List<Point>();
                box.PIP.OpRectangleChanged += r => rects.Add(r);
                box.eMouseUp += e => ups.Add(e.Location);
                box.Mouse("down", 20, 40);
                box.Mouse("move", 60, 100);
                box.Mouse("move", 120, 140);
                box.Mouse("up", 120, 140);
                // Only the last reported rectangle is checked: 60-10 = 50 wide and 70-20 = 50
                // high.
                Assert.Equal(new Rectangle(10, 20, 50, 50), rects[rects.Count - 1]);
                // The box's own mouse-up event fires once, with the point in image pixels.
                Assert.Equal(new[] { new Point(60, 70) }, ups);
                Assert.True(box.validOpRect);

                // Disposed with the selection still drawn: its marquee timer stops.
                box.Dispose();
                // Pumps messages ten times, 20 ms apart (about 200 ms), so any pending timer tick
                // runs after the dispose.
                for(int i = 0; i < 10; i++, System.Threading.Thread.Sleep(20))
                    Application.DoEvents();
            }
        }

        [Fact]
        public void TheViewFollowsResizingScrollingAndACopiedImage()
        {
            Engine.Grant(true);
            // Both boxes are built, and the copy made, under one grant, because copyFrom opens a
            // new session for the box.
            TestBox box = new TestBox(), other = new TestBox();
            using(Form form = new Form())
            {
                form.ClientSize = new Size(200, 150);
                box.Dock = DockStyle.Fill;
                form.Controls.Add(box);
                form.Show();
                other.PIP.newImage(100, 600, Color.White);
                box.copyFrom(other);
                Engine.Grant(false);
                box.autoScaleDisplay = false;
                Application.DoEvents();

                // The copy stays in the box's own image object, whose events reach the box.
                Assert.True(box.PIP.setOpRectangle(new Rectangle(1, 1, 5, 5)));
                Assert.True(box.validOpRect);

                int resized = 0;
                box.Resize += (s, e) => resized++;
                // Growing the form by 100 rows resizes the docked box, and exactly one Resize is
                // counted.
                form.ClientSize = new Size(200, 250);
                Application.DoEvents();
                Assert.Equal(1, resized);

                // A page up from less than a page below the top reaches the first row.
                box.origin = new Point(0, 50);
                // The vertical bar is one of the box's child controls and is found by its type.
                VScrollBar bar = null;
                foreach(Control c in box.Controls)
                    if(c is VScrollBar) bar = (VScrollBar)c;
                Assert.True(bar.Visible);
                // ScrollBar.OnScroll is protected, so reflection raises the page-up scroll a user
                // would cause, with new value 50.
                typeof(ScrollBar).GetMethod("OnScroll", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(bar, new object[] { new ScrollEventArgs(ScrollEventType.LargeDecrement, 50) });
                Assert.Equal(0, box.origin.Y);
            }
            // other was never added to a form, so it is disposed here; box is disposed along with
            // the form's controls.
            other.Dispose();
        }

        [Fact]
        public void StepsThroughAnAnimatedGif()
        {
            using(PolyImagePro pip = Engine.Licensed())
            {
                string gif = Path.Combine(TestImages.Folder, "animated.gif");
                pip.newImage(4, 4, Color.Red);
                // The last save argument controls appending: false writes a new one-frame GIF, and
                // true adds the blue frame, giving the two pages checked below.
                Assert.True(pip.save(gif, FormatType.GIF, false));
                pip.newImage(4, 4, Color.Blue);
                Assert.True(pip.save(gif, FormatType.GIF, true));

                Assert.True(pip.load(gif, 0));
                ImageInfo info;
                Assert.True(pip.getImageInfo(out info));
                Assert.Equal(2, info.pageCount);
                Assert.Equal(Color.FromArgb(255, 0, 0), At(pip.getDrawingBitmap(), 1, 1));
                Assert.True(pip.loadNextAnimatedGIFPage(Color.White));
                Assert.Equal(Color.FromArgb(0, 0, 255), At(pip.getDrawingBitmap(), 1, 1));
                // Past the last frame the call returns false.
                Assert.False(pip.loadNextAnimatedGIFPage(Color.White));
            }
        }

        [Fact]
        public void CopyThenPasteGivesTheSamePixels()
        {
            using(PolyImagePro from = Engine.Licensed())
            using(PolyImagePro to = Engine.Licensed())
            {
                // Pasting fails while the clipboard holds no image, and lastErrorMessage says so.
                // This step needs the clipboard to start without an image.
                Assert.False(to.pasteFromClipboard(false, false));
                Assert.Contains("clipboard", to.lastErrorMessage);
                Assert.True(from.load(TestImages.Png(), 0));
                Assert.True(from.copyToClipboard(false));
                Assert.True(to.pasteFromClipboard(false, false));
                byte[] a, b;
                Assert.True(from.getImage8(out a));
                Assert.True(to.getImage8(out b));
                // getImage8 returns each image's pixel bytes, and the two arrays must match
                // exactly.
                Assert.Equal(a, b);
            }
        }

        [Fact]
        public void PrintingDrawsTheImageOnThePage()
        {
            using(PolyImagePro pip = Engine.Licensed())
            {
                Assert.True(pip.load(TestImages.Png(), 0));
                // PreviewPrintController renders each page to an image instead of a printer. The
                // margin rectangle is captured inside the handler for the checks that follow
                // Print.
                var preview = new PreviewPrintController();
                var doc = new PrintDocument { PrintController = preview };
                Rectangle margins = Rectangle.Empty;
                doc.PrintPage += (s, e) =>
                {
                    margins = e.MarginBounds;
                    IntPtr hdc = e.Graphics.GetHdc();
                    Assert.True(pip.printImage(hdc, e.MarginBounds, false, true, false, false));
                    e.Graphics.ReleaseHdc(hdc);
                };
                doc.Print();
                Bitmap page = (Bitmap)preview.GetPreviewPageInfo()[0].Image;
                Assert.Equal(Color.FromArgb(255, 0, 0), At(page, margins.Left + margins.Width / 4, margins.Top + 5));
                Assert.Equal(Color.FromArgb(0, 0, 255), At(page, margins.Right - 5, margins.Top + 5));
                // The point at half the left and top margins lies outside the margin box, where
                // nothing is drawn, so the page stays white there.
                Assert.Equal(Color.FromArgb(255, 255, 255), At(page, margins.Left / 2, margins.Top / 2));

                string error;
                using(Bitmap other = new Bitmap(80, 60))
                using(Graphics g = Graphics.FromImage(other))
                {
                    IntPtr hdc = g.GetHdc();
                    Assert.True(new Utilities().printImageFile(TestImages.Png(), hdc, new Rectangle(0, 0, 80, 60), false, false, false, out error));
                    // For a missing file printImageFile returns false and fills error. The bitmap
                    // still holds the earlier successful print for the check below.
                    Assert.False(new Utilities().printImageFile(Path.Combine(TestImages.Folder, "missing.png"), hdc, new Rectangle(0, 0, 80, 60), false, false, false, out error));
                    g.ReleaseHdc(hdc);
                    Assert.NotEmpty(error);
                    Assert.Equal(Color.FromArgb(0, 255, 0), At(other, 15, 45));
                }
            }
        }

        [Fact]
        public void PrintingToAPrinterFileCarriesTheImage()
        {
            using(PolyImagePro pip = Engine.Licensed())
            {
                Assert.True(pip.load(TestImages.Png(), 0));
                string ps = Path.Combine(TestImages.Folder, "page.ps"), png = Path.Combine(TestImages.Folder, "page.png");
                var doc = new PrintDocument();
                // With PrintToFile set, the page goes to the named file as PostScript, which
                // Ghostscript turns into page.png below.
                doc.PrinterSettings.PrintToFile = true;
                doc.PrinterSettings.PrintFileName = ps;
                Rectangle margins = Rectangle.Empty;
                doc.PrintPage += (s, e) =>
                {
                    margins = e.MarginBounds;
                    IntPtr hdc = e.Graphics.GetHdc();
                    Assert.True(pip.printImage(hdc, e.MarginBounds, false, true, false, false), pip.lastErrorMessage);
                    e.Graphics.ReleaseHdc(hdc);
                };
                doc.Print();
                // Ghostscript renders the page at 100 dpi: one pixel a page unit.
                System.Diagnostics.Process.Start("gs", "-q -sDEVICE=png16m -r100 -o " + png + " " + ps).WaitForExit();
                using(Bitmap page = new Bitmap(png))
                {
                    Assert.Equal(Color.FromArgb(255, 0, 0), At(page, margins.Left + margins.Width / 4, margins.Top + 5));
                    Assert.Equal(Color.FromArgb(0, 0, 255), At(page, margins.Right - 5, margins.Top + 5));
                }
            }
        }
    }
}
