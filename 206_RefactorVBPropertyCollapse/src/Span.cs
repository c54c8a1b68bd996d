using DevExpress.SolriNex.Shell;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Refactor_VBPropertyCollapse
{
	/// <summary>
	/// A hidden region's span (zero-based lines and columns) and the source range it covers (one-based).
	/// </summary>
	static class Span
	{
		/// <summary>The region's span; an empty one when the region has none (it was invalidated).</summary>
		public static TextSpan Get(IVsHiddenRegion region)
		{
			TextSpan[] spans = new TextSpan[1];
			if (region == null || HResult.Failed(region.GetSpan(spans)))
				return new TextSpan();
			return spans[0];
		}
		public static bool IsEmpty(TextSpan span)
		{
			return span.iStartLine == span.iEndLine && span.iStartIndex == span.iEndIndex;
		}
		public static SourceRange ToRange(TextSpan span)
		{
			return VsUtils.ToSourceRange(span);
		}
	}
}
