namespace ColorLib {
    using System;
    using System.Drawing;
    
    
    public class ColorMath {
        
        /// <summary>
        /// Convert an RGB color to YbCr
        /// </summary>
        /// <param name="c1">RGB color</param>
        /// <returns>YbCr</returns>
        public static double[] ToYbCr(Color c1) {
            double Yb1 = 0.0 + (0.299 * c1.R) + (0.587 * c1.G) + (0.114 * c1.B);
            // 0.168736 + 0.331264 equals 0.5, so any grey maps to 128 here. The same holds for Cr.
            double Cb1 = 128 - (0.168736 * c1.R) - (0.331264 * c1.G) + (0.500 * c1.B);
            double Cr1 = 128 + (0.500 * c1.R) - (0.418688 * c1.G) - (0.081312 * c1.B);
            // The order of the result is luma, Cb, Cr.
            double[] ret = new double[3];
            ret[0] = Yb1;
            ret[1] = Cb1;
            ret[2] = Cr1;
            return ret;
        }
        
        public static double[] ToYbCrFast(Color c1) {
            // The weights sum to 256, so white (255,255,255) gives a luma of exactly 255.
            double Yb1 = 0.0 + ((77 * c1.R) + (150 * c1.G) + (29 * c1.B)) / 256.0;
            // These weights sum to 0, so any grey gives exactly 128 here. The same holds for Cr.
            double Cb1 = 128.0 + ((-43 * c1.R) - (85 * c1.G) + (128 * c1.B)) / 256.0;
            double Cr1 = 128.0 + ((128 * c1.R) - (107 * c1.G) - (21 * c1.B)) / 256.0;
            double[] ret = new double[3];
            ret[0] = Yb1;
            ret[1] = Cb1;
            ret[2] = Cr1;
            return ret;
        }
        
        /// <summary>
        /// Calculate distance in YbCr space
        /// </summary>
        /// <param name="c1">RGB color</param>
        /// <param name="c2">RGB color</param>
        /// <returns>Squared euclidean distance in YbCr space</returns>
        public static double DistanceYCbCr(Color c1, Color c2) {
            double Yb1 = 0.0 + (0.299 * c1.R) + (0.587 * c1.G) + (0.114 * c1.B);
            double Cb1 = 128 - (0.168736 * c1.R) - (0.331264 * c1.G) + (0.500 * c1.B);
            double Cr1 = 128 + (0.500 * c1.R) - (0.418688 * c1.G) - (0.081312 * c1.B);
            double Yb2 = 0.0 + (0.299 * c2.R) + (0.587 * c2.G) + (0.114 * c2.B);
            double Cb2 = 128 - (0.168736 * c2.R) - (0.331264 * c2.G) + (0.500 * c2.B);
            double Cr2 = 128 + (0.500 * c2.R) - (0.418688 * c2.G) - (0.081312 * c2.B);
            // No square root is taken. The value only suits comparing or ranking distances.
            return ((Math.Pow((Yb1 - Yb2), 2) + Math.Pow((Cb1 - Cb2), 2)) + Math.Pow((Cr1 - Cr2), 2));
        }
        
        /// <summary>
        /// Calculate distance loosly YbCr space
        /// </summary>
        /// <param name="c1">RGB color</param>
        /// <param name="c2">RGB color</param>
        /// <returns>Squared euclidean distance in YbCr space</returns>
        public static double DistanceYCbCrFast(Color c1, Color c2) {
            double Yb1 = 0.0 + ((77 * c1.R) + (150 * c1.G) + (29 * c1.B)) / 256.0;
            double Cb1 = 128.0 + ((-43 * c1.R) - (85 * c1.G) + (128 * c1.B)) / 256.0;
            double Cr1 = 128.0 + ((128 * c1.R) - (107 * c1.G) - (21 * c1.B)) / 256.0;
            double Yb2 = 0.0 + ((77 * c2.R) + (150 * c2.G) + (29 * c2.B)) / 256.0;
            double Cb2 = 128.0 + ((-43 * c2.R) - (85 * c2.G) + (128 * c2.B)) / 256.0;
            double Cr2 = 128.0 + ((128 * c2.R) - (107 * c2.G) - (21 * c2.B)) / 256.0;
            return ((Math.Pow((Yb1 - Yb2), 2) + Math.Pow((Cb1 - Cb2), 2)) + Math.Pow((Cr1 - Cr2), 2));
        }
        
        /// <summary>
        /// Calculate distance in RGB/HSV space
        /// </summary>
        /// <param name="c1">RGB color</param>
        /// <param name="c2">RGB color</param>
        /// <returns>Squared euclidean color distance</returns>
        public static double DistanceRGBHSV(Color c1, Color c2) {
            double diffH = (c1.GetHue() - c2.GetHue());
            // Calculating actual hue distance
            double diffHb = ((c1.GetHue() > c2.GetHue()) ? ((c1.GetHue() - 360) - c2.GetHue()) : ((c2.GetHue() - 360) - c1.GetHue()));
            diffH = Math.Pow(diffH, 2);
            diffHb = Math.Pow(diffHb, 2);
            // Brightness enters as 0.5 - |0.5 - b|, which is 0.5 at mid brightness and 0 at black
            // or white. A grey, black or white colour therefore adds no hue term. The largest
            // weight is 4 * 1 * 1 * 0.5 * 0.5 = 1, so the term is at most 180^2 = 32400.
            double diff = ((((((4 * Math.Min(diffH, diffHb)) 
                        * c1.GetSaturation()) 
                        * c2.GetSaturation()) 
                        * (0.5 - Math.Abs((0.5 - c1.GetBrightness())))) 
                        * (0.5 - Math.Abs((0.5 - c2.GetBrightness())))));
            // The hue term is added to the plain squared RGB distance, which reaches at most 3 *
            // 255^2 = 195075.
            return (diff + Math.Pow(((c1.R - c2.R)), 2) 
                        + Math.Pow(((c1.G - c2.G)), 2) 
                        + Math.Pow(((c1.B - c2.B)), 2));
        }
        
        /// <summary>
        /// Calculate euclidean distance in RGB space
        /// </summary>
        /// <param name="c1">RGB color</param>
        /// <param name="c2">RGB color</param>
        /// <returns>Squared euclidean color distance</returns>
        public static double DistanceRGB(Color c1, Color c2) {
            // The byte channels are promoted to int before subtracting, so negative differences
            // are squared correctly.
            return (Math.Pow(((c1.R - c2.R)), 2) 
                        + Math.Pow(((c1.G - c2.G)), 2) 
                        + Math.Pow(((c1.B - c2.B)), 2));
        }
        
        /// <summary>
        /// Calculate euclidean distance in UYV space
        /// </summary>
        /// <param name="c1">RGB color</param>
        /// <param name="c2">RGB color</param>
        /// <returns>Squared euclidean distance</returns>
        public static double DistanceUYV(Color c1, Color c2) {
            double Yb1 = ((0.299 * c1.R) + (0.587 * c1.G) + (0.114 * c1.B));
            // U and V carry no 128 offset. Only their differences are used, so an offset would
            // cancel anyway.
            double u1 = (0.492 * (c1.B - Yb1));
            double v1 = (0.877 * (c1.R - Yb1));
            double Yb2 = ((0.299 * c2.R) + (0.587 * c2.G) + (0.114 * c2.B));
            double u2 = (0.492 * (c2.B - Yb2));
            double v2 = (0.877 * (c2.R - Yb2));
            return ((Math.Pow((Yb1 - Yb2), 2) 
                        + Math.Pow((u1 - u2), 2)) 
                        + Math.Pow((v1 - v2), 2));
        }
        
        
        /// <summary>
        /// Calculate distance based on hue differences
        /// </summary>
        /// <param name="c1">RGB color</param>
        /// <param name="c2">RGB color</param>
        /// <returns>Weighted squared distance in hue</returns>
        public static double DistanceHue(Color c1, Color c2) {
            double diffH = (c1.GetHue() - c2.GetHue());
            // Calculating actual hue distance
            double diffHb = ((c1.GetHue() > c2.GetHue()) ? ((c1.GetHue() - 360) - c2.GetHue()) : ((c2.GetHue() - 360) - c1.GetHue()));
            diffH = Math.Pow(diffH, 2);
            diffHb = Math.Pow(diffHb, 2);
            // The result is 0 whenever either colour has zero saturation or is fully dark or
            // bright, whatever its hue.
            double diff = ((((((4 * Math.Min(diffH, diffHb)) 
                        * c1.GetSaturation()) 
                        * c2.GetSaturation()) 
                        * (0.5 - Math.Abs((0.5 - c1.GetBrightness())))) 
                        * (0.5 - Math.Abs((0.5 - c2.GetBrightness())))));
            return diff;
        }
    }
}
