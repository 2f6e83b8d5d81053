/*
 * Tests DrawingCanvas scaling. Render stretches a picture over a target area. ConvertToImage and
 * GetPixel map canvas points back to picture pixels at a given zoom. Form1's zoom menu switches
 * between fit-to-window and 100%. TwoByTwo supplies a 2 x 2 picture with a distinct colour in each
 * pixel.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RyijyApp;
using Xunit;
using static RyijyTests.TestUi;

namespace RyijyTests
{
    public class DrawingCanvasTests
    {
        static Bitmap TwoByTwo()
        {
            Bitmap b = new Bitmap(2, 2);
            b.SetPixel(0, 0, Color.Red);
            b.SetPixel(1, 0, Color.Lime);
            b.SetPixel(0, 1, Color.Blue);
            b.SetPixel(1, 1, Color.Yellow);
            return b;
        }

        [Fact]
        public void RenderPutsEachColourInItsQuarter()
        {
            using (DrawingCanvas canvas = new DrawingCanvas())
            using (Bitmap result = new Bitmap(20, 20))
            {
                canvas.Picture = TwoByTwo();
                using (Graphics g = Graphics.FromImage(result))
                    canvas.Render(g, 20, 20);
                // Each source pixel covers a 10 x 10 quarter of the 20 x 20 result. Sample offsets
                // 1, 5 and 8, and the same plus 10, stay inside a quarter and clear of the seam at
                // 10.
                foreach (int x in new[] { 1, 5, 8 })
                    foreach (int y in new[] { 1, 5, 8 })
                    {
                        Assert.Equal(Color.Red.ToArgb(), result.GetPixel(x, y).ToArgb());
                        Assert.Equal(Color.Lime.ToArgb(), result.GetPixel(x + 10, y).ToArgb());
                        Assert.Equal(Color.Blue.ToArgb(), result.GetPixel(x, y + 10).ToArgb());
                        Assert.Equal(Color.Yellow.ToArgb(), result.GetPixel(x + 10, y + 10).ToArgb());
                    }
            }
        }

        [Fact]
        public void ConvertToImageAndGetPixelAtZoom4()
        {
            using (DrawingCanvas canvas = new DrawingCanvas())
            {
                canvas.Size = new Size(100, 100);
                canvas.Picture = TwoByTwo();
                canvas.Zoom = 4;
                // The expected points are the canvas point divided by the zoom and truncated: (4,
                // 3) / 4 gives (1, 0), (3, 7) gives (0, 1), and (7, 7) gives (1, 1), the yellow
                // pixel.
                Assert.Equal(new Point(1, 0), canvas.ConvertToImage(new Point(4, 3)));
                Assert.Equal(new Point(0, 1), canvas.ConvertToImage(new Point(3, 7)));
                Assert.Equal(Color.Yellow.ToArgb(), canvas.GetPixel(new Point(7, 7)).ToArgb());
                // (8, 8) maps to (2, 2), just past the 2 x 2 picture; GetPixel gives Color.Empty
                // for such points, as it does for (8, 1) and (50, 50).
                Assert.Equal(new Point(2, 2), canvas.ConvertToImage(new Point(8, 8)));
                Assert.Equal(Color.Empty, canvas.GetPixel(new Point(8, 1)));
                Assert.Equal(Color.Empty, canvas.GetPixel(new Point(50, 50)));
            }
        }

        [Fact]
        public void ZoomMenuFitThen100()
        {
            using (Form1 form = new Form1())
            {
                DrawingCanvas canvas = Get<DrawingCanvas>(form, "drawingCanvas1");
                ToolStripItemCollection items = Get<ToolStripMenuItem>(form, "toolStripDropDownButton2").DropDownItems;
                // Menu entries are found by their Tag, "0" for fit and "100" for actual size, and
                // both go through the same click handler.
                Func<string, ToolStripItem> item = tag => items.Cast<ToolStripItem>().First(i => (string)i.Tag == tag);
                canvas.Size = new Size(300, 200);
                canvas.Picture = new Bitmap(30, 40);

                Call(form, "fitToolStripMenuItem_Click", item("0"), EventArgs.Empty);
                Assert.True(canvas.FitToWindow);
                // Fitting 30 x 40 into roughly 300 x 200 is limited by height (200 / 40 = 5
                // against 300 / 30 = 10). The expected zoom therefore uses the client height,
                // which can be smaller than the 200 that was set.
                Assert.Equal(canvas.ClientSize.Height / 40f, canvas.Zoom);

                Call(form, "fitToolStripMenuItem_Click", item("100"), EventArgs.Empty);
                Assert.False(canvas.FitToWindow);
                Assert.Equal(1f, canvas.Zoom);
                Assert.True(((ToolStripMenuItem)item("100")).Checked);
            }
        }
    }
}
