/*
 * Adapts a C++ scanner to the tokenizer base class. Prepare builds the scanner over the source
 * reader, and each later GotoNext call returns that scanner's next token. This means Prepare must
 * run before GotoNext. CreateTokens does nothing, and GetCodeBlock hands back the token it
 * receives.
 */
#region Using Directives

using DevExpress.SolriNex.StructuralParser;
using TelraTro.CppScanner;

#endregion

namespace TelraTro {
    public class CppTokenizer : TokenizerBase {
        /// <summary>
        /// Stays null until Prepare assigns it.
        /// </summary>
        Scanner _Scanner;

        public CppTokenizer(ISourceReader reader) : base(reader) {
        }

        protected override void CreateTokens() {
            return;
        }

        protected override void Prepare() {
            _Scanner = new Scanner(SourceReader);
        }

        protected override Token GotoNext() {
            return _Scanner.Scan();
        }

        public override Token GetCodeBlock(Token token) {
            return token;
        }
    }
}
