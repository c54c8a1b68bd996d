/*
 * Reports members with no body that are not marked abstract or extern. MethodIsAppropriate removes
 * constructors, destructors, class operators, partial methods, interface members, a method named
 * FictiveMethod, and any method that already has a body. MethodHasIssue then checks the modifiers
 * on the owning property or event, or on the method itself when it has neither.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
  public class MemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExternSearcher : BaseMethodsCodeIssueSearcher
  {
    protected override bool MethodIsAppropriate(IMethodElement method)
    {
      if (method.IsConstructor)
        return false;
      if (method.IsDestructor)
        return false;
      if (method.IsClassOperator)
        return false;
      if (method.IsPartial)
        return false;
      if (method.ParentType is IInterfaceElement)
        return false;
      if (method.Name == "FictiveMethod")
        return false;
      if (method.HasDelimitedBlock)
        return false;

      return true;
    }

    protected override bool MethodHasIssue(IMethodElement method)
    {
      IElement elem = method.Parent;
      // Accessors are judged by their owning property. An auto-implemented property such as int X
      // { get; } has bodiless accessors, so it is excluded here.
      if (elem is IPropertyElement prop && prop.IsAbstract == false && prop.IsExtern == false && prop.IsAutoImplemented == false)
        return true;

      if (elem is IEventElement ev && ev.IsAbstract == false && ev.IsExtern == false)
        return true;

      // A method whose parent is neither a property nor an event is judged by its own abstract and
      // extern flags.
      if (elem is IPropertyElement == false && elem is IEventElement == false && method.IsAbstract == false && method.IsExtern == false)
        return true;

      return false;
    }

    protected override string IssueMessage
    {
      get { return "Member must declare a body because it is not marked abstract or extern"; }
    }
  }
}
