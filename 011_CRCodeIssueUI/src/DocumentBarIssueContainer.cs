/*
 * Builds a non-top-level child window that shows one code issue: a type icon, the issue message, a
 * preview of up to two lines of the issue's source, and a link label for each available fix, or
 * one label when no fix applies. The constructor's order matters: InitializeComponent creates the
 * controls, InitializeControls fills them and grows _WindowWidth and _WindowHeight, and
 * InitializeWindow then applies that size. Hovering scrolls the text view to a hidden issue and
 * subscribes to editor foreground painting to draw a glow underline over the range; clicking moves
 * the caret instead. Leaving the window or disposing it removes the underline.
 */
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
	internal class DocumentBarIssueContainer : MessageHintBase
	{
		/// <summary>
		/// Gap in pixels between the icon label's right edge and the message label.
		/// </summary>
		const int INT_LabelIssueMessageLeftOffset = 4;

		// align link labels to x = 23
		const int INT_FixLinkLabelLeftOffset = 23;
		const int INT_FixLinkLabelMiddleOffset = 0;
		/// <summary>
		/// Vertical gap between the code preview's bottom and the first fix link label.
		/// </summary>
		const int INT_FixLinkLabelTopOffset = 3;

		const int INT_WindowRightMinimalOffset = 14;  // last link label left offset is 23, but the underline has a 'tail' 9 pixels long
		/// <summary>
		/// Padding below the last fix label, added by UpdateWindowHeight.
		/// </summary>
		const int INT_WindowBottomMinimalOffset = 5;

		/// <summary>
		/// The icon label is resized to this square and lblIssueType_Paint draws the icon into a
		/// rectangle of the same size.
		/// </summary>
		const int INT_IconSize = 22;

		/// <summary>
		/// Per-type base colors, used for BorderColor, the hover border and, with alpha 96, the
		/// glow underline.
		/// </summary>
		System.Drawing.Color Color_IssueLabel = System.Drawing.Color.FromArgb(128, 128, 128);
		System.Drawing.Color Color_ErrorLabel = System.Drawing.Color.FromArgb(205, 56, 59);
		System.Drawing.Color Color_WarningLabel = System.Drawing.Color.FromArgb(220, 127, 0);
		System.Drawing.Color Color_HintLabel = System.Drawing.Color.FromArgb(57, 94, 225);
		System.Drawing.Color Color_CodeSmellLabel = System.Drawing.Color.FromArgb(0, 192, 8);
		System.Drawing.Color Color_CustomLabel = System.Drawing.Color.FromArgb(115, 57, 255);

		/// <summary>
		/// Per-type colors returned only through NarrowingColor.
		/// </summary>
		System.Drawing.Color Color_IssueContainerNarrowing = System.Drawing.Color.FromArgb(201, 201, 201);
		System.Drawing.Color Color_ErrorContainerNarrowing = System.Drawing.Color.FromArgb(246, 146, 146);
		System.Drawing.Color Color_WarningContainerNarrowing = System.Drawing.Color.FromArgb(255, 196, 108);
		System.Drawing.Color Color_HintContainerNarrowing = System.Drawing.Color.FromArgb(163, 183, 255);
		System.Drawing.Color Color_CodeSmellContainerNarrowing = System.Drawing.Color.FromArgb(170, 255, 169);
		System.Drawing.Color Color_CustomContainerNarrowing = System.Drawing.Color.FromArgb(199, 180, 255);

		public DocumentBarIssueContainer(CodeIssue issue, TextView textView)
		{
			_Issue = issue;
			_TextView = textView;

			// Needed so BackColor is get out of the way
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			// InitializeControls needs the controls created here, and InitializeWindow needs the
			// sizes InitializeControls computes.
			InitializeComponent();
			InitializeControls(issue);
			InitializeWindow();
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribes from editor painting before disposal so the editor stops calling into
			// this window.
			CleanUp();
			base.Dispose(disposing);
		}

		private void CleanUp()
		{
			RemoveUnderline();
			_Issue = null;
			_TextView = null;
		}

		/// <summary>
		/// A null fixProvider produces the label shown when no fix is available. Only the window
		/// width is updated here; SetFixLinkLabels updates the height once, from the last label.
		/// </summary>
		private FixLinkLabel AddFixLinkLabelControl(ContentProvider fixProvider, CodeIssue issue, int fixLabelYOffset)
		{
			// Create label
			FixLinkLabel fixLabel = new FixLinkLabel(this, fixProvider, issue);
			fixLabel.Location = new System.Drawing.Point(INT_FixLinkLabelLeftOffset, fixLabelYOffset);
			// Add it to window's Controls collection
			Controls.Add(fixLabel);
			// Adjust window's width
			UpdateWindowWidth(fixLabel);
			// Handle additional events
			fixLabel.MouseHover += new System.EventHandler(DocumentBarIssueContainer_MouseHover);
			return fixLabel;
		}

		/// <summary>
		/// ReadLine drops line terminators and returns null once text runs out, and concatenating
		/// null adds nothing, so a one-line range yields just that line and a null document or
		/// issue yields an empty string.
		/// </summary>
		private string GetCodeViewCode(TextDocument doc, CodeIssue issue)
		{
			string result = String.Empty;
			if (doc == null || issue == null)
				return result;

			string text = doc.GetText(issue.Range);
			using (System.IO.StringReader reader = new System.IO.StringReader(text))
			{
				result += reader.ReadLine();
				result += reader.ReadLine();
				if (SolriNex.StrUtil.EndsWithLineTerminator(result))
					result = SolriNex.StrUtil.RemoveLastLineTerminator(result);
			}

			return result;
		}

		private void InitializeControls(CodeIssue issue)
		{
			SetStandardControls(issue);
			SetFixLinkLabels(issue);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentBarIssueContainer));
			this.lblIssueType = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblIssueMessage = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.codeView = new DevExpress.SolriNex.UserControls.CodeView();
			((System.ComponentModel.ISupportInitialize)(this.codeView)).BeginInit();
			this.SuspendLayout();
			// 
			// lblIssueType
			// 
			this.lblIssueType.Appearance.Font = new System.Drawing.Font("Arial Black", 12F, System.Drawing.FontStyle.Bold);
			this.lblIssueType.Appearance.Options.UseFont = true;
			this.lblIssueType.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.None;
			this.lblIssueType.Location = new System.Drawing.Point(5, 5);
			this.lblIssueType.Name = "lblIssueType";
			this.lblIssueType.Size = new System.Drawing.Size(53, 23);
			this.lblIssueType.TabIndex = 0;
			this.lblIssueType.Text = "Icon";
			this.lblIssueType.Paint += new System.Windows.Forms.PaintEventHandler(this.lblIssueType_Paint);
			this.lblIssueType.Click += new System.EventHandler(this.DocumentBarIssueContainer_Click);
			this.lblIssueType.MouseHover += new System.EventHandler(this.DocumentBarIssueContainer_MouseHover);
			// 
			// lblIssueMessage
			// 
			this.lblIssueMessage.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblIssueMessage.Appearance.Options.UseFont = true;
			this.lblIssueMessage.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lblIssueMessage.Location = new System.Drawing.Point(61, 8);
			this.lblIssueMessage.Name = "lblIssueMessage";
			this.lblIssueMessage.Size = new System.Drawing.Size(155, 15);
			this.lblIssueMessage.TabIndex = 1;
			this.lblIssueMessage.Text = "Issue message goes here...";
			this.lblIssueMessage.Click += new System.EventHandler(this.DocumentBarIssueContainer_Click);
			this.lblIssueMessage.MouseHover += new System.EventHandler(this.DocumentBarIssueContainer_MouseHover);
			// 
			// codeView
			// 
			this.codeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.codeView.AutoSize = true;
			this.codeView.BorderColor = System.Drawing.Color.Empty;
			this.codeView.EmphasisRange = ((DevExpress.SolriNex.StructuralParser.SourceRange)(resources.GetObject("codeView.EmphasisRange")));
			this.codeView.LanguageID = "CSharp";
			this.codeView.LeftPixel = 0;
			this.codeView.Location = new System.Drawing.Point(5, 29);
			this.codeView.Name = "codeView";
			this.codeView.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.codeView.Size = new System.Drawing.Size(232, 20);
			this.codeView.TabIndex = 2;
			this.codeView.TabStop = false;
			this.codeView.TextChangeEffect = DevExpress.SolriNex.UserControls.TextChangeEffect.FadeIn;
			this.codeView.TopLine = 0;
			this.codeView.TransitionTime = 900;
			this.codeView.Click += new System.EventHandler(this.DocumentBarIssueContainer_Click);
			this.codeView.MouseHover += new System.EventHandler(this.DocumentBarIssueContainer_MouseHover);
			// 
			// DocumentBarIssueContainer
			// 
			this.ClientSize = new System.Drawing.Size(247, 115);
			this.Controls.Add(this.codeView);
			this.Controls.Add(this.lblIssueMessage);
			this.Controls.Add(this.lblIssueType);
			this.Name = "DocumentBarIssueContainer";
			this.MouseEnter += new System.EventHandler(this.DocumentBarIssueContainer_MouseEnter);
			this.Click += new System.EventHandler(this.DocumentBarIssueContainer_Click);
			this.MouseLeave += new System.EventHandler(this.DocumentBarIssueContainer_MouseLeave);
			this.MouseHover += new System.EventHandler(this.DocumentBarIssueContainer_MouseHover);
			((System.ComponentModel.ISupportInitialize)(this.codeView)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Not top-level, so the window is hosted as a child. The preview gets equal left and right
		/// margins: Left 5 in a 247-wide window gives 237.
		/// </summary>
		private void InitializeWindow()
		{
			TopLevel = false;
			Visible = true;
			IsDragableByMouse = false;
			// Window will be resized after controls are placed within it
			Size = new System.Drawing.Size(_WindowWidth, _WindowHeight);
			// Issue message label will be resized after it's been set
			codeView.Width = this.Width - (codeView.Left * 2);
		}

		/// <summary>
		/// The shared fix context is refreshed for this range before the null check; only an
		/// availability of exactly Available counts.
		/// </summary>
		private bool IsAvailable(ContentProvider fixProvider, SourceRange issueRange)
		{
			SmartTagContext smartTagContext = GetSmartTagContext(issueRange);
			return (fixProvider != null) && ((fixProvider.GetAvailability(smartTagContext) == RefactoringAvailability.Available));
		}

		/// <summary>
		/// Falls back to PreferredSize when no Graphics object can be created.
		/// </summary>
		private Size MeasureString(LabelControl control)
		{
			if (control == null)
				return Size.Empty;

			Graphics graphics = control.CreateGraphics();
			Size result = new Size();
			if (graphics != null)
				result = graphics.MeasureString(control.Text, control.Font).ToSize();
			else
				result = control.PreferredSize;
			return result;
		}

		/// <summary>
		/// Labels stack downward from the preview: with a preview bottom of 49 and labels 17 high,
		/// tops are 52, 69 and so on. Fix providers are looked up by the issue's message text.
		/// </summary>
		private void SetFixLinkLabels(CodeIssue issue)
		{
			bool isFirstControlIssueFixLabel = false;

			// Get offset to first FixLinkLabel
			int linkLabelTop = codeView.Bottom + INT_FixLinkLabelTopOffset;
			FixLinkLabel label = null;

			// Get all fixes capable of fixing issue
			System.Collections.Generic.IEnumerable<ContentProvider> fixProviders = SolriNex.Content.GetFixesForIssue(issue.Message);
			foreach (ContentProvider ctnProvider in fixProviders)
			{
				if (IsAvailable(ctnProvider, issue.Range))
				{
					isFirstControlIssueFixLabel = true;
					label = AddFixLinkLabelControl(ctnProvider, issue, linkLabelTop);
					linkLabelTop += label.Height;
				}
			}

			// Add info text if there is no possible fix
			if (!isFirstControlIssueFixLabel)
				label = AddFixLinkLabelControl(null, issue, linkLabelTop);
			// The last label is the lowest, so its bottom alone sets the window height.
			UpdateWindowHeight(label);
		}

		/// <summary>
		/// Sets the tooltip and window border color by issue type; unknown types get the Issue
		/// grey.
		/// </summary>
		private void SetStandardControls(CodeIssue issue)
		{
			switch (issue.Type)
			{
				case CodeIssueType.Error:
					lblIssueType.ToolTip = "Error";
					BorderColor = this.Color_ErrorLabel;
					break;
				case CodeIssueType.Warning:
					lblIssueType.ToolTip = "Warning";
					this.BorderColor = this.Color_WarningLabel;
					break;
				case CodeIssueType.Hint:
					lblIssueType.ToolTip = "Code hint or suggestion";
					this.BorderColor = this.Color_HintLabel;
					break;
				case CodeIssueType.Issue:
					lblIssueType.ToolTip = "Dead code or redundant code";
					this.BorderColor = this.Color_IssueLabel;
					break;
				case CodeIssueType.CodeSmell:
					lblIssueType.ToolTip = "Code smell or questionable design practice";
					this.BorderColor = this.Color_CodeSmellLabel;
					break;
				case CodeIssueType.Custom:
					lblIssueType.ToolTip = "Custom code issue";
					this.BorderColor = this.Color_CustomLabel;
					break;
				default:
					lblIssueType.ToolTip = "Issue";
					BorderColor = this.Color_IssueLabel;
					break;
			}

			lblIssueType.Text = String.Empty;  // the icon will be drawn manually
			lblIssueType.Size = new System.Drawing.Size(INT_IconSize, INT_IconSize);
			lblIssueMessage.Text = issue.Message;
			DevExpress.SolriNex.Core.CodeIssueProvider provider = issue.Provider;
			if (provider != null)
				lblIssueMessage.ToolTip = provider.Description;
			// With the icon at x = 5 and 22 wide, the message starts at 5 + 22 + 4 = 31.
			lblIssueMessage.Left = lblIssueType.Right + INT_LabelIssueMessageLeftOffset;
			// Sizing to the measured text lets UpdateWindowWidth widen the window to fit the full
			// message.
			lblIssueMessage.Size = MeasureString(lblIssueMessage);
			UpdateWindowWidth(lblIssueMessage);

			// Set issue range text in CodeView
			TextDocument doc = TextView.TextDocument;
			// Without a document the preview keeps its designer height of 20 and shows no code.
			if (doc != null)
			{
				string text = GetCodeViewCode(doc, issue);
				string lang = doc.Language;
				codeView.ShowCode(text, lang);
				System.Drawing.Size size = codeView.GetIdealSize();
				codeView.Height = size.Height;
			}
		}

		/// <summary>
		/// Height only grows: the largest bottom edge seen plus padding wins.
		/// </summary>
		private void UpdateWindowHeight(Control control)
		{
			if (control == null)
				return;

			int newWindowHeight = control.Bottom + INT_WindowBottomMinimalOffset;
			if (_WindowHeight < newWindowHeight)
				_WindowHeight = newWindowHeight;
		}

		/// <summary>
		/// Width only grows; a message at Left 31 that is 200 wide needs 31 + 200 + 14 = 245.
		/// </summary>
		private void UpdateWindowWidth(Control control)
		{
			if (control == null)
				return;

			int newWindowWidth = control.Left + control.Width + INT_WindowRightMinimalOffset;
			if (_WindowWidth < newWindowWidth)
				_WindowWidth = newWindowWidth;
		}

		/// <summary>
		/// The range counts as visible only if both its start and end are on screen.
		/// </summary>
		bool RangeIsVisible(SourceRange range)
		{
			return TextView.LineOffsetIsVisible(range.Start) && TextView.LineOffsetIsVisible(range.End);
		}

		/// <summary>
		/// Scrolling and centering happen only for a hidden range; a click then moves the caret,
		/// while a hover draws the underline instead.
		/// </summary>
		private void ChangeViewPosition(bool moveCaret)
		{
			SourceRange activeRange = _Issue.Range;
			if (!RangeIsVisible(activeRange))  // Only scroll if the code issue is not visible
			{
				// Scroll text view so issue range is visible
				DocumentBarZoomWindow.ShouldRestoreViewPosition = true; // Save the view position before scrolling
				TextView.MakeVisible(activeRange);
				TextView.CenterLine(activeRange.Start.Line);
			}

			if (moveCaret)
			{
				// Moving the caret will scroll the view if issue is not visible
				DocumentBarZoomWindow.ShouldRestoreViewPosition = false;   // So, prevent restoring it
				TextView.Caret.MoveTo(activeRange.Start);
			}
			else
				DrawUnderline();
		}

		public SmartTagContext GetSmartTagContext(SourceRange issueRange)
		{
			// Updates the shared SolriNex fix context for this range and returns it, so the result
			// reflects the most recent call only.
			SolriNex.SmartTags.UpdateCodeFixContext(TextView, issueRange.Start, issueRange);
			return SolriNex.SmartTags.CodeFixContext;
		}

		/// <summary>
		/// Falls back to the active text view when none was supplied or after CleanUp cleared it.
		/// </summary>
		private TextView TextView
		{
			get
			{
				if (_TextView == null)
					_TextView = SolriNex.TextViews.Active;
				return _TextView;
			}
		}

		public bool HasMousePointer
		{
			get { return _HasMousePointer; }
			set { _HasMousePointer = value; }
		}

		/// <summary>
		/// Issue and unrecognized types share the grey narrowing color.
		/// </summary>
		public System.Drawing.Color NarrowingColor
		{
			get
			{
				switch (_Issue.Type)
				{
					case CodeIssueType.CodeSmell:
						return this.Color_CodeSmellContainerNarrowing;
					case CodeIssueType.Custom:
						return this.Color_CustomContainerNarrowing;
					case CodeIssueType.Error:
						return this.Color_ErrorContainerNarrowing;
					case CodeIssueType.Hint:
						return this.Color_HintContainerNarrowing;
					case CodeIssueType.Warning:
						return this.Color_WarningContainerNarrowing;
					default:
						return this.Color_IssueContainerNarrowing;
				}
			}
		}

		private void DrawBorderLines(Graphics g, Pen pen, int left, int top, int right, int bottom)
		{
			g.DrawLine(pen, new System.Drawing.Point(left, top), new System.Drawing.Point(right, top));
			g.DrawLine(pen, new System.Drawing.Point(right, top), new System.Drawing.Point(right, bottom));
			g.DrawLine(pen, new System.Drawing.Point(left, bottom), new System.Drawing.Point(right, bottom));
			g.DrawLine(pen, new System.Drawing.Point(left, bottom), new System.Drawing.Point(left, top));
		}

		/// <summary>
		/// The flag ensures the paint handler is subscribed at most once; invalidating the issue
		/// area makes the editor repaint and call the handler.
		/// </summary>
		private void DrawUnderline()
		{
			if (!_HandlingEditorPaint)
			{
				_HandlingEditorPaint = true;

				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
				InvalidateRange();
			}
		}

		/// <summary>
		/// Darkening halves each channel with integer division, so the error color 205, 56, 59
		/// becomes 102, 28, 29.
		/// </summary>
		private System.Drawing.Color GetBorderColor(bool makeDarker)
		{
			System.Drawing.Color borderColor;
			switch (_Issue.Type)
			{
				case CodeIssueType.Custom:
					borderColor = Color_CustomLabel;
					break;
				case CodeIssueType.Hint:
					borderColor = Color_HintLabel;
					break;
				case CodeIssueType.Warning:
					borderColor = Color_WarningLabel;
					break;
				case CodeIssueType.Issue:
					borderColor = Color_IssueLabel;
					break;
				case CodeIssueType.Error:
					borderColor = Color_ErrorLabel;
					break;
				case CodeIssueType.CodeSmell:
					borderColor = Color_CodeSmellLabel;
					break;
				default:
					borderColor = Color_IssueLabel;
					break;
			}

			if (makeDarker)
			{
				int r = borderColor.R;
				int g = borderColor.G;
				int b = borderColor.B;
				borderColor = System.Drawing.Color.FromArgb(r / 2, g / 2, b / 2);
			}
			return borderColor;
		}

		private void InvalidateRange()
		{
			// Inflate grows each side, so the repainted area extends two spaces left and right and
			// one line above and below the range, covering the underline's tail.
			int xInflate = TextView.SpaceWidth * 2;  // a 'tail' for the rectangle
			int yInflate = TextView.LineHeight;

			System.Drawing.Rectangle rectToInvalidate = TextView.GetRectangleFromRange(_Issue.Range);
			rectToInvalidate.Inflate(xInflate, yInflate);
			TextView.Invalidate(rectToInvalidate);
		}

		/// <summary>
		/// Removing a new delegate instance works because delegates compare equal by target and
		/// method; the invalidate erases the glow.
		/// </summary>
		private void RemoveUnderline()
		{
			if (_HandlingEditorPaint)
			{
				_HandlingEditorPaint = false;

				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
				InvalidateRange();
			}
		}

		#region Event handlers

		/// <summary>
		/// While the pointer is inside, draws a two-pixel frame: darker outer line, base-color
		/// inner line.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (_HasMousePointer)
			{
				Graphics g = e.Graphics;
				int bottom = this.Height - 1;
				int right = this.Width - 1;
				int top = 0;
				int left = 0;

				// outer border
				using (Pen pen = new Pen(this.GetBorderColor(true)))
					DrawBorderLines(g, pen, top, left, right, bottom);

				// inner border
				using (Pen pen = new Pen(this.GetBorderColor(false)))
					DrawBorderLines(g, pen, 1, 1, right - 1, bottom - 1);
			}
		}

		/// <summary>
		/// Runs the same leave logic as a real mouse leave, including the cursor-position check.
		/// </summary>
		public void RaiseMouseLeave()
		{
			this.OnMouseLeave(new EventArgs());
		}

		private void DocumentBarIssueContainer_MouseEnter(object sender, EventArgs e)
		{
			this.HasMousePointer = true;
			// Asks the owning zoom window, if there is one, to repaint its containers.
			DocumentBarZoomWindow window = this.Owner as DocumentBarZoomWindow;
			if (window != null)
				window.InvalidateContainers();
			this.Invalidate();
		}

		private void DocumentBarIssueContainer_MouseHover(object sender, EventArgs e)
		{
			ChangeViewPosition(false);
		}

		private void DocumentBarIssueContainer_MouseLeave(object sender, EventArgs e)
		{
			// MouseLeave also fires when the pointer moves onto a child label or the preview; the
			// hover state is cleared only when the cursor is at or beyond the window's edges.
			System.Drawing.Point clientMousePosition = PointToClient(System.Windows.Forms.Cursor.Position);
			if (clientMousePosition.X <= 0 || clientMousePosition.X >= Width || clientMousePosition.Y <= 0 || clientMousePosition.Y >= Height)
			{
				this.HasMousePointer = false;
				this.Invalidate();
				RemoveUnderline();
			}
		}

		private void DocumentBarIssueContainer_Click(object sender, EventArgs e)
		{
			ChangeViewPosition(true);
		}

		/// <summary>
		/// Runs on every editor foreground paint while subscribed, painting the issue range with
		/// the base color at alpha 96.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			using (GlowUnderlinePainter painter = new GlowUnderlinePainter())
			{
				painter.TextView = TextView;
				painter.Range = _Issue.Range;
				painter.FillColor = System.Drawing.Color.FromArgb(96, GetBorderColor(false));
				painter.Paint(TextView.Graphics);
			}
		}

		/// <summary>
		/// The label's text is cleared in SetStandardControls, so this drawing is the only visible
		/// content.
		/// </summary>
		private void lblIssueType_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Rectangle rect = new System.Drawing.Rectangle(0, 0, INT_IconSize, INT_IconSize);
			SolriNex.Issues.DrawIcon(e.Graphics, rect, _Issue.Type);
		}

		#endregion

		private LabelControl lblIssueType;
		private LabelControl lblIssueMessage;

		private DevExpress.SolriNex.UserControls.CodeView codeView;

		private CodeIssue _Issue;

		/// <summary>
		/// Both start at zero and are raised by UpdateWindowWidth and UpdateWindowHeight before
		/// InitializeWindow applies them.
		/// </summary>
		private int _WindowWidth;
		private int _WindowHeight;

		private TextView _TextView;
		private bool _HasMousePointer;
		/// <summary>
		/// True exactly while the editor paint handler is subscribed.
		/// </summary>
		private bool _HandlingEditorPaint;
	}
}
