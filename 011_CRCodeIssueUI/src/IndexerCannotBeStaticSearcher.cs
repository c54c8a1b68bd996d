/*
 * Flags indexers declared static. Properties are first narrowed to indexed ones and then reported
 * when IsStatic is set, so ordinary static properties are never flagged.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
  public class IndexerCannotBeStaticSearcher : BasePropertiesCodeIssueSearcher
  {
    protected override bool PropertyIsAppropriate(IPropertyElement property)
    {
      return property.IsIndexed;
    }

    protected override bool PropertyHasIssue(IPropertyElement property)
    {
      return property.IsStatic;
    }

    protected override string IssueMessage
    {
      get { return "Indexer cannot be static"; }
    }
  }
}
