namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Passes the reference expressions that lie within a range of source.
	/// </summary>
	public class ReferenceFilter : ElementFilterBase
	{
		SourceRange _Range;

		public ReferenceFilter(SourceRange range)
		{
			_Range = range;
		}

		public override bool Apply(IElement element)
		{
			if (!(element is IReferenceExpression))
				return false;
			return _Range.Contains(element.FirstRange.ToSourceRange());
		}
	}
}
