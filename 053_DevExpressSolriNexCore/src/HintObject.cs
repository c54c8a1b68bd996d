using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A piece of a hint's legend: it measures itself in Layout and draws itself at its Location in
	/// Render, in the coordinates of the surface that holds it.
	/// </summary>
	public abstract class HintObject
	{
		private Point _Location;
		private int _Width;
		private int _Height;

		/// <summary>
		/// Sets Width and Height; the base has nothing to measure and keeps the size it was given.
		/// </summary>
		public virtual void Layout(Graphics g)
		{
		}

		public abstract void Render(Graphics g);

		public Point Location
		{
			get { return _Location; }
			set { _Location = value; }
		}

		public int Width
		{
			get { return _Width; }
			set { _Width = value; }
		}

		public int Height
		{
			get { return _Height; }
			set { _Height = value; }
		}

		public Rectangle Bounds
		{
			get { return new Rectangle(_Location.X, _Location.Y, _Width, _Height); }
			set
			{
				_Location = value.Location;
				_Width = value.Width;
				_Height = value.Height;
			}
		}
	}
}
