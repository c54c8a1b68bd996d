using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.UserControls
{
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;

	/// <summary>
	/// Paints one line of code in a cell: the background with the emphasised span, and the text
	/// token by token, keywords in the editor's keyword colour, the emphasised columns (as the
	/// callback tells) in the bold font and the others in the grey of muted text.
	/// </summary>
	public sealed class SyntaxPainter
	{
		static StringFormat _TabbedFormat;

		SyntaxPainter()
		{
		}

		/// <summary>
		/// Measures and draws trailing spaces, with a tab stop every 32 pixels.
		/// </summary>
		public static StringFormat TabbedFormat
		{
			get
			{
				if (_TabbedFormat == null)
				{
					_TabbedFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
					_TabbedFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
					_TabbedFormat.SetTabStops(0, new float[] { 32 });
				}
				return _TabbedFormat;
			}
		}

		public static float GetTextWidth(Graphics graphics, string text, Font font, StringFormat format)
		{
			return graphics.MeasureString(text, font, Int32.MaxValue, format).Width;
		}

		/// <summary>
		/// Fills the cell, then the span from startX to endX (pixels from the cell's left, less
		/// leftPixel) with the emphasis brush unless the line is shown in low contrast.
		/// </summary>
		public static void PaintLineBackground(Graphics graphics, Rectangle bounds, int leftPixel, LineEmphasis emphasis, int startX, int endX, Brush backBrush, Brush emphasisBrush)
		{
			graphics.FillRectangle(backBrush, bounds);
			if (emphasis != LineEmphasis.LowContrast && endX > startX)
				graphics.FillRectangle(emphasisBrush, bounds.X + startX - leftPixel, bounds.Y, endX - startX, bounds.Height);
		}

		/// <summary>
		/// The pixels (from the text's left) where the emphasised columns, start + 1 to stop - 1
		/// (1-based), begin and end, the emphasised text measured in the bold font.
		/// </summary>
		public static void GetEmphasisCoordinates(Graphics graphics, TokenCollection tokens, string text, string languageID, int start, int stop, Font font, Font boldFont, StringFormat format, int spaceWidth, out int startX, out int endX)
		{
			start = Math.Max(0, Math.Min(start, text.Length));
			int end = Math.Max(start, Math.Min(stop - 1, text.Length));
			startX = (int)Math.Ceiling(GetTextWidth(graphics, text.Substring(0, start), font, format));
			endX = startX + (int)Math.Ceiling(GetTextWidth(graphics, text.Substring(start, end - start), boldFont, format));
		}

		/// <summary>
		/// Draws the text from the cell's left (less leftPixel): the stretches between tokens plain,
		/// each token in its colour; lowContrast draws everything muted.
		/// </summary>
		public static void PaintForegroundTokens(Graphics graphics, Rectangle bounds, TokenCollection tokens, string text, string languageID, Font font, Font boldFont, int spaceWidth, bool lowContrast, int leftPixel, StringFormat format, EmphasisCallback getEmphasis)
		{
			LanguageExtensionBase extension = SolriNex.Language.GetLanguageExtension(languageID);
			float x = bounds.X - leftPixel;
			int position = 0;
			foreach (Token token in tokens)
			{
				int tokenStart = Math.Max(position, Math.Min(token.Column - 1, text.Length));
				int tokenEnd = Math.Max(tokenStart, Math.Min(token.EndColumn - 1, text.Length));
				x = PaintPart(graphics, text, position, tokenStart, false, x, bounds.Y, font, boldFont, lowContrast, format, getEmphasis);
				bool keyword = false;
				if (extension != null)
					extension.OnCheckKeyword(text.Substring(tokenStart, tokenEnd - tokenStart), ref keyword);
				x = PaintPart(graphics, text, tokenStart, tokenEnd, keyword, x, bounds.Y, font, boldFont, lowContrast, format, getEmphasis);
				position = tokenEnd;
			}
			PaintPart(graphics, text, position, text.Length, false, x, bounds.Y, font, boldFont, lowContrast, format, getEmphasis);
		}

		/// <summary>
		/// Draws the characters start to end, a run of one emphasis at a time; gives the x after them.
		/// </summary>
		static float PaintPart(Graphics graphics, string text, int start, int end, bool keyword, float x, float y, Font font, Font boldFont, bool lowContrast, StringFormat format, EmphasisCallback getEmphasis)
		{
			while (start < end)
			{
				CodeEmphasis emphasis = getEmphasis == null ? CodeEmphasis.Normal : getEmphasis(start + 1);
				int runEnd = start + 1;
				while (runEnd < end && (getEmphasis == null ? CodeEmphasis.Normal : getEmphasis(runEnd + 1)) == emphasis)
					runEnd++;
				string part = text.Substring(start, runEnd - start);
				bool muted = lowContrast || emphasis == CodeEmphasis.Muted;
				Font partFont = emphasis == CodeEmphasis.Normal && !lowContrast ? boldFont : font;
				Color color = muted ? SystemColors.GrayText : keyword ? SolriNex.VSSettings.Keyword.ForegroundColor : SolriNex.VSSettings.PlainText.ForegroundColor;
				using (Brush brush = new SolidBrush(color))
					graphics.DrawString(part, partFont, brush, x, y, format);
				x += GetTextWidth(graphics, part, partFont, format);
				start = runEnd;
			}
			return x;
		}
	}
}
