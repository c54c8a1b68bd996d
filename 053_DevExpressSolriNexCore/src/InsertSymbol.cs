using System;
using System.Drawing;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A mark painted over a text view: Paint draws it once; Show draws it on every editor paint
	/// of its view until Hide or Dispose.
	/// </summary>
	public abstract class ViewMark : IDisposable
	{
		protected TextView _TextView;
		protected Color _FillColor;
		bool _Shown;

		public abstract void Paint(Graphics graphics);
		protected abstract void Invalidate();

		void ehEditorPaintForeground(EditorPaintEventArgs ea)
		{
			if (ea.TextView == _TextView)
				Paint(ea.Graphics);
		}

		public void Show()
		{
			if (_Shown || _TextView == null)
				return;
			_Shown = true;
			EventNexus.EditorPaintForeground += new EditorPaintEventHandler(ehEditorPaintForeground);
			Invalidate();
		}

		public void Hide()
		{
			if (!_Shown)
				return;
			_Shown = false;
			EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(ehEditorPaintForeground);
			Invalidate();
		}

		public void Dispose()
		{
			Hide();
		}

		public TextView TextView
		{
			get { return _TextView; }
			set { _TextView = value; }
		}
		public Color FillColor
		{
			get { return _FillColor; }
			set { _FillColor = value; }
		}
	}

	/// <summary>
	/// Marks in a text view where code will be inserted: a bar the height of a line at Point,
	/// with a small triangle at its foot.
	/// </summary>
	public class InsertSymbol : ViewMark
	{
		SourcePoint _Point = SourcePoint.Empty;

		public InsertSymbol()
		{
			_FillColor = Color.Blue;
		}

		public override void Paint(Graphics graphics)
		{
			if (_TextView == null || graphics == null || _Point.IsEmpty)
				return;
			Point top = _TextView.GetPoint(_Point);
			int height = _TextView.LineHeight;
			int size = Math.Max(3, height / 4);
			using (Brush brush = new SolidBrush(_FillColor))
			{
				graphics.FillRectangle(brush, top.X - 1, top.Y, 2, height);
				graphics.FillPolygon(brush, new Point[] { new Point(top.X - size, top.Y + height), new Point(top.X + size, top.Y + height), new Point(top.X, top.Y + height - size) });
			}
		}

		protected override void Invalidate()
		{
			_TextView.Invalidate(Bounds);
		}

		Rectangle Bounds
		{
			get
			{
				Point top = _TextView.GetPoint(_Point);
				int height = _TextView.LineHeight;
				return new Rectangle(top.X - height, top.Y, height * 2, height + 1);
			}
		}

		public SourcePoint Point
		{
			get { return _Point; }
			set { _Point = value; }
		}
	}

	/// <summary>
	/// Strikes through the code of a range in a text view that is about to be removed: a line
	/// across the middle of each of its lines.
	/// </summary>
	public class StrikeThrough : RangeHighlighter
	{
		public StrikeThrough()
		{
			_FillColor = Color.Red;
		}

		public override void Paint(Graphics graphics)
		{
			using (Brush brush = new SolidBrush(_FillColor))
				Paint(graphics, _TextView, _Range, brush);
		}

		/// <summary>
		/// Strikes range through in view with brush, whatever this strike's own view, range and
		/// colour.
		/// </summary>
		public void Paint(Graphics graphics, TextView view, SourceRange range, Brush brush)
		{
			if (view == null || graphics == null || range.IsEmpty)
				return;
			Rectangle bounds = view.GetRectangleFromRange(range);
			int height = view.LineHeight;
			using (Pen pen = new Pen(brush, 2))
				for (int y = bounds.Top + height / 2; y < bounds.Bottom; y += height)
					graphics.DrawLine(pen, bounds.Left, y, bounds.Right, y);
		}
	}
}
