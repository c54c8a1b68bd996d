/*
 * Flags events declared inside an interface that spell out add or remove accessors.
 * EventIsAppropriate keeps only events whose parent type is an interface, and having either
 * accessor is enough to report one.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
  public class EventInInterfaceCannotHaveAddOrRemoveAccessorsSearcher : BaseEventsCodeIssueSearcher
  {
    protected override bool EventIsAppropriate(IEventElement ev)
    {
      return ev.ParentType is IInterfaceElement;
    }

    protected override bool EventHasIssue(IEventElement ev)
    {
      return ev.AddMethod != null || ev.RemoveMethod != null;
    }

    protected override string IssueMessage
    {
      get { return "Interface events cannot have add or remove accessors"; }
    }
  }
}
