using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;


namespace RyijyApp
{
	/// <summary>
	/// Layer responsible for rendering images as layers.
	/// </summary>
	class ImageLayer : DrawingCanvas.DrawingLayer
	{
		#region Layer properties

		private System.Drawing.Bitmap picture;

		/// <summary>
		/// The image to be rendered in this layer.
		/// </summary>
		public System.Drawing.Bitmap Picture
		{
			get {
				return picture;
			}
			set {
				picture = value;
				OnRequestRedraw();
			}
		}

		private ColorMatrix colorMatrix = null;

		public ColorMatrix Matrix
		{
			get
			{
				return colorMatrix;
			}
			set
			{
				colorMatrix = value;
			}
		}
		#endregion


		public void Render(System.Drawing.Graphics grPhoto, 
			RectangleF src, RectangleF to, float zoom)
		{
			grPhoto.InterpolationMode = InterpolationMode.NearestNeighbor;
	
			if (picture == null)
				return;

			// Rectangle from which pixels are taken.
			RectangleF srcF = src;
			// Shifting the source by half a pixel keeps nearest-neighbour sampling centred, so
			// edge pixels are not cut to half size.
			srcF.Offset(-0.5f, -0.5f);

			// A new ImageAttributes is made on each render and the matrix is applied only when
			// set; without it colours are drawn unchanged.
			ImageAttributes imageAttr = new ImageAttributes();

			if (colorMatrix != null)
				imageAttr.SetColorMatrix(colorMatrix);

			// Flip tiling gives edge samples outside the bitmap a mirrored pixel instead of a
			// transparent one, which keeps the border from fading.
			imageAttr.SetWrapMode(WrapMode.TileFlipXY);

			// Destination area in whole pixels
			Rectangle toI = new Rectangle(
				Convert.ToInt32(to.X), Convert.ToInt32(to.Y),
				Convert.ToInt32(to.Width), Convert.ToInt32(to.Height));

			grPhoto.DrawImage(picture,
				toI, // Destination rect
				srcF.X, // Source rect position
				srcF.Y,
				srcF.Width, // Source rect size
				srcF.Height,
				GraphicsUnit.Pixel,
				imageAttr // attributes
				);
		}

		#region Event implementation

		public event System.EventHandler RequestRedraw;

		void OnRequestRedraw()
		{
			if (RequestRedraw != null)
				RequestRedraw(this, EventArgs.Empty);
		}

		#endregion
	}
}
