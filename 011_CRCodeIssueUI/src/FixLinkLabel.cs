/*
 * A link label for one fix of one code issue, placed inside a DocumentBarIssueContainer. Hovering
 * shows the fix preview through its ContentProvider, and leaving hides the preview. Clicking hides
 * the zoom window, removes the issue, runs the provider, scrolls the issue into view if needed and
 * then closes the zoom window. With no provider the label shows grey "(no fixes available)" text,
 * draws no underline and keeps the arrow cursor. Painting is fully custom.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;
using DevExpress.Refactor.Core;

namespace CR_CodeIssueUI
{
	internal class FixLinkLabel : LinkLabel
	{
		#region Members

		private const string STR_NoFixesAvailable = "(no fixes available)";
		private const string FontName = "Arial";
		private const float FontSize = 9.0f;

		private Color Color_LinkInactive = Color.FromArgb(131, 133, 235);
		private Color Color_LinkActive = Color.FromArgb(55, 55, 241);
		private Color Color_NoFixes = Color.FromArgb(136, 136, 132);

		private DocumentBarIssueContainer _ParentControl;
		private ContentProvider _FixProvider;
		private CodeIssue _Issue;
		/// <summary>
		/// Copied from the issue at construction, because _Issue is set to null once the fix is
		/// applied.
		/// </summary>
		private SourceRange _IssueRange;
		private bool _HasMousePointer = false;

		#endregion

		#region Constructors

		public FixLinkLabel(DocumentBarIssueContainer parent, ContentProvider fixProvider, CodeIssue issue)
		{
			this._Issue = issue;
			this._IssueRange = issue.Range;
			this._FixProvider = fixProvider;
			this._ParentControl = parent;

			AutoSize = true;
			// AutoSize sizes the label from this font, while OnPaint draws with FontName at
			// FontSize.
			Font = new Font(FontName, 9.2f);

			if (fixProvider == null)
				CreateNoFixesLink();
			else
				CreateFixLink(fixProvider);

			SetLinkColor();
		}

		#endregion

		/// <summary>
		/// Sets the restore flag to false first, so that closing the zoom window does not move the
		/// view back. The issue is removed before the provider runs. The view is then adjusted
		/// using the saved range.
		/// </summary>
		private void ApplyFix()
		{
			// Don't restore the ViewPosition after applying a Fix.
			DocumentBarZoomWindow.ShouldRestoreViewPosition = false;
			// Check a CodeIssue and a Provider.
			if (_FixProvider != null)
			{
				// Select the sub-menu item for the provider.
				this.SetSubMenuItem(_FixProvider);
				// Remove the CodeIssue.
				SolriNex.Issues.RemoveCodeIssue(this._Issue);
				this._Issue = null;
				// Execute the provider.
				_FixProvider.Execute(SmartTagContext);
			}
			ChangeViewPosition();
		}
		private void CreateFixLink(ContentProvider fixProvider)
		{
			this.Text = fixProvider.DisplayName;
		}
		private void CreateNoFixesLink()
		{
			this.Text = STR_NoFixesAvailable;
		}
		private void HidePreview()
		{
			// Check that the provider is valid.
			if (_FixProvider != null)
				_FixProvider.HideContentPreview(Rectangle.Empty, SmartTagContext);
		}
		private void SetLinkColor()
		{
			if (_FixProvider == null)
				LinkColor = Color_NoFixes;
			else if (_HasMousePointer)
				LinkColor = Color_LinkActive;
			else
				LinkColor = Color_LinkInactive;
		}
		/// <summary>
		/// Passes the document text under the issue range to the provider as its selected sub-menu
		/// item. Nothing is set when there is no active document or the text is empty.
		/// </summary>
		private void SetSubMenuItem(ContentProvider provider)
		{
			if (provider == null)
				return;

			// Get TextDocument.
			TextDocument doc = SolriNex.Documents.ActiveTextDocument;

			if (doc != null)
			{
				// Retrieve text from document.
				string issueText = doc.GetText(this._IssueRange);
				// Check a string.
				if (!string.IsNullOrEmpty(issueText))
					provider.SetSelectedSubMenuItem(new SubMenuItem(issueText, issueText));
			}
		}
		private void ShowPreview()
		{
			// See if the provider is valid.
			if (_FixProvider != null)
			{
				// Select the sub-menu item for the provider.
				this.SetSubMenuItem(_FixProvider);
				// Apply the changes to show preview.
				_FixProvider.ShowContentPreview(Rectangle.Empty, SmartTagContext);
			}
		}
		/// <summary>
		/// Scrolls only when either end of the issue range is off screen, then centres the view on
		/// the range's first line.
		/// </summary>
		private void ChangeViewPosition()
		{
			TextView textView = null;

			// See if the SmartTagContext is valid.
			if (SmartTagContext != null)
				// Get a text view.
				textView = SmartTagContext.TextView;
			// Check that a text view is valid.
			if (textView == null)
				return;

			// Get the range where the issue is located.
			SourceRange issueRange = this._IssueRange;

			if (!textView.LineOffsetIsVisible(issueRange.Start) ||
				!textView.LineOffsetIsVisible(issueRange.End))
			{
				textView.MakeVisible(issueRange);
				textView.CenterLine(issueRange.Start.Line);
			}
		}
		/// <summary>
		/// Asked from the parent container on every access, using the saved issue range.
		/// </summary>
		private SmartTagContext SmartTagContext
		{
			get
			{
				return this._ParentControl.GetSmartTagContext(this._IssueRange);
			}
		}

		#region Overriden

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Same colour choice as SetLinkColor. Both underlines are drawn just below the
			// measured text height, and a second line two pixels lower marks hover.
			Color foreColor = (_FixProvider == null) ? Color_NoFixes : ((_HasMousePointer) ? Color_LinkActive : Color_LinkInactive);

			using (Brush brush = new SolidBrush(this.BackColor))
			{
				g.FillRectangle(brush, e.ClipRectangle);
			}
			using (Brush brush = new SolidBrush(foreColor))
			{
				using (Font textFont = new Font(FontName, FontSize))
				{
					g.DrawString(this.Text, textFont, brush, this.ClientRectangle);

					if (_FixProvider != null)
					{
						using (Pen pen = new Pen(foreColor))
						{
							SizeF textSizeF = g.MeasureString(this.Text, textFont);
							Point p0 = new Point(2, (int)textSizeF.Height - 1);
							Point p1 = new Point((int)textSizeF.Width - 3, (int)textSizeF.Height - 1);

							g.DrawLine(pen, p0, p1);

							if (_HasMousePointer)
							{
								p0.Y += 2;
								p1.Y += 2;
								g.DrawLine(pen, p0, p1);
							}
						}
					}
				}
			}
		}
		protected override void WndProc(ref Message msg)
		{
			// A label without a fix answers the set-cursor message with the arrow cursor. Other
			// messages are dropped once the control is disposing.
			if (msg.Msg == (int)WindowMessage.SetCursor && _FixProvider == null)
				NativeMethods.SetCursor(Cursors.Arrow.Handle);
			else if (!IsDisposed && !Disposing)
				base.WndProc(ref msg);
		}
		protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
		{
			// Hides the window before the fix runs, then applies the fix, removes the preview and
			// lets HideWindow do the full cleanup.
			base.OnLinkClicked(e);
			DocumentBarZoomWindow.MakeInvisible();
			ApplyFix();
			HidePreview();
			DocumentBarZoomWindow.HideWindow(CloseHintMode.ForceClosing);
		}
		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
			ShowPreview();
		}
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			_HasMousePointer = true;
			Invalidate();
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			_HasMousePointer = false;
			Invalidate();
			HidePreview();
		}
		#endregion
	}
}
