using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A C++ access label among a class's members ("public:"): the members after it, up to the
	/// next label, have its visibility.
	/// </summary>
	[Serializable]
	public class MemberVisibilitySpecifier : LanguageElement
	{
		MemberVisibility _MemberVisibility;

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			MemberVisibilitySpecifier specifier = source as MemberVisibilitySpecifier;
			if (specifier != null)
				_MemberVisibility = specifier._MemberVisibility;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			MemberVisibilitySpecifier result = new MemberVisibilitySpecifier();
			result.CloneDataFrom(this, options);
			return result;
		}
		public MemberVisibility MemberVisibility
		{
			get { return _MemberVisibility; }
			set { _MemberVisibility = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MemberVisibilitySpecifier; }
		}
	}
}
