/*
 * Reports a body on an abstract member. Methods that are abstract themselves pass the filter, and
 * so do accessors whose parent property or event is abstract. Any of them that has a delimited
 * block is flagged with the fixed message.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class AbstractMemberCannotDeclareABodySearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            if (method.IsAbstract)
                return true;

            // The parent is tested twice with safe casts, so a parent that is neither a property
            // nor an event ends in false.
            IElement parent = method.Parent;
            IPropertyElement parentProp = parent as IPropertyElement;
            if (parentProp != null && parentProp.IsAbstract)
                return true;

            IEventElement parentEvent = parent as IEventElement;
            if (parentEvent != null && parentEvent.IsAbstract)
                return true;

            return false;
        }

        protected override bool MethodHasIssue(IMethodElement method)
        {
            // An element that is itself a property or event is never reported; the check applies
            // only to the method or accessor carrying the block.
            if (method is IPropertyElement)
                return false;
            if (method is IEventElement)
                return false;

            return method.HasDelimitedBlock;
        }

        protected override string IssueMessage { get { return "Abstract member cannot declare a body"; } }
    }
}
