/*
 * Keeps a source range tied to a text buffer by holding edit points for its two ends. Reading
 * Range compares the cached SourceRange with those points and rebuilds it from them whenever
 * either end has moved, so callers see where the text is now.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
namespace DevExpress.SolriNex.Core.Replacement{
	public class BindedRange
	{
		private ITextEditPoint _Start;
		private ITextEditPoint _End;
		private SourceRange _Range = SourceRange.Empty;
		public BindedRange(ITextBuffer buffer, SourceRange range)
		{
			_Start = buffer.NewEditPoint(range.Start.Line, range.Start.Offset);
			_End = buffer.NewEditPoint(range.End.Line, range.End.Offset);
		}

		private void ValidateRange()
		{
			if (_Range.Start.Line != _Start.Line ||
				_Range.Start.Offset != _Start.Offset ||
				_Range.End.Line != _End.Line ||
				_Range.End.Offset != _End.Offset)
				_Range = new SourceRange(_Start.SourcePoint, _End.SourcePoint);
		}

		public SourceRange Range
		{
			get 
			{
				ValidateRange();
				return _Range; 
			}
		}
	}
}
