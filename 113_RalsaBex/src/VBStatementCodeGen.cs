using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
	/// <summary>
	/// Writes Visual Basic statements: a call, "Name(arguments)"; a With block, "With object", its statements one
	/// level in and "End With".
	/// </summary>
	public class VBStatementCodeGen : StatementCodeGenBase
	{
		public VBStatementCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		public override bool GenerateElement(LanguageElement element)
		{
			MethodCall call = element as MethodCall;
			if (call != null)
			{
				CodeGen.GenerateElement(call.Qualifier);
				Code.Write("(");
				GenerateElementCollection(call.Arguments, ", ");
				Code.WriteLine(")");
				return true;
			}
			With with = element as With;
			if (with == null)
				return false;
			Code.Write("With ");
			CodeGen.GenerateElement(with.Expression);
			Code.WriteLine();
			Code.IncreaseIndent();
			foreach (LanguageElement node in with.Nodes)
				CodeGen.GenerateElement(node);
			Code.DecreaseIndent();
			Code.WriteLine("End With");
			return true;
		}
	}
}
