/*
 * Counts color occurrences on the generic cube, with an int per color. AddCount adds or subtracts
 * a count and drops a color whose count reaches zero. The RemapColors overloads move counts from
 * source colors onto a target, and the remaining methods load, export, copy or exchange the stored
 * data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace ColorLib
{
    /// <summary>
    /// Represents a three dimentional array or colors with a count value.
    /// </summary>
    public class ColorHistogram : GenericColorCube<int>
    {
        public ColorHistogram() : base() { }

        /// <summary>
        /// Creates a new instance of the object ColorHistogram.
        /// </summary>
        /// <param name="n">Size of the cube</param>
        public ColorHistogram(int n) : base(n) { }

        /// <summary>
        /// Uses the default cube size; each entry is stored with its count as the value.
        /// </summary>
        public ColorHistogram(Dictionary<Color,int> d)
        {
            foreach (KeyValuePair<Color, int> kp in d)
            {
                this.Add(kp.Key, kp.Value);
            }
        }

        /// <summary>
        /// Exchanges storage and color count by reference, so no color data is copied.
        /// </summary>
        public void SwapCube(ColorHistogram other)
        {
            List<List<List<ColorNode>>> oldCube = this.cube;
            this.cube = other.cube;
            other.cube = oldCube;
            int count = this.count;
            this.count = other.count;
            other.count = count;
        }

        public void AddCount(Color color, int n)
        {
            int r = color.R / (256 / cubeSize);
            int g = color.G / (256 / cubeSize);
            int b = color.B / (256 / cubeSize);
            ColorNode node = cube[r][g][b];
            int cnt = 0;
            // A stored 3 plus n = -3 gives zero, so the color is dropped; count is adjusted here
            // because the node is called directly.
            if (node.Colors.TryGetValue(color, out cnt))
            {
                if (cnt + n == 0)
                {
                    node.Remove(color);
                    count--;
                }
                else 
                {
                    node.Colors[color] = cnt + n;
                }
            }
            else
            {
                // An unseen color is stored with n as its count, even when n is zero or negative.
                node.Colors.Add(color, n);
                count++;
            }
        }

        public void AddCount(Color color)
        {
            AddCount(color, 1);
        }

        /// <summary>
        /// Dictionary.Add throws if d already holds a stored color; the returned size includes any
        /// entries d had before.
        /// </summary>
        public int GetAllCounts(Dictionary<Color, int> d)
		{
            for (int r = 0; r < cubeSize; r++)
                for (int g = 0; g < cubeSize; g++)
                    for (int b = 0; b < cubeSize; b++)
                    {
                        ColorNode node = cube[r][g][b];
                        foreach (KeyValuePair<Color, int> kp in node.Colors)
                            d.Add(kp.Key, kp.Value);
                    }
            return d.Count;
		}

        /// <summary>
        /// Each source is removed before its count is added to the target, so a color mapped to
        /// itself keeps its count.
        /// </summary>
        public void RemapColors(Dictionary<Color, Color> colormap)
        {
            // When a target is also a source, the outcome depends on which entry is handled first.
            int n;
            foreach (KeyValuePair<Color, Color> kp in colormap)
            {
                n = 0;
                if (TryGetValue(kp.Key, ref n))
                {
                    Remove(kp.Key);
                    AddCount(kp.Value, n);
                }
            }
        }

        /// <summary>
        /// Absent sources add nothing; with A at 3 and B at 2 mapped to C at 1, C ends at 6.
        /// </summary>
        public void RemapColors(IList<Color> from,  Color to)
        {
            int sum = 0;
            int n;
            foreach(Color c in from)
            {
                n = 0;
                if (TryGetValue(c, ref n))
                {
                    sum += n;
                    Remove(c);
                }
            }
            // Runs even when the sum is zero, which stores an absent target with a count of zero.
            AddCount(to, sum);
        }

        public ColorHistogram CloneHistogram()
        {
            // The copy uses the default cube size.
            ColorHistogram nch = new ColorHistogram();
            nch.Replicate(this);
            return nch;
        }
    }
}
