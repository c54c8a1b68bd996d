/*
 * Provides a bordered hint window with a fixed caption label above an area that a
 * SolutionProcessHint paints. SetHint must supply the hint before Show(view), because CalcSize
 * reads its ContentSize. Show sizes the form, anchors its bottom-right corner to the text view and
 * displays it. Painting passes the graphics and the computed content rectangle to the hint when it
 * has a paint handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Core
{
    internal class FrmSolutionProcessHint : HintWindowBase
    {
        private SolutionProcessHint _Hint;
        private Rectangle _ContentBounds;
        private IContainer components;
        private Label lblCaption;

        public FrmSolutionProcessHint()
        {
            InitializeComponent();
        }
        private void CalcLocation(TextView view)
        {
            CalcLocation(Point.Empty, view);
        }
        /// <summary>
        /// An empty start point falls back to the given view or the active one, so an explicit
        /// (0,0) is treated as no point. Example: view bounds with right 1000 and bottom 700 and a
        /// 232x167 window give Left 768 and Top 533.
        /// </summary>
        private void CalcLocation(Point startPoint, TextView view)
        {
            if (startPoint.IsEmpty)
            {
                if (view == null)
                    view = SolriNex.Documents.ActiveTextView;
                if (view == null)
                    throw new NullReferenceException("Textview and startpoint can't be null.");
                startPoint = new Point();
                startPoint.Y = view.ScreenBounds.Bottom - this.Height;
                startPoint.X = view.ScreenBounds.Right - this.Width;
            }
            this.Top = startPoint.Y;
            this.Left = startPoint.X;
        }
        /// <summary>
        /// The width is the wider of caption and content, and the height stacks them. Example:
        /// caption 93x23 and content 200x100 give 200x123. The content rectangle starts at x=1 just
        /// below the caption.
        /// </summary>
        private void CalcSize()
        {
            Size contentSize = _Hint.ContentSize;
            this.Width = Math.Max(lblCaption.Width, contentSize.Width);
            this.Height = lblCaption.Height + contentSize.Height;

            _ContentBounds = new Rectangle(1, lblCaption.Bottom, contentSize.Width, contentSize.Height);
        }
        internal void SetHint(SolutionProcessHint hint)
        {
            this._Hint = hint;
        }
        public void Show(DevExpress.SolriNex.Core.TextView view)
        {
            // Sizing comes first because CalcLocation positions the window from the new Width and
            // Height.
            CalcSize();
            CalcLocation(view);
            Show();
        }
        internal SolutionProcessHint Hint
        {
            get { return _Hint; }
        }

        private void FrmSolutionProcessHint_Paint(object sender, PaintEventArgs e)
        {
            // Painting is skipped when no hint is set or it has no paint handler.
            if (_Hint == null || !_Hint.HasPaintContentHandler)
                return;
            _Hint.Paint(new SolutionHintPaintArgs(e.Graphics, _ContentBounds));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblCaption = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSize = true;
            this.lblCaption.Font = new System.Drawing.Font("Arial Black", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblCaption.ForeColor = System.Drawing.Color.FromArgb(208, 153, 104);
            this.lblCaption.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lblCaption.Location = new System.Drawing.Point(1, 1);
            this.lblCaption.Margin = new System.Windows.Forms.Padding(0);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(93, 23);
            this.lblCaption.TabIndex = 9;
            this.lblCaption.Text = "Summary";
            // 
            // FrmSolutionProcessHint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderColor = System.Drawing.Color.FromArgb(205, 205, 175);
            this.ClientSize = new System.Drawing.Size(232, 167);
            this.Controls.Add(this.lblCaption);
            this.HasBorder = true;
            this.Name = "FrmSolutionProcessHint";
            this.Text = "SolutionProcessHint";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrmSolutionProcessHint_Paint);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
