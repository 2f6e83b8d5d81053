/*
 * Lets the user preview, print or save as a bitmap an image drawn through a DrawingCanvas,
 * optionally with a grid, symbols and a color legend. The UI handlers only change state (canvas
 * settings, mapMode, transparentColor) and then call UpdateImage, which makes the preview control
 * run the PrintDocument's PrintPage handler again. PrintPage and the save path both size the
 * legend with CalculateColorBox, fit the image with FitSize and draw through Render, which calls
 * DrawImage and DrawColors. In OwnPage mode the first page holds the image and a second page the
 * legend as a table, counted by currentPage, which BeginPrint resets to zero.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace RyijyApp
{
    /// <summary>
    /// Zusammenfassung für PrintForm.
    ///
    /// WICHTIG: Wenn Sie den Namen dieser Klasse ändern müssen, müssen Sie auch
    ///          die Ressourcendateiname-Eigenschaft für das Tool zur Kompilierung verwalteter Ressourcen ändern.
    ///          Anderenfalls können die Ressourcen, mit denen dieses Formular entworfen wird, nicht
    ///          richtig mit den lokalen Ressourcen verknüpft werden, die Hilfsroutinen zugewiesen sind.
    /// </summary>
    public class PrintForm : System.Windows.Forms.Form
    {
    #region private Variablen
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.CheckBox checkBoxGrid;
    #endregion

        private System.Windows.Forms.PrintDialog printDialog1;
        
       	private bool showColors = false;
        private bool showGrid = false;
        /// <summary>
        /// Source bitmap; read for the aspect ratio in FitSize, for border sampling and for the
        /// saved bitmap's size.
        /// </summary>
        private System.Drawing.Bitmap image = null;
        /// <summary>
        /// Legend entries in drawing order; null or empty makes CalculateColorBox return 0x0 and
        /// DrawColors draw nothing.
        /// </summary>
        private List<System.Drawing.Color> colors;
        private CustomPalette colorPalette;
        /// <summary>
        /// Color.Empty means no background color; otherwise it is passed to the canvas as
        /// EmptySymbolColor and suppresses the symbol on the matching legend cell.
        /// </summary>
        private Color transparentColor = Color.Empty;

        /// <summary>
        /// Created here rather than in InitializeComponent; it draws the image and grid for
        /// preview, print and save alike.
        /// </summary>
        private DrawingCanvas drawingCanvas1 = new DrawingCanvas();
        private System.Drawing.Printing.PrintDocument printDocument1;
        
        public bool ShowColors
        {
            get
            {
                return showColors;
            }
            set
            {
                showColors = value;
            }
        }
        public bool ShowGrid
        {
            get
            {
                return showGrid;
            }
            set
            {
                showGrid = value;
            }
        }
        public System.Drawing.Bitmap Image {
        	get {
        		return image;
        	}
        	set {
        		image = value;
        	}
        }
        public System.Collections.Generic.List<Color> Colors {
        	get {
        		return colors;
        	}
        	set {
        		colors = value;
        	}
        }
        internal CustomPalette ColorPalette {
        	get {
        		return colorPalette;
        	}
        	set {
        		colorPalette = value;
        	}
        }
        
        /// <summary>
        /// Legend placement; comboBoxColors indices 0 to 3 map to these in the same order, and any
        /// other index falls back to None.
        /// </summary>
        enum ColorMapMode { None = 0, Right = 1, Bottom = 2, OwnPage = 3 };
        ColorMapMode mapMode = ColorMapMode.None;
        
        /// <summary>
        /// OwnPage produces two pages, so the preview shows two columns to put image page and
        /// legend page side by side.
        /// </summary>
        private int GetPreviewColumns()
        {
            if (mapMode == ColorMapMode.OwnPage)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }
        
        /// <summary>
        /// Setting SelectedIndex below raises the combo handlers, so the symbol mode and preview
        /// zoom are applied during construction. comboBoxColors is not set, so mapMode stays None
        /// until the user picks a legend placement.
        /// </summary>
        public PrintForm(System.Drawing.Bitmap img)
        {
        	
            InitializeComponent();

            drawingCanvas1.Picture = img;
            drawingCanvas1.GridLimit = 2;
            drawingCanvas1.FitToWindow = true;

            image = img;
        
            comboBoxGridStyle.SelectedIndex = 3;
            comboBoxMode.SelectedIndex = 0;
            comboBoxScale.SelectedIndex = comboBoxScale.FindString("50%");
            UpdateImage();
        }

        /// <summary>
        /// Returns the largest size with the image's aspect ratio inside width x height after
        /// reserving the legend strip, with the strip added back. Example: image 100x50 (ratio
        /// 0.5), page 1000x800, Right legend 200 wide: available ratio 800/800 = 1.0 exceeds 0.5,
        /// so w = 800, h = 400, result 1000x400. Size is a struct, so the caller's colorSize is not
        /// changed.
        /// </summary>
        System.Drawing.Size FitSize(int width, int height, System.Drawing.Size colorSize)
        {
        	
        	if (this.image == null || image.Width == 0) return new Size(0, 0);
        	
        	// A Bottom legend reserves only height and a Right legend only width; None and OwnPage
        	// reserve nothing on this page.
        	switch (mapMode)
        	{
        		case  ColorMapMode.None:
        			colorSize = new Size(0, 0);
        			break;
        		case ColorMapMode.Bottom:
        			colorSize.Width = 0; break;
        		case ColorMapMode.Right:
        			colorSize.Height = 0; break;
        		case ColorMapMode.OwnPage:
        			colorSize = new Size(0, 0);
        			break;
			}
        	
            
            
            float imageRatio = Convert.ToSingle(this.image.Height) / this.image.Width;
            float currentRatio = Convert.ToSingle(height - colorSize.Height) 
            	/ (width - colorSize.Width);
             
            int w;
            int h;
            
            // A taller image than the free area is limited by height, otherwise by width.
            if (imageRatio > currentRatio)
            {
                h = height - colorSize.Height;
                w = Convert.ToInt32(h / imageRatio);
            }
            else
            {
                w = width - colorSize.Width;
                h = Convert.ToInt32(imageRatio * w); 
            }
            w += colorSize.Width;
            h += colorSize.Height;
            
            return new Size(w,h);
        }
        /// <summary>
        /// w and h are the totals from FitSize including the legend; the legend strip is cut off
        /// the right or bottom edge and the image gets the rest.
        /// </summary>
        void Render(System.Drawing.Graphics grPhoto, int w, int h, Size cb)
        {

            switch (mapMode)
            {
	        	case ColorMapMode.None:
	                DrawImage(grPhoto,w,h);
					break;
				case ColorMapMode.OwnPage:
                    DrawImage(grPhoto,w,h);
					break;
				case ColorMapMode.Right:
                    DrawImage(grPhoto,w-cb.Width,h);
                    DrawColors(grPhoto, w-cb.Width,0,cb.Width,cb.Height, false);
					break;
				case ColorMapMode.Bottom:
					DrawImage(grPhoto,w,h-cb.Height);
                    DrawColors(grPhoto, 0,h-cb.Height,cb.Width,cb.Height, false);
					break;
			}
	
        }

        /// <summary>
        /// Reassigning the document and invalidating makes the preview rerun PrintPage, so every
        /// setting change shows up there.
        /// </summary>
        void UpdateImage()
        {
            drawingCanvas1.EmptySymbolColor = transparentColor;
            printPreviewControl1.Document = printDocument1;   
            printPreviewControl1.InvalidatePreview();
        }
        /// <summary>
        /// Applies rows 0 to 2 and the translation row 4 of the color matrix to R, G and B; alpha
        /// is ignored and the result is opaque. Each channel must end up in 0 to 255, or
        /// Color.FromArgb throws.
        /// </summary>
        System.Drawing.Color MultiplyColor(Color c, System.Drawing.Imaging.ColorMatrix m)
        {
        	
            return Color.FromArgb(Convert.ToInt32(c.R * m[0,0] + c.G * m[1,0] + c.B * m[2,0] + 255f*m[4,0]),
            	                  Convert.ToInt32(c.R * m[0,1] + c.G * m[1,1] + c.B * m[2,1] + 255f*m[4,1]),
            	                  Convert.ToInt32(c.R * m[0,2] + c.G * m[1,2] + c.B * m[2,2] + 255f*m[4,2]));
        }

        /// <summary>
        /// One legend cell is the measured size of eight X characters in Arial 8. Bottom: cells per
        /// row pw = w / cell width, height = rows x cell height; e.g. w 1000, cell 50 wide, 45
        /// colors gives pw 20 and 3 rows. Right works the same with columns. The strip is clamped
        /// to the page, and other modes return 0x0.
        /// </summary>
        Size CalculateColorBox(Graphics g, int w, int h)
        {
        	Size result = new Size(w,h);
        	if (colors == null || colors.Count == 0) return new Size(0,0);
            SizeF textSize;
            using (Font f = new Font("Arial", 8))
            {
                textSize = g.MeasureString("XXXXXXXX",f);
            }
            if (mapMode == ColorMapMode.Bottom)
            {
                // Convert.ToInt32 rounds to nearest (halves to even) rather than truncating.
                int pw = Convert.ToInt32(w / textSize.Width);
                result.Height = Convert.ToInt32(Math.Ceiling((double)colors.Count / pw) * textSize.Height);
            }
            else if (mapMode == ColorMapMode.Right)
            {
                int ph = Convert.ToInt32(h / textSize.Height);
                result.Width = Convert.ToInt32(Math.Ceiling((double)colors.Count / ph) * textSize.Width);
            }
            else
            {
            	result.Width = 0;
                result.Height = 0;
            }
            if (result.Width > w) result.Width = w;
            if (result.Height > h) result.Height = h;
            return result;
        }

        /// <summary>
        /// Draws one swatch per color, filled row by row. In table layout (the OwnPage legend page)
        /// columns = count / rows-per-page + 1; otherwise columns follow the cell width. Color i
        /// sits in column i % pw, row i / pw; with pw 4, i = 6 lands in column 2, row 1.
        /// </summary>
        void DrawColors(Graphics grPhoto, int x,int y,int w,int h, bool tableLayout)
        {
            
        	 if (colors == null || colors.Count == 0 || w == 0 || h==0) return;
             Font f = new Font("Arial",8);
             SizeF textSize = grPhoto.MeasureString("XXXXXXXX",f);
             int ph = Convert.ToInt32(h / textSize.Height);
             int pw;
             if (tableLayout) pw = colors.Count / ph + 1;
             else pw = Convert.ToInt32(w / textSize.Width);
             int rows = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(colors.Count) / pw));

            
             // w now holds one column's width, used for cell positions, borders and the text's
             // right edge.
             w/= pw;
             float rowHeight = textSize.Height;
             // 4/pw is integer division, so in table layout the swatch is 5 row heights wide for
             // one column, 3 for two, 2 for three or four and 1 from five on.
             int cellWidth = tableLayout ? Convert.ToInt32(rowHeight*(1+4/pw)) : w; 
            
             // Returns early when the font measures under one pixel high; the font is disposed on
             // this path as well.
             if (rowHeight < 1.0) { f.Dispose(); return; }
            
             bool drawSymbols = drawingCanvas1.SymbolDrawingMode != DrawingCanvas.SymbolMode.None;
             
             System.Drawing.Imaging.ColorMatrix m = drawingCanvas1.ImageColorMatrix;
             
             for (int i = 0; i<colors.Count; i++)
             {
             	
             	float extraColumnSpace = drawSymbols ? rowHeight : 0;
             	
             	System.Drawing.Color color = colors[i];
             	// The swatch shows the color after the canvas's color matrix, while the symbol,
             	// transparency test, brightness and palette lookups below use the untransformed
             	// color.
             	if (m != null) color = this.MultiplyColor(color, m);
 
             	Point p = new Point(x+(i%pw)*w,y+Convert.ToInt32((i/pw)*rowHeight));
             	// In table layout the text starts after the swatch; otherwise after the symbol
             	// square if symbols are drawn.
             	if (tableLayout) extraColumnSpace = cellWidth;
             	using (Brush b = new SolidBrush(color))
             	{
             		grPhoto.FillRectangle(b,p.X,p.Y,cellWidth,rowHeight);
	             	
             	}
             	// Symbols go in a square of row height at the cell's left edge and are skipped for
             	// the background color.
             	if (drawingCanvas1.SymbolDrawingMode != DrawingCanvas.SymbolMode.None &&
                    colors[i] != this.transparentColor)
        				drawingCanvas1.Symbols.DrawSymbol(
        				   	grPhoto, 
        				   	new RectangleF(p.X, p.Y, rowHeight, rowHeight), 
        				   	colors[i]);

             	// Borders and text are drawn only when rows are taller than 4 pixels.
             	if (rowHeight > 4.0)
             	{
             		grPhoto.DrawRectangle(tableLayout ? Pens.Black : Pens.White,p.X,p.Y,w,rowHeight);
	             	// Without symbols, text on the swatch is white when brightness is below 0.4
	             	// and black otherwise; with symbols or in table layout it is always black.
	             	if (this.colorPalette != null)
            			grPhoto.DrawString(
            			tableLayout ? " "+colorPalette.GetTextAndName(colors[i]) : colorPalette.GetName(colors[i]),
            			f,
            			drawSymbols || tableLayout ? Brushes.Black : (colors[i].GetBrightness() < 0.4 ? Brushes.White : Brushes.Black),
            			RectangleF.FromLTRB(p.X + extraColumnSpace, p.Y, p.X+w, p.Y+rowHeight));
             	
             	}
    
             }
             f.Dispose();
            
        }
        
        /// <summary>
        /// Sets the canvas grid from the checkbox and style combo before rendering; the style value
        /// is the combo index plus one.
        /// </summary>
        void DrawImage(Graphics grPhoto, int width, int height)
        {
            if(checkBoxGrid.Checked)
            {

                DrawingCanvas.GridStyles style =
                    (DrawingCanvas.GridStyles)(comboBoxGridStyle.SelectedIndex + 1);
                // Index 3 selects a black grid with GridLimit 1000 instead of the chosen style
                // with GridLimit 5; in the other branch both are set only when one of them
                // differs.
                if (comboBoxGridStyle.SelectedIndex != 3)
                {
                    if(drawingCanvas1.GridStyle !=  style || drawingCanvas1.GridLimit !=5)
                    {
                        drawingCanvas1.GridLimit = 5;
                        drawingCanvas1.GridStyle = style;
                    }
                }
                else
                {
                    drawingCanvas1.GridLimit = 1000;
                    drawingCanvas1.GridStyle = DrawingCanvas.GridStyles.Black;
                }

            }
            else
            {
                drawingCanvas1.GridStyle = DrawingCanvas.GridStyles.None;
            }

            drawingCanvas1.Render(grPhoto, width, height);
        }
        

        /// <summary>
        /// On OK the document is printed with a status dialog and the form closes; cancelling keeps
        /// the form open.
        /// </summary>
        private void button2_Click(object sender, System.EventArgs e)
        {
            showColors = mapMode != ColorMapMode.None && mapMode != ColorMapMode.OwnPage;
           
        	showGrid = checkBoxGrid.Checked;

            printDialog1.Document = printDocument1;
            if (printDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                printDocument1.PrintController = new PrintControllerWithStatusDialog(new StandardPrintController());
                printDocument1.Print();
                this.Close();
            }

        }

        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void checkBoxColors_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateImage();
        }

        /// <summary>
        /// The style combo is enabled only while the grid is on.
        /// </summary>
        private void checkBoxGrid_CheckedChanged(object sender, System.EventArgs e)
        {
            this.comboBoxGridStyle.Enabled = checkBoxGrid.Checked;
            UpdateImage();
        }

        /// <summary>
        /// Zero-based index of the page PrintPage is about to draw; reset in BeginPrint, so each
        /// print or preview run starts at the image page.
        /// </summary>
        int currentPage = 0;
        
        /// <summary>
        /// MarginBounds are in hundredths of an inch, so pixels = hundredths x DPI / 100; e.g. 650
        /// at 600 DPI gives 3900 pixels. PageUnit is set to Pixel so drawing uses these values, and
        /// the translate transform moves the origin to the margin corner.
        /// </summary>
        private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {


            // Calculate the number of horizontal pixels per page.
            int horizontal_pixels_per_page = 
                Convert.ToInt32(e.MarginBounds.Width * e.Graphics.DpiX / 100f);
            
            // Calculate the number of vertical pixels per page.
            int vertical_pixels_per_page = 
            	Convert.ToInt32(e.MarginBounds.Height * e.Graphics.DpiY / 100f);

            e.Graphics.PageUnit = GraphicsUnit.Pixel;
            
            Size colorSize = new Size(0,0);

            // Only OwnPage asks for a second page, so at most two pages are printed.
            if(this.currentPage==0 && this.mapMode == ColorMapMode.OwnPage) e.HasMorePages =true;
        	
            // The first page holds the image with any side or bottom legend; any later page holds
            // the legend as a table filling the margin area.
            if (this.currentPage == 0)
            {
            	
	            if (mapMode != ColorMapMode.None)
	            {
	            	colorSize = CalculateColorBox(e.Graphics, 
	            	                            horizontal_pixels_per_page, 
	            	                            vertical_pixels_per_page);
	            }
           
	            Size s = 
	                FitSize(
	                    horizontal_pixels_per_page,
	                    vertical_pixels_per_page,
	                    colorSize);

	            // Use TranslateTransform to define the margin of the printed image
                
	             e.Graphics.TranslateTransform(e.MarginBounds.X*e.Graphics.DpiX/100f, 
	             	e.MarginBounds.Y*e.Graphics.DpiY/100f);
                Render(e.Graphics,s.Width,s.Height,colorSize);
	             e.Graphics.ResetTransform();
            }
            else
            {
            	 e.Graphics.TranslateTransform(e.MarginBounds.X*e.Graphics.DpiX/100f, 
	             	e.MarginBounds.Y*e.Graphics.DpiY/100f);
            	 DrawColors(e.Graphics,0,0,horizontal_pixels_per_page,vertical_pixels_per_page,true);
            	 e.Graphics.ResetTransform();
            }
            
            currentPage++;
            
        }

        /// <summary>
        /// Load handler with no work.
        /// </summary>
        private void PrintForm_Load(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Renders at 8 pixels per image pixel, so a 40x30 image becomes 320x240 plus the legend
        /// strip. The legend is measured on a Graphics from the source image, the bitmap is widened
        /// for Right or heightened for Bottom, filled white and drawn through the same FitSize and
        /// Render path as printing.
        /// </summary>
        private void buttonSave_Click(object sender, System.EventArgs e)
        {
            if(saveFileDialog1.ShowDialog()== System.Windows.Forms.DialogResult.OK)
            {
                int width = this.image.Width * 8; // Zellgröße in Pixel
                int height = this.image.Height * 8; // Zellgröße in Pixel

                System.Drawing.Size colorBoxSizeUnscaled= new Size(0,0);

                if (mapMode != ColorMapMode.None)
                {
                    Graphics grPhoto = Graphics.FromImage(this.image);
                    colorBoxSizeUnscaled = CalculateColorBox(grPhoto,width, height);
                    grPhoto.Dispose();
                }
                                

                // With the strip added, FitSize's available ratio equals the image's ratio, so the
                // image fills exactly width x height.
                Bitmap result = new Bitmap(
                    width+((mapMode == ColorMapMode.Right) ? colorBoxSizeUnscaled.Width : 0),
                    height+((mapMode == ColorMapMode.Bottom) ? colorBoxSizeUnscaled.Height : 0));

                Size imageSize = this.FitSize(
                    result.Width, result.Height,
                    colorBoxSizeUnscaled);

                using(Graphics g = System.Drawing.Graphics.FromImage(result))
                {
                    g.FillRectangle(Brushes.White,0,0,result.Width,result.Height);
                    this.Render(g,imageSize.Width,imageSize.Height, colorBoxSizeUnscaled);
                }

               

                result.Save(this.saveFileDialog1.FileName);
                result.Dispose();

            }
        }


        /// <summary>
        /// Resize handler with no work.
        /// </summary>
        private void panel1_Resize(object sender, System.EventArgs e)
        {
        }

        private void comboBoxGridStyle_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateImage();
        }

        private void comboBoxMode_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // comboBoxMode indices are cast straight to SymbolMode values.
            drawingCanvas1.SymbolDrawingMode = (DrawingCanvas.SymbolMode)comboBoxMode.SelectedIndex;
            // A background color only matters for symbols, so the checkbox is usable only while a
            // symbol mode is active.
            checkBoxTransparentBg.Enabled = drawingCanvas1.SymbolDrawingMode != DrawingCanvas.SymbolMode.None;
            UpdateImage();
        }

        /// <summary>
        /// Picks the most frequent border pixel color as the background. Unchecking clears it and
        /// refreshes; images under 2x2 clear it without a refresh.
        /// </summary>
        private void checkBoxTransparentBg_CheckedChanged(object sender, System.EventArgs e)
        {
            if(image == null) return;
            
            if(!checkBoxTransparentBg.Checked)
            {
                transparentColor = Color.Empty;
                UpdateImage();
                return;
            }
            if(image.Width < 2 || image.Height <2)
            {
                // Diese Methode geht erst ab der 2x2-Größe richtig
                transparentColor = Color.Empty;
                return;
            }
            
            SortedDictionary<int, int> dict = new SortedDictionary<int,int>();

            int x,y,argb, br;
            Color c;
            
            // top, bottom
            for(x=0;x<image.Width;x++)
            {
                argb = image.GetPixel(x,0).ToArgb();
                if(dict.ContainsKey(argb)) dict[argb] = dict[argb]+1;
                else dict.Add(argb,1);
                argb = image.GetPixel(x,image.Height-1).ToArgb();
                if(dict.ContainsKey(argb)) dict[argb] = dict[argb]+1;
                else dict.Add(argb,1);
            }
            // left, right
            for(y=0;y<image.Height;y++)
            {
                argb = image.GetPixel(0,y).ToArgb();
                if(dict.ContainsKey(argb)) dict[argb] = dict[argb]+1;
                else dict.Add(argb,1);
                argb = image.GetPixel(image.Width-1,y).ToArgb();
                if(dict.ContainsKey(argb)) dict[argb] = dict[argb]+1;
                else dict.Add(argb,1);
            }
            
            // most frequent border color
            br=0;
            c = Color.Empty;
            // The dictionary iterates in ascending signed ARGB order and only a strictly higher
            // count replaces the pick, so on a tie the lowest ARGB value wins.
            foreach(KeyValuePair<int,int> kvp in dict)
            {
                if(kvp.Value>br)
                {
                    c = Color.FromArgb(kvp.Key);
                    br = kvp.Value;
                }    
            }
             transparentColor = c;
            UpdateImage();
        }

        private void printDocument1_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            currentPage = 0;
        }

        private void buttonPreview_Click(object sender, EventArgs e)
        {
            printPreviewDialog1.Document = printDocument1;
            printPreviewDialog1.ShowDialog();
        }

        /// <summary>
        /// Strips the percent sign and parses the rest; "50%" gives zoom 0.5. Text that is not a
        /// number makes Convert.ToInt32 throw.
        /// </summary>
        private void comboBoxScale_SelectedIndexChanged(object sender, EventArgs e)
        {
            int percent = Convert.ToInt32(comboBoxScale.Text.TrimEnd(new char[]{'%'}));
            printPreviewControl1.Zoom = percent / 100.0;
            
        }

        /// <summary>
        /// Updates the preview columns for the new mode before refreshing, so an OwnPage preview
        /// shows both pages.
        /// </summary>
        private void comboBoxColors_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (comboBoxColors.SelectedIndex) 
        	{ 
				case 0: 
					mapMode = ColorMapMode.None;
					break; 
				case 1: 
					mapMode = ColorMapMode.Right;
					break; 
				case 2: 
					mapMode = ColorMapMode.Bottom;
					break; 
				case 3: 
					mapMode = ColorMapMode.OwnPage;
					break; 
				default: 
					mapMode = ColorMapMode.None;
					break; 
			} 
			printPreviewControl1.Columns = GetPreviewColumns();
			UpdateImage();
			
        }
        /// <summary>
        /// Controls created and laid out in InitializeComponent, with texts and items from the
        /// form's resources.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBoxGridStyle;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ComboBox comboBoxMode;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBoxTransparentBg;
        private System.Windows.Forms.PrintPreviewDialog printPreviewDialog1;
        private System.Windows.Forms.PrintPreviewControl printPreviewControl1;
        private System.Windows.Forms.ComboBox comboBoxScale;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxColors;
        private System.ComponentModel.IContainer components;
        
        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Vom Windows Form Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintForm));
			this.buttonClose = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.checkBoxGrid = new System.Windows.Forms.CheckBox();
			this.printDialog1 = new System.Windows.Forms.PrintDialog();
			this.printDocument1 = new System.Drawing.Printing.PrintDocument();
			this.comboBoxGridStyle = new System.Windows.Forms.ComboBox();
			this.buttonSave = new System.Windows.Forms.Button();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.comboBoxMode = new System.Windows.Forms.ComboBox();
			this.checkBoxTransparentBg = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.printPreviewControl1 = new System.Windows.Forms.PrintPreviewControl();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBoxColors = new System.Windows.Forms.ComboBox();
			this.printPreviewDialog1 = new System.Windows.Forms.PrintPreviewDialog();
			this.comboBoxScale = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonClose
			// 
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Name = "buttonClose";
			this.toolTip1.SetToolTip(this.buttonClose, resources.GetString("buttonClose.ToolTip"));
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button2.Name = "button2";
			this.toolTip1.SetToolTip(this.button2, resources.GetString("button2.ToolTip"));
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// checkBoxGrid
			// 
			resources.ApplyResources(this.checkBoxGrid, "checkBoxGrid");
			this.checkBoxGrid.Name = "checkBoxGrid";
			this.toolTip1.SetToolTip(this.checkBoxGrid, resources.GetString("checkBoxGrid.ToolTip"));
			this.checkBoxGrid.UseVisualStyleBackColor = true;
			this.checkBoxGrid.CheckedChanged += new System.EventHandler(this.checkBoxGrid_CheckedChanged);
			// 
			// printDialog1
			// 
			this.printDialog1.UseEXDialog = true;
			// 
			// printDocument1
			// 
			this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
			this.printDocument1.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument1_BeginPrint);
			// 
			// comboBoxGridStyle
			// 
			resources.ApplyResources(this.comboBoxGridStyle, "comboBoxGridStyle");
			this.comboBoxGridStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxGridStyle.FormattingEnabled = true;
			this.comboBoxGridStyle.Items.AddRange(new object[] {
            resources.GetString("comboBoxGridStyle.Items"),
            resources.GetString("comboBoxGridStyle.Items1"),
            resources.GetString("comboBoxGridStyle.Items2"),
            resources.GetString("comboBoxGridStyle.Items3")});
			this.comboBoxGridStyle.Name = "comboBoxGridStyle";
			this.toolTip1.SetToolTip(this.comboBoxGridStyle, resources.GetString("comboBoxGridStyle.ToolTip"));
			this.comboBoxGridStyle.SelectedIndexChanged += new System.EventHandler(this.comboBoxGridStyle_SelectedIndexChanged);
			// 
			// buttonSave
			// 
			resources.ApplyResources(this.buttonSave, "buttonSave");
			this.buttonSave.Name = "buttonSave";
			this.toolTip1.SetToolTip(this.buttonSave, resources.GetString("buttonSave.ToolTip"));
			this.buttonSave.UseVisualStyleBackColor = true;
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.DefaultExt = "PNG";
			resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
			// 
			// comboBoxMode
			// 
			resources.ApplyResources(this.comboBoxMode, "comboBoxMode");
			this.comboBoxMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMode.FormattingEnabled = true;
			this.comboBoxMode.Items.AddRange(new object[] {
            resources.GetString("comboBoxMode.Items"),
            resources.GetString("comboBoxMode.Items1"),
            resources.GetString("comboBoxMode.Items2"),
            resources.GetString("comboBoxMode.Items3")});
			this.comboBoxMode.Name = "comboBoxMode";
			this.toolTip1.SetToolTip(this.comboBoxMode, resources.GetString("comboBoxMode.ToolTip"));
			this.comboBoxMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxMode_SelectedIndexChanged);
			// 
			// checkBoxTransparentBg
			// 
			resources.ApplyResources(this.checkBoxTransparentBg, "checkBoxTransparentBg");
			this.checkBoxTransparentBg.Name = "checkBoxTransparentBg";
			this.toolTip1.SetToolTip(this.checkBoxTransparentBg, resources.GetString("checkBoxTransparentBg.ToolTip"));
			this.checkBoxTransparentBg.UseVisualStyleBackColor = true;
			this.checkBoxTransparentBg.CheckedChanged += new System.EventHandler(this.checkBoxTransparentBg_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.printPreviewControl1);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Name = "panel1";
			this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
			// 
			// printPreviewControl1
			// 
			resources.ApplyResources(this.printPreviewControl1, "printPreviewControl1");
			this.printPreviewControl1.Name = "printPreviewControl1";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxColors);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// comboBoxColors
			// 
			this.comboBoxColors.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxColors.FormattingEnabled = true;
			this.comboBoxColors.Items.AddRange(new object[] {
            resources.GetString("comboBoxColors.Items"),
            resources.GetString("comboBoxColors.Items1"),
            resources.GetString("comboBoxColors.Items2"),
            resources.GetString("comboBoxColors.Items3")});
			resources.ApplyResources(this.comboBoxColors, "comboBoxColors");
			this.comboBoxColors.Name = "comboBoxColors";
			this.comboBoxColors.SelectedIndexChanged += new System.EventHandler(this.comboBoxColors_SelectedIndexChanged);
			// 
			// printPreviewDialog1
			// 
			resources.ApplyResources(this.printPreviewDialog1, "printPreviewDialog1");
			this.printPreviewDialog1.Name = "printPreviewDialog1";
			// 
			// comboBoxScale
			// 
			resources.ApplyResources(this.comboBoxScale, "comboBoxScale");
			this.comboBoxScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxScale.FormattingEnabled = true;
			this.comboBoxScale.Items.AddRange(new object[] {
            resources.GetString("comboBoxScale.Items"),
            resources.GetString("comboBoxScale.Items1"),
            resources.GetString("comboBoxScale.Items2"),
            resources.GetString("comboBoxScale.Items3"),
            resources.GetString("comboBoxScale.Items4"),
            resources.GetString("comboBoxScale.Items5"),
            resources.GetString("comboBoxScale.Items6"),
            resources.GetString("comboBoxScale.Items7"),
            resources.GetString("comboBoxScale.Items8")});
			this.comboBoxScale.Name = "comboBoxScale";
			this.comboBoxScale.SelectedIndexChanged += new System.EventHandler(this.comboBoxScale_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// PrintForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboBoxScale);
			this.Controls.Add(this.checkBoxTransparentBg);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.comboBoxMode);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.comboBoxGridStyle);
			this.Controls.Add(this.checkBoxGrid);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.label1);
			this.Name = "PrintForm";
			this.Load += new System.EventHandler(this.PrintForm_Load);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

        #endregion
		
    }
}
