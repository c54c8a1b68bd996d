namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Passes what a type name can qualify: static members, constant fields and nested types;
	/// with NonPrivate, only those that are not private, as the base types give them.
	/// </summary>
	public class ConstStaticMembersOrTypesFilter : ElementFilterBase
	{
		bool _NonPrivate;

		public override bool Apply(IElement element)
		{
			IMemberElement member = element as IMemberElement;
			if (member == null)
				return false;
			if (_NonPrivate && member.Visibility == MemberVisibility.Private)
				return false;
			IFieldElement field = member as IFieldElement;
			return member.IsStatic || (field != null && field.IsConst) || member is ITypeElement;
		}
		public bool NonPrivate
		{
			get { return _NonPrivate; }
			set { _NonPrivate = value; }
		}
	}
}
