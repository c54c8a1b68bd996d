using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// An arrow in a text view that leaves Point (moved right by HorizontalOffset) to the right and
	/// turns down by a right angle to the next line, marking where code is broken onto a new line or
	/// moved. Show draws it on every editor paint of its view until Hide.
	/// </summary>
	public class Arrow90
	{
		TextView _TextView;
		Color _FillColor = Color.Blue;
		Color _OutlineColor = Color.Empty;
		SourcePoint _Point = SourcePoint.Empty;
		int _HorizontalOffset;
		bool _Shown;

		/// <summary>The arrow's outline in the view; a derived arrow gives its own shape.</summary>
		protected virtual GraphicsPath GetPath()
		{
			Point start = _TextView.GetPoint(_Point);
			int height = _TextView.LineHeight;
			float thickness = Math.Max(2, height / 5);
			float head = Math.Max(3, height / 3);
			float x = start.X + _HorizontalOffset;
			float y = start.Y + height / 2f;
			float turn = x + height;
			float tip = y + height;
			GraphicsPath path = new GraphicsPath();
			path.AddPolygon(new PointF[] {
				new PointF(x, y - thickness / 2), new PointF(turn + thickness / 2, y - thickness / 2),
				new PointF(turn + thickness / 2, tip - head), new PointF(turn + head, tip - head),
				new PointF(turn, tip),
				new PointF(turn - head, tip - head), new PointF(turn - thickness / 2, tip - head),
				new PointF(turn - thickness / 2, y + thickness / 2), new PointF(x, y + thickness / 2)
			});
			return path;
		}

		public void Paint(Graphics graphics)
		{
			if (_TextView == null || graphics == null || _Point.IsEmpty)
				return;
			SmoothingMode smoothing = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using (GraphicsPath path = GetPath())
			{
				using (Brush brush = new SolidBrush(_FillColor))
					graphics.FillPath(brush, path);
				if (!_OutlineColor.IsEmpty)
					using (Pen pen = new Pen(_OutlineColor))
						graphics.DrawPath(pen, path);
			}
			graphics.SmoothingMode = smoothing;
		}

		Rectangle Bounds
		{
			get
			{
				Point start = _TextView.GetPoint(_Point);
				int height = _TextView.LineHeight;
				return new Rectangle(start.X + _HorizontalOffset - 2, start.Y, height * 2 + 4, height * 2 + 2);
			}
		}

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
			_TextView.Invalidate(Bounds);
		}

		public void Hide()
		{
			if (!_Shown)
				return;
			_Shown = false;
			EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(ehEditorPaintForeground);
			_TextView.Invalidate(Bounds);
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
		public Color OutlineColor
		{
			get { return _OutlineColor; }
			set { _OutlineColor = value; }
		}
		public SourcePoint Point
		{
			get { return _Point; }
			set { _Point = value; }
		}
		public int HorizontalOffset
		{
			get { return _HorizontalOffset; }
			set { _HorizontalOffset = value; }
		}
	}
}
