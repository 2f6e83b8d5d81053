using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace ColorLib
{
    /// <summary>
    /// Tree of color boxes built from a histogram. The root box holds every color; each box is
    /// split into eight until it holds one color.
    /// </summary>
    public class CubePicker
    {
        /// <summary>
        /// ClippingBiasing shrinks each box to the bounds of its colors (clipping) and splits it at
        /// the count-weighted mean of its colors instead of the middle (biasing).
        /// </summary>
        public enum CubeMode { ClippingBiasing }

        /// <summary>
        /// Visits a node of the tree; depth is 0 for the root.
        /// </summary>
        public interface IVisitor
        {
            void Visit(CubeNode node, int depth);
        }

        /// <summary>
        /// A box of the RGB space with the colors inside it. Low and High are the inclusive
        /// corners.
        /// </summary>
        public class CubeNode
        {
            Color low;
            Color high;
            int colorCount;
            int pixelCount;
            List<CubeNode> children = new List<CubeNode>();

            public Color Low { get { return low; } }
            public Color High { get { return high; } }
            public int ColorCount { get { return colorCount; } }
            public int PixelCount { get { return pixelCount; } }

            internal CubeNode(Dictionary<Color, int> colors)
            {
                colorCount = colors.Count;
                long r = 0, g = 0, b = 0;
                int r1 = 255, g1 = 255, b1 = 255, r2 = 0, g2 = 0, b2 = 0;
                foreach (KeyValuePair<Color, int> kp in colors)
                {
                    pixelCount += kp.Value;
                    r += (long)kp.Key.R * kp.Value;
                    g += (long)kp.Key.G * kp.Value;
                    b += (long)kp.Key.B * kp.Value;
                    r1 = Math.Min(r1, kp.Key.R); g1 = Math.Min(g1, kp.Key.G); b1 = Math.Min(b1, kp.Key.B);
                    r2 = Math.Max(r2, kp.Key.R); g2 = Math.Max(g2, kp.Key.G); b2 = Math.Max(b2, kp.Key.B);
                }
                low = Color.FromArgb(r1, g1, b1);
                high = Color.FromArgb(r2, g2, b2);
                if (colorCount < 2) return;

                // The split value is the last one of the lower half. The weighted mean lies below
                // the largest value whenever the colors differ on that channel, so some child
                // always gets fewer colors than this node.
                int rs = (int)(r / pixelCount);
                int gs = (int)(g / pixelCount);
                int bs = (int)(b / pixelCount);

                Dictionary<Color, int>[] parts = new Dictionary<Color, int>[8];
                foreach (KeyValuePair<Color, int> kp in colors)
                {
                    int i = (kp.Key.R > rs ? 4 : 0) | (kp.Key.G > gs ? 2 : 0) | (kp.Key.B > bs ? 1 : 0);
                    if (parts[i] == null) parts[i] = new Dictionary<Color, int>();
                    parts[i].Add(kp.Key, kp.Value);
                }
                // Empty octants get no node.
                foreach (Dictionary<Color, int> part in parts)
                {
                    if (part != null)
                        children.Add(new CubeNode(part));
                }
            }

            /// <summary>
            /// Visits this node and then, depth first, every node below it.
            /// </summary>
            public void Apply(IVisitor visitor)
            {
                Apply(visitor, 0);
            }

            private void Apply(IVisitor visitor, int depth)
            {
                visitor.Visit(this, depth);
                foreach (CubeNode child in children)
                    child.Apply(visitor, depth + 1);
            }
        }

        /// <summary>
        /// Writes one line a node, indented by its depth: the box corners, the number of colors and
        /// the number of pixels.
        /// </summary>
        public class DumpVisitor : IVisitor
        {
            StringBuilder sb = new StringBuilder();

            public string Dump { get { return sb.ToString(); } }

            public void Visit(CubeNode node, int depth)
            {
                sb.Append(' ', depth * 2);
                sb.AppendFormat("({0},{1},{2})-({3},{4},{5}) colors {6} pixels {7}", node.Low.R, node.Low.G, node.Low.B, node.High.R, node.High.G, node.High.B, node.ColorCount, node.PixelCount);
                sb.AppendLine();
            }
        }

        CubeNode cube;

        /// <summary>
        /// The root of the tree.
        /// </summary>
        public CubeNode Cube { get { return cube; } }

        public CubePicker(Dictionary<Color, int> histogram, CubeMode mode)
        {
            cube = new CubeNode(histogram);
        }
    }
}
