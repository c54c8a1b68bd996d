/*
 * Flags a string literal whose source text is exactly the escaped carriage-return and line-feed
 * pair, so it can be replaced by Environment.NewLine.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace FensaRia
{
    // ------------------------------
    public class UseEnvironmentNewLineHelper : ContentAvailabilityHelperBase
    {
        // ------------------------------
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IPrimitiveExpression theString = element as IPrimitiveExpression;
            if (theString == null)
                return false;
            // The literal's text is compared including its quotes, so a verbatim string or a
            // differently built string with the same value does not match.
            return theString.Name == "\"\\r\\n\"";
        }
    }
}
