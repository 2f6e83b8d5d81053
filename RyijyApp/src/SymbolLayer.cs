/*
 * Draws a symbol for each visible pixel of Picture, chosen by the pixel's color through a
 * SymbolMap, and skips pixels whose color equals EmptySymbolColor. Setting Picture resets the
 * symbol map and requests a redraw, while changing Mode requests a redraw only when the value
 * differs. Render walks the visible source rectangle and places each symbol at its pixel's zoomed
 * position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RyijyApp
{
	class SymbolLayer : DrawingCanvas.DrawingLayer
	{
		#region Layer properties

		private Bitmap picture = null;
		public Bitmap Picture
		{
			get { return picture; }
			set
			{
				picture = value;
				// Resets the map before raising the redraw request, so the next Render draws with
				// the map already reset.
				symbols.Reset();
				OnRequestRedraw();
			}
		}

		/// <summary>
		/// Access to symbol map for loading/saving.
		/// </summary>
		public SymbolMap Symbols
		{
			get { return symbols; }
		}

		private DrawingCanvas.SymbolMode mode = DrawingCanvas.SymbolMode.NoSymbols;
		public DrawingCanvas.SymbolMode Mode
		{
			get { return mode; }
			set
			{
				if (mode != value)
				{
					mode = value;
					OnRequestRedraw();
				}
			}
		}

		/// <summary>
		/// The symbol corresponding to empty squares has no symbol. 
		/// (No symbol gets rendered for this color.)
		/// </summary>
		Color emptySymbolColor = Color.Empty;
		public Color EmptySymbolColor
		{
			get { return emptySymbolColor; }
			set { emptySymbolColor = value; }
		}

		#endregion

		private SymbolMap symbols = new SymbolMap();

		public void Render(System.Drawing.Graphics grPhoto,
			System.Drawing.RectangleF src, System.Drawing.RectangleF to,
			float zoom)
		{
			if (picture == null)
				return;

			if(mode == DrawingCanvas.SymbolMode.NoSymbols)
				return;

			// Small symbols fill half a pixel cell: at zoom 12 a symbol is 6 by 6, anchored at the
			// cell's top-left corner.
			float symbolWidth = (mode == DrawingCanvas.SymbolMode.SmallSymbols ? 
				zoom/2 : zoom);

			// Iterating over all visible pixels:
			for (int x = 0; x < Convert.ToInt32(src.Width);  x++)
			{
				for (int y = 0; y < Convert.ToInt32(src.Height); y++)
				{
					// x and y count from the visible origin, and adding the rounded src origin
					// gives the picture coordinate; for example, src.X 40.3 with x 2 reads column
					// 42.
					Color colorHere = picture.GetPixel(
						Convert.ToInt32(src.X) + x, 
						Convert.ToInt32(src.Y) + y);

					// The empty symbol color is not shown:
					if (colorHere == emptySymbolColor)
						continue;

					// Placement uses the local x and y rather than picture coordinates, so column
					// 42 above is drawn at 2 * zoom.
					symbols.DrawSymbol(grPhoto,
						new RectangleF(
							x * zoom, y * zoom,
							symbolWidth,
							symbolWidth),
						colorHere);
				}
			}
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
