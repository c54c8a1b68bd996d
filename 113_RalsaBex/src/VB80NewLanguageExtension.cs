/*
 * Extends the VB 7.1 extension, replacing only the parser with VB80NewParser and the token set
 * with VB80Tokens; all other behaviour is inherited.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
    public class VB80NewLanguageExtension : VB71LanguageExtension
    {
        protected override ParserBase CreateParser()
        {
            return new VB80NewParser();
        }
        public override LanguageTokensBase Tokens
        {
            get
            {
                return VB80Tokens.Instance;
            }
        }
    }
}
