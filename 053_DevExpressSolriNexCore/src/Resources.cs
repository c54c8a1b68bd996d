using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for its shared resources (SolriNex.Resources).
	/// </summary>
	public sealed class Resources : Service
	{
		/// <summary>
		/// One more than the highest ImageIndex the source model's elements give.
		/// </summary>
		const int SourceModelImageCount = 106;
		const int ImageSize = 16;

		private ImageList _SourceModelImages;

		internal Resources() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Resources"; }
		}

		System.Drawing.Bitmap _VisualStudioIcon;

		/// <summary>
		/// The image of what the host itself does (its own refactorings): a blank 16x16 placeholder,
		/// as the host's icon is not shipped.
		/// </summary>
		public System.Drawing.Bitmap VisualStudioIcon
		{
			get
			{
				if (_VisualStudioIcon == null)
					_VisualStudioIcon = new System.Drawing.Bitmap(16, 16);
				return _VisualStudioIcon;
			}
		}

		/// <summary>
		/// The icons of the source model's elements, by their ImageIndex. The icons themselves are
		/// not in the sources: each is a blank (transparent) placeholder of the icons' size.
		/// </summary>
		public ImageList SourceModelImages
		{
			get
			{
				if (_SourceModelImages == null)
				{
					ImageList images = new ImageList();
					images.ColorDepth = ColorDepth.Depth32Bit;
					images.ImageSize = new Size(ImageSize, ImageSize);
					for (int i = 0; i < SourceModelImageCount; i++)
						images.Images.Add(new Bitmap(ImageSize, ImageSize));
					_SourceModelImages = images;
				}
				return _SourceModelImages;
			}
		}
	}
}
