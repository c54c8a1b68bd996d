/*
 * Supplies 16x16 icons cut from embedded PNG strips and draws one icon onto a Graphics, drawing
 * only its visible part. The color, blue and white lists are built on first access, or all at once
 * by PrepareImages. List returns the selected list: color by default or after UseColorImages, blue
 * after UseMonochromeImages. HighlightList always returns the white list. Drawing first checks the
 * corners of the icon cell for visibility, then trims invisible columns on the left and can apply
 * reduced opacity through the graphics service.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using DevExpress.SolriNex.Diagnostics.UserInterface;

namespace DevExpress.SolriNex.StructuralParser
{
	public sealed class SharedImages
	{
		private const string RES_BASE_NAME = "DevExpress.SolriNex.StructuralParser.Images.";
		private const string RES_SOURCEMODEL = "SourceModel.png";
		private const string RES_SOURCEMODELBLUE = "SourceModelBlue.png";
		private const string RES_SOURCEMODELWHITE = "SourceModelWhite.png";
		
		private static ImageList _SelectedImageList;
		private static ImageList _SourceModel;
		private static ImageList _SourceModelBlue;
		private static ImageList _SourceModelWhite;

		private SharedImages()
		{
		}
		/// <summary>
		/// The strip is cut into 16-pixel tiles from left to right, so a 160-pixel-wide PNG gives
		/// ten images and a remainder narrower than 16 is dropped; the strip's top-left pixel sets
		/// the transparent color.
		/// </summary>
		private static ImageList CreateImageList(string resourceName)
		{
			ImageList imageList = new ImageList();
			imageList.ColorDepth = ColorDepth.Depth32Bit;
			imageList.ImageSize = new Size(16, 16);
			bool needColoring = false;
			using(Stream resourceStream =
				Assembly.GetExecutingAssembly().GetManifestResourceStream(RES_BASE_NAME + resourceName))
			{
				using(Bitmap bmp = new Bitmap(Image.FromStream(resourceStream)))
				{
					if(!needColoring)
					{
						Color clr = bmp.GetPixel(0, 0);
						imageList.TransparentColor = clr;
						needColoring = true;
					}
					int count = bmp.Width / 16;
					for(int i = 0; i < count; i ++)
					{
						Bitmap subbmp = bmp.Clone(new Rectangle(i * 16, 0, 16, 16), bmp.PixelFormat);
						imageList.Images.Add(subbmp);
					}
				}
			}
			return imageList;
		}
		/// <summary>
		/// Only the four corners of a 16x16 box are tested; if none is visible the icon is skipped,
		/// even if its middle would show.
		/// </summary>
		private static bool IsImageVisible(Graphics graphics, int x, int y)
		{
			return graphics.IsVisible(x, y) ||
				graphics.IsVisible(x + 16, y + 16) ||
				graphics.IsVisible(x + 16, y) ||
				graphics.IsVisible(x, y + 16);
		}

		private static void Draw(Graphics graphics, int x, int y, ImageList imageList, int imageIndex, double opacity)
		{
			Bitmap image = imageList.Images[imageIndex] as Bitmap;
			int startX = 0;
			int width = image.Width;
			int height = image.Height;
			int cx = x;
			int cy = y;
			int right = cx + width;
			int bottom = cy + height;
			int _startX = startX;
			int _width = width;
			bool _visible = false;
			// Rows are scanned top to bottom and columns left to right until a visible pixel turns
			// up. _startX counts the invisible pixels skipped in that row and _width shrinks by
			// the same amount. Example: a 16-pixel image whose first visible pixel is at column 5
			// of the first row gives startX 5 and width 11, so columns 5 to 15 are drawn at x + 5.
			// A row with no visible pixel resets both counters.
			for(int k = cy; k < bottom; k++)
			{
				for(int j = cx; j < right; j ++)
				{
					if(graphics.IsVisible(j, k))
					{
						_visible = true;
						break;
					}
					_startX ++;
					_width --;
				}
				if(_visible)
					break;
				_startX = startX;
				_width = width;
			}
			// With no visible pixel in the whole box, nothing is drawn.
			if(!_visible)
			{
				image.Dispose();
				return;
			}
			startX = _startX;
			width = _width;
			cx += startX;
			if((width > 0) && (startX < width))
			{
				try
				{
					using(Bitmap clipped = image.Clone(new Rectangle(startX, 0, width, height), image.PixelFormat))
					{
						if(opacity < 1)
						{
							using(Image imageWithOpacity = 
									ParserServices.GraphicsService.SetImageOpacity(clipped, (float) opacity))
							{
								graphics.DrawImage(imageWithOpacity, cx, y);
							}
						}
						else
							graphics.DrawImage(clipped, cx, y);
					}
				}
				catch(OutOfMemoryException)
				{
					Log.SendError("Error creating clipped bitmap. X = {0}, Y = {1}, Width = {2}, Height = {3}", 
						startX, 0, width, height);
				}
			}
			image.Dispose();
		}
		/// <summary>
		/// Created on first access and cached for later calls.
		/// </summary>
		private static ImageList SourceModel
		{
			get
			{
				if(_SourceModel == null)
					_SourceModel = CreateImageList(RES_SOURCEMODEL);
				return _SourceModel;
			}
		}
		private static ImageList SourceModelBlue
		{
			get
			{
				if(_SourceModelBlue == null)
					_SourceModelBlue = CreateImageList(RES_SOURCEMODELBLUE);
				return _SourceModelBlue;
			}
		}
		private static ImageList SourceModelWhite
		{
			get
			{
				if(_SourceModelWhite == null)
					_SourceModelWhite = CreateImageList(RES_SOURCEMODELWHITE);
				return _SourceModelWhite;
			}
		}
		public static void Draw(Graphics graphics, int x, int y, int imageIndex)
		{
			Draw(graphics, x, y, imageIndex, 1);
		}
		public static void Draw(Graphics graphics, int x, int y, int imageIndex, double opacity)
		{
			if(IsImageVisible(graphics, x, y))
				Draw(graphics, x, y, List, imageIndex, opacity);
		}
		public static void HighlightDraw(Graphics graphics, int x, int y, int imageIndex)
		{
			HighlightDraw(graphics, x, y, imageIndex, 1);
		}
		public static void HighlightDraw(Graphics graphics, int x, int y, int imageIndex, double opacity)
		{
			if(IsImageVisible(graphics, x, y))
				Draw(graphics, x, y, HighlightList, imageIndex, opacity);
		}
		/// <summary>
		/// Builds all three lists at once and replaces any that are already cached.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void PrepareImages()
		{
			_SourceModel = CreateImageList(RES_SOURCEMODEL);
			_SourceModelBlue = CreateImageList(RES_SOURCEMODELBLUE);
			_SourceModelWhite = CreateImageList(RES_SOURCEMODELWHITE);
		}
		public static void UseColorImages()
		{
			_SelectedImageList = SourceModel;
		}
		public static void UseMonochromeImages()
		{
			_SelectedImageList = SourceModelBlue;
		}

		/// <summary>
		/// Falls back to the color list when no list has been selected yet.
		/// </summary>
		public static ImageList List
		{
			get
			{
				if(_SelectedImageList == null)
					_SelectedImageList = SourceModel;
				return _SelectedImageList;
			}
		}
		public static ImageList HighlightList
		{
			get
			{
				return SourceModelWhite;
			}
		}
	}
}
