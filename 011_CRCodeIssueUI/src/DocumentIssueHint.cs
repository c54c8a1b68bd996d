/*
 * Shows a pop-up hint for one code issue: a header with the issue type, message and icon, above a
 * code view holding the source text the issue covers. The constructor only captures data: type,
 * message, trimmed source text and display point. The controls are built later, in ShowHint, which
 * runs InitializeComponent, then InitializeCodeView, then sizes the form from the code view's
 * ideal size and places it. The header is drawn by its Paint handler, and HintCodeView adds a
 * trailing ellipsis when GetSize has to cut the code to fit.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.PlugInCore;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Code view that can overlay a green ellipsis in its bottom-right corner, marking that more
    /// lines exist than are shown.
    /// </summary>
    internal class HintCodeView : CodeView
    {
        private const string Dots = "...";
        private const int RightCornerWidth = 20;

        private bool _DrawEllipses;

        protected override void PaintLineForeground(Graphics graphics, Rectangle lineRect, int lineIndex)
        {
            // The ellipsis box is tied to the control's bottom-right corner, not to lineRect, so
            // each line paint redraws the same spot whatever lineIndex is.
            base.PaintLineForeground(graphics, lineRect, lineIndex);

            if (DrawEllipses)
            {
                RectangleF arrowsRect = new RectangleF(this.Width - RightCornerWidth, this.Height - LineHeight, RightCornerWidth, LineHeight);
                // The opaque fill hides any code text under the box before the dots are drawn.
                graphics.FillRectangle(TextPalette.DefaultBackBrush.GetOpaqueBrush(), arrowsRect);

                using (Brush arrowBrush = new SolidBrush(Color.Green))
                {
                    using (Font arroFont = new Font("Arial", 10, FontStyle.Bold))
                    {
                        // Offsetting by a quarter line roughly centers the dots vertically in the
                        // box.
                        graphics.DrawString(Dots, arroFont, arrowBrush, arrowsRect.X, arrowsRect.Y + LineHeight / 4);
                    }
                }
            }
        }

        public bool DrawEllipses
        {
            get { return _DrawEllipses; }
            set { _DrawEllipses = value; }
        }
    }

    public class DocumentIssueHint : MessageHintBase, ICodeIssueHint
    {
        private const int HintMaxWidth = 400;
        private const int HintMaxHeight = 200;

        private const int IconOffset = 5;
        private const int IconSize = 16;
        private const int HintXOffset = 25;

        #region Private variables

        private Color HintBorderColor = Color.FromArgb(205, 205, 175);
        private Color HintCaptionColor = Color.FromArgb(111, 107, 71);

        private CodeIssueType _IssueType;
        private string _IssueCode;
        private string _IssueMessage;

        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Panel pnlBody;
        private Point _DisplayPoint;
        private HintCodeView _CodeView;

        #endregion

        #region Constructor

        /// <summary>
        /// Any early return leaves _IssueCode null, so ShowHint later returns without building or
        /// showing anything.
        /// </summary>
        public DocumentIssueHint(Point point, BaseCodeIssue issue)
        {
            if (issue == null)
                return;

            _DisplayPoint = point;

            TextView textview = SolriNex.TextViews.Active;

            if (textview == null)
                return;

            TextDocument textDocument = textview.TextDocument;

            if (textDocument == null)
                return;

            // A CodeIssue is tried first, then a CodeSmell; any other issue kind leaves the type
            // at its default value and the message null.
            CodeIssue docIssue = issue as CodeIssue;

            if (docIssue != null)
            {
                _IssueType = docIssue.Type;
                _IssueMessage = docIssue.Message;
            }
            else
            {
                CodeSmell issueSmell = issue as CodeSmell;

                if (issueSmell != null)
                {
                    _IssueType = issueSmell.Type;
                    _IssueMessage = issueSmell.Message;
                }
            }

            // Uses the narrower highlight range of a CodeIssue when it is non-empty, otherwise the
            // issue's full range.
            SourceRange sr = (issue is CodeIssue && !((CodeIssue)issue).HighlightRange.IsEmpty)
                ? ((CodeIssue)issue).HighlightRange
                : issue.Range;

            _IssueCode = textDocument.GetText(sr);

            try
            {
                // Removes every run of two tabs and of four spaces anywhere in the text, not only
                // at line starts: a line with three leading tabs keeps one, and "a    b" becomes
                // "ab".
                _IssueCode = _IssueCode.Replace("\t\t", string.Empty);
                _IssueCode = _IssueCode.Replace("    ", string.Empty);
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region Service methods

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentIssueHint));
            pnlHeader = new Panel();
            pnlBody = new Panel();
            _CodeView = new HintCodeView();
            this.pnlBody.SuspendLayout();
            ((ISupportInitialize)(_CodeView)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.Dock = DockStyle.Top;
            this.pnlHeader.Location = new Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new Size(HintMaxWidth, 25);
            this.pnlHeader.TabIndex = 0;
            this.pnlHeader.Paint += new PaintEventHandler(this.pnlHeader_Paint);
            // 
            // pnlBody
            // 
            this.pnlBody.Controls.Add(this._CodeView);
            this.pnlBody.Dock = DockStyle.Fill;
            this.pnlBody.Location = new Point(0, 25);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new Size(HintMaxWidth, 171);
            this.pnlBody.TabIndex = 1;
            // 
            // _CodeView
            // 
            this._CodeView.BorderColor = Color.Empty;
            this._CodeView.Dock = DockStyle.Fill;
            this._CodeView.DrawEllipses = false;
            this._CodeView.EmphasisRange = DevExpress.SolriNex.StructuralParser.SourceRange.Empty;
            this._CodeView.LanguageID = null;
            this._CodeView.LeftPixel = 0;
            this._CodeView.Location = new Point(0, 0);
            this._CodeView.Name = "_CodeView";
            this._CodeView.ScrollBars = ScrollBars.Both;
            this._CodeView.Size = new Size(HintMaxWidth, 171);
            this._CodeView.TabIndex = 0;
            this._CodeView.TextChangeEffect = TextChangeEffect.None;
            this._CodeView.TopLine = 0;
            this._CodeView.TransitionTime = 900;
            // 
            // DocumentIssueHint
            // 
            this.ClientSize = new Size(HintMaxWidth, 196);
            this.Controls.Add(this.pnlBody);
            this.Controls.Add(this.pnlHeader);
            this.FadeInTime = 300;
            this.Font = new Font("Microsoft Sans Serif", 10F);
            this.HasShadow = true;
            this.Name = "DocumentIssueHint";
            this.ShadowSize = 3;
            this.pnlBody.ResumeLayout(false);
            ((ISupportInitialize)(this._CodeView)).EndInit();
            this.ResumeLayout(false);

        }
        
        /// <summary>
        /// Runs after InitializeComponent and overrides its code-view settings with no scroll bars
        /// and the hint border color. ShowCode must run before GetSize, which measures the loaded
        /// code.
        /// </summary>
        private void InitializeCodeView()
        {
            _CodeView.Parent = pnlBody;            
            _CodeView.Dock = DockStyle.Fill;
            _CodeView.ScrollBars = ScrollBars.None;
            _CodeView.BorderColor = HintBorderColor;

            _CodeView.ShowCode(_IssueCode, SolriNex.Language.Active);

            pnlBody.Controls.Add(_CodeView);
        }

        private void DrawBorder(Graphics g)
        {
            using (Pen border = new Pen(HintBorderColor))
            {
                // Subtracting one keeps the right and bottom lines inside the panel; a line at x =
                // Width would fall outside it.
                int width = pnlHeader.Width - 1;
                int height = pnlHeader.Height - 1;

                g.DrawLine(border, 0, 0, width, 0);
                g.DrawLine(border, width, 0, width, height);
                g.DrawLine(border, 0, height, width, height);
                g.DrawLine(border, 0, 0, 0, height);
            }
        }

        private void DrawCaption(PaintEventArgs e)
        {
            string caption = GetHintCaption();

            using (Brush captionBrush = new SolidBrush(HintCaptionColor))
            {
                StringFormat captionFormat = new StringFormat();
                captionFormat.Trimming = StringTrimming.None;
                captionFormat.Alignment = StringAlignment.Near;
                captionFormat.LineAlignment = StringAlignment.Center;

                int offset = GetCaptionXOffset();
                Rectangle captionBounds = pnlHeader.Bounds;
                captionBounds.X = offset;
                captionBounds.Width = captionBounds.Width - offset;

                e.Graphics.DrawString(caption, this.Font, captionBrush, captionBounds, captionFormat);
            }
        }

        /// <summary>
        /// Leaves 2 px before the caption, plus room for the icon when the issue type has one: 2 +
        /// 5 + 16 = 23 px.
        /// </summary>
        private int GetCaptionXOffset()
        {
            int xOffset = 2;

            if (!SolriNex.StrUtil.IsNullOrEmpty(HintingHelper.GetIconPath(_IssueType)))
                xOffset += IconOffset + IconSize;

            return xOffset;
        }

        private string GetHintCaption()
        {
            return _IssueType.ToString() + " - " + _IssueMessage;
        }
        
        /// <summary>
        /// Reads this.Size, so ShowHint sets Size first. Without a display point the hint's right
        /// edge lands 25 px left of the cursor; with one, 2 px left of that point. Both shift up by
        /// half the header height to center the header on the point's Y.
        /// </summary>
        private Point GetLocation()
        {
            Size hintSize = this.Size;
            Point pt = Cursor.Position;

            pt.Offset(-(hintSize.Width + HintXOffset), -pnlHeader.Height / 2);

            if (!_DisplayPoint.IsEmpty)
            {
                pt = _DisplayPoint;
                pt.Offset(-hintSize.Width - 2, -pnlHeader.Height / 2);
            }

            return pt;
        }

        /// <summary>
        /// Width is capped at 400 px and height at 200 px, with height then rounded down to whole
        /// lines: at 16 px per line, 200 / 16 = 12 lines, giving 192 px. Cutting the height turns
        /// on the ellipsis. The header height is added afterwards, and the width grows again if the
        /// caption needs it, even past the 400 px cap.
        /// </summary>
        private Size GetSize()
        {
            Size idealSize = _CodeView.GetIdealSize();

            int width = idealSize.Width;
            int height = idealSize.Height;

            if (width > HintMaxWidth)
                width = HintMaxWidth;

            if (height > HintMaxHeight)
            {
                height = HintMaxHeight;

                int lineHeight = _CodeView.LineHeight;

                int lines = height / lineHeight;

                height = lineHeight * lines;

                _CodeView.DrawEllipses = true;
            }

            height += pnlHeader.Height;

            using (Graphics g = this.CreateGraphics())
            {
                string caption = GetHintCaption();

                SizeF captionSize = g.MeasureString(caption, this.Font);

                // Adds 10 px of padding to the measured caption and its icon offset.
                int captionWidth = (int)captionSize.Width + GetCaptionXOffset() + 10;

                if (width < captionWidth)
                    width = captionWidth;
            }

            return new Size(width, height);
        }

        #endregion

        #region ICodeIssueHint Members

        /// <summary>
        /// The controls are created here rather than in the constructor, so an issue without text
        /// never builds them.
        /// </summary>
        public void ShowHint(TextView view)
        {
            if (string.IsNullOrEmpty(_IssueCode))
                return;

            InitializeComponent();

            InitializeCodeView();

            Size = GetSize();
            Location = GetLocation();

            Show();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Caption, border and icon are all redrawn on each header paint.
        /// </summary>
        private void pnlHeader_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            DrawCaption(e);

            DrawBorder(g);

            HintingHelper.DrawHeaderIcon(g, _IssueType, IconSize, IconOffset);
        }
        
        #endregion
        /// <summary>
        /// Explicit interface member that forwards to the form's own Close.
        /// </summary>
        void ICodeIssueHint.Close() {
            Close();
        }
    }
}
