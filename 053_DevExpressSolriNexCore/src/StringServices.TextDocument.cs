using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public sealed partial class StringServices
	{
		/// <summary>
		/// Whether text inserted at point of the document needs a line break before it.
		/// </summary>
		public bool IsStartLineTerminatorNeeded(TextDocument document, SourcePoint point)
		{
			return document != null && IsStartLineTerminatorNeeded(document.GetLine(point.Line), new SourcePoint(1, point.Offset));
		}
		/// <summary>
		/// Whether text inserted at point of the document needs a line break after it.
		/// </summary>
		public bool IsEndLineTerminatorNeeded(TextDocument document, SourcePoint point)
		{
			return document != null && IsEndLineTerminatorNeeded(document.GetLine(point.Line), new SourcePoint(1, point.Offset));
		}
	}
}
