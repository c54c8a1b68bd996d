using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DevExpress.SolriNex.PlugInCore {
    /// <summary>
    /// Draws the frame that selectors put around text, and the arrows that show where the framed
    /// text can move: up and down from a line, left and right within one. The arrows stand
    /// ArrowHStep pixels off the frame.
    /// </summary>
    public static class TextHighlighter {
        public const int ArrowHStep = 2;
        public const int ArrowHeight = 6;
        public const int ArrowLineLength = 12;
        public const int ArrowLength = 8;

        /// <summary>
        /// The frame from left (its top left corner) to right (its bottom right); a frame over
        /// several lines (isCorrectRect off) takes in both points whatever their order.
        /// </summary>
        static Rectangle GetBox(bool isCorrectRect, Point left, Point right) {
            if (isCorrectRect)
                return Rectangle.FromLTRB(left.X, left.Y, right.X, right.Y);
            return Rectangle.FromLTRB(Math.Min(left.X, right.X), Math.Min(left.Y, right.Y), Math.Max(left.X, right.X), Math.Max(left.Y, right.Y));
        }

        public static void DrawSelectionBox(Graphics gr, Color borderColor, Color fillColor, bool isCorrectRect, bool useGradient, Point left, Point right) {
            Rectangle box = GetBox(isCorrectRect, left, right);
            if (box.Width <= 0 || box.Height <= 0)
                return;
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            if (fillColor.A > 0) {
                Brush brush = useGradient
                    ? (Brush)new LinearGradientBrush(box, fillColor, Color.FromArgb(0, fillColor), LinearGradientMode.Vertical)
                    : new SolidBrush(fillColor);
                using (brush)
                    gr.FillRectangle(brush, box);
            }
            using (Pen pen = new Pen(borderColor))
                gr.DrawRectangle(pen, box);
        }

        /// <summary>
        /// Arrows for where the selected item can go from pos: up and down from the middle, down
        /// from the first place, up from the last; left and right for the horizontal positions.
        /// </summary>
        public static void DrawArrows(Graphics gr, SelectorPosition pos, SelectorArrowType arrowType, Color color, bool isCorrectRect, Point left, Point right) {
            Rectangle box = GetBox(isCorrectRect, left, right);
            bool up = pos == SelectorPosition.Middle || pos == SelectorPosition.Last || pos == SelectorPosition.Up;
            bool down = pos == SelectorPosition.Middle || pos == SelectorPosition.First || pos == SelectorPosition.Down;
            bool toLeft = pos == SelectorPosition.Left || pos == SelectorPosition.MovableStateLeft;
            bool toRight = pos == SelectorPosition.Right || pos == SelectorPosition.MovableStateRight;
            int centerX = box.Left + box.Width / 2;
            int centerY = box.Top + box.Height / 2;
            int half = ArrowLineLength / 2;
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            using (Brush brush = new SolidBrush(color)) {
                if (up)
                    FillArrow(gr, brush, new Point(centerX, box.Top - ArrowHStep - ArrowHeight), new Point(centerX - half, box.Top - ArrowHStep), new Point(centerX + half, box.Top - ArrowHStep));
                if (down)
                    FillArrow(gr, brush, new Point(centerX, box.Bottom + ArrowHStep + ArrowHeight), new Point(centerX - half, box.Bottom + ArrowHStep), new Point(centerX + half, box.Bottom + ArrowHStep));
                if (toLeft)
                    FillArrow(gr, brush, new Point(box.Left - ArrowHStep - ArrowLength, centerY), new Point(box.Left - ArrowHStep, centerY - half), new Point(box.Left - ArrowHStep, centerY + half));
                if (toRight)
                    FillArrow(gr, brush, new Point(box.Right + ArrowHStep + ArrowLength, centerY), new Point(box.Right + ArrowHStep, centerY - half), new Point(box.Right + ArrowHStep, centerY + half));
            }
        }

        /// <summary>
        /// The frame of a linked range in the view: its border, with corners cut by roundness
        /// pixels, offsetY pixels lower (a font that draws its text lower). The range without
        /// the caret is also filled (fillColor).
        /// </summary>
        public static void PaintFocused(DevExpress.SolriNex.Core.TextView view, DevExpress.SolriNex.StructuralParser.SourceRange range, Color borderColor, int roundness, int offsetY) {
            PaintFrame(view, range, borderColor, Color.Empty, roundness, offsetY);
        }

        public static void PaintUnfocused(DevExpress.SolriNex.Core.TextView view, DevExpress.SolriNex.StructuralParser.SourceRange range, Color borderColor, Color fillColor, int roundness, int offsetY) {
            PaintFrame(view, range, borderColor, fillColor, roundness, offsetY);
        }

        static void PaintFrame(DevExpress.SolriNex.Core.TextView view, DevExpress.SolriNex.StructuralParser.SourceRange range, Color borderColor, Color fillColor, int roundness, int offsetY) {
            Graphics gr = view.Graphics;
            if (gr == null)
                return;
            Rectangle box = view.GetRectangleFromRange(range);
            box.Offset(-1, -offsetY);
            box.Width += 1;
            box.Height -= 1;
            if (box.Width <= 0 || box.Height <= 0)
                return;
            if (fillColor.A > 0)
                using (Brush brush = new SolidBrush(fillColor))
                    gr.FillRectangle(brush, box.X + 1, box.Y + 1, box.Width - 1, box.Height - 1);
            int r = Math.Min(roundness, Math.Min(box.Width, box.Height) / 2);
            Point[] frame = new Point[] {
                new Point(box.Left + r, box.Top), new Point(box.Right - r, box.Top), new Point(box.Right, box.Top + r),
                new Point(box.Right, box.Bottom - r), new Point(box.Right - r, box.Bottom), new Point(box.Left + r, box.Bottom),
                new Point(box.Left, box.Bottom - r), new Point(box.Left, box.Top + r) };
            using (Pen pen = new Pen(borderColor))
                gr.DrawPolygon(pen, frame);
        }

        static void FillArrow(Graphics gr, Brush brush, Point tip, Point baseStart, Point baseEnd) {
            gr.FillPolygon(brush, new Point[] { tip, baseStart, baseEnd });
        }
    }
}
