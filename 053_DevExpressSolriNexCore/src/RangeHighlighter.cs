using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A mark painted over the code of a range in a text view (a highlight, a strike through).
	/// </summary>
	public abstract class RangeHighlighter : ViewMark
	{
		protected SourceRange _Range = SourceRange.Empty;

		protected override void Invalidate()
		{
			_TextView.Invalidate(_Range);
		}

		public SourceRange Range
		{
			get { return _Range; }
			set { _Range = value; }
		}
	}
}
