using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for drawing helpers (SolriNex.Graphics).
	/// </summary>
	public sealed partial class GraphicServices : Service
	{
		/// <summary>
		/// The point that a position gives when it has no place on the screen (hidden or out of
		/// the view).
		/// </summary>
		public static readonly Point InvalidPoint = new Point(Int32.MinValue, Int32.MinValue);

		internal GraphicServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Graphics"; }
		}

		/// <summary>
		/// What the window shows in rect (client coordinates).
		/// </summary>
		public Bitmap GetImageFromWindow(IntPtr handle, Rectangle rect)
		{
			Bitmap image = new Bitmap(Math.Max(rect.Width, 1), Math.Max(rect.Height, 1));
			Control control = Control.FromHandle(handle);
			using (Graphics graphics = Graphics.FromImage(image))
			{
				if (control == null)
				{
					Point origin = NativeMethods.ClientToScreen(handle, new POINT(rect.X, rect.Y));
					graphics.CopyFromScreen(origin, Point.Empty, rect.Size);
					return image;
				}
				using (Bitmap whole = new Bitmap(Math.Max(control.Width, 1), Math.Max(control.Height, 1)))
				{
					control.DrawToBitmap(whole, new Rectangle(Point.Empty, whole.Size));
					graphics.DrawImage(whole, new Rectangle(Point.Empty, rect.Size), rect, GraphicsUnit.Pixel);
				}
			}
			return image;
		}

		/// <summary>
		/// A mask of the bitmap: white where it shows transparentColor, black elsewhere.
		/// </summary>
		public Bitmap GetBitmapMask(Bitmap bitmap, Color transparentColor)
		{
			Bitmap mask = new Bitmap(bitmap.Width, bitmap.Height);
			int transparent = transparentColor.ToArgb();
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
					mask.SetPixel(x, y, bitmap.GetPixel(x, y).ToArgb() == transparent ? Color.White : Color.Black);
			return mask;
		}

		/// <summary>
		/// Paints every pixel of oldColor in the bitmap with newColor.
		/// </summary>
		public void ReplaceBitmapColor(Bitmap bitmap, Color oldColor, Color newColor)
		{
			int old = oldColor.ToArgb();
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
					if (bitmap.GetPixel(x, y).ToArgb() == old)
						bitmap.SetPixel(x, y, newColor);
		}

		/// <summary>
		/// The size of the text in the font, its trailing spaces counted.
		/// </summary>
		public SizeF MeasureString(Graphics graphics, string text, Font font)
		{
			using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
			{
				format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				return graphics.MeasureString(text, font, PointF.Empty, format);
			}
		}

		/// <summary>
		/// The bounds that the text takes when drawn in the rectangle with the format; an empty text
		/// takes none.
		/// </summary>
		public RectangleF StringRectF(Graphics graphics, string text, Font font, Rectangle rectangle, StringFormat format)
		{
			RectangleF layoutRect = new RectangleF(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
			if (string.IsNullOrEmpty(text))
				return new RectangleF(layoutRect.X, layoutRect.Y, 0, 0);
			using (StringFormat measureFormat = new StringFormat(format))
			{
				measureFormat.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, text.Length) });
				Region[] regions = graphics.MeasureCharacterRanges(text, font, layoutRect, measureFormat);
				return regions[0].GetBounds(graphics);
			}
		}

		/// <summary>
		/// The screen that holds the point.
		/// </summary>
		public Screen GetScreenAt(int x, int y)
		{
			return Screen.FromPoint(new Point(x, y));
		}
	}
}
