/*
 * Writes snippet code out unchanged: each snippet override sends its element to GenerateSnippet,
 * which writes the element's Code text to the output if the element implements
 * ISnippetCodeElement.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DX_HtmlXmlGen {
	public class HtmlXmlSnippetCodeGen : SnippetCodeGenBase {
		public HtmlXmlSnippetCodeGen(CodeGen gen) : base(gen) {
		}

		/// <summary>
		/// Returns true even when nothing is written, so an element without ISnippetCodeElement
		/// still counts as handled.
		/// </summary>
		protected override bool GenerateSnippet(LanguageElement snippet) {
			ISnippetCodeElement isce = snippet as ISnippetCodeElement;
			if (isce != null)
				Code.Write(isce.Code);
			return true;
		}

		protected override void GenerateSnippetCodeElement(SnippetCodeElement snippet) {
			GenerateSnippet(snippet);
		}

		protected override void GenerateSnippetCodeMember(SnippetCodeMember snippet) {
			GenerateSnippet(snippet);
		}

		protected override void GenerateSnippetCodeStatement(SnippetCodeStatement snippet) {
			GenerateSnippet(snippet);
		}

		protected override void GenerateSnippetCodeStatementBlock(SnippetCodeStatementBlock snippet) {
			GenerateSnippet(snippet);
		}

		protected override void GenerateSnippetExpression(SnippetExpression snippet) {
			GenerateSnippet(snippet);
		}
	}
}
