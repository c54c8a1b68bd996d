/*
 * Flags object creations whose resolved type is abstract but not an interface; interface creations
 * are judged by the interface searcher instead.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class CannotCreateInstanceOfAbstractClassSearcher : BaseInstanceCreationCodeIssueSearcher
    {
        protected override bool IsInvalidInstance(ITypeElement type)
        {
            return (type != null) && type.IsAbstract && !(type is IInterfaceElement);
        }

        protected override string IssueMessage
        {
            get { return "Cannot create an instance of abstract class"; }
        }
    }
}
