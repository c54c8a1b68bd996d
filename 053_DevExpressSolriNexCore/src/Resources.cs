using System;
using System.Drawing;
using System.Drawing.Imaging;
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
		ImageList _SourceModelHighlightImages;

		/// <summary>
		/// A list of blank (transparent) placeholders of the icons' size, one for each image index.
		/// </summary>
		static ImageList NewImageList()
		{
			ImageList images = new ImageList();
			images.ColorDepth = ColorDepth.Depth32Bit;
			images.ImageSize = new Size(ImageSize, ImageSize);
			for (int i = 0; i < SourceModelImageCount; i++)
				images.Images.Add(new Bitmap(ImageSize, ImageSize));
			return images;
		}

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
					_SourceModelImages = NewImageList();
				return _SourceModelImages;
			}
		}
		/// <summary>
		/// The highlighted forms of the source model's icons, by the same index.
		/// </summary>
		public ImageList SourceModelHighlightImages
		{
			get
			{
				if (_SourceModelHighlightImages == null)
					_SourceModelHighlightImages = NewImageList();
				return _SourceModelHighlightImages;
			}
		}
		/// <summary>
		/// Draws the image of the list at the point with the opacity (0 to 1); an index that the list
		/// does not hold draws nothing.
		/// </summary>
		static void DrawImage(ImageList images, Graphics graphics, int x, int y, int index, double opacity)
		{
			if (graphics == null || index < 0 || index >= images.Images.Count)
				return;
			Image image = images.Images[index];
			if (opacity >= 1)
			{
				graphics.DrawImage(image, x, y, image.Width, image.Height);
				return;
			}
			ColorMatrix matrix = new ColorMatrix();
			matrix.Matrix33 = (float)Math.Max(0, opacity);
			using (ImageAttributes attributes = new ImageAttributes())
			{
				attributes.SetColorMatrix(matrix);
				graphics.DrawImage(image, new Rectangle(x, y, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
			}
		}
		public void DrawSourceModelImage(Graphics graphics, int x, int y, int index)
		{
			DrawImage(SourceModelImages, graphics, x, y, index, 1);
		}
		public void DrawSourceModelImage(Graphics graphics, int x, int y, int index, double opacity)
		{
			DrawImage(SourceModelImages, graphics, x, y, index, opacity);
		}
		public void HighlightSourceModelImage(Graphics graphics, int x, int y, int index, double opacity)
		{
			DrawImage(SourceModelHighlightImages, graphics, x, y, index, opacity);
		}
	}
}
