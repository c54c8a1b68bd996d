/*
 * Decides whether an equality or inequality comparison can be offered as a string compare.
 * IsAvailable accepts only == and != with both sides present. AreValidOperationSideTypes then
 * rejects null literals and requires one side to be string-like, either as a char or string
 * primitive or through its resolved declaration via IsValidDeclarationType. The two
 * IsValidPrimitiveType overloads supply the char-or-string test.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using FensaRia;
using DevExpress.SolriNex.UserControls;

namespace FensaRia
{
    public class UseStringCompareHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IRelationalOperationExpression relationalExp = element as IRelationalOperationExpression;
            if (relationalExp == null)
                return false;

            // Other relational operators, such as < or >, are refused before either side is
            // examined.
            if (relationalExp.RelationalOperator != RelationalOperator.Equality
                && relationalExp.RelationalOperator != RelationalOperator.Inequality)
                return false;

            IExpression leftSide = relationalExp.LeftSide;
            IExpression rightSide = relationalExp.RightSide;
            if (leftSide == null || rightSide == null)
                return false;

            return AreValidOperationSideTypes(leftSide, rightSide);
        }

        private bool AreValidOperationSideTypes(IExpression leftSide, IExpression rightSide)
        {
            if ((leftSide == null) || (rightSide == null))
                return false;

            //we don't support compares on null types.
            if (leftSide is IPrimitiveExpression && ((IPrimitiveExpression)leftSide).IsNullLiteral)
                return false;

            if (rightSide is IPrimitiveExpression && ((IPrimitiveExpression)rightSide).IsNullLiteral)
                return false;

            //check primitive type of sides. if one is valid, conversion is possible.
            if (IsValidPrimitiveType(leftSide) || IsValidPrimitiveType(rightSide))
                return true;

            //check declaration type of sides.
            if (IsValidDeclarationType(leftSide) || IsValidDeclarationType(rightSide))
                return true;

            return false;
        }

        private bool IsValidDeclarationType(IExpression exp)
        {
            if (exp == null)
                return false;

            // The expression is resolved and accepted when the target's FullName is System.String
            // or System.Char, or when that element maps to a char or string primitive.
            IElement element = exp.Resolve(ParserServices.SourceTreeResolver);
            if (element == null)
                return false;

            if (element.FullName == "System.String" || element.FullName == "System.Char")
                return true;

            if (IsValidPrimitiveType(element))
                return true;

            return false;
        }

        private bool IsValidPrimitiveType(PrimitiveType primitiveType)
        {
            return primitiveType == PrimitiveType.Char || primitiveType == PrimitiveType.String;
        }

        private bool IsValidPrimitiveType(IElement element)
        {
            if (element == null)
                return false;

            // Literals report their PrimitiveType directly; any other element is converted through
            // PrimitiveTypeUtils.ToPrimitiveType and then tested the same way.
            IPrimitiveExpression primEl = element as IPrimitiveExpression;
            if (primEl != null)
                return IsValidPrimitiveType(primEl.PrimitiveType);

            return IsValidPrimitiveType(PrimitiveTypeUtils.ToPrimitiveType(element));
        }
    }
}
