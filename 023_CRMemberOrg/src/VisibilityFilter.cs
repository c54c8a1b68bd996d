/*
 * A filter node that accepts members whose visibility equals the one given, and names itself for
 * its region header.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_MemberOrg
{
	/// <summary>
	/// Catches every member of this visibility
	/// </summary>
	public class VisibilityFilter : Filter
	{
		/// <summary>
		/// visibility this filter catches
		/// </summary>
		private MemberVisibility _Visibility;
		protected override bool Catches(Member member)
		{
			return (member.Visibility == _Visibility);
		}
		
		public VisibilityFilter(MemberVisibility visibility)
		{
			_Visibility = visibility;

			// Only three visibilities get a label; Internal and ProtectedInternal have no case, so
			// Name stays null for them.
			switch(_Visibility)
			{
				case MemberVisibility.Private:
					Name = "Private members...";
					break;
				case MemberVisibility.Protected:
					Name = "Protected members...";
					break;
				case MemberVisibility.Public:
					Name = "Public members...";
					break;
			}
		}
	}
}
