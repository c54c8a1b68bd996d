using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public partial class CanInlineTemporaryVariableSearcher
    {
        /// <summary>
        /// Adds the variable reads of the expression: the expression itself when it is one, and
        /// every reference below it.
        /// </summary>
        void CollectReferenceExpressions(List<IExpression> references, IExpression exp)
        {
            if (references == null || exp == null)
                return;
            if (exp is IElementReferenceExpression)
                references.Add(exp);
            foreach (IElement element in exp.GetElementEnumerator(new ElementTypeFilter(typeof(IElementReferenceExpression))))
                references.Add((IExpression)element);
        }

        /// <summary>
        /// The temporary can be replaced by its value at its use only while the variables that
        /// value reads keep their values up to that use.
        /// </summary>
        bool AreValidReferences(IVariableDeclarationStatement variable, IExpression exp, IElementCollection references)
        {
            if (variable == null || exp == null || references == null)
                return false;
            return !ExpressionReferencesAreReassigned(exp, references);
        }
    }
}
