/*
 * Allows removing a destructor whose CodeChildren exist and hold nothing but comments, provided
 * the method is not an IMethodPrototypeElement.
 */
using DevExpress.SolriNex.StructuralParser;

namespace FensaRia
{
    public class RemoveRedundantDestructorHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IMethodElement method = element as IMethodElement;
            if (method == null)
                return false;

            if (!method.IsDestructor)
                return false;

            // A null CodeChildren collection yields false, whereas an empty one counts as a
            // removable empty body.
            IElementCollection children = method.CodeChildren;
            if (children == null)
                return false;

            if (children.Count != 0 && CodeHelper.HasNonCommentElements(children))
                return false;

            if (method is IMethodPrototypeElement)
                return false;

            return true;
        }
    }
}
