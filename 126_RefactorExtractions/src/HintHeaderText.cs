/*
 * Draws the legend header: two captions in one bold font, one left-aligned and one right-aligned,
 * both vertically centered in the same rectangle. Its default size fits both captions side by side
 * with margins, and the legend may widen it to span both columns.
 */
namespace Refactor_Extractions {
	using System;
	using System.Drawing;
	
	using DevExpress.SolriNex.Core;
	
	public class HintHeaderText : HintObject {
		Color _HeaderTextColor		= Color.FromArgb(183, 179, 149);
		string _LeftText;
		string _RightText;
		int _Margin;
		int _VertMargin;
		public HintHeaderText(string leftText, string rightText) {
			_LeftText = leftText;
			_RightText = rightText;
			_Margin = 2;
			_VertMargin = 2;
		}
		Font GetFont(){
			return new Font("Arial", 13, FontStyle.Bold);
		}
		/// <summary>
		/// Width is both text widths plus three margins (left, between and right), and height is
		/// the taller text plus top and bottom margins, so captions 80 and 50 wide give 80 + 50 + 6
		/// = 136.
		/// </summary>
		public Size GetDefaultSize(Graphics g) {
			using(Font drawFont = GetFont()){
				SizeF leftSide = g.MeasureString(_LeftText, drawFont);
				SizeF rightSide = g.MeasureString(_RightText, drawFont);
				Size leftSideSize = Size.Round(leftSide);
				Size rightSideSize = Size.Round(rightSide);
				int totalHeight = Math.Max(rightSideSize.Height, leftSideSize.Height);
				int totalWidth = rightSideSize.Width + leftSideSize.Width;
				return new Size(totalWidth + 3 * _Margin, totalHeight + 2 * _VertMargin);
			}
		}
		#region HintRow Overrides
		public override void Render(Graphics g) {
			StringFormat textFormatLeft = new StringFormat();
			textFormatLeft.Alignment = StringAlignment.Near;
			textFormatLeft.LineAlignment	= StringAlignment.Center;
			StringFormat textFormatRight = new StringFormat();
			textFormatRight.Alignment = StringAlignment.Far;
			textFormatRight.LineAlignment	= StringAlignment.Center;
			Rectangle renderRect = new Rectangle(Bounds.Left + _Margin, Bounds.Top, Bounds.Width - 2 * _Margin, Bounds.Height);
			using(Font drawFont = GetFont()) {
				using(Brush b = new SolidBrush(_HeaderTextColor)) {
					g.DrawString(_LeftText, drawFont, b, renderRect, textFormatLeft);
					g.DrawString(_RightText, drawFont, b, renderRect, textFormatRight);
				}
			}
		}
		/// <summary>
		/// Height is always reset to the measured value, but a width that is already positive, such
		/// as the one the legend assigns, is kept.
		/// </summary>
		public override void Layout(Graphics g) {
			base.Layout(g);
			Size defaultSize	= GetDefaultSize(g);
			Height	= defaultSize.Height;
			if(Width <= 0) {
				Width		= defaultSize.Width;
			}
		}
		#endregion
	}
}
