using System;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Event arguments of a solution process hint that paints its content: the graphics and the
	/// bounds of the content area.
	/// </summary>
	public class SolutionHintPaintArgs : EventArgs
	{
		private Graphics _Graphics;
		private Rectangle _Bounds;

		public SolutionHintPaintArgs(Graphics graphics, Rectangle bounds)
		{
			_Graphics = graphics;
			_Bounds = bounds;
		}

		public Graphics Graphics
		{
			get { return _Graphics; }
		}

		public Rectangle Bounds
		{
			get { return _Bounds; }
		}
	}
}
