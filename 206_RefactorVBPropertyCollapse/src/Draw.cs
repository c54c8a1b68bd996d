using System.Drawing;
using DevExpress.SolriNex.Core;

namespace Refactor_VBPropertyCollapse
{
	/// <summary>
	/// Paints the summary tile of a folded pair: its words, one after the other in the editor's colours, and its
	/// outline.
	/// </summary>
	static class Draw
	{
		static readonly StringFormat Format = CreateFormat();

		static StringFormat CreateFormat()
		{
			StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
			format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			return format;
		}
		public static float GetTokenWidth(Graphics graphics, Font font, string text)
		{
			if (string.IsNullOrEmpty(text))
				return 0;
			return graphics.MeasureString(text, font, PointF.Empty, Format).Width;
		}
		/// <summary>Draws the text at nextOffset in the setting's colour (the selection's when selected), then moves
		/// nextOffset past it.</summary>
		public static void Token(EditorPaintEventArgs ea, VsSetting setting, string text, float offsetY, bool selected, ref float nextOffset)
		{
			Color color = selected ? ea.SelectedTextForegroundColor : setting.ForegroundColor;
			using (Font font = new Font(ea.Font, setting.IsBold ? FontStyle.Bold : FontStyle.Regular))
			using (Brush brush = new SolidBrush(color))
			{
				ea.Graphics.DrawString(text, font, brush, nextOffset, offsetY, Format);
				nextOffset += GetTokenWidth(ea.Graphics, font, text);
			}
		}
		public static void Keyword(EditorPaintEventArgs ea, string text, float offsetY, bool selected, ref float nextOffset)
		{
			Token(ea, VsSetting.Keyword, text, offsetY, selected, ref nextOffset);
		}
		public static void PlainText(EditorPaintEventArgs ea, string text, float offsetY, bool selected, ref float nextOffset)
		{
			Token(ea, VsSetting.PlainText, text, offsetY, selected, ref nextOffset);
		}
		public static void Space(EditorPaintEventArgs ea, float offsetY, bool selected, ref float nextOffset)
		{
			PlainText(ea, " ", offsetY, selected, ref nextOffset);
		}
		/// <summary>Paints over the line that the editor draws under a collapsed region, across the view.</summary>
		public static void HideHorizontalLine(TextView textView, Graphics graphics, Color backgroundColor, int lineHeight, int top, bool selected)
		{
			using (Pen pen = new Pen(backgroundColor))
				graphics.DrawLine(pen, 0, top + lineHeight, textView.Width, top + lineHeight);
		}
		/// <summary>Outlines the tile: from margin left of start to margin right of the text's end, over the lines from
		/// start to the last line's top.</summary>
		public static void Outline(EditorPaintEventArgs ea, Point start, float end, int lastLineTop, int margin)
		{
			using (Pen pen = new Pen(VsSetting.PlainText.ForegroundColor))
				ea.Graphics.DrawRectangle(pen, start.X - margin, start.Y, end - start.X + 2 * margin, lastLineTop - start.Y + ea.LineHeight - 1);
		}
	}
}
