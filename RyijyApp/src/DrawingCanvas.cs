using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace RyijyApp
{
	/// <summary>
	/// Zoomable picture view. Draws the picture and its grid, symbol and crop cue layers, in that
	/// order, and scrolls when the zoomed picture is larger than the control.
	/// </summary>
	public class DrawingCanvas : ScrollableControl
	{
		/// <summary>
		/// One drawing layer. src is the visible part of the picture in picture pixels, to the
		/// destination starting at the origin and zoom the screen units per picture pixel.
		/// </summary>
		public interface DrawingLayer
		{
			void Render(Graphics g, RectangleF src, RectangleF to, float zoom);
			event EventHandler RequestRedraw;
		}

		public enum GridStyles { None, Dash, Black, White }

		/// <summary>
		/// PrintForm casts its mode list index to this, so the order is the list order. None and
		/// NoSymbols are the same value. SymbolsOnly draws the symbols without the picture.
		/// </summary>
		public enum SymbolMode { None = 0, NoSymbols = 0, Symbols, SmallSymbols, SymbolsOnly }

		private ImageLayer imageLayer = new ImageLayer();
		private GridLayer gridLayer = new GridLayer();
		private SymbolLayer symbolLayer = new SymbolLayer();
		private CropCueLayer cropCue = new CropCueLayer();
		private DrawingLayer[] layers;

		public DrawingCanvas()
		{
			DoubleBuffered = true;
			ResizeRedraw = true;
			AutoScroll = true;
			layers = new DrawingLayer[] { imageLayer, gridLayer, symbolLayer, cropCue };
			foreach (DrawingLayer layer in layers)
				layer.RequestRedraw += delegate { Invalidate(); };
		}

		#region Properties

		public Bitmap Picture
		{
			get { return imageLayer.Picture; }
			set
			{
				imageLayer.Picture = value;
				symbolLayer.Picture = value;
			}
		}

		private float zoom = 1;

		/// <summary>
		/// Screen units per picture pixel. Setting 0 fits the picture to the window; any other
		/// value ends fit mode. In fit mode this returns the zoom in use.
		/// </summary>
		public float Zoom
		{
			get { return zoom; }
			set
			{
				fitToWindow = value == 0;
				if (!fitToWindow)
					zoom = value;
				UpdateImage(true);
			}
		}

		private bool fitToWindow = false;
		public bool FitToWindow
		{
			get { return fitToWindow; }
			set
			{
				fitToWindow = value;
				UpdateImage(true);
			}
		}

		public int GridLimit
		{
			get { return gridLayer.GridLimit; }
			set { gridLayer.GridLimit = value; }
		}

		public GridStyles GridStyle
		{
			get { return gridLayer.Style; }
			set { gridLayer.Style = value; }
		}

		public ColorMatrix ImageColorMatrix
		{
			get { return imageLayer.Matrix; }
			set { imageLayer.Matrix = value; }
		}

		public Cursor PictureCursor
		{
			get { return Cursor; }
			set { Cursor = value; }
		}

		public SymbolMode SymbolDrawingMode
		{
			get { return symbolLayer.Mode; }
			set { symbolLayer.Mode = value; }
		}

		public Color EmptySymbolColor
		{
			get { return symbolLayer.EmptySymbolColor; }
			set { symbolLayer.EmptySymbolColor = value; }
		}

		public CropCueLayer CropCue
		{
			get { return cropCue; }
		}

		public SymbolMap Symbols
		{
			get { return symbolLayer.Symbols; }
		}

		#endregion

		/// <summary>
		/// Repaints. sizeChanged also recomputes the fit zoom and the scroll area, which a new
		/// picture of another size needs.
		/// </summary>
		public void UpdateImage(bool sizeChanged)
		{
			Bitmap picture = Picture;
			if (sizeChanged && picture != null)
			{
				if (fitToWindow)
				{
					// The scroll area goes first, so the client size no longer leaves room for
					// scrollbars. A zero-sized (minimized) window keeps the old zoom.
					AutoScrollMinSize = Size.Empty;
					if (ClientSize.Width > 0 && ClientSize.Height > 0)
						zoom = Math.Min((float)ClientSize.Width / picture.Width,
							(float)ClientSize.Height / picture.Height);
				}
				else
					AutoScrollMinSize = new Size((int)(picture.Width * zoom), (int)(picture.Height * zoom));
			}
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (fitToWindow)
				UpdateImage(true);
		}

		/// <summary>
		/// The picture pixel under a control point. Points outside the picture give coordinates
		/// outside it.
		/// </summary>
		public Point ConvertToImage(Point p)
		{
			// AutoScrollPosition is negative once scrolled.
			return new Point(
				(int)Math.Floor((p.X - AutoScrollPosition.X) / zoom),
				(int)Math.Floor((p.Y - AutoScrollPosition.Y) / zoom));
		}

		/// <summary>
		/// Colour of the picture pixel under a control point, Color.Empty outside the picture.
		/// </summary>
		public Color GetPixel(Point p)
		{
			Bitmap picture = Picture;
			p = ConvertToImage(p);
			if (picture == null || !new Rectangle(Point.Empty, picture.Size).Contains(p))
				return Color.Empty;
			return picture.GetPixel(p.X, p.Y);
		}

		/// <summary>
		/// Renders the whole picture with its layers, fitted into width x height at the origin.
		/// </summary>
		public void Render(Graphics g, int width, int height)
		{
			Bitmap picture = Picture;
			float z = Math.Min((float)width / picture.Width, (float)height / picture.Height);
			RenderLayers(g, new RectangleF(0, 0, picture.Width, picture.Height), z);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Bitmap picture = Picture;
			if (picture == null)
				return;

			// Visible part in whole picture pixels; SymbolLayer needs it inside the picture.
			float scrollX = -AutoScrollPosition.X, scrollY = -AutoScrollPosition.Y;
			int x = (int)(scrollX / zoom), y = (int)(scrollY / zoom);
			int w = Math.Min(picture.Width, (int)Math.Ceiling((scrollX + ClientSize.Width) / zoom)) - x;
			int h = Math.Min(picture.Height, (int)Math.Ceiling((scrollY + ClientSize.Height) / zoom)) - y;
			if (w <= 0 || h <= 0)
				return;

			// The layers draw from the origin, so the part of the first pixel scrolled out of
			// view is shifted off the top left.
			e.Graphics.TranslateTransform(x * zoom - scrollX, y * zoom - scrollY);
			RenderLayers(e.Graphics, new RectangleF(x, y, w, h), zoom);
		}

		private void RenderLayers(Graphics g, RectangleF src, float z)
		{
			RectangleF to = new RectangleF(0, 0, src.Width * z, src.Height * z);
			foreach (DrawingLayer layer in layers)
			{
				if (layer == imageLayer && symbolLayer.Mode == SymbolMode.SymbolsOnly)
					continue;
				layer.Render(g, src, to, z);
			}
		}
	}
}
