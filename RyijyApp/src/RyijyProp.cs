/*
 * Builds a list of named width and height presets, with index 0 also exposed as OriginalSize. Each
 * RyijySize formats its display name from a resource pattern using its width and height.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace RyijyApp
{
	/// <summary>
	/// Takes care of Ryijy Sizes.
	/// </summary>
	class RyijySize{

		private int width;
		private int height;

		private string size = "";
		public RyijySize(string sizeName, int width_, int height_)
		{
			// sizeName is a format pattern in which {0} receives the width and {1} the height, so
			// "Small {0}x{1}" with 50 and 75 gives "Small 50x75".
			size = string.Format(sizeName, width_, height_);
			width = width_;
			height = height_;
		}

		public string Size
		{
			get
			{ return size; }
			set
			{ size = value; }
		}

		public int Width
		{
			get
			{ return width; }
			set
			{ width = value; }
		}

		public int Height
		{
			get
			{ return height; }
			set
			{ height = value; }
		}
	}

	/// <summary>
	/// A list of the sizes.
	/// </summary>
	class RyijyProp
	{
		private List<RyijySize> sizes;
		public List<RyijySize> Sizes
		{
			get { return sizes; }
			set { sizes = value; }
		}
		/// <summary>
		/// Reads and replaces the first entry, so Sizes must hold at least one entry; the
		/// constructor ensures this unless Sizes is later replaced by an empty list.
		/// </summary>
		public RyijySize OriginalSize
		{
			get { return sizes[0]; }
			set { sizes[0] = value; }
		}

		public RyijyProp()
		{
			sizes = new List<RyijySize>();

			// The first entry starts at 1000 by 1000 and is the one OriginalSize reads and
			// replaces.
			sizes.Add(new RyijySize(Properties.Resources.RyijySizeOriginal,
				1000, 1000));
			sizes.Add(new RyijySize(Properties.Resources.RyijySizeBig,
				200, 300));
			sizes.Add(new RyijySize(Properties.Resources.RyijySizeMedium,
				120, 180));
			sizes.Add(new RyijySize(Properties.Resources.RyijySizeSmallish,
				90, 135));
			sizes.Add(new RyijySize(Properties.Resources.RyijySizeSmall,
				50, 75));
			sizes.Add(new RyijySize(Properties.Resources.RyijySizeCard,
				30, 45));
		}
	}
}
