using DevExpress.SolriNex.StructuralParser;

namespace CR_MemberOrg
{
	/// <summary>
	/// Takes care that methods, properties, variables are organized in blocks
	/// </summary>
	public class MemberTypeFilter : Filter
	{
		/// <summary>
		/// element type this filter catches
		/// </summary>
		private LanguageElementType _LanguageElementType;
		/// <summary>
		/// Matches on the exact element type, so other member kinds fall through to the parent
		/// filter.
		/// </summary>
		protected override bool Catches(Member member)
		{
			return (member.ElementType == _LanguageElementType);
		}
		
		public MemberTypeFilter(LanguageElementType elementType)
		{
			_LanguageElementType = elementType;
			
			// Only these three kinds get a heading name. The interface filter keeps a null Name,
			// which is passed as is to GetComment.
			if(_LanguageElementType == LanguageElementType.Property)
				Name = "Properties...";
			else if(_LanguageElementType == LanguageElementType.Method)
				Name = "Method...";
			else if(_LanguageElementType == LanguageElementType.Variable)
				Name = "Variable...";
		}
	}
}
