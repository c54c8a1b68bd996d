/*
 * Draws a curved arrow over one text view: a cubic Bézier from Tail to just short of Head, capped
 * by a filled triangle whose tip is Head. Show hooks ehEditorPaintForeground to EventNexus and
 * invalidates Bounds, so Paint runs on the next repaint; Hide unhooks it and invalidates the same
 * area to erase the arrow.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A curved arrow in a text view from Tail to Head (points of the view), bowing out to the left
	/// of the line between them, or to the right when Mirror is set; it shows where code moves to.
	/// Show draws it on every editor paint of its view until Hide.
	/// </summary>
	public class CurvedCodeArrow
	{
		TextView _TextView;
		Color _FillColor = Color.Blue;
		Color _OutlineColor = Color.Empty;
		Point _Tail;
		Point _Head;
		bool _Mirror;
		/// <summary>
		/// Keeps Show and Hide from adding or removing the paint handler twice; the setters repaint
		/// nothing, so changes appear on the view's next paint.
		/// </summary>
		bool _Shown;

		int Bow
		{
			get
			{
				// E.g. LineHeight 16, Tail.Y 40, Head.Y 240: max(16, 200 / 4) = 50, returned as
				// -50 unless Mirror, which moves both control points 50 pixels toward smaller X.
				int bow = Math.Max(_TextView.LineHeight, Math.Abs(_Head.Y - _Tail.Y) / 4);
				return _Mirror ? bow : -bow;
			}
		}

		public void Paint(Graphics graphics)
		{
			if (_TextView == null || graphics == null || _Tail == _Head)
				return;
			int bow = Bow;
			float thickness = Math.Max(2, _TextView.LineHeight / 5);
			float head = Math.Max(3, _TextView.LineHeight / 3);
			SmoothingMode smoothing = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			Point control1 = new Point(_Tail.X + bow, _Tail.Y);
			Point control2 = new Point(_Head.X + bow, _Head.Y);
			// control2 shares Head's Y, so the angle is 0 for a negative bow and π for a positive
			// one: the head always points horizontally into Head.
			double angle = Math.Atan2(_Head.Y - control2.Y, _Head.X - control2.X);
			// With head 5 and angle 0, baseCenter is (Head.X - 5, Head.Y) and the other two
			// corners are (Head.X - 5, Head.Y ∓ 5).
			PointF baseCenter = new PointF(_Head.X - (float)(head * Math.Cos(angle)), _Head.Y - (float)(head * Math.Sin(angle)));
			PointF[] tip = new PointF[] { _Head,
				new PointF(baseCenter.X + (float)(head * Math.Sin(angle)), baseCenter.Y - (float)(head * Math.Cos(angle))),
				new PointF(baseCenter.X - (float)(head * Math.Sin(angle)), baseCenter.Y + (float)(head * Math.Cos(angle))) };
			using (Pen pen = new Pen(_FillColor, thickness))
				graphics.DrawBezier(pen, _Tail, control1, control2, Point.Round(baseCenter));
			using (Brush brush = new SolidBrush(_FillColor))
				graphics.FillPolygon(brush, tip);
			if (!_OutlineColor.IsEmpty)
				using (Pen pen = new Pen(_OutlineColor))
					graphics.DrawPolygon(pen, tip);
			graphics.SmoothingMode = smoothing;
		}

		Rectangle Bounds
		{
			get
			{
				int bow = Bow;
				int margin = _TextView.LineHeight;
				// Covers Tail, Head and both control points, which contain the whole Bézier, plus
				// one line height for pen and head; e.g. X 100, bow -50 and LineHeight 16 give
				// left 34.
				int left = Math.Min(Math.Min(_Tail.X, _Head.X), Math.Min(_Tail.X, _Head.X) + bow) - margin;
				int right = Math.Max(Math.Max(_Tail.X, _Head.X), Math.Max(_Tail.X, _Head.X) + bow) + margin;
				int top = Math.Min(_Tail.Y, _Head.Y) - margin;
				int bottom = Math.Max(_Tail.Y, _Head.Y) + margin;
				return Rectangle.FromLTRB(left, top, right, bottom);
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
		public Point Tail
		{
			get { return _Tail; }
			set { _Tail = value; }
		}
		public Point Head
		{
			get { return _Head; }
			set { _Head = value; }
		}
		public bool Mirror
		{
			get { return _Mirror; }
			set { _Mirror = value; }
		}
	}
}
