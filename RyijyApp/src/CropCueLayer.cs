/*
 * Draws the outline of a crop area over the canvas as one drawing layer. Setting CropRect stores
 * the rectangle in source-pixel coordinates and raises RequestRedraw so the canvas repaints.
 * Render then maps the rectangle into view space using the visible source rectangle and the zoom.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RyijyApp
{
    /// <summary>
    /// Crop cue layer.
    /// </summary>
    public class CropCueLayer : DrawingCanvas.DrawingLayer
    {
        #region Layer properties

        private Rectangle cropRect = new Rectangle(0, 0, 0, 0);

        public Rectangle CropRect
        {
            get { return cropRect; }
            set
            {
                cropRect = value;
                OnRequestRedraw();
            }
        }

        private Pen pen = Pens.Gray;

        public Pen CropPen
        {
            get { return pen; }
            set
            {
                pen = value;
            }
        }

        #endregion

        public void Render(Graphics g,
            RectangleF src, RectangleF to, float zoom)
        {
            // A zero width means no crop area has been set, so nothing is drawn; the default
            // rectangle is all zeros.
            if (cropRect.Width == 0)
                return;

            // Maps source pixels to view coordinates: with zoom 4, src.Left 10 and cropRect.Left
            // 15, the outline starts at x = 4 * (15 - 10) = 20.
            RectangleF z = new RectangleF(
                    zoom * (cropRect.Left - src.Left),
                    zoom * (cropRect.Top - src.Top),
                    zoom * cropRect.Width,
                    zoom * cropRect.Height);

            g.DrawRectangle(pen, z.X, z.Y, z.Width, z.Height);
        }

        #region Event implementation

        public event EventHandler RequestRedraw;

        void OnRequestRedraw()
        {
            if (RequestRedraw != null)
                RequestRedraw(this, EventArgs.Empty);
        }

        #endregion
    }
}
