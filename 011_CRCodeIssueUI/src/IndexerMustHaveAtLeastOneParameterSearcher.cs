/*
 * Reports indexers declared with an empty parameter list: only indexed properties are checked, and
 * one is flagged when its Parameters collection has a count of zero.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
  public class IndexerMustHaveAtLeastOneParameterSearcher : BasePropertiesCodeIssueSearcher
  {
    protected override bool PropertyIsAppropriate(IPropertyElement property)
    {
      return property.IsIndexed;
    }

    protected override bool PropertyHasIssue(IPropertyElement property)
    {
      return property.Parameters.Count == 0;
    }

    protected override string IssueMessage
    {
      get { return "Indexer must have at least one parameter"; }
    }
  }
}
