/*
 * Decides whether a constructor can be dropped. It must be parameterless and meet the visibility
 * rules. Its body must be empty, comment-only or just an argumentless initializer. It must also be
 * the only constructor declared directly on its parent type.
 */
using DevExpress.SolriNex.StructuralParser;

namespace FensaRia
{
    public class RemoveRedundantConstructorHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IMethodElement method = element as IMethodElement;
            if (method == null)
                return false;

            if (!method.IsConstructor)
                return false;

            // Static constructors pass only as Internal or Public and instance constructors only
            // as Public; any other visibility makes removal unavailable.
            if (method.IsStatic && 
                method.Visibility != MemberVisibility.Internal &&
                method.Visibility != MemberVisibility.Public)
                return false;
            else if (!method.IsStatic && method.Visibility != MemberVisibility.Public)
                return false;

            int parameterCount = method.Parameters == null ? 0 : method.Parameters.Count;
            if (parameterCount != 0)//has parameters
                return false;

            IConstructorInitializerElement initializer = null;

            IElementCollection codeChildren = method.CodeChildren;
            int codeChildrenCount = codeChildren == null ? 0 : codeChildren.Count;
            if (codeChildrenCount != 0)
            {
                // A single initializer in CodeChildren is kept aside rather than counted as code;
                // any other content fails unless CodeHelper.HasNonCommentElements finds only
                // comments.
                if (codeChildrenCount == 1 && codeChildren[0] is IConstructorInitializerElement)
                    initializer = codeChildren[0] as IConstructorInitializerElement;
                else if (CodeHelper.HasNonCommentElements(codeChildren))
                    return false;
            }

            IElementCollection children = method.Children;
            int childrenCount = children == null ? 0 : children.Count;
            if (childrenCount != 0)
            {
                // The same test is repeated over Children, and an initializer found there replaces
                // one taken from CodeChildren.
                if (childrenCount == 1 && children[0] is IConstructorInitializerElement)
                    initializer = children[0] as IConstructorInitializerElement;
                else if (CodeHelper.HasNonCommentElements(children))
                    return false;
            }

            if (initializer != null)
                if (initializer.Arguments.Count > 0)
                    return false;

            ITypeElement type = method.ParentType;
            if (type == null)
                return false;

            // Only constructors whose ParentType is this exact type are counted, so with a second
            // one such as Foo(int) the count is 2 and false is returned.
            int methodCount = 0;
            System.Collections.Generic.IEnumerable<IElement> members = SourceModelUtils.GetElementEnumerator(type, ElementFilters.Constructor);
            foreach (IElement eachMethod in members)
            {
                if (eachMethod.ParentType == type)
                    methodCount++;
            }

            return methodCount == 1;
        }
    }
}
