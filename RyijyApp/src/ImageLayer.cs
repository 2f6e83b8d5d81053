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

			// libgdiplus scales source rectangles bilinearly whatever the InterpolationMode, so the
			// visible part is copied 1:1 with the attributes and then scaled without a source rect.
			Rectangle srcI = Rectangle.Round(src);
			using (Bitmap part = new Bitmap(srcI.Width, srcI.Height))
			{
				using (Graphics gp = Graphics.FromImage(part))
					gp.DrawImage(picture, new Rectangle(Point.Empty, srcI.Size),
						srcI.X, srcI.Y, srcI.Width, srcI.Height, GraphicsUnit.Pixel, imageAttr);
				grPhoto.DrawImage(part, toI);
			}
			imageAttr.Dispose();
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
