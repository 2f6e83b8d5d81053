/*
 * Holds a named list of palette entries, each a name, a description and an RGB color, read from
 * and written to tab-separated text with '#' header lines. Colors are matched to the nearest entry
 * by YCbCr distance, with a color cube narrowing the candidates. ProcessSlow and ProcessFast
 * recolor a bitmap in place and count the resulting colors. Two lazy caches depend on the entries:
 * a sorted list of ARGB values for Contains and a source-to-match table for ProcessFast. Load,
 * AddColor, RemoveColor and the Colors setter reset or adjust these caches, and AddColor,
 * RemoveColor and a successful Load raise ColorsChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ColorLib;
using System.IO;
using System.Drawing.Imaging;

namespace RyijyApp
{
    /// <summary>
    /// User defined color palette
    /// </summary>
    class CustomPalette
    {
        /// <summary>
        /// Palette entries in insertion order; each Index is the entry's position at the time it
        /// was loaded or added.
        /// </summary>
        List<ColorItem> colors = new List<ColorItem>();
        string paletteName = "";
        string fileName = "";
        /// <summary>
        /// Header lines written by Save; Load replaces them with the file's '#' lines.
        /// </summary>
        string comments = "#Name\tDescription\tRed\tGreen\tBlue\n";

        /// <summary>
        /// Memo from source color to matched palette color for ProcessFast, discarded whenever the
        /// entries change.
        /// </summary>
        FastColorTable colorCache;

        public CustomPalette()
        {
        }

        /// <summary>
        /// Copies each entry into a new ColorItem, along with the name and file name. Comments,
        /// UserPalette and both caches keep their defaults.
        /// </summary>
        public CustomPalette(CustomPalette cp)
        {
            foreach (ColorItem c in cp.colors)
            {
                colors.Add(new ColorItem(c));
            }
            paletteName = cp.paletteName;
            fileName = cp.fileName;
        }

        public override string ToString()
        {
            return PaletteName;
        }

        public string PaletteName { get { return paletteName; } set { paletteName = value; } }
        public string FileName { get { return fileName; } set { fileName = value; } }
        public string Comments { get { return comments; } }
        /// <summary>
        /// Assigning a new list resets both caches but does not raise ColorsChanged.
        /// </summary>
        public List<ColorItem> Colors { get { return colors; } set { colors = value; colorCache = null; colorSearchList = null; } }

        bool userPalette = false;
        public bool UserPalette
        {
            get { return userPalette; }
            set { userPalette = value; }
        }

        /// <summary>
        /// The palette name is the file name after the last directory separator. A trailing
        /// "_palette.txt" (12 characters) is removed, so "wool_palette.txt" gives "wool".
        /// </summary>
        public bool Load(string file)
        {
            int i = file.LastIndexOf(Path.DirectorySeparatorChar);
            fileName = file;
            paletteName = i < 0 ? file : file.Substring(i + 1);
            if (paletteName.EndsWith("_palette.txt"))
            {
                paletteName = paletteName.Substring(0, paletteName.Length - 12);
            }
            // The reader is disposed after parsing. The name and fileName are already set even if
            // parsing fails.
            using (TextReader tr = new StreamReader(file))
            {
                return Load(tr);
            }
        }

        /// <summary>
        /// Appends entries parsed from tab-separated lines to any entries already present.
        /// </summary>
        public bool Load(TextReader tr)
        {
            colorSearchList = null;
            colorCache = null;
            char[] tab = new char[] { '\t' };
            this.comments = "";
            for (string line = tr.ReadLine(); line != null; line = tr.ReadLine())
            {
                if (line.StartsWith("#"))
                {
                    // Header lines are kept only before the first entry, so later '#' lines are
                    // dropped, and none are kept if the palette already had entries.
                    if (colors.Count == 0)
                        comments += line + "\n";
                    continue;
                }
                try
                {
                    string[] part = line.Split(tab);
                    // Lines without exactly five fields, blank lines included, are skipped
                    // silently.
                    if (part.Length == 5)
                    {
                        // For example, "R1\tRed\t255\t0\t0" gives name R1, text Red and pure red.
                        // Convert.ToByte throws on non-numeric text or values outside 0 to 255.
                        ColorItem ci = new ColorItem(part[0], part[1], Color.FromArgb(Convert.ToByte(part[2]), Convert.ToByte(part[3]), Convert.ToByte(part[4])));
                        ci.Index = colors.Count;
                        colors.Add(ci);
                    }
                }
                catch (Exception)
                {
                    // Entries read before the bad line stay in the palette, and ColorsChanged is
                    // not raised.
                    return false;
                }
            }
            OnColorsChanged();
            return true;
        }

        public void Save()
        {
            Save(FileName);
        }

        public void Save(string newFileName)
        {
            fileName = newFileName;
            using (TextWriter tw = new StreamWriter(newFileName))
            {
                Save(tw);
            }
        }

        public void Save(TextWriter tw)
        {
            // comments already ends in a newline, so WriteLine leaves a blank line that Load later
            // skips.
            tw.WriteLine(comments);
            foreach (ColorItem c in colors)
            {
                // Name and Text are written as they are, so a tab inside either changes the field
                // count and that line is skipped on reload.
                tw.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}", c.Name, c.Text, c.Color.R, c.Color.G, c.Color.B);
            }
        }

        /// <summary>
        /// Returns the first entry with an equal Color, or an empty string. Color equality also
        /// compares known-color identity, so a named color may not equal an entry with the same
        /// ARGB value.
        /// </summary>
        public string GetName(Color c)
        {
            foreach (ColorItem ci in colors)
            {
                if (ci.Color == c)
                    return ci.Name;
            }
            return "";
        }

        public string GetText(Color c)
        {
            foreach (ColorItem ci in colors)
            {
                if (ci.Color == c)
                    return ci.Text;
            }
            return "";
        }

        public string GetTextAndName(Color c)
        {
            foreach (ColorItem ci in colors)
            {
                if (ci.Color == c)
                    return ci.Name + " " + ci.Text;
            }
            return "";
        }

        public List<Color> GetColors()
        {
            List<Color> list = new List<Color>();
            foreach (ColorItem ci in colors)
                list.Add(ci.Color);
            return list;
        }

        double Distance(Color c1, Color c2)
        {
            return ColorMath.DistanceYCbCr(c1, c2);
        }

        /// <summary>
        /// Returns the entry nearest in YCbCr distance, stopping at an exact match. If the palette
        /// is empty or no entry is closer than the starting value, c itself comes back.
        /// </summary>
        public Color FindMatch(Color c)
        {
            Color m = c;
            double min = 263144;

            foreach (ColorItem ci in colors)
            {
                double dist = Distance(c, ci.Color);
                if (dist < min)
                {
                    min = dist;
                    m = ci.Color;
                    if (min == 0)
                        break;
                }
            }
            return m;
        }

        /// <summary>
        /// Same nearest search, but only over colorList; callers pass the cube's candidates, and an
        /// empty list returns c unchanged.
        /// </summary>
        public Color FindMatch(Color c, List<Color> colorList)
        {
            Color m = c;
            double min = 263144;

            foreach (Color ci in colorList)
            {
                double dist = Distance(c, ci);
                if (dist < min)
                {
                    min = dist;
                    m = ci;
                    if (min == 0)
                        break;
                }
            }
            return m;
        }

        public ColorItem AddColor(Color c, string name, string text)
        {
            ColorItem ci = new ColorItem(name, text, c);
            ci.Index = colors.Count;
            colors.Add(ci);
            // If the list was never built it starts with only this color; Contains then sees a
            // count mismatch and rebuilds it from all entries.
            if (colorSearchList == null)
            {
                colorSearchList = new List<int>();
            }
            colorSearchList.Add(c.ToArgb());
            // Kept sorted because Contains relies on BinarySearch.
            colorSearchList.Sort();
            OnColorsChanged();
            return ci;
        }

        List<int> colorSearchList;

        /// <summary>
        /// Compares ToArgb values, so alpha matters: an entry loaded from a file is opaque and does
        /// not match a transparent color with the same RGB.
        /// </summary>
        public bool Contains(Color c)
        {
            if (colorSearchList == null || colorSearchList.Count != colors.Count)
            {
                colorSearchList = new List<int>();
                foreach (ColorItem ci in colors)
                    colorSearchList.Add(ci.Color.ToArgb());
                colorSearchList.Sort();
            }
            return colorSearchList.BinarySearch(c.ToArgb()) >= 0;
        }

        /// <summary>
        /// Builds one ColorMap per histogram color, matched among the cube's candidates for that
        /// color. A color with no candidates maps to itself.
        /// </summary>
        public ColorMap[] GetColorMap(Dictionary<Color, int> histogram)
        {
            ColorMap[] cm = new ColorMap[histogram.Keys.Count];
            int i = 0;

            ColorCube colorCube = new ColorCube();
            foreach (ColorItem ci in colors)
            {
                colorCube.Add(ci.Color);
            }

            foreach (Color old in histogram.Keys)
            {
                cm[i] = new ColorMap();
                cm[i].OldColor = old;
                cm[i].NewColor = FindMatch(old, colorCube.Find(old));
                i++;
            }

            return cm;
        }

        public Dictionary<Color, int> Process(Bitmap bm)
        {
            return ProcessFast(bm);
        }

        /// <summary>
        /// Replaces every pixel of bm in place with its palette match and counts how many pixels
        /// end up with each palette color; a null bitmap gives an empty result.
        /// </summary>
        public Dictionary<Color, int> ProcessSlow(Bitmap bm)
        {
            Dictionary<Color, int> result = new Dictionary<Color, int>();

            if (bm == null)
                return result;

            ColorCube colorCube = new ColorCube();
            foreach (ColorItem ci in colors)
            {
                colorCube.Add(ci.Color);
            }

            int width = bm.Width;
            int height = bm.Height;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    Color c = bm.GetPixel(x, y);
                    c = FindMatch(c, colorCube.Find(c));

                    bm.SetPixel(x, y, c);
                    if (result.ContainsKey(c))
                        result[c]++;
                    else
                        result.Add(c, 1);
                }
            }
            return result;
        }

        /// <summary>
        /// Gives the same result as ProcessSlow, but each distinct source color is matched only
        /// once. The cache persists across calls until the entries change.
        /// </summary>
        public Dictionary<Color, int> ProcessFast(Bitmap bm)
        {
            if (colorCache == null)
            {
                colorCache = new FastColorTable(6);
            }
            Dictionary<Color, int> result = new Dictionary<Color, int>();

            if (bm == null)
                return result;

            ColorCube colorCube = new ColorCube();
            foreach (ColorItem ci in colors)
            {
                colorCube.Add(ci.Color);
            }

            int width = bm.Width;
            int height = bm.Height;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    Color c = bm.GetPixel(x, y);
                    Color prev = colorCache.Get(c);
                    // Color.Empty from the cache marks a miss.
                    if (prev == Color.Empty)
                    {
                        prev = FindMatch(c, colorCube.Find(c));
                        colorCache.Add(c, prev);
                    }
                    c = prev;
                    bm.SetPixel(x, y, c);
                    if (result.ContainsKey(c))
                        result[c]++;
                    else
                        result.Add(c, 1);
                }
            }
            return result;
        }

        /// <summary>
        /// Removes every entry with this color; the remaining entries keep their Index values. Only
        /// one sorted value is removed, so if duplicates existed the count check in Contains
        /// rebuilds the list.
        /// </summary>
        public void RemoveColor(Color c)
        {
            colors.RemoveAll(delegate(CustomPalette.ColorItem ci) { return ci.Color == c; });
            if (colorSearchList != null)
                colorSearchList.Remove(c.ToArgb());
            OnColorsChanged();
        }

        public class ColorItem
        {
            int index;
            string name = "";
            string text = "";
            /// <summary>
            /// Entries default to opaque black.
            /// </summary>
            Color color = Color.FromArgb(0, 0, 0);

            public ColorItem()
            {
            }

            public ColorItem(ColorItem ci)
            {
                name = ci.Name;
                text = ci.Text;
                color = ci.Color;
                index = ci.Index;
            }

            public ColorItem(string n, string t, Color c)
            {
                name = n;
                text = t;
                color = c;
            }
            public string Name { get { return name; } set { name = value; } }
            public string Text { get { return text; } set { text = value; } }
            public Color Color { get { return color; } set { color = value; } }
            public int Index { get { return index; } set { index = value; } }

            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>
        /// Orders entries by one chosen field; backwards swaps the arguments to reverse the order.
        /// </summary>
        public class ItemComparer : IComparer<ColorItem>
        {
            Mode mode = Mode.Color;
            bool backwards;

            public enum Mode { Color, Name, Text, Index }

            public ItemComparer()
            {
            }

            public ItemComparer(Mode m, bool back)
            {
                mode = m;
                backwards = back;
            }
        
            #region Comparer

            public int Compare(CustomPalette.ColorItem x, CustomPalette.ColorItem y)
            {
                if (backwards)
                {
                    ColorItem c = x;
                    x = y;
                    y = c;
                }

                switch (mode)
                {
                    case Mode.Name: return Comparer<string>.Default.Compare(x.Name, y.Name);
                    case Mode.Text: return Comparer<string>.Default.Compare(x.Text, y.Text);
                    case Mode.Index: return Comparer<int>.Default.Compare(x.Index, y.Index);
                    default:
                        // Compares signed ARGB values: opaque colors are negative but still order
                        // by red, then green, then blue. Explicit branches avoid the overflow that
                        // subtracting a and b could cause.
                        int a = x.Color.ToArgb();
                        int b = y.Color.ToArgb();
                        if (a != b)
                        {
                            if (a < b)
                                return -1;
                            else
                                return 1;
                        }
                        return 0;
                }
            }

            #endregion
        }

        public event EventHandler ColorsChanged;

        protected void OnColorsChanged()
        {
            // Only the pixel cache is dropped here, because AddColor and RemoveColor keep
            // colorSearchList up to date themselves.
            colorCache = null;
            if (ColorsChanged != null)
            {
                ColorsChanged(this, EventArgs.Empty);
            }
        }
    }
}
