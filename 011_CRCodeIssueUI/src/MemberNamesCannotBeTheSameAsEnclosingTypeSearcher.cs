/*
 * Flags members whose name matches the name of their enclosing type, supplying only the filter,
 * the test and the message to BaseMembersCodeIssueSearcher.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
	public class MemberNamesCannotBeTheSameAsEnclosingTypeSearcher : BaseMembersCodeIssueSearcher {
		protected override bool MemberIsAppropriate(IMemberElement member) {
			// Constructors are excluded, since their name always matches the type.
			return !ElementFilters.IsConstructor(member);
		}
		protected override bool MemberHasIssue(IMemberElement member) {
			ITypeElement type = member.ParentType;
			// Members with no parent type, and members of interfaces, are never reported.
			if (type == null || type is IInterfaceElement) return false;
			// The comparison uses the case sensitivity reported for the member.
			return SourceModelUtils.NamesMatch(type.Name, member.Name, IsCaseSensitive(member));
		}
		protected override string IssueMessage { 
			get { return "Member names cannot be the same as their enclosing type"; }
		}
	}
}
