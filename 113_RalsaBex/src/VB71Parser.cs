using DevExpress.SolriNex.StructuralParser;
using RalsaBex.VB71;

namespace RalsaBex {
	public class VB71Parser : VBParserBase {
		public VB71Parser() : base() { }

		public override TokenizerBase CreateTokenizer(ISourceReader reader) {
			return new VB71Tokenizer(reader);
		}
		public override TokenizerBase CreateTokenizer(ISourceReader reader, ScannerExtension extension) {
			return new VB71Tokenizer(reader, extension);
		}
		public override ElementParserBase CreateElementParser() {
			return new VB71ElementParser(this);
		}
		/// <summary>
		/// Each call returns a new factory, the same as GetElementFactory.
		/// </summary>
		public override ElementFactoryBase CreateElementFactory() {
			return GetElementFactory();
		}
		public override ExpressionParserBase CreateExpressionParser() {
			return new VB71ExpressionParser(this);
		}
		public override IExpressionInverter CreateExpressionInverter() {
			return new VB71ExpressionInverter();
		}
		public static ElementFactoryBase GetElementFactory() {
			return new VB71ElementFactory();
		}
		/// <summary>
		/// Type name mapping is delegated to the shared VB71Tokens instance, so this instance
		/// method and the static GetSimpleTypeName use the same tables.
		/// </summary>
		public override string GetFullTypeName(string simpleName) {
			return VB71Tokens.Instance.GetFullTypeName(simpleName);
		}
		public static string GetSimpleTypeName(string fullName) {
			return VB71Tokens.Instance.GetSimpleTypeName(fullName);
		}
	}
}
