using System.Drawing;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// How code previews show the code they emphasize, as the code previews options page sets it:
	/// highlighted (in the colors given, Color.Empty for the editor's own) or by lowering the
	/// contrast of the rest (by the blend percents).
	/// </summary>
	public static class CodeEmphasisSettings
	{
		public const EmphasisStyle DefaultEmphasisStyle = EmphasisStyle.Highlight;
		public const byte DefaultLowContrastBlendPercent = 50;
		public const byte DefaultEvenLowerContrastBlendPercent = 25;
		public static readonly Color DefaultBackgroundHighlightColor = Color.Empty;
		public static readonly Color DefaultForegroundHighlightColor = Color.Empty;
		public static readonly Color DefaultBorderHighlightColor = Color.Empty;

		public static EmphasisStyle Style { get; set; } = DefaultEmphasisStyle;
		public static byte LowContrastBlendPercent { get; set; } = DefaultLowContrastBlendPercent;
		public static byte EvenLowerContrastBlendPercent { get; set; } = DefaultEvenLowerContrastBlendPercent;
		public static Color BackgroundHighlightColor { get; set; } = DefaultBackgroundHighlightColor;
		public static Color ForegroundHighlightColor { get; set; } = DefaultForegroundHighlightColor;
		public static Color BorderHighlightColor { get; set; } = DefaultBorderHighlightColor;
		public static bool DrawShadows { get; set; } = true;
	}
}
