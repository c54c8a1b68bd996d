/*
 * Base for searchers that inspect field declarations. It filters elements by the IFieldElement
 * interface, casts each one, and passes it to the virtual FieldIsAppropriate and FieldHasIssue
 * hooks, which derived searchers such as the constant-static check override.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseFieldsCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            // Filters by interface type rather than by a single LanguageElementType value.
            return new ElementTypeFilter(typeof(IFieldElement));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element)
        {
            IFieldElement field = element as IFieldElement;
            if (field == null)
                return false;

            return FieldIsAppropriate(field);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // Any element that is not a field reaches the hook as null through the safe cast.
            return FieldHasIssue(element as IFieldElement);
        }

        /// <summary>
        /// The defaults accept every field and report none.
        /// </summary>
        protected virtual bool FieldIsAppropriate(IFieldElement variable)
        {
            return true;
        }

        protected virtual bool FieldHasIssue(IFieldElement variable)
        {
            return false;
        }
    }
}
