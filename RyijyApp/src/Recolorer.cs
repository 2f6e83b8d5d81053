/*
 * Edits a bitmap either one pixel at a time or by replacing a set of colors across the whole
 * image, and keeps an optional color histogram in step with each edit. Before every change an
 * UndoItem is pushed that holds the old pixel or a full copy of the image, plus a clone of the
 * histogram. Undo pops the newest entry, restores its pixels and copies its histogram back into
 * the live one. Setting Image snapshots it as the original that Revert draws back, and clears the
 * undo history. ImageChanged fires after each change, and CanUndoChanged fires when the stack
 * gains its first entry or becomes empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ColorLib;

namespace RyijyApp
{
	class Recolorer
	{
		Bitmap image = new Bitmap(1,1);
		/// <summary>
		/// Copy taken when Image is set and drawn back by Revert; it starts as a 1x1 bitmap so the
		/// setter's Dispose call always has an object.
		/// </summary>
		Bitmap original = new Bitmap(1, 1);
		Stack<UndoItem> undoStack = new Stack<UndoItem>();
		ColorHistogram histogram = null;
		
		public Bitmap Image
		{
			get { return image;}
			set 
			{
				image = value;
				if (image != null)
				{
					// The previous snapshot is owned here, so it is disposed before the new clone
					// replaces it.
					original.Dispose();
					original = image.Clone() as Bitmap;
				}
				if (undoStack.Count > 0)
				{
					undoStack.Clear();
					OnCanUndoChanged();
				}
			}
		}
		
		public ColorHistogram Histogram
		{
			get { return histogram; }
			set { histogram = value; }
		}
		
		/// <summary>
		/// State informations of the bitmap changes
		/// </summary>
		public event EventHandler ImageChanged;
        void OnImageChanged()
        {
            if (ImageChanged != null)
            {
                ImageChanged(this, EventArgs.Empty);
            }
        }
		
		public void Undo()
		{
			if (undoStack.Count > 0)
			{
				UndoItem item = undoStack.Pop();
				item.Undo();
                SetHistogram(item.Histogram);

                OnImageChanged();

				// The stack just became empty, so undo is no longer available.
				if (undoStack.Count == 0)
				{
					OnCanUndoChanged();
				}
			}
		}

        public void Revert()
        {
            using (Graphics g = Graphics.FromImage(image))
            {
                g.DrawImageUnscaled(original, 0, 0);
            }

            if (undoStack.Count > 0)
                SetHistogram(undoStack.ToArray()[undoStack.Count - 1].Histogram);

            OnImageChanged();

            // Don't allow undo after a revert
            if (undoStack.Count > 0)
            {
                undoStack.Clear();
                OnCanUndoChanged();
            }
            
        }
        
		/// <summary>
		/// Copies h into the existing histogram object instead of swapping the reference, so anyone
		/// holding Histogram sees the restored counts; nothing happens when either side is null.
		/// </summary>
		void SetHistogram(ColorHistogram h)
		{
			if (histogram == null || h == null)
			{
				return;
			}
			histogram.Replicate(h);
		}
		
		public bool CanUndo
		{
			get { return undoStack.Count > 0; }
		}
		/// <summary>
		/// Undo availability changing
		/// </summary>
		public event EventHandler CanUndoChanged;
        void OnCanUndoChanged()
        {
            if (CanUndoChanged != null)
            {
                CanUndoChanged(this, EventArgs.Empty);
            }
        }
		
		public void SetPixel(int x, int y, Color color)
		{
			if (image != null && x >= 0 && x < image.Width && y >= 0 && y < image.Height)
			{
				Color oldColor = image.GetPixel(x,y);
				// An unchanged pixel records no undo entry and raises no events.
				if (oldColor == color)
				{
					return;
				}
				// The entry is built before SetPixel so UndoDraw reads the old color and clones
				// the histogram before the counts change.
				undoStack.Push(new UndoDraw(image, new Point(x,y),histogram));
				image.SetPixel(x,y,color);
				
				ChangeHistogram(oldColor, color, 1);
				OnImageChanged();
				// A count of 1 means the stack was empty before this push, so undo just became
				// available.
				if (undoStack.Count == 1)
				{
					OnCanUndoChanged();
				}
			}
		}
		
		/// <summary>
		/// Moves n counts from the old color to the new one; with n = 1, the old color loses 1 and
		/// the new color gains 1.
		/// </summary>
		void ChangeHistogram(Color oldColor, Color newColor, int n)
		{
			if (histogram != null)
			{
				histogram.AddCount(oldColor, -n);
				histogram.AddCount(newColor, n);
			}
		}
		
		public void RemapColor(Color from, Color to)
		{
			List<Color> list = new List<Color>();
			list.Add(from);
			RemapColors(list,to);
		}
		
		public void RemapColors(List<Color> from, Color to)
		{
			if (from.Count == 0)
			{
				return;
			}
			// Saves a full copy with a null map, so UndoColors.Undo redraws it as is.
			undoStack.Push(new UndoColors(image, image.Clone() as Bitmap,null,histogram));
			using (Graphics g = Graphics.FromImage(image))
			{
				Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
				ColorMap[] cmap = new ColorMap[from.Count];
				for (int i = 0; i < from.Count; i ++)
				{
					ColorMap map = new ColorMap();
					map.OldColor = from[i];
					map.NewColor = to;
					cmap[i] = map;
				}

				ImageAttributes attrib = new ImageAttributes();
				attrib.SetRemapTable(cmap);
				
				// Draws the image onto itself through the remap table, turning every pixel that
				// matches any color in from into to.
				g.DrawImage(
					image,
					rect,
					0,0,image.Width,image.Height,
					GraphicsUnit.Pixel,
					attrib
				);
				attrib.Dispose();
			}
			
			if (histogram != null)
			{
				histogram.RemapColors(from,to);
			}
			
			OnImageChanged();
			if (undoStack.Count == 1)
			{
				OnCanUndoChanged();
			}
		}
		
		interface UndoItem
		{
			void Undo();
			ColorHistogram Histogram { get; }
		}
		
		class UndoColors : UndoItem
		{
			Bitmap baseImage;
			Bitmap targetImage;
			ColorMap[] map;
			ColorHistogram hist;
			
			public UndoColors(Bitmap image, Bitmap baseImg, ColorMap[] colorMap, ColorHistogram h)
			{
				targetImage = image;
				baseImage = baseImg;
				map = colorMap;
				if (h != null)
				{
					hist = h.CloneHistogram();
				}
			}
			public void Undo() {
				if (targetImage == null || baseImage == null)
				{
					return;
				}
				using (Graphics g = Graphics.FromImage(targetImage))
				{
					// Without a map the saved image is drawn back directly; with one, it is drawn
					// through that remap table.
					if (map == null)
					{
						g.DrawImageUnscaled(baseImage, 0,0);
					}
					else
					{
						ImageAttributes attrib = new ImageAttributes();
						attrib.SetRemapTable(map);
						Rectangle rect = new Rectangle(0, 0, baseImage.Width, baseImage.Height);
						
						g.DrawImage(baseImage,rect,
						                 0,0,baseImage.Width,baseImage.Height,
						            GraphicsUnit.Pixel,
						            attrib);
						attrib.Dispose();
					}
				}
			}
			public ColorHistogram Histogram
			{
				get { return hist; }
			}
		}
		
		class UndoDraw : UndoItem
		{
			Bitmap img;
			Point point;
			Color color;
			ColorHistogram hist;
			
			public UndoDraw(Bitmap image, Point pt, ColorHistogram h)
			{
				img = image;
				point = pt;
				// The color is read at construction, so this object must be created before the
				// pixel is overwritten.
				color = image.GetPixel(pt.X,pt.Y);
				if (h != null)
				{
					hist = h.CloneHistogram();
				}
			}
			public void Undo() 
			{
				img.SetPixel(point.X,point.Y,color);
			}
			public ColorHistogram Histogram
			{
				get { return hist; }
			}
		}
	}
}
