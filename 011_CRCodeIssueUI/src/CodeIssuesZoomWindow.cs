/*
 * Shows one shared popup window that lists a line's code issues as colored bars, stacked top to
 * bottom, where hovering previews an issue and clicking jumps to it. Static ShowWindow creates the
 * single instance or refills it, sizes it from the issue count and places it left of a given
 * point. Show then makes the first issue active, which opens its detail hint. Mouse movement maps
 * the cursor's Y to a row, swaps the active issue, reopens the hint and repaints. HideWindow
 * closes at once, only when the cursor is outside, or after a shared 800 ms timer, and closing
 * tears down the hint, data, window and timer together.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
	class CodeIssuesZoomWindow : MessageHintBase {
		/// <summary>
		/// Window size used when the issue list is null or empty.
		/// </summary>
		public const int INT_DefaultWidth = 30;
		public const int INT_DefaultHeight = 40;
		//
		public const int INT_IssueWidth = 26;
		/// <summary>
		/// INT_IssueHeight is both the bar height and the margin left of, right of and above the
		/// bars. With INT_IssueVertDistance each row takes 11 pixels.
		/// </summary>
		public const int INT_IssueHeight = 5;
		//
		const string STR_EmptyIssuesText  = "There are no Issues in current line";
		const int INT_HintHorzOffset = 0;
		const int INT_BorderWidth = 5;
		const int INT_IssueVertDistance = 6;

		/// <summary>
		/// The one window that the static methods reuse; CloseHint sets it back to null.
		/// </summary>
		static CodeIssuesZoomWindow _Instance;

		ICodeIssueManager _Manager;
		ICodeIssueHint _CodeIssueHint;
		CodeIssue _ActiveIssue;
		CodeIssue[] _Issues;
		/// <summary>
		/// Static like the instance so the static tick handler can reach it; each new window
		/// replaces it, and CloseHint detaches and drops it.
		/// </summary>
		static Timer _ClosingTimer;

		Color COLOR_GrayTextColor = Color.Gray;
		Color COLOR_BackGround = Color.White;
		Color COLOR_Border = Color.FromArgb(123, 140, 186);

		/// <summary>
		/// Private, so windows come only from ValidateInstance; data is stored before the form is
		/// laid out.
		/// </summary>
		CodeIssuesZoomWindow(ICodeIssueManager manager, CodeIssue[] issues) {
			BackColor = COLOR_BackGround;
			BorderColor = COLOR_Border;
			Cursor = Cursors.Hand;
			//
			_ClosingTimer = new Timer();
			_ClosingTimer.Interval = 800;
			_ClosingTimer.Enabled = false;
			_ClosingTimer.Tick += new EventHandler(ClosingTimer_Tick);
			//
			Update(manager, issues);
			InitializeComponent();
		}

		void InitializeComponent() {
			SuspendLayout();
			ClientSize = new Size(140, 90);
			this.DoubleBuffered = true;
			FadeInTime = 300;
			IsDragableByMouse = false;
			Name = "CodeIssuesZoomWindow";
			ShadowSize = 2;
			this.Paint += new PaintEventHandler(this.CodeIssuesZoomWindow_Paint);
			this.Click += new EventHandler(this.CodeIssuesZoomWindow_Click);
			this.MouseLeave += new EventHandler(this.CodeIssuesZoomWindow_MouseLeave);
			this.MouseMove += new MouseEventHandler(this.CodeIssuesZoomWindow_MouseMove);
			ResumeLayout(false);
		}

		void Update(ICodeIssueManager manager, CodeIssue[] issues) {
			// Every refill makes the window fully transparent again, whether it is new or reused.
			Opacity = 0d;
			_Manager = manager;
			_Issues = issues;
		}

		void ClearData() {
			_Manager = null;
			_ActiveIssue = null;
			_Issues = null;
			_CodeIssueHint = null;
		}

		bool ContainsCursor() {
			// The window counts as holding the cursor only while it is also topmost, so a covered
			// window can still be closed by CloseIfNotActive or the timer.
			return Bounds.Contains(Cursor.Position) && IsTopmost;
		}

		void DrawText(Graphics gr, Rectangle rect, string text) {
			if (gr == null || String.IsNullOrEmpty(text))
				return;
			using (StringFormat stringFormat = new StringFormat()) {
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;
				stringFormat.Trimming = StringTrimming.EllipsisCharacter;
				using (Brush brush = new SolidBrush(COLOR_GrayTextColor)) {
					gr.DrawString(STR_EmptyIssuesText, this.Font, brush, rect, stringFormat);
				}
			}
		}

		void DecreaseRectHeight(ref Rectangle rect, int value) {
			rect.Y += value;
			rect.Width -= value;
		}

		static int GetTotalIssueHeight() {
			return INT_IssueHeight + INT_IssueVertDistance;
		}

		void PaintActiveIssueBackground(Graphics gr, CodeIssue issue, Rectangle rect) {
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(rect);
			Color color = SolriNex.Color.Blend(IssueColors.GetCodeIssueColor(issue), COLOR_BackGround);
			Color centerColor = SolriNex.Color.Blend(IssueColors.GetCodeIssueColor(issue), COLOR_BackGround, 20);
			using (PathGradientBrush pgbrush = new PathGradientBrush(path)) {
				pgbrush.CenterColor = centerColor;
				pgbrush.SurroundColors = new Color[] { color };
				gr.FillRectangle(pgbrush, rect);
			}
		}

		Rectangle GetIssueRect(Rectangle rect) {
			return new Rectangle(rect.X, rect.Y, rect.Width, INT_IssueHeight);
		}

		void PaintFlatIssue(Graphics gr, Rectangle rect, CodeIssue issue) {
			Rectangle issueRect = GetIssueRect(rect);
			Color issueColor = IssueColors.GetCodeIssueColor(issue);
			using (Brush brush = new SolidBrush(issueColor)) {
				gr.FillRectangle(brush, issueRect);
			}
		}

		void PaintIssue(Graphics gr, Rectangle rect, CodeIssue issue, MouseState state) {
			Rectangle issueRect = GetIssueRect(rect);
			FilePainter painter = new FilePainter();
			painter.Paint(gr, issueRect, issue, state);
		}

		void PaintIssues(Graphics gr, Rectangle rect, CodeIssue[] issues) {
			int vertOffset = INT_IssueHeight;
			int length = issues.Length;
			int issueHeight = GetTotalIssueHeight();
			for (int i = 0; i < length; i ++) {
				CodeIssue issue = issues[i];
				// Each slot is inset INT_IssueHeight on both sides, so a 36-pixel window leaves
				// 26, which is INT_IssueWidth. Slots are 11 tall, but PaintIssue draws only their
				// top 5 pixels, so the other 6 form the gap.
				Rectangle issueRect = new Rectangle(rect.Left + INT_IssueHeight, rect.Top + vertOffset, rect.Width - INT_IssueHeight * 2, issueHeight);
				// This is a reference comparison: only the issue picked by GetActiveIssue or Show
				// is drawn highlighted.
				MouseState state = issue == _ActiveIssue ? MouseState.Highlighted : MouseState.Regular;
				PaintIssue(gr, issueRect, issue, state);
				vertOffset += issueHeight;
			}
		}

		CodeIssue GetActiveIssue(Point pos) {
			if (_Issues == null)
				return null;
			int issueHeight = GetTotalIssueHeight();
			// This inverts the row layout of PaintIssues: y = 20 gives (20 - 5) / 11 = 1, the
			// second row. Division truncates toward zero, so y from 0 to 4 also yields row 0, and
			// a row's gap belongs to that row.
			int index = (pos.Y - INT_IssueHeight) / issueHeight;
			if (index < 0 || index >= _Issues.Length)
				return null;
			return _Issues[index];
		}

		void CloseCodeIssueHint() {
			if (_CodeIssueHint == null)
				return;
			_CodeIssueHint.Close();
			_CodeIssueHint = null;
		}

		void ShowCodeIssueHint(CodeIssue issue) {
			Point pos;
			Point windowPos = Location;
			// The hint sits 2 pixels left of this window's left edge, at the cursor's height; it
			// needs _Manager for its text view.
			pos = new Point(windowPos.X - 2, Cursor.Position.Y);
			_CodeIssueHint = new DocumentIssueHint(pos, issue);
			_CodeIssueHint.ShowHint(_Manager.TextView);
		}

		void UpdateCodeIssueHint(CodeIssue issue) {
			CloseCodeIssueHint();
			ShowCodeIssueHint(issue);
		}

		protected void OnActiveIssueChanged() {
			// Runs even when _ActiveIssue is null, so leaving all rows still closes the old hint.
			if (_ActiveIssue == null)
				CloseCodeIssueHint();
			else
				UpdateCodeIssueHint(_ActiveIssue);
			// Repaint so the highlight follows the new active issue.
			Invalidate();
		}

		static void ValidateInstance(ICodeIssueManager hasMouseInfo, CodeIssue[] issues) {
			if (_Instance != null) {
				// Only the data is replaced here; ShowWindow sets size and location afterwards.
				_Instance.Update(hasMouseInfo, issues);
				return;
			}
			_Instance = new CodeIssuesZoomWindow(hasMouseInfo, issues);
		}

		public new static void ShowWindow(ICodeIssueManager manager, Point point, CodeIssue[] issues) {
			ValidateInstance(manager, issues);
			Size size = CalculateSize(issues);
			_Instance.Size = size;
			// The window's right edge is at point.X and it is vertically centered on point.Y:
			// three issues give a 36 by 37 window, so point (500, 300) gives location (464, 282).
			_Instance.Location = new Point(point.X - _Instance.Size.Width, point.Y - _Instance.Size.Height / 2);
			_Instance.Show();
		}

		public static void HideWindow(bool forceClosing) {
			HideWindow(forceClosing ? CloseHintMode.Close : CloseHintMode.CloseIfNotActive);
		}

		public static void HideWindow(CloseHintMode closeMode) {
			if (_Instance == null)
				return;
			// CloseIfNotActive keeps the window while the cursor is over it; with the cursor
			// outside, it falls through and closes at once, like Close.
			if (closeMode == CloseHintMode.CloseIfNotActive && _Instance.ContainsCursor())
				return;
			if (closeMode == CloseHintMode.UseTimer) {
				// The tick handler checks the cursor again 800 ms later instead of closing now.
				_ClosingTimer.Enabled = true;
				return;
			}
			CloseHint();
		}

		static Size CalculateSize(CodeIssue[] issues) {
			Size defaultSize = new Size(INT_DefaultWidth, INT_DefaultHeight);
			if (issues == null || issues.Length == 0)
				return defaultSize;
			// The bar width plus a margin on each side: 26 + 5 + 5 = 36.
			const int INT_GlyphWidth = INT_IssueWidth + INT_IssueHeight + INT_IssueHeight;
			int length = issues.Length;
			// Rows are 11 tall, the last row drops its 6-pixel gap, and a 5-pixel border is added
			// top and bottom: one issue gives 11 - 6 + 10 = 15, three give 37.
			int totalHeight = GetTotalIssueHeight() * length - INT_IssueVertDistance + INT_BorderWidth * 2;
			return new Size(INT_GlyphWidth, totalHeight);
		}

		static void CloseHint() {
			if (_Instance != null) {
				// Nulling _Instance and _ClosingTimer makes the next ShowWindow build a fresh
				// window and timer.
				_Instance.CloseCodeIssueHint();
				_Instance.ClearData();
				_Instance.Close();
				_Instance = null;
				if (_ClosingTimer != null) {
					_ClosingTimer.Tick -= new EventHandler(ClosingTimer_Tick);
					_ClosingTimer = null;
				}
			}
		}

		public static CodeIssue[] Issues {
			get {
				if (_Instance == null)
					return null;
				return _Instance._Issues;
			}
		}

		public override void Show() {
			base.Show();
			// Selecting the first issue opens its hint as soon as the window appears.
			if (_Issues != null && _Issues.Length > 0) {
				_ActiveIssue = _Issues[0];
				OnActiveIssueChanged();
			}
		}

		void CodeIssuesZoomWindow_Paint(object sender, PaintEventArgs e) {
			// Layout uses the whole client area, so partial repaints keep rows at their usual
			// positions.
			Rectangle rect = ClientRectangle;
			Graphics gr = e.Graphics;
			int length = _Issues == null ? 0 : _Issues.Length;
			if (length > 0) {
				PaintIssues(gr, rect, _Issues);
				return;
			}
			// With no issues, a gray centered message is drawn, trimmed with an ellipsis if it
			// does not fit.
			DrawText(gr, rect, STR_EmptyIssuesText);
		}

		void CodeIssuesZoomWindow_Click(object sender, EventArgs e) {
			Point mousePos = Cursor.Position;
			Point mousePosInWindow = PointToClient(mousePos);
			// The row comes from the click position itself, not from _ActiveIssue.
			CodeIssue issue = GetActiveIssue(mousePosInWindow);
			if (_Manager != null)
				_Manager.JumpTo(issue);
		}

		void CodeIssuesZoomWindow_MouseLeave(object sender, EventArgs e) {
			// If the cursor has moved into the document's issue area, the window stays open and
			// only the active issue and its hint are cleared; anywhere else it closes at once.
			MousePosition mousePos = _Manager == null ? CR_CodeIssueUI.MousePosition.None : _Manager.GetMousePosition();
			if (mousePos == CR_CodeIssueUI.MousePosition.InDocumentIssuesRect) {
				_ActiveIssue = null;
				OnActiveIssueChanged();
				return;
			}
			CodeIssuesZoomWindow.HideWindow(true);
		}

		void CodeIssuesZoomWindow_MouseMove(object sender, MouseEventArgs e) {
			CodeIssue activeIssue = GetActiveIssue(e.Location);
			// Moving within the same row changes nothing, so the hint is not reopened on every
			// mouse move.
			if (activeIssue == _ActiveIssue)
				return;
			_ActiveIssue = activeIssue;
			OnActiveIssueChanged();
		}

		static void ClosingTimer_Tick(object sender, EventArgs e) {
			// The timer fires once per arming: it is disabled first, and the window closes only if
			// the cursor is not over it.
			_ClosingTimer.Enabled = false;
			if (_Instance != null && !_Instance.ContainsCursor())
				CloseHint();
		}
	}
}
