namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Passes the unqualified references inside a range: the names there that may be locals.
	/// </summary>
	public class LocalNameFilter : ElementFilterBase
	{
		readonly SourceRange _Range;

		public LocalNameFilter(SourceRange range)
		{
			_Range = range;
		}
		public override bool Apply(IElement element)
		{
			ElementReferenceExpression reference = element as ElementReferenceExpression;
			return reference != null && reference.Qualifier == null && _Range.Contains(reference.Range);
		}
	}

	/// <summary>
	/// The unqualified names in a range: the same test as LocalNameFilter.
	/// </summary>
	public class SimpleNameFilter : LocalNameFilter
	{
		public SimpleNameFilter(SourceRange range)
			: base(range)
		{
		}
	}
}
