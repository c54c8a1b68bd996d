/*
 * Folds an equality or inequality comparison between two boolean literals into one boolean
 * literal. IsAvailable admits only == or != relations whose two sides both pass IsBoolPrimitive.
 * ApplyRule reads both values and compares them according to the operator.
 */
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Engine
{
    public class RelationExpressionRule : SimplificationRule
    {
        #region SimplificationRule overrides

        protected override Expression ApplyRule(Expression expression)
        {
            // There is no null check here; the as-cast and the bool casts rely on IsAvailable
            // having admitted a relation with boolean literals on both sides.
            RelationalOperation relation = (expression as RelationalOperation);
            bool leftValue = (bool)(GetPrimitiveValue(relation.LeftSide));
            bool rightValue = (bool)(GetPrimitiveValue(relation.RightSide));

            // For example, true == false yields false, while true != false yields true.
            if (IsEqualityRelation(relation))
            {
                if (leftValue == rightValue)
                {
                    return ExpressionUtils.PrimitiveExpression(true);
                }
                else
                {
                    return ExpressionUtils.PrimitiveExpression(false);
                }
            }
            else if (IsInEqualityRelation(relation))
            {
                if (leftValue != rightValue)
                {
                    return ExpressionUtils.PrimitiveExpression(true);
                }
                else
                {
                    return ExpressionUtils.PrimitiveExpression(false);
                }
            }
            // Any other operator leaves the expression unchanged; IsAvailable admits only the two
            // operators handled above.
            return expression;
        }

        #endregion
        #region private

        /// <summary>
        /// Limits the rule to == and !=, because ordering comparisons such as &lt; have no meaning
        /// for booleans.
        /// </summary>
        private bool IsValidRelationOperator(RelationalOperation relation)
        {
            return (IsEqualityRelation(relation) || IsInEqualityRelation(relation));
        }

        private bool IsEqualityRelation(RelationalOperation relation)
        {
            // A null relation counts as no match instead of throwing.
            if (relation == null)
                return false;

            return (relation.RelationalOperator == RelationalOperator.Equality);
        }

        private bool IsInEqualityRelation(RelationalOperation relation)
        {
            if (relation == null)
                return false;

            return (relation.RelationalOperator == RelationalOperator.Inequality);
        }

        #endregion

        #region SimplificationRule overrides

        public override bool IsAvailable(Expression expression)
        {
            RelationalOperation relation = (expression as RelationalOperation);

            if (relation == null)
                return false;

            if (!(IsValidRelationOperator(relation)))
                return false;

            // Both sides must be boolean literals, so a comparison such as x == true is not folded
            // by this rule.
            return (IsBoolPrimitive(relation.LeftSide) && IsBoolPrimitive(relation.RightSide));
        }
        #endregion
    }
}
