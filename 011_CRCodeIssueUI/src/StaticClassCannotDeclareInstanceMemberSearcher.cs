/*
 * Flags instance members declared in a static type. MemberIsAppropriate keeps members of static
 * types, but it leaves out constants, property accessors and members of module types.
 * MemberHasIssue flags a member that is not static.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class StaticClassCannotDeclareInstanceMemberSearcher : BaseMembersCodeIssueSearcher {
    protected override bool MemberIsAppropriate(IMemberElement member) {
      IFieldElement field = member as IFieldElement;
      // A C# constant is implicitly static, so it never counts as an instance member.
      if (field != null && field.IsConst)
        return false;

      if (member.Parent is IPropertyElement)
        return false;

      ITypeElement parentType = member.ParentType;

      // Module types are excluded even when their IsStatic flag is set.
      if (parentType is IModuleElement)
        return false;

      return parentType != null && parentType.IsStatic;
    }

    protected override bool MemberHasIssue(IMemberElement member) {

      // For an accessor, the static flag of the enclosing property or event decides, not the
      // accessor's own flag.
      IElement memberParent = member.Parent;
      IPropertyElement property = memberParent as IPropertyElement;
      if (property != null)
        return !property.IsStatic;

      IEventElement eventElement = memberParent as IEventElement;
      if (eventElement != null)
        return !eventElement.IsStatic;

      return !member.IsStatic;
    }

    protected override string IssueMessage { get { return "Cannot declare instance member in a static class"; } }
  }
}
