/*
 * Checks the ColorLib pieces the app relies on. CustomPalette's fast and slow remapping must agree
 * pixel for pixel. A colour equally near two palette entries must still land on one of them. A
 * histogram must merge counts when colours are remapped. CubePicker's tree must split down to one
 * colour per leaf, which the last test checks by walking the tree with a visitor that records
 * nodes in visit order.
 */
using System.Collections.Generic;
using System.Drawing;
using ColorLib;
using RyijyApp;
using Xunit;

namespace RyijyTests
{
    public class ColorLibTests
    {
        [Fact]
        public void ProcessFastEqualsProcessSlow()
        {
            CustomPalette palette = new CustomPalette();
            palette.AddColor(Color.FromArgb(200, 30, 30), "1", "red");
            palette.AddColor(Color.FromArgb(30, 160, 40), "2", "green");
            palette.AddColor(Color.FromArgb(100, 100, 100), "3", "grey");
            palette.AddColor(Color.FromArgb(103, 100, 100), "4", "warm grey");
            // The two greys share a cache bucket but have different matches.
            Color[] source = { Color.FromArgb(250, 10, 0), Color.FromArgb(100, 100, 100), Color.FromArgb(0, 200, 90), Color.FromArgb(103, 100, 100) };
            using (Bitmap fast = new Bitmap(6, 5))
            using (Bitmap slow = new Bitmap(6, 5))
            {
                for (int x = 0; x < 6; x++)
                    for (int y = 0; y < 5; y++)
                    {
                        // Pixel (x, y) takes source[(x + y) % 4], so the four colours repeat along
                        // each diagonal; for example (5, 4) gives index 1, the first grey. Both
                        // bitmaps get identical content.
                        fast.SetPixel(x, y, source[(x + y) % 4]);
                        slow.SetPixel(x, y, source[(x + y) % 4]);
                    }
                // Both the returned values and, in the loop below, every single pixel must match
                // between the two methods.
                Assert.Equal(palette.ProcessSlow(slow), palette.ProcessFast(fast));
                for (int x = 0; x < 6; x++)
                    for (int y = 0; y < 5; y++)
                        Assert.Equal(slow.GetPixel(x, y), fast.GetPixel(x, y));
            }
        }

        [Fact]
        public void PaletteMapsColourInFarthestCell()
        {
            Color red = Color.FromArgb(255, 0, 0), blue = Color.FromArgb(0, 0, 255);
            CustomPalette palette = new CustomPalette();
            palette.AddColor(red, "1", "red");
            palette.AddColor(blue, "2", "blue");
            using (Bitmap bm = new Bitmap(1, 1))
            {
                // (0, 160, 0) is the same squared distance, 255² + 160², from red and from blue,
                // so either answer is accepted; the test only requires the pixel to become a
                // palette colour.
                bm.SetPixel(0, 0, Color.FromArgb(0, 160, 0));
                palette.Process(bm);
                Assert.Contains(bm.GetPixel(0, 0).ToArgb(), new[] { red.ToArgb(), blue.ToArgb() });
            }
        }

        [Fact]
        public void HistogramRemapKeepsColourMappedToItself()
        {
            Color red = Color.FromArgb(200, 30, 30), pink = Color.FromArgb(250, 150, 150);
            ColorHistogram histogram = new ColorHistogram();
            histogram.AddCount(red, 5);
            histogram.AddCount(pink, 2);
            // Red maps to itself and pink to red, so pink's 2 pixels join red's 5, leaving one
            // entry with 7.
            histogram.RemapColors(new Dictionary<Color, Color> { { red, red }, { pink, red } });
            int n = 0;
            Assert.True(histogram.TryGetValue(red, ref n));
            Assert.Equal(7, n);
            Assert.Equal(1, histogram.Count);
        }

        class ListVisitor : CubePicker.IVisitor
        {
            /// <summary>
            /// Depths and Nodes grow together: Depths[i] is the depth at which Nodes[i] was
            /// visited.
            /// </summary>
            public List<int> Depths = new List<int>();
            public List<CubePicker.CubeNode> Nodes = new List<CubePicker.CubeNode>();

            public void Visit(CubePicker.CubeNode node, int depth)
            {
                Depths.Add(depth);
                Nodes.Add(node);
            }
        }

        [Fact]
        public void CubePickerSplitsToOneColorLeaves()
        {
            Dictionary<Color, int> histogram = new Dictionary<Color, int>();
            histogram.Add(Color.FromArgb(10, 10, 10), 5);
            histogram.Add(Color.FromArgb(12, 10, 10), 1);
            histogram.Add(Color.FromArgb(200, 40, 90), 7);
            histogram.Add(Color.FromArgb(200, 41, 90), 2);
            histogram.Add(Color.FromArgb(255, 255, 255), 3);
            CubePicker picker = new CubePicker(histogram, CubePicker.CubeMode.ClippingBiasing);
            ListVisitor v = new ListVisitor();
            picker.Cube.Apply(v);

            // The first node visited is the root, holding all 5 + 1 + 7 + 2 + 3 = 18 pixels.
            Assert.Equal(18, v.Nodes[0].PixelCount);
            int leaves = 0, leafPixels = 0;
            for (int i = 0; i < v.Nodes.Count; i++)
            {
                // In depth-first order a node is a leaf when the next node is not deeper.
                if (i + 1 < v.Nodes.Count && v.Depths[i + 1] > v.Depths[i]) continue;
                Assert.Equal(1, v.Nodes[i].ColorCount);
                leaves++;
                leafPixels += v.Nodes[i].PixelCount;
            }
            // Five distinct colours give five one-colour leaves, and their pixels add back up to
            // the root's 18.
            Assert.Equal(histogram.Count, leaves);
            Assert.Equal(18, leafPixels);
        }
    }
}
