using DevExpress.SolriNex.StructuralParser;

namespace DX_HtmlXmlGen {
	/// <summary>
	/// The code generator of the markup languages (HTML, ASP.NET pages, XML and XAML) and of
	/// style sheets: markup and style sheets through HtmlXmlCodeGenBase, code given as text through
	/// HtmlXmlSnippetCodeGen.
	/// </summary>
	public class HtmlXmlCodeGen : CodeGen {
		public HtmlXmlCodeGen() {
		}
		public HtmlXmlCodeGen(CodeGenOptions options) : base(options) {
		}
		protected override HtmlXmlCodeGenBase CreateHtmlXmlGen() {
			return new HtmlXmlCodeGenBase(this);
		}
		protected override SnippetCodeGenBase CreateSnippetGen() {
			return new HtmlXmlSnippetCodeGen(this);
		}
	}
}
