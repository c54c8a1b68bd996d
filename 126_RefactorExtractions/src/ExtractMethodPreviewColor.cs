/*
 * Fixed color pairs for each parameter kind, an underline color and a paler arrow color, plus the
 * alpha applied to underlines.
 */
namespace Refactor_Extractions {
	using System.Drawing;
	
	using DevExpress.SolriNex.Core;
	
	public class ExtractMethodPreviewColor {
		private ExtractMethodPreviewColor(){ }
		public static readonly Color ReferenceUnderline		= Color.FromArgb(111, 67, 255);
		public static readonly Color ReferenceArrow			= Color.FromArgb(143, 108, 254);
		public static readonly Color InputUnderline			= Color.FromArgb(067, 156, 255);
		public static readonly Color InputArrow				= Color.FromArgb(130, 191, 253);
		public static readonly Color ReturnUnderline			= Color.FromArgb(005, 255, 064);
		public static readonly Color ReturnArrow				= Color.FromArgb(116, 254, 152);
		public static readonly Color OutUnderline				= Color.FromArgb(255, 064, 064);
		public static readonly Color OutArrow					= Color.FromArgb(254, 114, 113);
		/// <summary>
		/// Alpha on the 0 to 255 scale, which ExtractMethodHintRow combines with a row's underline
		/// color.
		/// </summary>
		public static readonly int UnderlineOpacity			= 90;
	}
}
