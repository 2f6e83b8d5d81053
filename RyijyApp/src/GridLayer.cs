/*
 * Draws a pixel grid over the canvas. Once zoom reaches GridLimit it draws a thin line at every
 * source pixel boundary, and at any zoom it draws a thicker line every ten source pixels. Style
 * chooses the pen colors and raises RequestRedraw, and None draws nothing. Render builds fresh
 * pens on each call and disposes them at the end.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RyijyApp
{
	/// <summary>
	/// Grid layer
	/// </summary>
	class GridLayer : DrawingCanvas.DrawingLayer
	{
		#region Layer properties

		/// <summary>
		/// Zoom scale must be at least this so that grid is drawn.
		/// </summary>
		private int gridLimit = 5;
		public int GridLimit { 
			get { return gridLimit; } 
			set { gridLimit = value; }
		}

		private DrawingCanvas.GridStyles gridStyle =
			DrawingCanvas.GridStyles.None;
		public DrawingCanvas.GridStyles Style
		{
			get { return gridStyle; }
			set { 
				gridStyle = value;
				OnRequestRedraw();
			}
		}
		#endregion

		/// <summary>
		/// Renders the grid layer
		/// </summary>
		/// <param name="grPhoto">Graphics</param>
		/// <param name="src">Rectangle of source image</param>
		/// <param name="to">Rectangle of destination</param>
		/// <param name="zoom">Source pixel width</param>
		public void Render(System.Drawing.Graphics grPhoto,
			RectangleF src, RectangleF to, float zoom)
		{
			if (gridStyle == DrawingCanvas.GridStyles.None)
				return;

			Pen penThin = null;
			Pen penThick = null;

			Pen penThinB = null;
			Pen penThickB = null;

			bool dotted = false;
			// Thick lines widen with screen DPI only when the fine grid is shown: at 96 DPI,
			// ceil(0.96) = 1 gives width 2, and at 144 DPI, ceil(1.44) = 2 gives width 3.
			// Otherwise thick lines are one pixel wide.
			float gridWidth = zoom >= gridLimit ?
				1 + Convert.ToInt32(Math.Ceiling(grPhoto.DpiX / 100f)) : 1;

			#region Initialize grid pens
			switch (gridStyle)
			{
				case DrawingCanvas.GridStyles.None:
					return;
				// Dash style draws each line twice, a solid white line and then a dotted or dashed
				// black line over it, so the grid shows on both light and dark pixels.
				case DrawingCanvas.GridStyles.Dash:
					penThin = new Pen(Color.White, 1);
					penThick = 
						new Pen(Color.White, gridWidth);
					penThinB = new Pen(Color.Black, 1);
					penThinB.DashStyle = DashStyle.Dot;
					
					penThickB = 
						new Pen(Color.Black, gridWidth);
					penThickB.DashStyle = DashStyle.Dash;
					dotted = true;
					break;
				case DrawingCanvas.GridStyles.Black:
					penThin = new Pen(Color.Black, 1);

					penThin.DashStyle = DashStyle.Solid;
					penThick = 
						new Pen(Color.Black, gridWidth);
					break;
				case DrawingCanvas.GridStyles.White:
					penThin =
						new Pen(Color.White, 1);
					penThick =
						new Pen(Color.White, gridWidth);
					break;
			}
			#endregion

			float width = to.Width;
			float height = to.Height;

			#region Fine grid
			if (zoom >= gridLimit)
			{
				// Lines step by zoom from the destination origin, since zoom is the on-screen
				// width of one source pixel.
				for (float y = 0; y < height; y += zoom)
				{
					grPhoto.DrawLine(
						penThin,
						0, y,
						width, y);

					if (dotted)
					{
						grPhoto.DrawLine(
							penThinB,
							0, y,
							width, y);
					}
				}
				for (float x = 0; x < width; x += zoom)
				{
					grPhoto.DrawLine(
					penThin,
					x, 0,
					x, height);

					if (dotted)
					{
						grPhoto.DrawLine(
							penThinB,
							x, 0,
							x, height);
					}
				}
			}
#endregion

			#region Coarse grid
			// Aligns coarse lines to source coordinates that are multiples of ten: with src.Y 23
			// and zoom 5, (10 - 3) % 10 = 7 pixels down, so offsetY is 35. With src.Y 30 the outer
			// % 10 turns 10 into 0.
			float offsetY = zoom * ((10 - src.Y % 10) % 10);

			for (float y = offsetY; y < height; y += zoom * 10)
			{
				grPhoto.DrawLine(penThick, 0, y, width, y);

				if (dotted)
				{
					grPhoto.DrawLine(penThickB, 0, y, width, y);
				}
			}

			float offsetX = zoom * ((10 - src.X % 10) % 10);

			for (float x = offsetX; x < width; x += zoom * 10)
			{
				grPhoto.DrawLine(penThick, x, 0, x, height);

				if (dotted)
				{
					grPhoto.DrawLine(penThickB, x, 0, x, height);
				}
			}
#endregion

			// Black and White styles leave the B pens null, hence the null checks.
			if (penThin != null) penThin.Dispose();
			if (penThick != null) penThick.Dispose();
			if (penThinB != null) penThinB.Dispose();
			if (penThickB != null) penThickB.Dispose();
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
