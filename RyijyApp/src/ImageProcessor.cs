using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ColorLib;

namespace RyijyApp
{
    /// <summary>
    /// Turns the original picture into the pattern: resample, colour matrix, channel depth or
    /// palette, then picking the kept colours. Every setting that changes the result runs the
    /// whole chain again through UpdateTargetImage.
    /// </summary>
    internal class ImageProcessor
    {
        private RyijyProp ryijyProperties = new RyijyProp();
        private Bitmap originalImage;
        private Bitmap scaledImage;
        private Bitmap targetImage;
        private ColorMatrix colorMatrix;
        private int targetDepth = 256;
        private CustomPalette customColorPalette;
        private Dictionary<Color, int> paletteHistogram = new Dictionary<Color, int>();
        private ColorHistogram targetHistogram = new ColorHistogram();
        private int removedColors;
        private bool allColors = true;
        private int originalColors;
        private int scaledColors;
        private double diversityFactor = 1.0;
        private ColorPicker.DistanceMode colorDistanceMode = ColorPicker.DistanceMode.YCbCr;

        public event EventHandler ColorsChanged;
        public event EventHandler ResetHandler;

        public RyijyProp RyijyProperties { get { return ryijyProperties; } set { ryijyProperties = value; } }

        /// <summary>
        /// A new picture becomes the scaled picture at its own size, and its size replaces the
        /// original entry of the size list. null clears the picture and gives no result.
        /// </summary>
        public Bitmap OriginalImage
        {
            get { return originalImage; }
            set
            {
                originalImage = value;
                if (value == null)
                    return;
                // The entry is changed in place: the size list holds this same object.
                RyijySize original = ryijyProperties.OriginalSize;
                original.Width = value.Width;
                original.Height = value.Height;
                original.Size = string.Format(Properties.Resources.RyijySizeOriginal, value.Width, value.Height);
                originalColors = CountColors(GetPixels(value)).Count;
                scaledImage = value;
                scaledColors = originalColors;
                Reset();
                UpdateTargetImage();
            }
        }

        public ColorMatrix ColorMatrix { get { return colorMatrix; } set { colorMatrix = value; UpdateTargetImage(); } }

        /// <summary>
        /// Levels per colour channel: 256 keeps the colours, 32, 16 and 8 reduce them. 0 maps
        /// every pixel to its nearest colour of CustomColorPalette.
        /// </summary>
        public int TargetDepth { get { return targetDepth; } set { targetDepth = value; UpdateTargetImage(); } }

        public CustomPalette CustomColorPalette { get { return customColorPalette; } set { customColorPalette = value; } }

        /// <summary>
        /// Colour counts after the depth or palette step, before any colours are picked.
        /// </summary>
        public Dictionary<Color, int> PaletteHistogram { get { return paletteHistogram; } }

        public int TargetDepthColors { get { return paletteHistogram.Count; } }
        public int MaxRemovedColors { get { return paletteHistogram.Count; } }
        public int MinRemovedColors { get { return 1; } }

        /// <summary>
        /// The number of colours kept: the count last set, within the range the colour slider
        /// accepts. A count set at the maximum (no reduction) follows the maximum.
        /// </summary>
        public int RemovedColors
        {
            get { return allColors ? MaxRemovedColors : Math.Max(MinRemovedColors, Math.Min(removedColors, MaxRemovedColors)); }
            set
            {
                if (value == RemovedColors)
                    return;
                removedColors = value;
                allColors = value >= MaxRemovedColors;
                UpdateTargetImage();
            }
        }

        public double DiversityFactor { get { return diversityFactor; } set { diversityFactor = value; } }
        public ColorPicker.DistanceMode ColorDistanceMode { get { return colorDistanceMode; } set { colorDistanceMode = value; } }

        public Bitmap TargetImage { get { return targetImage; } }
        public ColorHistogram TargetHistogram { get { return targetHistogram; } }
        public int TargetColors { get { return targetHistogram.Count; } }
        public int ScaledColors { get { return scaledColors; } }
        public int OriginalColors { get { return originalColors; } }

        public void ResizeImage(int w, int h)
        {
            if (originalImage == null)
                return;
            Bitmap bm = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bm))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                // Tiling the edges keeps the resampling from fading the border towards transparent.
                attributes.SetWrapMode(WrapMode.TileFlipXY);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(originalImage, new Rectangle(0, 0, w, h), 0, 0, originalImage.Width, originalImage.Height, GraphicsUnit.Pixel, attributes);
            }
            scaledImage = bm;
            scaledColors = CountColors(GetPixels(bm)).Count;
            UpdateTargetImage();
        }

        public void Reset()
        {
            if (ResetHandler != null)
                ResetHandler(this, EventArgs.Empty);
        }

        protected virtual bool IsUpdateCancelled()
        {
            return false;
        }

        /// <summary>
        /// Runs the whole chain from the scaled picture and raises ColorsChanged. A cancelled pass
        /// returns early and raises nothing.
        /// </summary>
        public virtual void UpdateTargetImage()
        {
            if (originalImage == null)
                return;

            int width = scaledImage.Width;
            int height = scaledImage.Height;
            int[] pixels;
            if (colorMatrix == null)
                pixels = GetPixels(scaledImage);
            else
            {
                using (Bitmap bm = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                {
                    using (Graphics g = Graphics.FromImage(bm))
                    using (ImageAttributes attributes = new ImageAttributes())
                    {
                        attributes.SetColorMatrix(colorMatrix);
                        g.DrawImage(scaledImage, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, attributes);
                    }
                    pixels = GetPixels(bm);
                }
            }

            Dictionary<Color, int> histogram;
            if (targetDepth == 0)
            {
                using (Bitmap bm = ToBitmap(pixels, width, height))
                {
                    histogram = customColorPalette.Process(bm);
                    pixels = GetPixels(bm);
                }
            }
            else
            {
                // Each channel goes to the nearest of targetDepth evenly spaced levels from 0 to
                // 255, so black and white stay reachable at every depth.
                double step = 255.0 / (targetDepth - 1);
                int[] level = new int[256];
                for (int v = 0; v < 256; v++)
                    level[v] = (int)(Math.Round(v / step) * step);
                for (int i = 0; i < pixels.Length; i++)
                {
                    if (i % width == 0 && IsUpdateCancelled())
                        return;
                    int p = pixels[i];
                    pixels[i] = (int)((uint)p & 0xff000000) | level[(p >> 16) & 0xff] << 16 | level[(p >> 8) & 0xff] << 8 | level[p & 0xff];
                }
                histogram = CountColors(pixels);
            }
            paletteHistogram = histogram;
            int kept = RemovedColors;

            if (kept < paletteHistogram.Count)
            {
                ColorPicker picker = new ColorPicker(paletteHistogram);
                picker.DiversityFactor = diversityFactor;
                picker.ColorDistanceMode = colorDistanceMode;
                picker.PickColors(kept);
                Dictionary<int, int> map = new Dictionary<int, int>();
                foreach (KeyValuePair<Color, Color> pair in picker.GetColorMap())
                    map[pair.Key.ToArgb()] = pair.Value.ToArgb();
                for (int i = 0; i < pixels.Length; i++)
                {
                    if (i % width == 0 && IsUpdateCancelled())
                        return;
                    int to;
                    if (map.TryGetValue(pixels[i], out to))
                        pixels[i] = to;
                }
                histogram = CountColors(pixels);
            }

            targetImage = ToBitmap(pixels, width, height);
            targetHistogram = new ColorHistogram(histogram);
            if (ColorsChanged != null)
                ColorsChanged(this, EventArgs.Empty);
        }

        private static int[] GetPixels(Bitmap bm)
        {
            BitmapData data = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] pixels = new int[bm.Width * bm.Height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            bm.UnlockBits(data);
            return pixels;
        }

        private static Bitmap ToBitmap(int[] pixels, int width, int height)
        {
            Bitmap bm = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = bm.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            bm.UnlockBits(data);
            return bm;
        }

        private static Dictionary<Color, int> CountColors(int[] pixels)
        {
            Dictionary<int, int> counts = new Dictionary<int, int>();
            foreach (int p in pixels)
            {
                int n;
                counts.TryGetValue(p, out n);
                counts[p] = n + 1;
            }
            Dictionary<Color, int> result = new Dictionary<Color, int>(counts.Count);
            foreach (KeyValuePair<int, int> pair in counts)
                result.Add(Color.FromArgb(pair.Key), pair.Value);
            return result;
        }
    }
}
