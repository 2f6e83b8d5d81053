using System.Drawing.Imaging;

namespace RyijyApp
{
	// This class is created separately so the control panel and the image
	// view can both use and share its own matrix object -- even with the
	// help of the Singleton pattern, it would be messy to share colorMatrix.

	class MyColorMatrix
	{
		public ColorMatrix ColorMatrix
		{
			get { return colorMatrix; }
			set { colorMatrix = value; }
		}

		// This resets the color matrix to identity
		public void Reset()
		{
            this.contrast = 1;
			this.saturation = 1;

            // Writes into the existing matrix instead of replacing it, so holders of the old
            // reference see the reset.
            for( int i = 0; i < 25; i++ )
                colorMatrix[i/5, i%5] = (i/5 == i%5 ? 1f : 0);
		}

		/// <summary>
		/// Contrast and saturation are stored separately so changing one rebuilds the matrix
		/// without losing the other.
		/// </summary>
		public ColorMatrix SetContrast(float s)
		{
			this.contrast = s;
			this.colorMatrix = GetColorMatrix(this.saturation, this.contrast);

			return this.colorMatrix;
		}

		public ColorMatrix SetSaturation(float s)
		{
			this.saturation = s;
			this.colorMatrix = GetColorMatrix(this.saturation, this.contrast);

			return this.colorMatrix;
		}

		// Builds a new color matrix from saturation s and contrast f
		public static ColorMatrix GetColorMatrix(float s, float f)
		{
			// Luminance weights per channel; with s = 1 all three are 0 and the matrix is a pure
			// contrast scale, with s = 0 every output channel gets the same grey.
			float sr = (1 - s) * 0.3086f;
			float sg = (1 - s) * 0.6094f;
			float sb = (1 - s) * 0.0820f;

			// Keeps sr nonzero when contrast is raised at full saturation, so the matrix is never
			// a plain diagonal scale.
			if (sr == 0 && f > 1)
				sr = 0.0001f;

			return new ColorMatrix( new float[][] { 
				new float[] { f * (sr + s), sr, sr, 		0, 0 },
				new float[] { sg, f * (sg + s), sg, 		0, 0 },
				new float[] { sb, sb, f * (sb + s), 		0, 0 },
				new float[] { 0, 0, 0,						1, 0 },
				new float[] { 0, 0, 0,						0, 1 }
			} );
		}

		private ColorMatrix colorMatrix = new ColorMatrix();
		private float contrast = 1;
		private float saturation = 1;
	}
}
