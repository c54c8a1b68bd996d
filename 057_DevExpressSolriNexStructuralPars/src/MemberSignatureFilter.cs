namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Passes the members of the same kind and signature as the given member: its name with its
	/// type arguments and the types of its parameters, compared with the language's case rules.
	/// </summary>
	public class MemberSignatureFilter : IElementFilter
	{
		readonly ISourceTreeResolver _Resolver;
		readonly IElement _Member;
		readonly string _Signature;

		public MemberSignatureFilter(ISourceTreeResolver resolver, IElement member)
		{
			_Resolver = resolver;
			_Member = member;
			_Signature = member == null ? null : LiteModelUtils.GetSignaturePart(member);
		}
		public bool Apply(IElement element)
		{
			if (element == null || _Member == null || element.ElementType != _Member.ElementType)
				return false;
			string signature = LiteModelUtils.GetSignaturePart(element);
			return ParserServices.LanguageService == null
				? signature == _Signature
				: ParserServices.LanguageService.IdentifiersMatch(signature, _Signature);
		}
		public bool SkipChildren(IElement element)
		{
			return false;
		}
	}
}
