/*
 * Exercises the engine's editing calls on the 8×6 test PNG: colour and geometry operations, text
 * drawing, the selection rectangle, undo and redo, and failure without an image. Px reads one
 * pixel as an "r,g,b" string and SizeOf reads the image size, each asserting the read succeeds.
 * Loaded returns a licensed session with the PNG loaded, which the calling test disposes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Xunit;

namespace PolyImageProNet.Tests
{
    public class EditTests
    {
        static string Px(PolyImagePro pip, int x, int y)
        {
            ushort r, g, b;
            Assert.True(pip.getPixelColor(new Point(x, y), out r, out g, out b));
            return r + "," + g + "," + b;
        }

        static Size SizeOf(PolyImagePro pip)
        {
            ImageInfo info;
            Assert.True(pip.getImageInfo(out info));
            return new Size((int)info.width, (int)info.height);
        }

        static PolyImagePro Loaded()
        {
            PolyImagePro pip = Engine.Licensed();
            Assert.True(pip.load(TestImages.Png(), 0));
            return pip;
        }

        [Fact]
        public void OperationsChangeThePixels()
        {
            using(PolyImagePro pip = Loaded())
            {
                int changed = 0;
                pip.ImageChanged += () => changed++;
                Assert.True(pip.opNegative());
                // Negative inverts every channel: red (255,0,0) becomes 0,255,255, and green at
                // (1,4) becomes 255,0,255.
                Assert.Equal("0,255,255", Px(pip, 0, 0));
                Assert.Equal("255,0,255", Px(pip, 1, 4));

                Assert.True(pip.load(TestImages.Png(), 0));
                Assert.True(pip.opGrayScale());
                Assert.Equal("54,54,54", Px(pip, 0, 0));
                Assert.True(pip.opBrightness(20));
                Assert.Equal("105,105,105", Px(pip, 0, 0));

                Assert.True(pip.load(TestImages.Png(), 0));
                Assert.True(pip.opMirror());
                // Mirroring moves column 1 of 8 columns to 8-1-1 = 6.
                Assert.Equal("0,255,0", Px(pip, 6, 4));
                Assert.True(pip.opRotate(90));
                Assert.Equal(new Size(6, 8), SizeOf(pip));
                // The 90° turn is clockwise: (6,4) in the 8×6 image goes to (6-1-4, 6) = (1,6) in
                // the 6×8 one.
                Assert.Equal("0,255,0", Px(pip, 1, 6));
                Assert.True(pip.opResize(12, 16, ResampleType.NearestNeighbor, false));
                Assert.Equal(new Size(12, 16), SizeOf(pip));
                // Doubling with nearest neighbour sends (1,6) to (2,12).
                Assert.Equal("0,255,0", Px(pip, 2, 12));
                Assert.True(pip.opGaussianBlur(2));
                Assert.NotEqual("0,255,0", Px(pip, 2, 12));
                // Seven edits succeeded, and the count is exactly seven, so the two reloads raised
                // no ImageChanged.
                Assert.Equal(7, changed);

                pip.newImage(60, 30, Color.White);
                Font font = new Font("DejaVu Sans", 12);
                long width, height;
                Assert.True(pip.getTextExtent("Hi", font, out width, out height));
                Assert.InRange(width, 8, 40);
                Assert.True(pip.drawText(new Point(5, 5), "Hi", 100, font, Color.Red));
                int red = 0, outside = 0;
                for(int y = 0; y < 30; y++)
                    for(int x = 0; x < 60; x++)
                        if(Px(pip, x, y) == "255,0,0")
                        {
                            // A red pixel counts as inside only within the measured extent placed
                            // at (5,5), and none may fall outside it.
                            if(x >= 5 && x < 5 + width && y >= 5 && y < 5 + height) red++;
                            else outside++;
                        }
                Assert.True(red > 10);
                Assert.Equal(0, outside);
            }
        }

        [Fact]
        public void TheSelectionBoundsOperations()
        {
            using(PolyImagePro pip = Loaded())
            {
                var rects = new List<Rectangle>();
                pip.OpRectangleChanged += r => rects.Add(r);
                // The selection covers columns 0–3 of rows 3–5, so only (1,4) is inverted, while
                // (0,0) and (7,5) lie outside.
                Assert.True(pip.setOpRectangle(new Rectangle(0, 3, 4, 3)));
                Assert.True(pip.opNegative());
                Assert.Equal("255,0,0", Px(pip, 0, 0));
                Assert.Equal("255,0,255", Px(pip, 1, 4));
                Assert.Equal("0,0,255", Px(pip, 7, 5));

                Assert.True(pip.opCrop());
                Assert.Equal(new Size(4, 3), SizeOf(pip));
                Assert.Equal("255,0,255", Px(pip, 1, 1));
                // Cropping to the selection also clears it, reported as (-1,-1,0,0), so a second
                // crop has nothing to cut to.
                Assert.Equal(new Rectangle(-1, -1, 0, 0), rects[rects.Count - 1]);
                Assert.False(pip.opCrop());
                Assert.Contains("no rectangle", pip.lastErrorMessage);

                Assert.True(pip.setOpRectangle(new Rectangle(0, 0, 1, 1)));
                Assert.True(pip.opResize(8, 6, ResampleType.NearestNeighbor, false));
                // A resize also clears the selection, so the next negative covers the whole 8×6
                // image, down to (7,5).
                Assert.Equal(new Rectangle(-1, -1, 0, 0), rects[rects.Count - 1]);
                Assert.True(pip.opNegative());
                Assert.Equal("255,0,0", Px(pip, 7, 5));

                Assert.True(pip.setOpRectangle(new Rectangle(0, 0, 1, 1)));
                Assert.True(pip.load(TestImages.Png(), 0)); // a new image comes with no selection
                Assert.True(pip.opNegative());
                // The freshly loaded blue at (7,5) turns yellow, so no earlier selection limits
                // the negative.
                Assert.Equal("255,255,0", Px(pip, 7, 5));
            }
        }

        [Fact]
        public void UndoAndRedoStepThroughEdits()
        {
            using(PolyImagePro pip = Loaded())
            {
                var pushes = new List<bool>();
                pip.PushUndoRedoEvent += undo => pushes.Add(undo);
                pip.enableAutoUndoRedo(true);
                Assert.True(pip.opNegative());
                Assert.True(pip.opMirror());
                Assert.True(pip.opRotate(90));
                Assert.Equal(new[] { true, true, true }, pushes);
                // Each edit pushes one undo entry and reports true through PushUndoRedoEvent.
                Assert.Equal(3, pip.undoStackDepth());

                Assert.True(pip.popUndo());
                Assert.True(pip.popUndo());
                // Two pops undo the turn and the mirror, leaving only the negative, so (0,0) is
                // cyan.
                Assert.Equal("0,255,255", Px(pip, 0, 0));
                Assert.Equal(2, pip.redoStackDepth());
                Assert.True(pip.popRedo());
                // Redo reapplies only the mirror, so the image is 8×6 again and (0,0) holds what
                // was column 7, inverted.
                Assert.Equal("255,255,0", Px(pip, 0, 0));
                Assert.Equal(new Size(8, 6), SizeOf(pip));

                pip.setUndoRedoLimit(2);
                Assert.True(pip.opNegative());
                Assert.True(pip.opNegative());
                Assert.Equal(2, pip.undoStackDepth());
                // With a limit of 2, two new edits leave two undo entries, and a new edit empties
                // the redo stack.
                Assert.Equal(0, pip.redoStackDepth());
                // Two kept entries of 8×6 pixels at 3 bytes each: 2 × 144 = 288 bytes.
                Assert.Equal(2u * 8 * 6 * 3, pip.undoDataSize());
                pip.purgeUndo();
                Assert.False(pip.popUndo());

                // A copy's new session goes on reporting its pushes.
                Engine.Grant(true);
                // Copying onto itself opens a new session, so the grant is held around the call.
                Assert.True(pip.copyFrom(pip));
                Engine.Grant(false);
                pushes.Clear();
                Assert.True(pip.opNegative());
                Assert.Equal(new[] { true }, pushes);
            }
        }

        [Fact]
        public void EditsFailCleanlyWithoutAnImage()
        {
            using(PolyImagePro pip = Engine.Licensed())
            {
                int changed = 0;
                pip.ImageChanged += () => changed++;
                // With no image loaded, each edit fails with a message naming the cause and raises
                // no ImageChanged.
                Assert.False(pip.opNegative());
                Assert.False(pip.opResize(4, 4, ResampleType.Bilinear, true));
                Assert.False(pip.drawText(new Point(0, 0), "x", 100, new Font("DejaVu Sans", 10), Color.Red));
                Assert.Contains("no image", pip.lastErrorMessage);
                Assert.Equal(0, changed);
            }
        }
    }
}
