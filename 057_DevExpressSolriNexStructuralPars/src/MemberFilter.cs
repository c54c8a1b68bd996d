namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Passes the members of a type: methods, properties, events and fields, not types, locals
	/// or parameters.
	/// </summary>
	public class MemberFilter : ElementFilterBase
	{
		public static bool IsMember(IElement element)
		{
			return ElementFilters.IsMember(element);
		}
		public override bool Apply(IElement element)
		{
			return IsMember(element);
		}
	}
}
