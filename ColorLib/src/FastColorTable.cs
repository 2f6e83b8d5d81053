using System.Collections.Generic;
using System.Drawing;

namespace ColorLib
{
    /// <summary>
    /// Maps colors to colors, for example a source color to its palette match. The high bits of
    /// each channel choose a bucket, so each lookup searches only the colors of one small bucket.
    /// </summary>
    public class FastColorTable
    {
        int bits;
        int shift;
        Dictionary<int, Color>[] buckets;

        /// <summary>
        /// Creates an empty table.
        /// </summary>
        /// <param name="bits">How many high bits of each channel choose the bucket</param>
        public FastColorTable(int bits)
        {
            this.bits = bits;
            shift = 8 - bits;
            buckets = new Dictionary<int, Color>[1 << (3 * bits)];
        }

        private int Bucket(Color c)
        {
            return ((c.R >> shift) << (2 * bits)) | ((c.G >> shift) << bits) | (c.B >> shift);
        }

        /// <summary>
        /// Returns the color stored for c, or Color.Empty when c has not been added.
        /// </summary>
        public Color Get(Color c)
        {
            Dictionary<int, Color> bucket = buckets[Bucket(c)];
            Color to;
            if (bucket != null && bucket.TryGetValue(c.ToArgb(), out to))
                return to;
            return Color.Empty;
        }

        /// <summary>
        /// Stores to for the color from. The bucket is created on first use.
        /// </summary>
        public void Add(Color from, Color to)
        {
            int i = Bucket(from);
            if (buckets[i] == null) buckets[i] = new Dictionary<int, Color>();
            buckets[i][from.ToArgb()] = to;
        }
    }
}
