using System;
using System.Drawing;
using System.Drawing.Imaging;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The drawing service the parser's images use (ParserServices.GraphicsService).
	/// </summary>
	public sealed partial class GraphicServices : IGraphicsService
	{
		protected internal override void InitializeService(InitializeCause cause)
		{
			ParserServices.RegisterGraphicsService(this);
		}

		/// <summary>
		/// A copy of the image drawn with the opacity (0 to 1).
		/// </summary>
		public Image SetImageOpacity(Image image, float opacity)
		{
			Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
			ColorMatrix matrix = new ColorMatrix();
			matrix.Matrix33 = Math.Max(0f, Math.Min(1f, opacity));
			using (ImageAttributes attributes = new ImageAttributes())
			using (Graphics graphics = Graphics.FromImage(result))
			{
				attributes.SetColorMatrix(matrix);
				graphics.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
			}
			return result;
		}
	}
}
