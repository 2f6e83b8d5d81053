/*
 * Stores colors, each with a value of type T, in a cube of cubeSize cells per axis, placing a
 * color by integer-dividing its R, G and B by 256 / cubeSize. Adding, removing and lookup methods
 * compute that cell and delegate to its ColorNode, whose dictionary is created lazily, while count
 * holds the number of stored colors across all cells. Find and FindMore search outward from a
 * color's cell in growing boxes to collect nearby stored colors. Enumeration, GetColors, Replicate
 * and Clone walk every cell in r, g, b order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace ColorLib
{
    /// <summary>
    /// Generic, three dimensional array of colors. This class is used as parent to <see cref="ColorHistogram"/> OR <see cref="ColorCube"/>.
    /// </summary>
    /// <typeparam name="T">The type to be stored along color (including the color as a key type)</typeparam>
	public class GenericColorCube<T> : IEnumerable<KeyValuePair<Color, T>>, ICloneable
	{
        /// <summary>
        /// Node of <see cref="GenericColorCube{T}"/> that groups all colors that have the same coordinates in the three dimensional array.
        /// </summary>
        public class ColorNode
        {
            /// <summary>
            /// Created by Add, InitColors or the Colors getter; Count, TryGetValue, ContainsKey,
            /// Remove and Clear treat null as empty without allocating.
            /// </summary>
            private Dictionary<Color, T> colors;

            /// <summary>
            /// Gets the dictionary that has colors as keys and their associated values as content.
            /// </summary>
            public Dictionary<Color, T> Colors
            {
                get
                {
                    if (colors == null) colors = new Dictionary<Color, T>();
                    return colors;
                }
            }

            /// <summary>
            /// Gets the number of color (keys) stored.
            /// </summary>
            public int Count
            {
                get
                {
                    return colors == null ? 0 : colors.Count;
                }
            }

            /// <summary>
            /// Adds color and its associated value to the Colors dictionary.
            /// </summary>
            /// <param name="c"></param>
            /// <param name="o"></param>
            public void Add(Color c, T o)
            {
                if (colors == null) colors = new Dictionary<Color, T>();
                colors.Add(c, o);
            }

            /// <summary>
            /// When the dictionary exists and lacks the color, ob is set to default(T); when it was
            /// never created, ob keeps the caller's value.
            /// </summary>
            public bool TryGetValue(Color c, ref T ob)
            {
                if (colors == null) return false;
                return colors.TryGetValue(c, out ob);
            }

            public bool ContainsKey(Color c)
            {
                if (colors == null) return false;
                return colors.ContainsKey(c);
            }

            public bool Remove(Color c)
            {
                return colors == null ? false : colors.Remove(c);
            }

            public void Clear()
            {
                if (colors != null) colors.Clear();
            }

            public Dictionary<Color, T> CloneColors()
            {
                // Returns null rather than an empty dictionary for a node that never held a color.
                if (colors == null) return null;
                return new Dictionary<Color, T>(colors);
            }

            internal void InitColors(Dictionary<Color, T> dictionary)
            {
                // Replaces the node's dictionary with a copy of the given one, so the two nodes
                // share no dictionary; a null argument leaves the current contents in place.
                if (dictionary != null) colors = new Dictionary<Color, T>(dictionary);
            }
        }

        /// <summary>
        /// Size of the cube. Each dimension of the cube will be <c>cubeSize</c> elements.
        /// </summary>
        protected int cubeSize;
        public int CubeSize { get { return cubeSize; } }

        /// <summary>
        /// The cube. Represents R, G and B dimensions.
        /// </summary>
		protected List<List<List<ColorNode>>> cube;

        /// <summary>
        /// Number of colors stored across all cells, maintained by the methods that add or remove
        /// colors.
        /// </summary>
        protected int count;
        public int Count { get { return count; } }

        public GenericColorCube()
        {
            // 16 cells per axis, each covering 16 channel values.
            cubeSize = 16;
            cube = InitCube(cubeSize);
        }

        public GenericColorCube(int size)
        {
            // Cell indices stay in range when size divides 256; for example, 256 / 16 gives 16
            // values per cell.
            cubeSize = size;
            cube = InitCube(cubeSize);
        }

        public List<Color> Find(Color color)
        {
            List<Color> result = new List<Color>();
            double cs = cubeSize;
            // Floor and ceiling bracket the color's cell position; with cubeSize 16, R = 40 gives
            // 2.5, so r1 = 2 and r2 = 3, and the exclusive bound below scans only cell 2.
            int r1 = (int)Math.Floor(color.R / (256.0 / cs));
            int g1 = (int)Math.Floor(color.G / (256.0 / cs));
            int b1 = (int)Math.Floor(color.B / (256.0 / cs));
            int r2 = (int)Math.Ceiling(color.R / (256.0 / cs));
            int g2 = (int)Math.Ceiling(color.G / (256.0 / cs));
            int b2 = (int)Math.Ceiling(color.B / (256.0 / cs));
            // Each pass widens the box by one cell per side, clamped to the cube, and stops at the
            // first pass that finds any color; at most cubeSize + 1 passes run, so the last one
            // scans the whole cube.
            for (int i = 0; i <= cs; i++)
            {
                // When a channel is an exact multiple, for example R = 32, floor and ceiling are
                // both 2, so the first pass scans nothing and the box grows to cells 1 and 2.
                for (int r = r1; r < r2; r++)
                    for (int g = g1; g < g2; g++)
                        for (int b = b1; b < b2; b++)
                            if (cube[r][g][b].Count > 0)
                                result.AddRange(cube[r][g][b].Colors.Keys);
                // Returns every color in the first non-empty box, not only the closest one, and
                // cells already scanned are scanned again on later passes.
                if (result.Count > 0) break;
                if (r1 > 0) r1--;
                if (g1 > 0) g1--;
                if (b1 > 0) b1--;
                if (r2 < cubeSize) r2++;
                if (g2 < cubeSize) g2++;
                if (b2 < cubeSize) b2++;
            }
            return result;
        }

        /// <summary>
        /// Bounds-checks the cell so callers can pass unclamped indices, then copies the cell's
        /// colors not already in result; returns false for an out-of-range or empty cell.
        /// </summary>
        private bool AddIfSafe(int r, int g, int b, Dictionary<Color, T> result)
        {
            if (r < 0 || g < 0 || b < 0) return false;
            if (r >= cubeSize || g >= cubeSize || b >= cubeSize) return false;
            ColorNode node = cube[r][g][b];
            if (node.Count == 0) return false;
            foreach (KeyValuePair<Color, T> p in node.Colors)
            {
                if (!result.ContainsKey(p.Key))
                    result.Add(p.Key, p.Value);
            }
            return true;
        }

        /// <summary>
        /// Same as the dictionary overload, but adds through result.Add, so result's count rises
        /// with each new color.
        /// </summary>
        private bool AddIfSafe(int r, int g, int b, GenericColorCube<T> result)
        {
            if (r < 0 || g < 0 || b < 0) return false;
            if (r >= cubeSize || g >= cubeSize || b >= cubeSize) return false;
            ColorNode node = cube[r][g][b];
            if (node.Count == 0) return false;
            foreach (KeyValuePair<Color, T> p in node.Colors)
            {
                if (!result.ContainsKey(p.Key))
                    result.Add(p.Key, p.Value);
            }
            return true;
        }

        /// <summary>
        /// Find all colors within a nearby section of the same color.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="margin"></param>
        /// <returns></returns>
        public Dictionary<Color, T> FindMore(Color color, int margin)
        {
            Dictionary<Color, T> result = new Dictionary<Color, T>();
            double cs = cubeSize;
            // Unlike Find, the bounds below are inclusive, so R = 40 with cubeSize 16 covers cells
            // 2 and 3 from the first pass.
            int r1 = (int)Math.Floor(color.R / (256.0 / cs));
            int g1 = (int)Math.Floor(color.G / (256.0 / cs));
            int b1 = (int)Math.Floor(color.B / (256.0 / cs));
            int r2 = (int)Math.Ceiling(color.R / (256.0 / cs));
            int g2 = (int)Math.Ceiling(color.G / (256.0 / cs));
            int b2 = (int)Math.Ceiling(color.B / (256.0 / cs));
            // Each pass scans only the shell of the current box: the two b faces, then the two g
            // faces without their b edges, then the two r faces without g or b edges, so no cell
            // is read twice in a pass.
            for (int i = 0; i < cs; i++)
            {
                Dictionary<Color, T> localResults = new Dictionary<Color, T>();
                for (int r = r1; r <= r2; r++)
                    for (int g = g1; g <= g2; g++)
                    {
                        AddIfSafe(r, g, b1, localResults);
                        if (b2 != b1) AddIfSafe(r, g, b2, localResults);
                    }
                for (int r = r1; r <= r2; r++)
                    for (int b = b1 + 1; b < b2; b++)
                    {
                        AddIfSafe(r, g1, b, localResults);
                        if (g1 != g2) AddIfSafe(r, g2, b, localResults);
                    }
                for (int g = g1 + 1; g < g2; g++)
                    for (int b = b1 + 1; b < b2; b++)
                    {
                        AddIfSafe(r1, g, b, localResults);
                        if (r1 != r2) AddIfSafe(r2, g, b, localResults);
                    }
                foreach (KeyValuePair<Color, T> p in localResults)
                {
                    if (!result.ContainsKey(p.Key))
                        result.Add(p.Key, p.Value);
                }
                // margin counts passes that end with any color found: margin 1 stops at the first
                // such pass, margin 2 adds one more shell, and a margin of 0 or less stops after
                // the first pass regardless.
                if (result.Count > 0) margin--;
                if (margin <= 0) break;
                // Indices are left unclamped and may go past the cube; AddIfSafe skips those
                // cells, and at most cubeSize passes run.
                r1--;
                g1--;
                b1--;
                r2++;
                g2++;
                b2++;
            }
            return result;
        }


        /// <summary>
        /// Adds a single color.
        /// </summary>
        /// <param name="color"></param>
		public void Add(Color color)
		{
			// Stores default(T), so in a bool cube the value is false and only presence carries
			// meaning.
			Add(color, default(T));
		}

        /// <summary>
        /// Adds a single color with its associated object.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="o"></param>
        public void Add(Color color, T o)
		{
            // Dictionary.Add throws on a color already in the cell, so count is raised only after
            // a successful insert.
            int x = color.R / (256 / cubeSize);
            int y = color.G / (256 / cubeSize);
            int z = color.B / (256 / cubeSize);
            cube[x][y][z].Add(color, o);
            count++;
		}

        public bool Remove(Color color)
        {
            int x = color.R / (256 / cubeSize);
            int y = color.G / (256 / cubeSize);
            int z = color.B / (256 / cubeSize);
            bool hasRemoved = cube[x][y][z].Remove(color);
            if (hasRemoved) count--;
            return hasRemoved;
        }

        /// <summary>
        /// Unlike the typed overloads, this one does not skip empty cells and returns true for any
        /// in-range cell; reading Colors creates the cell's dictionary.
        /// </summary>
        private bool AddIfSafe(int r, int g, int b, Dictionary<Color, object> result)
        {
            if (r < 0 || g < 0 || b < 0) return false;
            if (r >= cubeSize || g >= cubeSize || b >= cubeSize) return false;
            ColorNode node = cube[r][g][b];
            foreach (KeyValuePair<Color, T> p in node.Colors)
            {
                if (!result.ContainsKey(p.Key))
                    result.Add(p.Key, p.Value);
            }
            return true;
        }

        public bool ContainsKey(Color c)
        {
            int r = c.R / (256 / cubeSize);
            int g = c.G / (256 / cubeSize);
            int b = c.B / (256 / cubeSize);
            return cube[r][g][b].ContainsKey(c);
        }

        /// <summary>
        /// Empties each node's dictionary but keeps it allocated, then resets the color count.
        /// </summary>
        public void Clear()
        {
            for (int r = 0; r < cubeSize; r++)
                for (int g = 0; g < cubeSize; g++)
                    for (int b = 0; b < cubeSize; b++)
                        cube[r][g][b].Clear();
            count = 0;
        }

        /// <summary>
        /// Returns a complete list of the colors
        /// </summary>
        /// <returns></returns>
        public List<Color> GetColors()
        {
            List<Color> result = new List<Color>();
            for (int r = 0; r < cubeSize; r++)
                for (int g = 0; g < cubeSize; g++)
                    for (int b = 0; b < cubeSize; b++)
                    {
                        ColorNode node = cube[r][g][b];
                        // Reading Colors creates an empty dictionary in every cell that had none;
                        // colors come out in r, g, b cell order.
                        if (node != null) result.AddRange(node.Colors.Keys);
                    }
            return result;
        }

        /// <summary>
        /// Overwrites every cell of this cube with copies of other's cells and recomputes count
        /// from them; the loops use this cube's size to index other, so both need the same cube
        /// size.
        /// </summary>
        public void Replicate(GenericColorCube<T> other)
        {
            count = 0;
            for (int r = 0; r < cubeSize; r++)
                for (int g = 0; g < cubeSize; g++)
                    for (int b = 0; b < cubeSize; b++)
                    {
                        ColorNode node = other.cube[r][g][b];
                        // Empty source cells clear the target cell so no old colors survive.
                        if (node.Count == 0)
                            cube[r][g][b].Clear();
                        else
                        {
                            cube[r][g][b].InitColors(node.Colors);
                            count += node.Count;
                        }
                    }


        }

        /// <summary>
        /// Returns a cube that has not items in.
        /// </summary>
        public List<List<List<ColorNode>>> InitCube(int size)
        {
            // Builds size³ nodes whose dictionaries are not yet created, and returns the structure
            // without assigning it to this cube.
            List<List<List<ColorNode>>> newCube = new List<List<List<ColorNode>>>(size);
            for (int r = 0; r < size; r++)
            {
                newCube.Add(new List<List<ColorNode>>(size));
                for (int g = 0; g < size; g++)
                {
                    newCube[r].Add(new List<ColorNode>(size));
                    for (int b = 0; b < size; b++)
                    {
                        newCube[r][g].Add(new ColorNode());
                    }
                }
            }
            return newCube;
        }

        /// <summary>
        /// Same cell mapping as Add, for use by subclasses.
        /// </summary>
        protected ColorNode GetNode(Color c)
        {
            int r = c.R / (256 / cubeSize);
            int g = c.G / (256 / cubeSize);
            int b = c.B / (256 / cubeSize);
            return cube[r][g][b];
        }

        public bool TryGetValue(Color c, ref T o)
        {
            int r = c.R / (256 / cubeSize);
            int g = c.G / (256 / cubeSize);
            int b = c.B / (256 / cubeSize);
            return cube[r][g][b].TryGetValue(c, ref o);
        }

        /// <summary>
        /// Returns default(T) for an absent color, so a histogram reports 0 and a bool cube reports
        /// false; ContainsKey tells a stored default apart from an absent color.
        /// </summary>
        public T this[Color c]
        {
            get
            {
                T res = default(T);
                TryGetValue(c, ref res);
                return res;
            }
        }

        #region IEnumerable<KeyValuePair<Color,T>> Members

        /// <summary>
        /// Yields lazily in r, g, b cell order, skipping empty cells without creating their
        /// dictionaries.
        /// </summary>
        public IEnumerator<KeyValuePair<Color, T>> GetEnumerator()
        {
            for (int r = 0; r < cubeSize; r++)
                for (int g = 0; g < cubeSize; g++)
                    for (int b = 0; b < cubeSize; b++)
                    {
                        ColorNode node = cube[r][g][b];
                        if (node.Count == 0) continue;
                        foreach (KeyValuePair<Color, T> kp in node.Colors)
                            yield return kp;
                    }

        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        public object Clone()
        {
            // Builds a GenericColorCube<T>, so cloning a derived cube does not return the derived
            // type; only non-empty cells are copied, each into a new dictionary.
            GenericColorCube<T> ncc = new GenericColorCube<T>(cubeSize);
            ncc.count = this.count;
            for (int r = 0; r < cubeSize; r++)
                for (int g = 0; g < cubeSize; g++)
                    for (int b = 0; b < cubeSize; b++)
                    {
                        ColorNode node = this.cube[r][g][b];
                        if (node.Count == 0) continue;
                        ncc.cube[r][g][b].InitColors(node.Colors);
                    }
            return ncc;
        }


    }
}
