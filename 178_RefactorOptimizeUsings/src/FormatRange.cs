/*
 * Keeps a source range current by anchoring both of its ends to edit points in a document, so
 * formatting applies to wherever those ends sit when Format runs. Reading Range rebuilds the
 * cached range from the edit points, and Format passes that range to the start point's document.
 */
namespace Refactor_OptimizeUsings {
    using System;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.Core;
    using DevExpress.Refactor.Core;
    using DR = DevExpress.Refactor.Core;

	// .............................................................
	public class FormatRange {
		EditPoint       _Start;
		EditPoint       _End;
		/// <summary>
		/// Cached copy of the range; ValidateRange rebuilds it whenever either edit point has moved
		/// away from its stored position.
		/// </summary>
		SourceRange     _Range = SourceRange.Empty;
		// .............................................................
		public          FormatRange(TextDocument document, SourceRange range) {
			int size;
			_Start = document.CreateEditPoint(range.Start.Line, range.Start.Offset, "FormatRangeStart", out size);
			_End = document.CreateEditPoint(range.End.Line, range.End.Offset, "FormatRangeStart", out size);
		}
		// .............................................................
		void            ValidateRange() {
			if (_Start == null || _End == null) {
				// Without both edit points there is no range to report, so callers see Empty.
				_Range = SourceRange.Empty;
				return;
			}
			if (_Range.Start.Line != _Start.Line || _Range.Start.Offset != _Start.Offset || _Range.End.Line != _End.Line || _Range.End.Offset != _End.Offset) {
				_Range = new SourceRange(_Start.ToSourcePoint(), _End.ToSourcePoint());
			}
		}
		// .............................................................
		public void      Format() {
			SourceRange range = this.Range;
			// An empty range means an edit point is missing, or both ends sit at one point, so
			// there is nothing to format.
			if (range.IsEmpty)
				return;
			// The document is taken from the start edit point rather than stored on this object.
			TextDocument document = _Start.TextDocument;
			if (document == null)
				return;
			document.Format(range, true);
		}
		// .............................................................
		public SourceRange Range { get { ValidateRange(); return _Range; } }
	}
}
