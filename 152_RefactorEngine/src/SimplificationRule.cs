using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Engine
{
    /// <summary>
    /// One rewrite of an expression into a simpler one; a subclass says when it is available and
    /// what it gives. Applied recursively, it rewrites the sub-expressions first, then the
    /// expression itself.
    /// </summary>
    public abstract class SimplificationRule
    {
        private bool _Enabled = true;

        protected abstract Expression ApplyRule(Expression expression);
        public abstract bool IsAvailable(Expression expression);

        protected object GetPrimitiveValue(Expression expression)
        {
            PrimitiveExpression primitive = expression as PrimitiveExpression;
            if (primitive == null)
                return null;
            return primitive.PrimitiveValue;
        }

        protected bool IsBoolPrimitive(Expression expression)
        {
            return GetPrimitiveValue(expression) is bool;
        }

        /// <summary>
        /// The rewritten expression, or expression itself when the rule is not available;
        /// applied tells whether it gave another expression.
        /// </summary>
        public Expression Apply(Expression expression, out bool applied)
        {
            applied = false;
            if (expression == null || !IsAvailable(expression))
                return expression;
            Expression result = ApplyRule(expression);
            if (result == null || result == expression)
                return expression;
            applied = true;
            return result;
        }

        public Expression ApplyRecursively(Expression expression, out bool applied)
        {
            applied = false;
            if (expression == null)
                return null;
            ExpressionCollection subExpressions = ExpressionUtils.GetSubExpressions(expression);
            for (int i = 0; i < subExpressions.Count; i++)
            {
                bool subApplied;
                Expression subExpression = subExpressions[i];
                Expression newSubExpression = ApplyRecursively(subExpression, out subApplied);
                if (!subApplied)
                    continue;
                ExpressionUtils.ReplaceSubExpression(expression, subExpression, newSubExpression);
                applied = true;
            }
            bool selfApplied;
            Expression result = Apply(expression, out selfApplied);
            applied |= selfApplied;
            return result;
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }
    }
}
