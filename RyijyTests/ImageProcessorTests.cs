/*
 * Checks ImageProcessor's colour reduction through its public properties. Each test sets
 * OriginalImage first, then changes RemovedColors, TargetDepth or CustomColorPalette, and reads
 * back TargetImage, TargetColors and the colour-count bounds. The expected numbers come from small
 * synthetic pictures whose colours are known exactly.
 */
using System;
using System.Drawing;
using System.Linq;
using RyijyApp;
using Xunit;

namespace RyijyTests
{
    public class ImageProcessorTests
    {
        static Bitmap Gradient()
        {
            // Being 256 wide puts every byte value once in each row. Row 0 is a grey ramp and row
            // 1 mixes channels that change at different rates: x = 100 gives (100, 155, 50).
            Bitmap bm = new Bitmap(256, 2);
            for (int x = 0; x < 256; x++)
            {
                bm.SetPixel(x, 0, Color.FromArgb(x, x, x));
                bm.SetPixel(x, 1, Color.FromArgb(x, 255 - x, x / 2));
            }
            return bm;
        }

        static Color[] Pixels(Bitmap bm)
        {
            // Reads row by row, with index i giving column i % Width and row i / Width, so a 256 x
            // 2 image yields 512 colours.
            return Enumerable.Range(0, bm.Width * bm.Height).Select(i => bm.GetPixel(i % bm.Width, i / bm.Width)).ToArray();
        }

        [Fact]
        public void PickingKeepsTheChosenNumberOfTheOriginalColours()
        {
            // Red and green step by 16 in opposite directions, so all sixteen colours differ.
            Color[] colors = Enumerable.Range(0, 16).Select(i => Color.FromArgb(i * 16, 255 - i * 16, (i * 80) % 256)).ToArray();
            ImageProcessor ip = new ImageProcessor();
            ip.OriginalImage = TestUi.Stripes(3, colors);
            // The sixteen-colour picture starts with a count of 16, before any reduction.
            Assert.Equal(16, ip.RemovedColors);

            ip.RemovedColors = 4;

            Assert.Equal(4, ip.TargetColors);
            Assert.Equal(4, Pixels(ip.TargetImage).Distinct().Count());
            // Compared with ToArgb so that only the colour value matters, not how each Color was
            // created.
            Assert.All(Pixels(ip.TargetImage), c => Assert.Contains(c.ToArgb(), colors.Select(o => o.ToArgb())));
        }

        [Fact]
        public void DepthKeepsThatManyLevelsWithBlackAndWhite()
        {
            ImageProcessor ip = new ImageProcessor();
            ip.OriginalImage = Gradient();
            ip.TargetDepth = 8;

            Color[] pixels = Pixels(ip.TargetImage);
            int[] reds = pixels.Select(c => (int)c.R).Distinct().ToArray();
            // Red runs 0 to 255 in both rows, so eight distinct reds that include both ends show
            // exactly eight levels.
            Assert.Equal(8, reds.Length);
            Assert.Contains(0, reds);
            Assert.Contains(255, reds);
            Assert.True(pixels.Select(c => c.G).Distinct().Count() <= 8);
            // After a depth change the tests expect the target colour count to equal the new
            // maximum.
            Assert.Equal(ip.TargetColors, ip.MaxRemovedColors);
        }

        [Fact]
        public void PaletteModeLeavesOnlyPaletteColours()
        {
            CustomPalette palette = new CustomPalette();
            palette.AddColor(Color.FromArgb(200, 30, 30), "1", "red");
            palette.AddColor(Color.FromArgb(20, 20, 20), "2", "black");
            palette.AddColor(Color.FromArgb(240, 240, 240), "3", "white");
            ImageProcessor ip = new ImageProcessor();
            ip.OriginalImage = Gradient();
            ip.CustomColorPalette = palette;
            // The depth is set to 0 after the palette is assigned, and palette colours are
            // expected from then on.
            ip.TargetDepth = 0;

            Assert.All(Pixels(ip.TargetImage), c => Assert.True(palette.Contains(c)));
            Assert.Equal(3, ip.TargetColors);
        }

        [Fact]
        public void ColourCountFollowsItsMaximumAndStaysInRange()
        {
            ImageProcessor ip = new ImageProcessor();
            ip.OriginalImage = Gradient();
            Assert.Equal(ip.MaxRemovedColors, ip.RemovedColors);

            ip.TargetDepth = 16;
            Assert.Equal(ip.MaxRemovedColors, ip.RemovedColors);
            int depth16 = ip.MaxRemovedColors;

            // One below the depth-16 maximum. The lower depth then makes this value exceed the new
            // maximum, so the expected result is a value pulled down to that maximum.
            ip.RemovedColors = depth16 - 1;
            ip.TargetDepth = 8;
            Assert.True(ip.MaxRemovedColors < depth16 - 1);
            Assert.Equal(ip.MaxRemovedColors, ip.RemovedColors);

            // Zero lies below the minimum, so the value is expected to be raised to
            // MinRemovedColors.
            ip.RemovedColors = 0;
            Assert.Equal(ip.MinRemovedColors, ip.RemovedColors);
        }

        [Fact]
        public void NoPictureGivesNoResult()
        {
            ImageProcessor ip = new ImageProcessor();
            int changes = 0;
            // Counts ColorsChanged events; with no picture, none of the three calls below may
            // raise it.
            ip.ColorsChanged += delegate { changes++; };
            ip.OriginalImage = null;
            ip.TargetDepth = 8;
            ip.ResizeImage(10, 10);

            Assert.Equal(0, changes);
            Assert.Null(ip.TargetImage);
            Assert.Equal(0, ip.TargetHistogram.Count);
        }
    }
}
