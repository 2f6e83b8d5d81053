/*
 * Reduces a color histogram to a smaller set of chosen colors and then maps every other color onto
 * one of them. The constructor queues colors from least to most frequent. DropColors or
 * DropColorsFromCube can then merge rare colors into close neighbours, moving them to the dropped
 * list. PickColors takes the most frequent color first, then repeatedly scores the rest by their
 * cached distance to the nearest chosen color plus a weighted popularity bonus, refreshing those
 * cached distances after each choice. GetColorMap or GetColorMapFullSearch comes last and sends
 * every unpicked and dropped color to a chosen one.
 */
using System;
using System.Collections.Generic;
using ColorLib;
using System.Drawing;
using System.Drawing.Imaging;

namespace RyijyApp
{
    public class ColorPicker
    {
        /// <summary>
        /// Starting value for nearest-distance searches. A candidate counts only if Distance
        /// returns strictly less, so a search with no closer candidate leaves its result null or
        /// Black.
        /// </summary>
        const double MaxDistanceValue = 262144;
        /// <summary>
        /// Starting value for the farthest distance in ColorItem, below any distance that can be
        /// recorded.
        /// </summary>
        const double MinDistanceValue = -1;

        /// <summary>
        /// Holds the histogram passed to the constructor, which replaces this initial empty
        /// dictionary.
        /// </summary>
        Dictionary<Color, int> hist = new Dictionary<Color, int>(1000);

        /// <summary>
        /// Chosen colors in the order they were picked. PickColors returns this same list, so it
        /// grows across calls.
        /// </summary>
        List<Color> picked = new List<Color>();
        /// <summary>
        /// Candidates ordered by ascending original count, so Last is the most frequent. Merging
        /// counts in DropColors does not reorder it.
        /// </summary>
        LinkedList<ColorItem> unpicked = new LinkedList<ColorItem>();
        /// <summary>
        /// Colors merged away by DropColors or DropColorsFromCube. They are never picked and only
        /// appear again as keys of the color maps.
        /// </summary>
        List<Color> dropped = new List<Color>();
        /// <summary>
        /// Weight on the nearest-distance term in PickDiverse; larger values favour colors far from
        /// those already chosen.
        /// </summary>
        double diversityFactor = 1.0;
        DistanceMode distanceMode = DistanceMode.YCbCr;

        public List<Color> DroppedColors
        {
            get
            {
                return dropped;
            }
        }

        public double DiversityFactor { get { return diversityFactor; } set { diversityFactor = value; } }

        public DistanceMode ColorDistanceMode { get { return distanceMode; } set { distanceMode = value; } }

        /// <summary>
        /// For creating a list of preferred colors
        /// </summary>
        /// <param name="colors">histogram - color to occurance count</param>
        public ColorPicker(Dictionary<Color, int> colors)
        {
            hist = colors;

            // Grouping by count makes the keys come out in ascending order; colors sharing a count
            // keep the dictionary's enumeration order.
            SortedList<int, List<Color>> list = new SortedList<int, List<Color>>();
            foreach (KeyValuePair<Color, int> kv in colors)
            {
                List<Color> values;
                if (!list.TryGetValue(kv.Value, out values))
                {
                    values = new List<Color>();
                    list.Add(kv.Value, values);
                }
                values.Add(kv.Key);
            }
            // The highest count becomes the divisor for goodness; it is 0 only when there are no
            // colors, and then the loop below does not run.
            int max = list.Count > 0 ? list.Keys[list.Count - 1] : 0;
            foreach (KeyValuePair<int, List<Color>> kv in list)
            {
                foreach (Color c in kv.Value)
                {
                    int count = hist[c];
                    // Goodness is the count relative to the highest count, e.g. counts 50 and 200
                    // with a maximum of 200 give 0.25 and 1.0.
                    ColorItem ci = new ColorItem(c, 1.0 * count / max);
                    ci.count = count;
                    // Appending in ascending key order places the most frequent color last.
                    unpicked.AddLast(ci);
                }
            }
        }

        /// <summary>
        /// Drop colors with low preference.
        /// </summary>
        /// <param name="limit">popularity limit value</param>
        public void DropColors(int limit, double nearestDistance)
        {
            // Without a count the number of removals is capped only by the queue size.
            DropColors(limit, nearestDistance, unpicked.Count);
        }

        /// <summary>
        /// Walks from the least frequent color and merges each color below limit into its nearest
        /// later color in the queue; that item takes over its count and the color moves to dropped.
        /// nearestDistance is squared before it is compared with Distance results, and zero accepts
        /// any nearest neighbour. count caps the merges; a negative count never reaches zero and so
        /// does not cap.
        /// </summary>
        public void DropColors(int limit, double nearestDistance, int count)
        {
            if (unpicked.Count == 0 || count == 0)
                return;

            nearestDistance *= nearestDistance;
            LinkedListNode<ColorItem> current = unpicked.First;
            while (current != null)
            {
                // Colors at or above the limit are kept and still serve as merge targets for
                // earlier colors.
                if (current.Value.count >= limit)
                {
                    current = current.Next;
                    continue;
                }
                Color c = current.Value.color;
                double min = ColorPicker.MaxDistanceValue;
                ColorItem min_item = null;
                // Only nodes after current are searched, so the last node never finds a target and
                // is always kept.
                LinkedListNode<ColorItem> test = unpicked.Last;
                while (test != current)
                {
                    double dist = Distance(c, test.Value.color);
                    if (dist < min)
                    {
                        min = dist;
                        min_item = test.Value;
                    }
                    test = test.Previous;
                }
                // Example: nearestDistance 10 becomes 100, so a color merges only if its nearest
                // later color lies at distance 100 or less.
                if (min_item != null && (nearestDistance == 0 || nearestDistance >= min))
                {
                    dropped.Add(c);
                    // A target whose count reaches the limit this way is skipped when the walk
                    // reaches it instead of being merged itself.
                    min_item.count += current.Value.count;
                    LinkedListNode<ColorItem> drop = current;
                    // Advance before Remove, because the removed node no longer links to its
                    // neighbours.
                    current = current.Next;
                    unpicked.Remove(drop);
                    if (--count == 0)
                        return;
                }
                else
                    current = current.Next;
            }
        }

        /// <summary>
        /// Same merging as DropColors, but candidates come from a color cube rather than from list
        /// position. Every item starts in the cube and a low-count color leaves it when visited,
        /// whether or not it merges, so targets are unvisited colors plus any color at or above the
        /// limit.
        /// </summary>
        public void DropColorsFromCube(int limit, double nearestDistance, int count)
        {
            if (unpicked.Count == 0 || count == 0)
                return;

            GenericColorCube<ColorItem> colorCube = new GenericColorCube<ColorItem>();
            foreach (ColorItem ci in unpicked)
                colorCube.Add(ci.color, ci);

            nearestDistance *= nearestDistance;
            LinkedListNode<ColorItem> current = unpicked.First;
            while (current != null)
            {
                if (current.Value.count >= limit)
                {
                    current = current.Next;
                    continue;
                }
                Color c = current.Value.color;
                // Removing the color first keeps it from matching itself; it stays out of the cube
                // even when it is kept.
                colorCube.Remove(c);
                // Only the colors in the cube's result are measured below.
                Dictionary<Color,ColorItem> search = colorCube.FindMore(c, 1);
                double min = ColorPicker.MaxDistanceValue;
                ColorItem min_item = null;
                foreach (KeyValuePair<Color, ColorItem> kv in search)
                {
                    double dist = Distance(c, kv.Key);
                    if (dist < min)
                    {
                        min = dist;
                        min_item = kv.Value;
                    }
                }
                if (min_item != null && (nearestDistance == 0 || nearestDistance >= min))
                {
                    dropped.Add(c);
                    min_item.count += current.Value.count;
                    LinkedListNode<ColorItem> drop = current;
                    current = current.Next;
                    unpicked.Remove(drop);
                    if (--count == 0)
                        return;
                }
                else
                    current = current.Next;
            }
        }

        /// <summary>
        /// Pick colors
        /// </summary>
        /// <param name="n">number of colors to pick</param>
        public List<Color> PickColors(int n)
        {
            // When n covers every remaining color, all are taken at once in most-frequent-first
            // order without scoring.
            if (unpicked.Count <= n)
                PickAllUnpicked();
            else
            {
                // Each Pick removes one color, and more than n remain, so the queue never empties
                // inside this loop.
                for (int i = 0; i < n; i++)
                    Pick();
            }

            return picked;
        }

        private void PickAllUnpicked()
        {
            // Walking from Last adds the most frequent first. Clearing unpicked afterwards leaves
            // GetColorMap only dropped colors to search.
            LinkedListNode<ColorItem> test = unpicked.Last;
            while (test != null)
            {
                picked.Add(test.Value.color);
                test = test.Previous;
            }
            unpicked.Clear();
        }

        public Color Pick()
        {
            // Needs at least one unpicked color, since PickPopular reads unpicked.Last.
            if (picked.Count == 0)
                return PickPopular();

            // Popularity weight: with 1 to 4 colors already chosen it is 3, 2, 1.67 and 1.5. From
            // five on it cycles by picked.Count % 3, e.g. 5 gives 1.25, 6 gives 0.75 and 7 gives
            // 1.0.
            if (picked.Count > 4)
                return PickDiverse(0.75f + 0.25f * (picked.Count % 3));
            return PickDiverse(1f + 2f / picked.Count);
        }

        private Color PickPopular()
        {
            // The last node holds the highest original count.
            Color newColor = unpicked.Last.Value.color;
            picked.Add(newColor);
            unpicked.RemoveLast();
            // Sets every remaining item's min to its distance from this first color, which
            // PickDiverse then scores against.
            UpdateDistances(newColor);
            return newColor;
        }

        double Distance(Color c1, Color c2)
        {
            // Any mode not listed falls back to RGB distance.
            switch (distanceMode)
            {
                case DistanceMode.Hue: return ColorMath.DistanceHue(c1, c2);
                case DistanceMode.RGB: return ColorMath.DistanceRGB(c1, c2);
                case DistanceMode.UYV: return ColorMath.DistanceUYV(c1, c2);
                case DistanceMode.YCbCr: return ColorMath.DistanceYCbCr(c1, c2);
                case DistanceMode.RGBHSV: return ColorMath.DistanceRGBHSV(c1, c2);
                default: return ColorMath.DistanceRGB(c1, c2);
            }
        }

        /// <summary>
        /// Chooses the unpicked color whose nearest picked color is farthest away, recomputing
        /// against all picked colors each time. prefer is not read, and the cached min and minColor
        /// of the remaining items are left unchanged. With nothing picked every min stays at the
        /// sentinel, so the last node wins.
        /// </summary>
        private Color PickDiverseNoCache(float prefer)
        {
            LinkedListNode<ColorItem> match = null;
            double maxSoFar = -1;
            LinkedListNode<ColorItem> current = unpicked.Last;
            while (current != null)
            {
                Color c = current.Value.color;
                double min = ColorPicker.MaxDistanceValue;
                foreach (Color pic in picked)
                {
                    double dist = Distance(c, pic);
                    if (dist < min)
                        min = dist;
                }
                if (min > maxSoFar)
                {
                    maxSoFar = min;
                    match = current;
                }
                current = current.Previous;
            }
            if (match != null)
            {
                picked.Add(match.Value.color);
                unpicked.Remove(match);
                return match.Value.color;
            }
            else
                return Color.Empty;
        }

        private Color PickDiverse(float preferPopular)
        {
            LinkedListNode<ColorItem> match = null;
            double maxSoFar = -1;
            LinkedListNode<ColorItem> current = unpicked.Last;
            while (current != null)
            {
                // Score example: with diversityFactor 1, min 400, goodness 0.5 and preferPopular
                // 2, alt = 400 + 10000 × 2 × 0.5 = 10400.
                double alt = diversityFactor * current.Value.min + 10000 * preferPopular * current.Value.goodness;
                // Strict comparison while walking from the most frequent end keeps the more
                // frequent color on ties.
                if (maxSoFar < alt)
                {
                    maxSoFar = alt;
                    match = current;
                }
                current = current.Previous;
            }
            if (match != null)
            {
                ColorItem ci = match.Value;
                picked.Add(ci.color);
                unpicked.Remove(match);
                // Needed so the next pick and GetColorMap see each remaining item's distance to
                // this color.
                UpdateDistances(ci.color);
                return ci.color;
            }
            else
                return Color.Empty;
        }

        /// <summary>
        /// Folds a newly picked color into each remaining item's nearest and farthest records. As
        /// long as every pick passes through here, min and minColor give the nearest picked color.
        /// </summary>
        private void UpdateDistances(Color c1)
        {
            LinkedListNode<ColorItem> current = unpicked.First;
            while (current != null)
            {
                double dist = Distance(current.Value.color, c1);
                current.Value.Test(c1, dist);
                current = current.Next;
            }
        }

        /// <summary>
        /// Maps each unpicked and dropped color to its nearest picked color by scanning all picked
        /// colors, stopping early on an exact match. The result is Black when no picked color is
        /// closer than the sentinel, e.g. when nothing was picked. Picked colors themselves are not
        /// keys.
        /// </summary>
        public Dictionary<Color, Color> GetColorMapFullSearch()
        {
            Dictionary<Color, Color> result = new Dictionary<Color, Color>();

            foreach (ColorItem ci in unpicked)
            {
                Color old = ci.color;
                Color newColor = Color.Black;
                double min = ColorPicker.MaxDistanceValue;
                foreach (Color n in picked)
                {
                    double dist = Distance(old, n);
                    if (dist < min)
                    {
                        min = dist;
                        newColor = n;
                        if (min == 0)
                            break;
                    }
                }
                result.Add(old, newColor);
            }

            foreach (Color old in dropped)
            {
                Color newColor = Color.Black;
                double min = ColorPicker.MaxDistanceValue;
                foreach (Color n in picked)
                {
                    double dist = Distance(old, n);
                    if (dist < min)
                    {
                        min = dist;
                        newColor = n;
                        if (min == 0)
                            break;
                    }
                }
                result.Add(old, newColor);
            }

            return result;
        }

        /// <summary>
        /// Unpicked colors use the minColor cached by UpdateDistances, which is still their own
        /// color if nothing has been picked; only dropped colors are searched.
        /// </summary>
        public Dictionary<Color, Color> GetColorMap()
        {
            Dictionary<Color, Color> result = new Dictionary<Color, Color>();

            foreach (ColorItem ci in unpicked)
            {
                result.Add(ci.color, ci.minColor);
            }

            ColorCube colorCube = null;

            // Above 64 picked colors, dropped colors are measured only against the cube's
            // candidates instead of every picked color; an empty candidate set gives Black.
            if (picked.Count > 64)
            {
                colorCube = new ColorCube();
                foreach (Color c in picked)
                    colorCube.Add(c);
            }


            foreach (Color old in dropped)
            {
                Color newColor = Color.Black;
                double min = ColorPicker.MaxDistanceValue;
                List<Color> search = picked;
                if (colorCube != null)
                {
                    search = new List<Color>();
                    search.AddRange(colorCube.FindMore(old, 2).Keys);
                }
                foreach (Color n in search)
                {
                    double dist = Distance(old, n);
                    if (dist < min)
                    {
                        min = dist;
                        newColor = n;
                        if (min == 0)
                            break;
                    }
                }
                result.Add(old, newColor);
            }
            return result;
        }

        public enum DistanceMode { Hue, RGB, UYV, YCbCr, RGBHSV };

        /// <summary>
        /// Queue entry holding the occurrence count, popularity normalised into goodness, and the
        /// nearest and farthest picked colors with their distances as recorded by Test.
        /// </summary>
        private class ColorItem
        {
            public double goodness;
            public Color color;
            public Color minColor;
            public Color maxColor;
            public int count;
            public double min = ColorPicker.MaxDistanceValue;
            public double max = ColorPicker.MinDistanceValue;

            public ColorItem(Color c, double goodnessValue)
            {
                color = c;
                goodness = goodnessValue;
                minColor = c;
                maxColor = c;
            }

            /// <summary>
            /// Strict comparisons keep the first color found at an equal distance. Because min and
            /// max start at the sentinels, a first distance below 262144 sets both records.
            /// </summary>
            public void Test(Color c, double dist)
            {
                if (min > dist)
                {
                    min = dist;
                    minColor = c;
                }

                if (max < dist)
                {
                    max = dist;
                    maxColor = c;
                }
            }
        }
    }
}
