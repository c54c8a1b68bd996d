/*
 * A code view that, while DrawEllipses is on, blanks a small strip at its bottom-right corner
 * after each line's foreground is painted and draws a bold green "..." there.
 */
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser;

namespace CR_ClickIdentifer
{
    public class HintCodeView : CodeView
    {
        private const string Dots = "...";
        private const int RightCornerWidth = 20;
        private bool _DrawEllipses;

        protected override void PaintLineForeground(Graphics graphics, Rectangle lineRect, int lineIndex)
        {
            base.PaintLineForeground(graphics, lineRect, lineIndex);
            if (_DrawEllipses)
            {
                //To conceal overflowed text, fill in the free space at the right corner with background color:
                RectangleF rectRightCorner = new RectangleF(Width - RightCornerWidth, Height - LineHeight, RightCornerWidth, LineHeight);
                graphics.FillRectangle(TextPalette.DefaultBackBrush.GetOpaqueBrush(), rectRightCorner);

                using (Brush brush = new SolidBrush(Color.Green))
                {
                    using (Font font = new Font("Arial", 10, FontStyle.Bold))
                    {
                        // With integer division the dots sit a quarter line below the strip's top,
                        // e.g. a LineHeight of 16 gives an offset of 4.
                        graphics.DrawString(Dots, font, brush, rectRightCorner.X, rectRightCorner.Y + LineHeight / 4);
                    }
                }        
            }
        }

        public bool DrawEllipses
        {
            get { return _DrawEllipses; }
            set
            {
                // The setter does not repaint the view itself.
                _DrawEllipses = value;
            }
        } 
    }
}
