using System;
using System.Drawing;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// An off-screen picture of one area of the edit pane: painted through its Graphics in its own
	/// coordinates (ClientRectangle), then drawn at the area's place (Render), or into another
	/// buffer of the same area. Relocating to an area of another size makes a new picture.
	/// </summary>
	public sealed class DoubleBuffer : IDisposable
	{
		Rectangle _Bounds;
		Bitmap _Bitmap;
		Graphics _Graphics;

		DoubleBuffer()
		{
		}

		public static DoubleBuffer Create(Rectangle bounds)
		{
			DoubleBuffer buffer = new DoubleBuffer();
			buffer.Relocate(bounds);
			return buffer;
		}

		/// <summary>
		/// True while the area has a size to paint.
		/// </summary>
		public bool IsValid
		{
			get { return _Bitmap != null; }
		}

		public Graphics Graphics
		{
			get { return _Graphics; }
		}

		public Rectangle ClientRectangle
		{
			get { return new Rectangle(Point.Empty, _Bounds.Size); }
		}

		public void Relocate(Rectangle bounds)
		{
			Size oldSize = _Bounds.Size;
			_Bounds = bounds;
			if (_Bitmap != null && oldSize == bounds.Size)
				return;
			Dispose();
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;
			_Bitmap = new Bitmap(bounds.Width, bounds.Height);
			_Graphics = Graphics.FromImage(_Bitmap);
		}

		/// <summary>
		/// Draws the picture at the area's place.
		/// </summary>
		public void Render(Graphics graphics)
		{
			if (_Bitmap != null && graphics != null)
				graphics.DrawImageUnscaled(_Bitmap, _Bounds.Location);
		}

		/// <summary>
		/// Draws the picture into another buffer, at its top left corner.
		/// </summary>
		public void Render(DoubleBuffer target)
		{
			if (_Bitmap != null && target != null && target.IsValid)
				target.Graphics.DrawImageUnscaled(_Bitmap, Point.Empty);
		}

		public void Dispose()
		{
			if (_Graphics != null)
				_Graphics.Dispose();
			if (_Bitmap != null)
				_Bitmap.Dispose();
			_Graphics = null;
			_Bitmap = null;
		}
	}
}
