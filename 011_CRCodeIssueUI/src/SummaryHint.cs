/*
 * Shows a document status hint: one line naming the worst issue kind found in the document and,
 * when solution-wide analysis is enabled, a status caption with a progress bar. Every instance
 * draws into one shared, lazily created SolutionProcessHint by attaching its PaintContent handler
 * in ShowHint and detaching it in Close. Progress reaches painting through the static
 * _ProcessPercent, which UpdateProgress sets and the next paint copies into the bar. The message
 * is fixed at construction, while the wide-analysis flag is read at each ShowHint before the hint
 * is sized.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace CR_CodeIssueUI
{
    public class SummaryHint : ICodeIssueHint
    {
        private const string STR_ProcessMessageText = "Solution check status";
        private const int INT_ProgressBarHeight = 20;
        private const int INT_Border = 4;
        private const int INT_LeftOffset = 14;
        private const int INT_IssueMessageOffset = 6;
        private const int INT_ProcessBarVertOffset = 0;

        /// <summary>
        /// Shared by all instances; keeps the last reported percent even while the hint is hidden.
        /// </summary>
        private static int _ProcessPercent = 0;

        private string _IssueMessage;
       
        #region Format
        private Font _IssueMessageFont = new Font("Arial", 10);  
        private Font _ProcessMessageFont = new Font("Arial", 8, FontStyle.Regular);
        #endregion

        #region Brushes
        private Brush _TextBrush = new SolidBrush(Color.Black);
        private Brush _ProcessMessageBrush = new SolidBrush(SolriNex.Hints.Settings.BehaviorTextColor);
        #endregion

        private HintProgressBar _ProgressBar;
        private bool _WideAnalysisIsActive;

        StringFormat _Format;

        #region Static Hint

        private static SolutionProcessHint _Hint;

        private static SolutionProcessHint Hint
        {
            get
            {
                if (_Hint == null)
                    _Hint = new SolutionProcessHint();

                return _Hint;
            }
        }

        #endregion

        public SummaryHint(TextDocument textDocument)
        {
            // A maximum of 100 matches the percent values copied into Value during paint.
            _ProgressBar = new HintProgressBar(100, INT_ProgressBarHeight);
            _ProgressBar.BorderColor = Color.Blue;
            _ProgressBar.FillColor = Color.CornflowerBlue;
            _ProgressBar.DrawPercents = true;
            _ProgressBar.DrawRateCaption = false;
            _ProgressBar.MaxValue = 100;

            _Format = new StringFormat();
            _Format.Alignment = StringAlignment.Near;
            _Format.LineAlignment = StringAlignment.Near;
            _Format.Trimming = StringTrimming.None;

            DefineIssueMessage(textDocument);
        }

        #region Service methods 

        /// <summary>
        /// Measures on a throwaway 10x10 bitmap so sizing works without a visible control, and uses
        /// the same _Format as DrawText so measured and drawn sizes agree.
        /// </summary>
        private Size GetTextSize(string text, Font font)
        {
            Image img = new Bitmap(10, 10);

            using (Graphics g = Graphics.FromImage(img))
            {
                return g.MeasureString(text, font, new Point(1, 1), _Format).ToSize();
            }
        }

        private Size GetIssueMessageSize()
        {
            return GetTextSize(_IssueMessage, _IssueMessageFont);
        }

        private Size GetProcessMessageSize()
        {
            return GetTextSize(STR_ProcessMessageText, _ProcessMessageFont);
        }

        /// <summary>
        /// Example with an issue message measuring 200x16 and a status caption measuring 130x13:
        /// with wide analysis, width is max(130, 200) + 8 + 14 = 222 and height is 16 + 12 + 13 +
        /// 20 + 4 = 65; without it only the message counts, giving 222 by 16 + 6 + 4 = 26.
        /// </summary>
        private Size GetOptimalHintSize()
        {
            Size issueMessageSize = GetIssueMessageSize();
            Size processMessageSize = GetProcessMessageSize();

            int width = Math.Max(processMessageSize.Width, issueMessageSize.Width) + 8 + INT_LeftOffset;
            int height = issueMessageSize.Height + 2 * INT_IssueMessageOffset + processMessageSize.Height + INT_ProgressBarHeight + INT_Border;

            if (!_WideAnalysisIsActive)
            {
                width = issueMessageSize.Width + 8 + INT_LeftOffset;
                height = issueMessageSize.Height + INT_IssueMessageOffset + INT_Border;
            }

            return new Size(width, height);
        }

        private void DefineIssueMessage(TextDocument textDocument)
        {
            // This default survives only when no document is given.
            _IssueMessage = "No Message.";

            if (textDocument == null)
                return;

            // Until the document has been checked, no worst issue is looked up and the hint reads
            // Checking....
            if (!ErrorHighlightingPlugIn.HasIssuesChecked(textDocument))
            {
                _IssueMessage = "Checking...";
                return;
            }

            CodeIssueType worst = SolriNex.Issues.GetWorst(textDocument, CodeIssueType.CodeSmell);

            // Any result other than Error, Warning or Info, including the code smell kind, reads
            // as no issues.
            switch (worst)
            {
                case CodeIssueType.Error:
                    _IssueMessage = "This document contains errors";
                    return;
                case CodeIssueType.Warning:
                    _IssueMessage = "This document contains warnings";
                    return;
                case CodeIssueType.Info:
                    _IssueMessage = "This document contains hints";
                    return;
                default:
                    _IssueMessage = "No issues found in this document";
                    return;
            }
        }

        private void SubscribeHintEvents(SolutionProcessHint hint)
        {
            if (hint == null)
                return;

            hint.PaintContent += new EventHandler<SolutionHintPaintArgs>(hint_PaintContent);
        }

        private void UnsubscribeHintEvents(SolutionProcessHint hint)
        {
            if (hint == null)
                return;

            // Removing a newly created delegate works because delegates compare equal by target
            // and method. Without this, the shared hint would keep calling this instance's painter
            // after Close.
            hint.PaintContent -= new EventHandler<SolutionHintPaintArgs>(hint_PaintContent);
        }

        #endregion
        
        /// <summary>
        /// The percent is stored first so that a hidden hint shows the current value when it is
        /// next painted; only a visible hint is repainted now.
        /// </summary>
        public static void UpdateProgress(UpdateProgressInfo info)
        {
            if (info == null)
                return;

            _ProcessPercent = info.Percent;

            if (!Hint.IsVisible)
                return;

            Hint.RefreshForm();
        }

        #region ICodeIssueHint Members

        public void ShowHint(TextView view)
        {
            SubscribeHintEvents(Hint);

            // Read before sizing, since both GetOptimalHintSize and painting branch on it.
            _WideAnalysisIsActive = CodeSmellEnginePlugIn.Options.SolutionWide;

            Hint.ContentSize = GetOptimalHintSize();

            Hint.Show(view);
        }

        public void Close()
        {
            UnsubscribeHintEvents(Hint);

            Hint.Hide();
        }

        #endregion

        #region Drawing methods

        /// <summary>
        /// Draws the text, then moves y down by its rounded measured height so the next item starts
        /// below it.
        /// </summary>
        private void DrawText(Graphics gr, int x, ref int y, Font font, string text, Brush brush)
        {
            gr.DrawString(text, font, brush, x, y, _Format);

            SizeF textSize = gr.MeasureString(text, font, new Point(x, y), _Format);

            y += (int)Math.Round(textSize.Height);
        }

        #endregion

        #region Event handlers

        private void hint_PaintContent(object sender, SolutionHintPaintArgs e)
        {
            Graphics gr = e.Graphics;
            
            // y walks down the content: message, gap, caption, then bar.
            int y = e.Bounds.Y + INT_IssueMessageOffset;

            DrawText(gr, e.Bounds.X + INT_Border + INT_LeftOffset, ref y, _IssueMessageFont, _IssueMessage, _TextBrush);

            y += INT_IssueMessageOffset;

            if (_WideAnalysisIsActive)
            {
                DrawText(gr, e.Bounds.X + INT_Border + INT_LeftOffset, ref y, _ProcessMessageFont, STR_ProcessMessageText, _ProcessMessageBrush);

                // Pulls the bar 2 px up, closer to the caption.
                y -= 2;

                // Unlike the text, the bar starts at the left offset without the border, and its
                // width makes its right end stop 4 px short of the bounds' right edge.
                Rectangle progressBarRect = new Rectangle(e.Bounds.X + INT_LeftOffset, y,
                    e.Bounds.Width - INT_Border - INT_LeftOffset, INT_ProgressBarHeight);

                _ProgressBar.Value = _ProcessPercent;
                _ProgressBar.Draw(e.Graphics, progressBarRect);
            }
            
        }

        #endregion

    }
}
