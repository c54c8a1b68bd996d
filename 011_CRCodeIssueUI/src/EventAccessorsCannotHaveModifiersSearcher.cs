/*
 * Finds events whose add or remove accessor carries a non-default visibility modifier, and reports
 * each offending accessor on its own. EventHasIssue collects the accessor ranges into a field, and
 * GetIssueRanges then replays that field, so the two must run in that order on the same instance.
 * CleanUp drops the list.
 */
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Generic;

namespace CR_CodeIssueUI
{
  public class EventAccessorsCannotHaveModifiersSearcher : BaseEventsCodeIssueSearcher
  {
    List<TextRange> _IssueRanges;

    protected override bool EventHasIssue(IEventElement ev)
    {
      IMethodElement add = ev.AddMethod;
      IMethodElement remove = ev.RemoveMethod;

      // A fresh list for each event keeps ranges from the previous event out of this one.
      _IssueRanges = new List<TextRange>();


      if ((add != null) && !add.IsDefaultVisibility)
        _IssueRanges.Add(add.FirstRange);
      if ((remove != null) && !remove.IsDefaultVisibility)
        _IssueRanges.Add(remove.FirstRange);

      return _IssueRanges.Count > 0;
    }

    protected override IEnumerable<TextRange> GetIssueRanges(IElement element)
    {
      foreach (var range in _IssueRanges)
        yield return range;
    }

    protected override string IssueMessage
    {
      get { return "Event accessors cannot have modifiers"; }
    }

    protected override void CleanUp()
    {
      _IssueRanges = null;
    }
  }
}
