/*
 * Splits a string into lines and paints the visible ones, each with an optional highlight behind
 * it and its keyword runs colored. ShowCode stores the start point, language and emphasis, then
 * SetCode splits the lines, resets scrolling, updates the scroll bars, starts a fade and
 * invalidates; OnPaint then draws from TopLine down. Emphasis points are converted from file
 * coordinates to shown lines and columns before measuring. The lazily built TextPalette is shared
 * by painting and the fade timer, which drives its text alpha. Painting waits while view
 * adjustments are open, and scroll-bar and fade work waits for EndInit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.UserControls
{
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;

	/// <summary>
	/// A read-only view of code: the text in the editor's font (UseEditorFont) or the control's,
	/// the keywords of its language colored, one range (EmphasisRange) highlighted, scrolled to
	/// TopLine and LeftPixel. ShowCode with a start point takes the emphasis in the coordinates of
	/// the file the text came from. New text fades in over TransitionTime milliseconds when
	/// TextChangeEffect asks for it.
	/// </summary>
	[ToolboxItem(true)]
	public class CodeView : Control, ISupportInitialize
	{
		/// <summary>
		/// Pixels between the text area's edge and the text; used in painting, in VisibleLineCount
		/// and in GetIdealSize.
		/// </summary>
		const int TextMargin = 2;
		/// <summary>
		/// Milliseconds between fade ticks.
		/// </summary>
		const int FadeInterval = 40;
		/// <summary>
		/// Tabs are drawn and measured as four spaces.
		/// </summary>
		const string TabSpaces = "    ";

		/// <summary>
		/// Never null. After SetCode it holds at least one line, since splitting even an empty
		/// string gives one element.
		/// </summary>
		private string[] _Lines = new string[0];
		private string _LanguageID;
		private SourcePoint _TextStart = SourcePoint.Empty;
		private SourceRange _EmphasisRange = SourceRange.Empty;
		private int _TopLine;
		private int _LeftPixel;
		private ScrollBars _ScrollBars = ScrollBars.None;
		private Color _BorderColor = Color.Empty;
		private BorderStyle _BorderStyle = BorderStyle.None;
		private bool _UseEditorFont = true;
		private TextChangeEffect _TextChangeEffect = TextChangeEffect.None;
		private int _TransitionTime = 900;
		/// <summary>
		/// Nesting depth of BeginViewAdjust calls; painting is skipped while it is above zero.
		/// </summary>
		private int _ViewAdjustCount;
		private bool _Initializing;
		private TextPalette _TextPalette;
		private Timer _FadeTimer;
		private DateTime _FadeStart;
		private VScrollBar _VScrollBar;
		private HScrollBar _HScrollBar;
		private StringFormat _Format;

		public CodeView()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			// A copy, because its flags are changed. MeasureTrailingSpaces gives runs of spaces
			// their width when the x position advances, and NoWrap keeps each run on one line.
			_Format = (StringFormat)StringFormat.GenericTypographic.Clone();
			_Format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// StopFade comes before the palette is disposed, because it writes the alpha back
				// to the palette.
				StopFade();
				if (_TextPalette != null)
					_TextPalette.Dispose();
				_TextPalette = null;
				_Format.Dispose();
			}
			base.Dispose(disposing);
		}

		#region ISupportInitialize
		void ISupportInitialize.BeginInit()
		{
			_Initializing = true;
		}
		void ISupportInitialize.EndInit()
		{
			// Does the scroll-bar update skipped while initializing, then repaints once.
			_Initializing = false;
			UpdateScrollBars();
			Invalidate();
		}
		#endregion

		#region Showing code
		/// <summary>
		/// Shows the code, in the language's colors, with no emphasis.
		/// </summary>
		public void ShowCode(string code, string languageID)
		{
			ShowCode(SourcePoint.Empty, code, languageID, SourceRange.Empty);
		}

		/// <summary>
		/// Shows text that starts at textStart in its file (an empty point: at line 1, column 1),
		/// with emphasis given in that file's coordinates.
		/// </summary>
		public void ShowCode(SourcePoint textStart, string text, string languageID, SourceRange emphasis)
		{
			_TextStart = textStart;
			_LanguageID = languageID;
			_EmphasisRange = emphasis;
			SetCode(text);
		}

		void SetCode(string code)
		{
			if (code == null)
				code = String.Empty;
			base.Text = code;
			// Every line ending becomes "\n" before splitting, so "a\r\nb\rc" gives three lines.
			// Scrolling returns to the top-left for each new text.
			_Lines = code.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			_TopLine = 0;
			_LeftPixel = 0;
			UpdateScrollBars();
			StartFade();
			if (_ViewAdjustCount == 0)
				Invalidate();
		}

		/// <summary>
		/// Changes made between BeginViewAdjust and EndViewAdjust are painted once, at the end.
		/// </summary>
		public void BeginViewAdjust()
		{
			_ViewAdjustCount++;
		}

		public void EndViewAdjust()
		{
			// Extra EndViewAdjust calls cannot push the count below zero.
			if (_ViewAdjustCount > 0)
				_ViewAdjustCount--;
			if (_ViewAdjustCount == 0)
				Invalidate();
		}

		/// <summary>
		/// Scrolls the emphasized lines into view.
		/// </summary>
		public void MakeSureEmphasisIsVisible()
		{
			if (_EmphasisRange.IsEmpty)
				return;
			int first = ToViewLine(_EmphasisRange.Top.Line);
			int last = ToViewLine(_EmphasisRange.Bottom.Line);
			int visible = VisibleLineCount;
			if (first >= _TopLine && last < _TopLine + visible)
				return;
			// A range taller than the view shows its first line at the top; a shorter one is centered.
			int top = first;
			if (last - first + 1 < visible)
				top = first - (visible - (last - first + 1)) / 2;
			TopLine = top;
		}

		/// <summary>
		/// Scrolls the emphasized lines into view, keeping them where the old emphasis stood on
		/// screen when it was visible.
		/// </summary>
		public void MakeSureEmphasisIsVisible(SourceRange oldEmphasis)
		{
			if (!oldEmphasis.IsEmpty && !_EmphasisRange.IsEmpty)
			{
				int oldLine = ToViewLine(oldEmphasis.Top.Line);
				if (oldLine >= _TopLine && oldLine < _TopLine + VisibleLineCount)
					TopLine = ToViewLine(_EmphasisRange.Top.Line) - (oldLine - _TopLine);
			}
			MakeSureEmphasisIsVisible();
			Invalidate();
		}

		/// <summary>
		/// The size that shows all the code without scrolling.
		/// </summary>
		public Size GetIdealSize()
		{
			int width = 0;
			using (Graphics graphics = CreateGraphics())
				foreach (string line in _Lines)
					width = Math.Max(width, MeasureWidth(graphics, Expand(line)));
			// Two pixels for a border: one on each side.
			int border = HasBorder ? 2 : 0;
			return new Size(width + 2 * TextMargin + border, _Lines.Length * LineHeight + 2 * TextMargin + border);
		}
		#endregion

		#region Fading
		void StartFade()
		{
			StopFade();
			// No fade while initializing, with a zero or negative time, or when the effect is None
			// or Off.
			if (_Initializing || _TransitionTime <= 0 || _TextChangeEffect == TextChangeEffect.None || _TextChangeEffect == TextChangeEffect.Off)
				return;
			// Alpha 0 first, so the new text is hidden until the first tick.
			TextPalette.SetTextAlpha(0);
			_FadeStart = DateTime.Now;
			_FadeTimer = new Timer();
			_FadeTimer.Interval = FadeInterval;
			_FadeTimer.Tick += new EventHandler(FadeTimer_Tick);
			_FadeTimer.Start();
		}

		void StopFade()
		{
			if (_FadeTimer == null)
				return;
			_FadeTimer.Stop();
			_FadeTimer.Dispose();
			_FadeTimer = null;
			if (_TextPalette != null)
				_TextPalette.SetTextAlpha(255);
		}

		void FadeTimer_Tick(object sender, EventArgs e)
		{
			// Alpha grows with elapsed time: 450 ms into a 900 ms transition gives 255 * 450 / 900
			// = 127. Reaching the time stops the timer and restores full alpha.
			double elapsed = (DateTime.Now - _FadeStart).TotalMilliseconds;
			if (elapsed >= _TransitionTime)
				StopFade();
			else
				TextPalette.SetTextAlpha((int)(255 * elapsed / _TransitionTime));
			// Repaints on every tick, including the last one, so the final paint is at full alpha.
			Invalidate();
		}
		#endregion

		#region Painting
		protected override void OnPaint(PaintEventArgs e)
		{
			if (_ViewAdjustCount > 0)
				return;
			Graphics graphics = e.Graphics;
			graphics.FillRectangle(TextPalette.DefaultBackBrush.GetOpaqueBrush(), ClientRectangle);
			Rectangle textArea = TextArea;
			Region clip = graphics.Clip;
			// Clips to the text area so text scrolled left or long lines do not draw over the
			// border or the scroll bars.
			graphics.SetClip(textArea);
			int lineHeight = LineHeight;
			for (int index = _TopLine; index < _Lines.Length; index++)
			{
				int top = textArea.Top + TextMargin + (index - _TopLine) * lineHeight;
				if (top >= textArea.Bottom)
					break;
				// Shifted left by LeftPixel and widened by the same amount, so the rectangle still
				// reaches the visible right edge.
				Rectangle lineRect = new Rectangle(textArea.Left + TextMargin - _LeftPixel, top, Math.Max(textArea.Width, 1) + _LeftPixel, lineHeight);
				PaintLineBackground(graphics, lineRect, index);
				PaintLineForeground(graphics, lineRect, index);
			}
			graphics.Clip = clip;
			PaintBorder(graphics);
		}

		void PaintBorder(Graphics graphics)
		{
			if (!HasBorder)
				return;
			Color color = _BorderColor.IsEmpty ? SystemColors.ControlDark : _BorderColor;
			using (Pen pen = new Pen(color))
				graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
		}

		/// <summary>
		/// Highlights the part of the line that the emphasis covers.
		/// </summary>
		protected virtual void PaintLineBackground(Graphics graphics, Rectangle lineRect, int lineIndex)
		{
			if (_EmphasisRange.IsEmpty)
				return;
			SourcePoint top = _EmphasisRange.Top;
			SourcePoint bottom = _EmphasisRange.Bottom;
			int firstLine = ToViewLine(top.Line);
			int lastLine = ToViewLine(bottom.Line);
			if (lineIndex < firstLine || lineIndex > lastLine)
				return;
			string line = _Lines[lineIndex];
			// Columns are one-based. Inner lines are highlighted from the first column to one past
			// their end; only the first and last lines use the emphasis columns.
			int startColumn = lineIndex == firstLine ? ToViewColumn(top) : 1;
			int endColumn = lineIndex == lastLine ? ToViewColumn(bottom) : line.Length + 1;
			int left = lineRect.Left + MeasureColumn(graphics, line, startColumn);
			int right = lineRect.Left + MeasureColumn(graphics, line, endColumn);
			// A zero-width emphasis, where start equals end, still gets a 2-pixel mark.
			if (right <= left)
				right = left + 2;
			graphics.FillRectangle(TextPalette.EmphasisBackBrush.GetBrush(), left, lineRect.Top, right - left, lineRect.Height);
		}

		/// <summary>
		/// Draws the text of one line, its keywords in the keyword color.
		/// </summary>
		protected virtual void PaintLineForeground(Graphics graphics, Rectangle lineRect, int lineIndex)
		{
			string line = Expand(_Lines[lineIndex]);
			Font font = Font;
			float x = lineRect.Left;
			int position = 0;
			// Splits the line into alternating runs of word and non-word characters, so "if (x_1)"
			// is drawn as "if", " (", "x_1" and ")". Each run is measured to place the next one.
			while (position < line.Length)
			{
				int end = position;
				bool isWord = IsWordChar(line[position]);
				while (end < line.Length && IsWordChar(line[end]) == isWord)
					end++;
				string part = line.Substring(position, end - position);
				FadingBrush brush = isWord && IsKeyword(part) ? TextPalette.KeywordBrush : TextPalette.DefaultForeBrush;
				graphics.DrawString(part, font, brush.GetBrush(), x, lineRect.Top, _Format);
				x += graphics.MeasureString(part, font, PointF.Empty, _Format).Width;
				position = end;
			}
		}

		static bool IsWordChar(char c)
		{
			// '#' counts as a word character, so a word such as "#region" is checked as a whole.
			return Char.IsLetterOrDigit(c) || c == '_' || c == '#';
		}

		bool IsKeyword(string word)
		{
			if (SolriNex.Language == null)
				return false;
			// With no language ID the active extension decides. With no language service or no
			// matching extension nothing is a keyword.
			LanguageExtensionBase extension = String.IsNullOrEmpty(_LanguageID) ? SolriNex.Language.ActiveExtension : SolriNex.Language.GetLanguageExtension(_LanguageID);
			if (extension == null)
				return false;
			bool result = false;
			extension.OnCheckKeyword(word, ref result);
			return result;
		}

		static string Expand(string line)
		{
			return line.Replace("\t", TabSpaces);
		}

		int MeasureWidth(Graphics graphics, string text)
		{
			if (text.Length == 0)
				return 0;
			return (int)Math.Ceiling(graphics.MeasureString(text, Font, PointF.Empty, _Format).Width);
		}

		/// <summary>
		/// The distance from the line's start to the (one-based) column.
		/// </summary>
		int MeasureColumn(Graphics graphics, string line, int column)
		{
			// Clamped to the line, so column 5 on "abcdef" measures "abcd", and columns past the
			// end measure the whole line. Tabs are expanded after cutting, so the widths match the
			// drawn text.
			int length = Math.Max(0, Math.Min(column - 1, line.Length));
			return MeasureWidth(graphics, Expand(line.Substring(0, length)));
		}

		int FirstLineOfText
		{
			get { return _TextStart.IsEmpty ? 1 : _TextStart.Line; }
		}

		int ToViewLine(int line)
		{
			return line - FirstLineOfText;
		}

		int ToViewColumn(SourcePoint point)
		{
			// Only the text's first line is shifted. With the text starting at column 5, column 8
			// on that line becomes 8 - 5 + 1 = 4; other lines keep their column.
			if (!_TextStart.IsEmpty && point.Line == _TextStart.Line)
				return point.Offset - _TextStart.Offset + 1;
			return point.Offset;
		}
		#endregion

		#region Scrolling
		void UpdateScrollBars()
		{
			if (_Initializing)
				return;
			// The vertical bar is shown only when the lines do not fit; the horizontal one
			// whenever it is asked for.
			bool vertical = (_ScrollBars == ScrollBars.Vertical || _ScrollBars == ScrollBars.Both) && _Lines.Length > VisibleLineCount;
			bool horizontal = _ScrollBars == ScrollBars.Horizontal || _ScrollBars == ScrollBars.Both;
			if (vertical && _VScrollBar == null)
			{
				_VScrollBar = new VScrollBar();
				_VScrollBar.Dock = DockStyle.Right;
				// Scroll bars are created once, on first need, and later only shown or hidden;
				// scrolling by hand sets TopLine or LeftPixel.
				_VScrollBar.Scroll += delegate { TopLine = _VScrollBar.Value; };
				Controls.Add(_VScrollBar);
			}
			if (_VScrollBar != null)
			{
				_VScrollBar.Visible = vertical;
				// One scroll step is one line, and a page is the number of visible lines.
				_VScrollBar.Maximum = Math.Max(0, _Lines.Length - 1);
				_VScrollBar.LargeChange = Math.Max(1, VisibleLineCount);
				_VScrollBar.Value = Math.Min(_TopLine, _VScrollBar.Maximum);
			}
			if (horizontal && _HScrollBar == null)
			{
				_HScrollBar = new HScrollBar();
				_HScrollBar.Dock = DockStyle.Bottom;
				_HScrollBar.Scroll += delegate { LeftPixel = _HScrollBar.Value; };
				Controls.Add(_HScrollBar);
			}
			if (_HScrollBar != null)
			{
				_HScrollBar.Visible = horizontal;
				// The horizontal range is tied to the control's width, not to the width of the
				// text.
				_HScrollBar.Maximum = Math.Max(0, 4 * Width);
				_HScrollBar.LargeChange = Math.Max(1, Width);
				_HScrollBar.Value = Math.Min(_LeftPixel, _HScrollBar.Maximum);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateScrollBars();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// Integer division comes first: a delta of 120 with 3 wheel lines scrolls up 3 lines,
			// and -240 scrolls down 6; a smaller delta scrolls nothing.
			TopLine -= e.Delta / 120 * SystemInformation.MouseWheelScrollLines;
		}

		Rectangle TextArea
		{
			get
			{
				Rectangle area = ClientRectangle;
				if (HasBorder)
					area.Inflate(-1, -1);
				if (_VScrollBar != null && _VScrollBar.Visible)
					area.Width -= _VScrollBar.Width;
				if (_HScrollBar != null && _HScrollBar.Visible)
					area.Height -= _HScrollBar.Height;
				return area;
			}
		}

		int VisibleLineCount
		{
			// At least 1. Example: a text area 100 pixels high, minus 4 for the margins, with
			// 16-pixel lines gives 96 / 16 = 6.
			get { return Math.Max(1, (TextArea.Height - 2 * TextMargin) / LineHeight); }
		}
		#endregion

		#region Properties
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TextPalette TextPalette
		{
			get
			{
				// Built on first use, from the editor's colors when UseEditorFont is set and the
				// settings exist, otherwise from the control's own colors.
				if (_TextPalette == null)
				{
					Color back = BackColor;
					Color fore = ForeColor;
					if (_UseEditorFont && SolriNex.VSSettings != null)
					{
						back = SolriNex.VSSettings.BackgroundColor;
						fore = SolriNex.VSSettings.PlainText.ForegroundColor;
					}
					_TextPalette = new TextPalette(back, fore, Color.Blue, Color.FromArgb(255, 238, 160));
				}
				return _TextPalette;
			}
		}

		public override Font Font
		{
			get
			{
				if (_UseEditorFont && SolriNex.VSSettings != null)
					return SolriNex.VSSettings.Font;
				return base.Font;
			}
			set { base.Font = value; }
		}

		public override string Text
		{
			get { return base.Text; }
			// Goes through ShowCode with the current language, which also clears the emphasis and
			// the text start.
			set { ShowCode(value, _LanguageID); }
		}

		public int LineHeight
		{
			// At least 1, so VisibleLineCount never divides by zero.
			get { return Math.Max(1, Font.Height); }
		}

		public string LanguageID
		{
			get { return _LanguageID; }
			set
			{
				_LanguageID = value;
				Invalidate();
			}
		}

		public SourceRange EmphasisRange
		{
			get { return _EmphasisRange; }
			set
			{
				_EmphasisRange = value;
				Invalidate();
			}
		}

		public int TopLine
		{
			get { return _TopLine; }
			set
			{
				// Kept between 0 and the last line: with 50 lines, 80 becomes 49 and -3 becomes 0.
				// An unchanged value returns before repainting.
				int topLine = Math.Max(0, Math.Min(value, _Lines.Length - 1));
				if (_TopLine == topLine)
					return;
				_TopLine = topLine;
				// The scroll bar follows only when the value lies within its range.
				if (_VScrollBar != null && _VScrollBar.Value != topLine && topLine <= _VScrollBar.Maximum)
					_VScrollBar.Value = topLine;
				Invalidate();
			}
		}

		public int LeftPixel
		{
			get { return _LeftPixel; }
			set
			{
				// Clamped only from below; there is no upper limit.
				_LeftPixel = Math.Max(0, value);
				Invalidate();
			}
		}

		public ScrollBars ScrollBars
		{
			get { return _ScrollBars; }
			set
			{
				_ScrollBars = value;
				UpdateScrollBars();
				Invalidate();
			}
		}

		/// <summary>
		/// The color of the one-pixel border; Color.Empty draws none (unless BorderStyle asks for one).
		/// </summary>
		public Color BorderColor
		{
			get { return _BorderColor; }
			set
			{
				_BorderColor = value;
				Invalidate();
			}
		}

		public BorderStyle BorderStyle
		{
			get { return _BorderStyle; }
			set
			{
				_BorderStyle = value;
				Invalidate();
			}
		}

		bool HasBorder
		{
			// A border is drawn when either a color or a style is set.
			get { return !_BorderColor.IsEmpty || _BorderStyle != BorderStyle.None; }
		}

		/// <summary>
		/// Draw in the editor's font and colors rather than the control's.
		/// </summary>
		public bool UseEditorFont
		{
			get { return _UseEditorFont; }
			set
			{
				_UseEditorFont = value;
				// The palette is dropped so the next use rebuilds it with the matching colors.
				if (_TextPalette != null)
					_TextPalette.Dispose();
				_TextPalette = null;
				Invalidate();
			}
		}

		public TextChangeEffect TextChangeEffect
		{
			get { return _TextChangeEffect; }
			// Read only when new text arrives, so a change does not affect a fade already running.
			set { _TextChangeEffect = value; }
		}

		/// <summary>
		/// How long new text takes to fade in, in milliseconds.
		/// </summary>
		public int TransitionTime
		{
			get { return _TransitionTime; }
			set { _TransitionTime = value; }
		}
		#endregion
	}
}
