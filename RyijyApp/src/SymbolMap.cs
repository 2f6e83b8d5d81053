/*
 * SymbolMap gives each color a black-on-white symbol the first time that color is drawn, and the
 * color keeps that symbol until Reset. The constructor fills a free pool with predefined shapes.
 * GetSymbol hands these out in pool order, and once the pool is empty it falls back to
 * single-character text symbols. DrawSymbol either draws the symbol inside a slightly shrunk cell
 * or, for cells under 4 units wide, fills the cell with a hatch brush whose density comes from how
 * dark the symbol renders at 4x4 pixels. Shape points are fractions of the target rectangle, so
 * every symbol scales with the cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RyijyApp
{
    /// <summary>
    /// Maps markings to drawable symbols
    /// </summary>
    public class SymbolMap
    {
        /// <summary>
        /// A drawable symbol item
        /// </summary>
        private interface ISymbolItem
        {
            /// <summary>
            /// Implementations draw in black inside the given rectangle, with coordinates relative
            /// to it, so one instance serves every cell size.
            /// </summary>
            void Draw(Graphics g, RectangleF to);
        }

        private delegate void DrawDelegate(Graphics g, RectangleF to);

        /// <summary>
        /// Lets a shape be supplied inline as an anonymous method; if OnDraw is null, Draw draws
        /// nothing.
        /// </summary>
        private class DelegateSymbolItem : ISymbolItem
        {
            public DrawDelegate OnDraw;

            public void Draw(Graphics g, RectangleF to)
            {
                if (OnDraw != null)
                {
                    OnDraw(g, to);
                }
            }
        }

        /// <summary>
        /// A polygon symbol item
        /// </summary>
        private class PolygonSymbol : ISymbolItem
        {
            /// <summary>
            /// Draw strokes the outline with the black pen. Fill and Alternate both fill, and
            /// differ only in the GDI+ fill mode passed, which matters only for self-intersecting
            /// outlines.
            /// </summary>
            public enum Mode
            {
                Draw,
                Fill,
                Alternate
            }

            private PointF[] pts;
            private Mode mode;

            public PolygonSymbol(PointF[] points, Mode m)
            {
                // The array is cloned, so later changes to the caller's array do not alter this
                // symbol.
                pts = (PointF[])points.Clone();
                mode = m;
            }

            public PolygonSymbol(Mode m, float[] points)
            {
                // Takes a flat x,y list. For example {0,0, 1,0, 0,1} becomes (0,0), (1,0), (0,1).
                // An odd trailing value is dropped, because the length is halved with integer
                // division and the loop needs both halves of a pair.
                pts = new PointF[points.Length / 2];
                for (int i = 1; i < points.Length; i+=2)
                {
                    pts[i / 2] = new PointF(points[i - 1], points[i]);
                }
                mode = m;
            }

            public void Draw(Graphics g, RectangleF to)
            {
                PointF[] transformed = new PointF[pts.Length];
                for (int i = 0; i < pts.Length; i++)
                {
                    // Maps unit coordinates into the target rectangle. With `to` = (10, 20, 30,
                    // 40), the point (0.5, 1) becomes (25, 60).
                    transformed[i] = new PointF(to.X + pts[i].X * to.Width, to.Y + pts[i].Y * to.Height);
                }
                if (mode == Mode.Draw)
                {
                    g.DrawPolygon(Pens.Black, transformed);
                }
                else
                {
                    // Winding fills every enclosed region, while Alternate leaves regions that are
                    // crossed an even number of times empty.
                    g.FillPolygon(Brushes.Black, transformed, mode == Mode.Fill ? FillMode.Winding : FillMode.Alternate);
                }
            }

        }

        /// <summary>
        /// Draws a lines symbol that is not connected
        /// </summary>
        private class LinesSymbol : ISymbolItem
        {
            private float[] pts;

            public LinesSymbol(float[] points)
            {
                pts = (float[])points.Clone();
            }

            /// <summary>
            /// Joins the points into one connected polyline. The three points of each radiating
            /// shape give a two-segment V.
            /// </summary>
            public void Draw(Graphics g, RectangleF to)
            {
                PointF[] pointPairs = new PointF[pts.Length / 2];
                for (int i = 0; i < pointPairs.Length; i++)
                {
                    pointPairs[i] = new PointF(to.X + pts[i * 2] * to.Width, to.Y + pts[i * 2 + 1] * to.Height);
                }
                g.DrawLines(Pens.Black, pointPairs);
            }
        }

        /// <summary>
        /// Draws a configurable line segment symbol
        /// </summary>
        private class LineSymbol : ISymbolItem
        {
            float[] pts;

            /// <summary>
            /// The data is read as independent segments of four values x1,y1,x2,y2. For example,
            /// {0.5,0,0.5,1, 0,0.5,1,0.5} draws a vertical and a horizontal line, forming a plus.
            /// </summary>
            public LineSymbol(float[] points)
            {
                pts = (float[])points.Clone();
            }

            public void Draw(Graphics g, RectangleF to)
            {
                // Starting at index 3 and stepping by 4 means a trailing group of fewer than four
                // values is ignored.
                for (int i = 3; i < pts.Length; i += 4)
                {
                    g.DrawLine(Pens.Black, to.X + pts[i - 3] * to.Width, to.Y + pts[i - 2] * to.Height, to.X + pts[i - 1] * to.Width, to.Y + pts[i] * to.Height);
                }
            }
        }

        /// <summary>
        /// When no symbol can be used for a color, the DummySymbol is a last resort
        /// </summary>
        private class DummySymbol : ISymbolItem
        {
            /// <summary>
            /// Shared static fonts in ten ascending sizes from 1 to 24. Draw depends on this
            /// ascending order, because it keeps the last font that fits.
            /// </summary>
            private static Font[] alphanumFonts = new Font[] { new Font(FontFamily.GenericMonospace, 1.0f, FontStyle.Bold) ,
            new Font(FontFamily.GenericMonospace, 1.5f, FontStyle.Bold) ,
            new Font(FontFamily.GenericMonospace, 2.0f, FontStyle.Bold) ,
            new Font(FontFamily.GenericMonospace, 3.0f, FontStyle.Bold) ,
            new Font(FontFamily.GenericMonospace, 4.0f, FontStyle.Bold) ,
            new Font(FontFamily.GenericMonospace, 6.0f, FontStyle.Bold) ,
            new Font(FontFamily.GenericMonospace, 8.0f, FontStyle.Bold) ,
            new Font(FontFamily.GenericMonospace, 12.0f, FontStyle.Bold) ,
            new Font(FontFamily.GenericMonospace, 16.0f, FontStyle.Bold) ,
            new Font(FontFamily.GenericMonospace, 24.0f, FontStyle.Bold) };

            /// <summary>
            /// Same ascending sizes as the alphanumeric set, but in the font family named "Symbol".
            /// </summary>
            private static Font[] symbolFonts = new Font[] { new Font("Symbol", 1.0f, FontStyle.Bold) ,
            new Font("Symbol", 1.5f, FontStyle.Bold) ,
            new Font("Symbol", 2.0f, FontStyle.Bold) ,
            new Font("Symbol", 3.0f, FontStyle.Bold) ,
            new Font("Symbol", 4.0f, FontStyle.Bold) ,
            new Font("Symbol", 6.0f, FontStyle.Bold) ,
            new Font("Symbol", 8.0f, FontStyle.Bold) ,
            new Font("Symbol", 12.0f, FontStyle.Bold) ,
            new Font("Symbol", 16.0f, FontStyle.Bold) ,
            new Font("Symbol", 24.0f, FontStyle.Bold) };

            public enum SymbolPool { Alphanum, Symbol }

            private SymbolPool symbolPool;
            /// <summary>
            /// The parameterless constructor leaves "X" here and leaves symbolPool at its enum
            /// default, Alphanum.
            /// </summary>
            private string ch = "X";

            public DummySymbol() { }

            public DummySymbol(string symbol, SymbolPool pool)
            {
                this.ch = symbol;
                this.symbolPool = pool;
            }

            public void Draw(Graphics g, RectangleF to)
            {
                Font[] fonts = symbolPool == SymbolPool.Alphanum ? alphanumFonts : symbolFonts;
                // The smallest font is the fallback when even it measures too tall for the cell.
                Font bestFont = fonts[0];
                // find the biggest font that fits inside the drawing area
                for (int i = 0; i < fonts.Length; i++)
                {
                    // The sample "x" is measured rather than ch, so the chosen size depends only
                    // on the pool and the cell height. The loop ends on the largest font measuring
                    // under 1.2 times the cell height. For example, a cell 20 units tall accepts
                    // any font measuring under 24.
                    SizeF size = g.MeasureString("x", fonts[i]);
                    if (size.Height < to.Height * 1.2)
                    {
                        bestFont = fonts[i];
                    }
                }
                // Now draw the char.
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;
                // FitBlackBox lets glyph parts overhang the layout rectangle instead of being
                // repositioned, which matters because a chosen font may be up to 1.2 times the
                // cell height.
                sf.FormatFlags = StringFormatFlags.FitBlackBox;
                g.DrawString(ch, bestFont, Brushes.Black, to, sf);
                sf.Dispose();
        }
    }

        /// <summary>
        /// Predefined shapes not yet given to a color. They are consumed from the front, so the
        /// order in CreateSymbols decides which color gets which shape.
        /// </summary>
        private List<ISymbolItem> freeSymbols = new List<ISymbolItem>();
        /// <summary>
        /// Color to assigned symbol. Once a color is added, it keeps its symbol until Reset.
        /// </summary>
        private Dictionary<Color, ISymbolItem> symbols = new Dictionary<Color, ISymbolItem>();
        /// <summary>
        /// Per-color hatch brushes used for tiny cells. This map owns the brushes, and Reset
        /// disposes them.
        /// </summary>
        private Dictionary<Color, Brush> symbolColors = new Dictionary<Color, Brush>();

        public SymbolMap()
        {
            CreateSymbols();
        }

        /// <summary>
        /// Counter for fallback character symbols, starting at the code of 'A'. It only advances
        /// when the free pool is empty.
        /// </summary>
        private int nextDummy = Convert.ToInt32('A');
        /// <summary>
        /// On a cache miss, the first free shape is taken. For example, the first new color gets
        /// the small filled square and the second gets the circle. The result is stored, so later
        /// calls for the same color return the same item.
        /// </summary>
        private ISymbolItem GetSymbol(Color c)
        {
            ISymbolItem item;
            if (!symbols.TryGetValue(c, out item))
            {
                if (freeSymbols.Count > 0)
                {
                    item = freeSymbols[0];
                    freeSymbols.RemoveAt(0);
                }
                else
                {
                    // The counter falls into three bands. Below 255, the counter itself is the
                    // character code used with the alphanumeric fonts. From 255 to 509, 255 is
                    // subtracted and the Symbol fonts are used. From 510 upward, each further
                    // color gets a blank space, so those colors look alike.
                    if (nextDummy < 255) // this covers all the ASCII chars from 65 to 254
                    {
                        char ch = Convert.ToChar(nextDummy); //65 A
                        item = new DummySymbol(ch.ToString(), DummySymbol.SymbolPool.Alphanum);
                    }
                    else if (nextDummy < 510)
                    {
                        item = new DummySymbol(Convert.ToChar(nextDummy - 255).ToString(), DummySymbol.SymbolPool.Symbol);
                    }
                    else
                    {
                        item = new DummySymbol(" ", DummySymbol.SymbolPool.Alphanum);
                    }
                    // After the increment, some values are jumped over: 127 becomes 128, 254
                    // becomes 288, and 380 becomes 416. For example, a counter at 253 draws code
                    // 253 and then becomes 254, which jumps to 288. The next color therefore uses
                    // code 33 from the Symbol fonts.
                    nextDummy++;
                    if (nextDummy == 127) // skip 127 and 128 = 255 - will crash app
                    {
                        nextDummy = 128;
                    }
                    else if (nextDummy == 254) // 254 + 255 = 509 then will crash again
                    {
                        nextDummy = 288;
                    }
                    else if (nextDummy == 380) // 380 + 255 = 635 and would crash
                    {
                        nextDummy = 416;
                    }
                }
                // Reached only after TryGetValue failed, so Add never sees a duplicate key.
                symbols.Add(c, item);
            }
            return item;
        }

        /// <summary>
        /// The cache is keyed by color only, so item is rendered just on the first call for each
        /// color. The symbol is drawn black on white into a 4x4 bitmap, and the red channel of its
        /// 16 pixels is averaged as a lightness measure. Darker symbols then get denser hatches.
        /// </summary>
        private Brush GetSymbolBrush(ISymbolItem item, Color c)
        {
            Brush brush;
            if (!symbolColors.TryGetValue(c, out brush))
            {
                // Compute the average lightness
                // Later we choose the fitting hatch pattern
                HatchStyle[] hatches = new HatchStyle[8] 
                { HatchStyle.Percent70, HatchStyle.Percent60, HatchStyle.Percent50, HatchStyle.Percent40, HatchStyle.Percent30, HatchStyle.Percent20, HatchStyle.Percent10, HatchStyle.Percent05};
                Bitmap bm = new Bitmap(4, 4, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (Graphics grs = Graphics.FromImage(bm))
                {
                    grs.FillRectangle(Brushes.White, 0, 0, bm.Width, bm.Height);
                    item.Draw(grs, new RectangleF(0, 0, bm.Width, bm.Height));
                }
                float r = 0;
                for (int i = 0; i < (bm.Width * bm.Height); i++)
                {
                    r += bm.GetPixel(i % bm.Width, i / bm.Width).R;
                }
                r /= (bm.Width * bm.Height);
                bm.Dispose();

                // Integer division by 32 turns an average of 0 to 255 into an index from 0 to 7.
                // For example, an average of 200 gives 6, which is Percent10, and an average of 40
                // gives 1, which is Percent60.
                int lightness = Convert.ToInt32(r) / 32;
                if (lightness > 7) lightness = 7;

                // A transparent background lets whatever is already under the cell show between
                // the hatch dots.
                brush = new HatchBrush(hatches[lightness], Color.Black, Color.Transparent);
                symbolColors.Add(c, brush);
            }
            return brush;
        }

        /// <summary>
        /// Public entry point. The first call for a color permanently assigns that color's symbol,
        /// even if the cell is tiny.
        /// </summary>
        public void DrawSymbol(Graphics gr, RectangleF to, Color c)
        {
            // get or create the symbol
            ISymbolItem item = GetSymbol(c);
            // For very small
            if (to.Width < 4)
            {
                // Only the width is tested. For cells under 4 units wide, a hatch texture that
                // approximates the symbol's darkness replaces the shape.
                Brush brush = GetSymbolBrush(item, c);
                gr.FillRectangle(brush, to);
                return;
            }
            // otherwise normal
            to.Inflate(-to.Width / 10, -to.Height / 10);
            // The rectangle was shrunk by a tenth on each side first. For example, a 40x40 cell
            // becomes a centered 32x32 area with a 4-unit margin, which keeps neighboring symbols
            // apart.
            item.Draw(gr, to);
        }

        public void AddColor(Color c)
        {

        }

        /// <summary>
        /// Fills the free pool with default symbols
        /// </summary>
        private void CreateSymbols()
        {
            // Fill
            freeSymbols.Add(new DelegateSymbolItem()
            {
                OnDraw = delegate(Graphics g, RectangleF to)
                {
                    // Shrinking by 30% on each side leaves the central 40%. For example, a 10x10
                    // cell gets a 4x4 filled square.
                    to.Inflate(-to.Width * 0.3f, -to.Height * 0.3f);
                    g.FillRectangle(Brushes.Black, to);
                }
            });
            
            // Circle, Dot
            freeSymbols.Add(new DelegateSymbolItem()
            {
                OnDraw = delegate(Graphics g, RectangleF to)
                {
                    g.DrawEllipse(Pens.Black, to);
                }
            });
            // Ring outline with a filled dot in its central 40%.
            freeSymbols.Add(new DelegateSymbolItem()
            {
                OnDraw = delegate(Graphics g, RectangleF to)
                {
                    g.DrawEllipse(Pens.Black, to);
                    to.Inflate(-to.Width * 0.3f, -to.Height * 0.3f);
                    g.FillEllipse(Brushes.Black, to);
                }
            });
           
            // S-shape
            freeSymbols.Add(new DelegateSymbolItem()
            {
                OnDraw = delegate(Graphics g, RectangleF to)
                {
                    // s shape with bezier
                    to.Inflate(-to.Width * 0.2f, -to.Height * 0.1f);
                    // The curve starts at the top-left, is pulled by control points at both bottom
                    // corners, and ends at the top-right. This gives a U-like cup inside a
                    // rectangle narrowed by 20% per side horizontally and 10% vertically.
                    g.DrawBezier(Pens.Black, to.Left, to.Top, to.Left, to.Bottom, to.Right, to.Bottom, to.Right, to.Top);
                }
            });
           
            // O with cross
            freeSymbols.Add(new DelegateSymbolItem()
            {
                OnDraw = delegate(Graphics g, RectangleF to)
                {
                    g.DrawEllipse(Pens.Black, to);
                    to.Inflate(-to.Width * 0.1f, -to.Height * 0.1f);
                    g.DrawLine(Pens.Black, to.Left, to.Top, to.Right, to.Bottom);
                    g.DrawLine(Pens.Black, to.Left, to.Bottom, to.Right, to.Top);
                }
            });
            freeSymbols.Add(new DelegateSymbolItem()
            {
                OnDraw = delegate(Graphics g, RectangleF to)
                {
                    to.Inflate(-to.Width * 0.1f, -to.Height * 0.1f);
                    g.FillEllipse(Brushes.Black, to);
                }
            });
            
            // Semi-circle
            freeSymbols.Add(new DelegateSymbolItem()
            {
                OnDraw = delegate(Graphics g, RectangleF to)
                {
                    // GDI+ measures angles clockwise from the positive x-axis, so a 0 to 180 sweep
                    // outlines the lower half of the ellipse.
                    g.DrawPie(Pens.Black, to, 0, 180);
                }
            });
            
            freeSymbols.Add(new DelegateSymbolItem()
            {
                OnDraw = delegate(Graphics g, RectangleF to)
                {
                    // The negative sweep runs counterclockwise, so this fills the upper half,
                    // mirroring the previous shape.
                    g.FillPie(Brushes.Black, to.X, to.Y, to.Width, to.Height, 0, -180);
                }
            });
           

            // Vert Line, Hori
            freeSymbols.Add(new LineSymbol(new float[] { 0.5f, 0, 0.5f, 1, 0, 0.5f, 1, 0.5f }));

            // Rect, Fill
            freeSymbols.Add(new DelegateSymbolItem()
            {
                OnDraw = delegate(Graphics g, RectangleF to)
                {
                    g.DrawRectangle(Pens.Black, to.X, to.Y, to.Width, to.Height);
                }
            });
            
            freeSymbols.Add(new DelegateSymbolItem()
                {
                    OnDraw = delegate(Graphics g, RectangleF to)
                    {
                        to.Inflate(-to.Width * 0.1f, -to.Height * 0.1f);
                        g.FillRectangle(Brushes.Black, to);
                    }
                });

            // Rect with perspective line
            freeSymbols.Add(new DelegateSymbolItem()
            {
                OnDraw = delegate(Graphics g, RectangleF to)
                {
                    to.Inflate(-to.Width * 0.1f, -to.Height * 0.1f);
                    g.DrawRectangle(Pens.Black, to.Left, to.Top, to.Width, to.Height);
                    g.DrawLine(Pens.Black, to.Left, to.Top, to.Right, to.Bottom);
                }
            });

            // Diamond, Fill
            freeSymbols.Add(new PolygonSymbol(new PointF[] {
                    new PointF(0.5f, 0),
                    new PointF(1, 0.5f),
                    new PointF(0.5f, 1),
                    new PointF(0, 0.5f),
                }, PolygonSymbol.Mode.Draw));
            // Same diamond as the previous one, but filled. For a convex outline like this,
            // Winding and Alternate fill identically.
            freeSymbols.Add(new PolygonSymbol(new PointF[] {
                    new PointF(0.5f, 0),
                    new PointF(1, 0.5f),
                    new PointF(0.5f, 1),
                    new PointF(0, 0.5f),
                }, PolygonSymbol.Mode.Fill));

            // Corner triangle, Triangle, Fill
            freeSymbols.Add(new PolygonSymbol(PolygonSymbol.Mode.Fill, new float[] {
                    0, 0,
                    1, 0,
                    0, 1,
                }));
            // Outline of an upright triangle spanning 0.1 to 0.9 at its base. The next entry fills
            // the same points.
            freeSymbols.Add(new PolygonSymbol(PolygonSymbol.Mode.Draw, new float[] {
                    0.5f, 0,
                    0.9f, 1,
                    0.1f, 1,
                }));
            freeSymbols.Add(new PolygonSymbol(PolygonSymbol.Mode.Fill, new float[] {
                    0.5f, 0,
                    0.9f, 1,
                    0.1f, 1,
                }));

            // 180 deg line 
            freeSymbols.Add(new LineSymbol(new float[] { 0.5f, 0, 0.5f, 1}));

            // 90 deg line
            freeSymbols.Add(new LineSymbol(new float[] { 0, 0.5f, 1, 0.5f }));

            // 45 deg line
            freeSymbols.Add(new LineSymbol(new float[] { 1, 0, 0, 1 }));

            //135 deg lines (full)
            freeSymbols.Add(new LineSymbol(new float[] { 1, 0, 0, 1, 0, 0, 1, 1, 0, .5f, 1, .5f }));

            //135 deg line (quarter)
            freeSymbols.Add(new LineSymbol(new float[] { 0, 0.4f, 1, .4f, 0, 0.6f, 1, .6f }));

            //mixed 45 and 135
            freeSymbols.Add(new LineSymbol(new float[] { 0.9f, 0, 0, 0.9f, 1, .1f, .1f, 1 }));

            // Radiating
            freeSymbols.Add(new LinesSymbol(new float[] { 0.2f, 0.2f, 0.5f, 0.6f, 0.8f, 0.2f }));
            // Same V as the previous shape, flipped vertically to point up.
            freeSymbols.Add(new LinesSymbol(new float[] { 0.2f, 0.8f, 0.5f, 0.4f, 0.8f, 0.8f }));

            // Each V is written as two explicit segments sharing a point. This gives the V at the
            // top plus a second V lower in the cell; the next entry is its vertical mirror.
            freeSymbols.Add(new LineSymbol(new float[] { 0.2f, 0.2f, 0.5f, 0.6f, 0.5f, 0.6f, 0.8f, 0.2f, 0.2f, 0.5f, 0.5f, 0.9f, 0.5f, 0.9f, 0.8f, 0.5f }));
            freeSymbols.Add(new LineSymbol(new float[] { 0.2f, 0.8f, 0.5f, 0.4f, 0.5f, 0.4f, 0.8f, 0.8f, 0.2f, 0.5f, 0.5f, 0.1f, 0.5f, 0.1f, 0.8f, 0.5f }));

            // upside T
            freeSymbols.Add(new LineSymbol(new float[] { 0.1f, 0.2f, 0.9f, 0.2f, 0.5f, .2f, 0.5f, 0.9f }));
            //|_
            freeSymbols.Add(new LineSymbol(new float[] { 0.1f, 0.1f, 0.1f, 0.9f, 0.1f, 0.9f, 0.9f, 0.9f }));
            // |-
            freeSymbols.Add(new LineSymbol(new float[] { 0.1f, 0.1f, 0.1f, 0.9f, 0.1f, 0.9f, 0.9f, 0.9f, 0.4f, 0.1f, 0.4f, 0.6f, 0.4f, 0.6f, 0.9f, 0.6f }));

            // _|
            freeSymbols.Add(new LineSymbol(new float[] { 0.9f, 0.1f, 0.9f, 0.9f, 0.1f, 0.9f, 0.9f, 0.9f }));
        }

        /// <summary>
        /// Clears all assignments and restores the pool and counter to their constructor state.
        /// After a reset, new colors receive symbols in the same order as on a fresh instance. The
        /// pool is cleared before CreateSymbols runs, so it is not filled twice.
        /// </summary>
        internal void Reset()
        {
            symbols.Clear();
            // The brushes are created and held only in this map, so they are disposed here before
            // the map is emptied.
            foreach (Brush b in symbolColors.Values) b.Dispose();
            symbolColors.Clear();
            freeSymbols.Clear();
            CreateSymbols();
            nextDummy = Convert.ToInt32('A');
        }
    }
}
