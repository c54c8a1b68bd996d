using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The window of a shortcuts hint: under the hint's title, a table of the keys of its rows'
	/// actions and what they do, which slides up into the lower right corner of the active view
	/// (down into its upper right corner when the view is too low for it) at the hint's animation
	/// speed. The hinting service may move its start, and follows its slide steps.
	/// </summary>
	internal class FrmShortcutsHint : FrmSlideHint
	{
		const int INT_CellMargin = 4;
		const int INT_IconWidth = 16;

		private ShortcutsHint _ShortcutsHint;
		private bool _DesignTime;
		private string _Key = "Key";
		private string _Behavior = "Behavior";
		private string _UndefinedText = "Undefined";
		private string _OrText = " or ";
		private int _KeyColumnWidth;
		private int _RowHeight;

		public event LocationInternalChangedEventHandler LocationInternalChanged;
		public event SlideStepDoneEventHandler SlideStepDone;

		public FrmShortcutsHint()
		{
			Text = "FrmShortcutsHint";
		}

		/// <summary>
		/// The upper left corner for a block of the given size in the active view: its lower right
		/// corner, or its upper right one (invertSlide) when the view is lower than the block;
		/// Point.Empty without a view.
		/// </summary>
		public static Point CalculateLocation(Rectangle bounds, out bool invertSlide)
		{
			invertSlide = false;
			TextView view = SolriNex.TextViews.Active;
			if (view == null)
				return Point.Empty;
			Rectangle viewBounds = view.ScreenBounds;
			int x = viewBounds.Right - bounds.Width;
			if (viewBounds.Height < bounds.Height)
			{
				invertSlide = true;
				return new Point(x, viewBounds.Top);
			}
			return new Point(x, viewBounds.Bottom - bounds.Height);
		}

		private string GetKeyText(ShortcutsHintRow row)
		{
			string[] keys = row.ActionName.Length == 0 ? null : SolriNex.Key.ActionToKeyNames(row.ActionName);
			if (keys == null || keys.Length == 0)
				return row.RowName.Length > 0 ? row.RowName : _UndefinedText;
			return String.Join(_OrText, keys);
		}

		private Font CreateKeyFont()
		{
			return new Font(SolriNex.Hints.Settings.KeyFontName, SolriNex.Hints.Settings.KeyFontSize, SolriNex.Hints.Settings.KeyFontStyle);
		}

		private Font CreateBehaviorFont()
		{
			return new Font(SolriNex.Hints.Settings.BehaviorFontName, SolriNex.Hints.Settings.BehaviorFontSize, SolriNex.Hints.Settings.BehaviorFontStyle);
		}

		/// <summary>
		/// A header row and one row a visible shortcut, with room for the icon; the hint's
		/// CalcRowSize handlers may size a row themselves.
		/// </summary>
		protected override Size GetContentSize()
		{
			if (_ShortcutsHint == null)
				return base.GetContentSize();
			using (Graphics g = CreateGraphics())
			using (Font keyFont = CreateKeyFont())
			using (Font behaviorFont = CreateBehaviorFont())
			{
				Size keyHeader = g.MeasureString(_Key, keyFont).ToSize();
				Size behaviorHeader = g.MeasureString(_Behavior, behaviorFont).ToSize();
				int keyWidth = keyHeader.Width;
				int behaviorWidth = behaviorHeader.Width;
				_RowHeight = Math.Max(keyHeader.Height, behaviorHeader.Height);
				int height = _RowHeight + 2 * INT_CellMargin;
				foreach (ShortcutsHintRow row in _ShortcutsHint.Shortcuts)
				{
					if (!row.Visible)
						continue;
					Size keySize = g.MeasureString(GetKeyText(row), keyFont).ToSize();
					Size behaviorSize = g.MeasureString(row.Behavior, behaviorFont).ToSize();
					int rowHeight = Math.Max(_RowHeight, Math.Max(keySize.Height, behaviorSize.Height));
					if (_ShortcutsHint.HasCalcRowSizeHandlers)
					{
						CalcRowSizeEventArgs ea = new CalcRowSizeEventArgs(row, g, keySize.Width + behaviorSize.Width, rowHeight);
						_ShortcutsHint.OnCalcRowSize(ea);
						if (ea.Handled)
							rowHeight = ea.RowHeight;
					}
					keyWidth = Math.Max(keyWidth, keySize.Width);
					behaviorWidth = Math.Max(behaviorWidth, behaviorSize.Width);
					height += rowHeight + 2 * INT_CellMargin;
				}
				_KeyColumnWidth = INT_IconWidth + keyWidth + 3 * INT_CellMargin;
				return new Size(_KeyColumnWidth + behaviorWidth + 2 * INT_CellMargin, height);
			}
		}

		protected override void OnBeforeShow()
		{
			if (_ShortcutsHint != null)
			{
				Title = _ShortcutsHint.Title;
				ShowTitle = !string.IsNullOrEmpty(Title);
			}
			base.OnBeforeShow();
		}

		protected override void DrawContent(Graphics gr)
		{
			base.DrawContent(gr);
			if (_ShortcutsHint == null)
				return;
			using (Font keyFont = CreateKeyFont())
			using (Font behaviorFont = CreateBehaviorFont())
			using (Brush keyBrush = new SolidBrush(SolriNex.Hints.Settings.KeyTextColor))
			using (Brush behaviorBrush = new SolidBrush(SolriNex.Hints.Settings.BehaviorTextColor))
			using (Brush legendBrush = new SolidBrush(SolriNex.Hints.Settings.LegendTextColor))
			using (Brush legendBackground = new SolidBrush(SolriNex.Hints.Settings.LegendBackgroundColor))
			using (Brush rowBackground = new SolidBrush(SolriNex.Hints.Settings.DataBackgroundColor))
			using (Pen linePen = new Pen(SolriNex.Hints.Settings.HorizontalLineColor))
			{
				Rectangle content = ContentBounds;
				int y = content.Top + 1;
				int headerHeight = _RowHeight + 2 * INT_CellMargin;
				gr.FillRectangle(legendBackground, content.Left + 1, y, content.Width - 3, headerHeight);
				gr.DrawString(_Key, keyFont, legendBrush, content.Left + INT_IconWidth + 2 * INT_CellMargin, y + INT_CellMargin);
				gr.DrawString(_Behavior, behaviorFont, legendBrush, content.Left + _KeyColumnWidth, y + INT_CellMargin);
				y += headerHeight;
				foreach (ShortcutsHintRow row in _ShortcutsHint.Shortcuts)
				{
					if (!row.Visible)
						continue;
					string keyText = GetKeyText(row);
					int rowHeight = Math.Max(_RowHeight, Math.Max(gr.MeasureString(keyText, keyFont).ToSize().Height, gr.MeasureString(row.Behavior, behaviorFont).ToSize().Height)) + 2 * INT_CellMargin;
					Point location = new Point(content.Left + 1, y);
					DrawRowEventArgs drawRow = new DrawRowEventArgs(row, gr, rowBackground, location, new Size(content.Width - 3, rowHeight));
					if (_ShortcutsHint.HasDrawRowHandlers)
						_ShortcutsHint.OnDrawRow(drawRow);
					if (!drawRow.Handled)
					{
						gr.DrawLine(linePen, content.Left + 1, y, content.Right - 3, y);
						if (_ShortcutsHint.HasDrawIconHandlers)
							_ShortcutsHint.OnDrawIcon(new DrawIconEventArgs(row, gr, new Point(content.Left + INT_CellMargin, y + INT_CellMargin)));
						gr.DrawString(keyText, keyFont, keyBrush, content.Left + INT_IconWidth + 2 * INT_CellMargin, y + INT_CellMargin);
						gr.DrawString(row.Behavior, behaviorFont, behaviorBrush, content.Left + _KeyColumnWidth, y + INT_CellMargin);
					}
					y += rowHeight;
				}
			}
		}

		/// <summary>
		/// Slides the hint into its place; the LocationInternalChanged handlers may give its start
		/// and direction, one height away from its place.
		/// </summary>
		public new void Show()
		{
			PrepareShow();
			bool invertSlide;
			Point end = CalculateLocation(new Rectangle(Point.Empty, Size), out invertSlide);
			if (end == Point.Empty && _DesignTime)
				end = Cursor.Position;
			Point start = new Point(end.X, invertSlide ? end.Y - Height : end.Y + Height);
			GetLocationEventArgs ea = new GetLocationEventArgs();
			if (LocationInternalChanged != null)
				LocationInternalChanged(this, ea);
			if (ea.Handled)
			{
				start = ea.Location;
				end = new Point(start.X, ea.InvertSlide ? start.Y + Height : start.Y - Height);
			}
			else if (end == Point.Empty)
				return;
			SlideIn(start, end);
		}

		/// <summary>
		/// Slides the hint down out of its place and closes it.
		/// </summary>
		public void SlideDownHide()
		{
			SlideOut(new Point(Left, Top + Height));
		}

		/// <summary>
		/// Measures and paints the rows again, as their keys or texts may have changed.
		/// </summary>
		public void RefreshForm()
		{
			Point bottomRight = new Point(Right, Bottom);
			PrepareShow();
			Location = new Point(bottomRight.X - Width, bottomRight.Y - Height);
			Invalidate();
		}

		protected override void OnSlideStep(SlideType slideType)
		{
			base.OnSlideStep(slideType);
			if (SlideStepDone != null)
				SlideStepDone(this, new SlideStepDoneEventArgs(slideType));
		}

		/// <summary>
		/// Steps of a slide at the hint's animation speed; None and Zero show it at once.
		/// </summary>
		protected override int SlideStepCount
		{
			get
			{
				AnimationSpeed speed = _ShortcutsHint != null ? _ShortcutsHint.AnimationSpeed : AnimationSpeed.Auto;
				switch (speed)
				{
					case AnimationSpeed.None:
					case AnimationSpeed.Zero:
						return 0;
					case AnimationSpeed.SuperFast:
						return 3;
					case AnimationSpeed.Fast:
						return 5;
					case AnimationSpeed.Medium:
						return 12;
					case AnimationSpeed.Slow:
						return 16;
					default:
						return base.SlideStepCount;
				}
			}
		}

		public ShortcutsHint ShortcutsHint
		{
			get { return _ShortcutsHint; }
			set { _ShortcutsHint = value; }
		}

		/// <summary>
		/// True when the hint is shown from its designer, at the mouse when no view is active.
		/// </summary>
		public bool DesignTime
		{
			get { return _DesignTime; }
			set { _DesignTime = value; }
		}

		public string Key
		{
			get { return _Key; }
			set { _Key = value; }
		}

		public string Behavior
		{
			get { return _Behavior; }
			set { _Behavior = value; }
		}

		public string UndefinedText
		{
			get { return _UndefinedText; }
			set { _UndefinedText = value; }
		}

		public string OrText
		{
			get { return _OrText; }
			set { _OrText = value; }
		}
	}
}
