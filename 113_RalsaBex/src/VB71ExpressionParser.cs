/*
 * Plugs VB 7.1 specifics into the shared VB expression parser: the base parser works against the
 * VB 7.1 token set returned here, and generic type references come back unchanged, with no type
 * argument parsing.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
    public class VB71ExpressionParser : VBExpressionParserBase
    {
        // Public --------------------------------
        public VB71ExpressionParser(ParserBase parser) : base(parser) { }

        public override VBTokensBase VBTokens
        {
            get
            {
                return VB71Tokens.Instance;
            }
        }

        protected override TypeReferenceExpression ParseGenericTypeReference(TokenQueueBase queue, TypeReferenceExpression expression)
        {
            // Nothing to do
            return expression;
        }
    }
}
