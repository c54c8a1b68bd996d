/*
 * Statement generator whose foreach override writes nothing, so foreach statements produce no
 * output.
 */
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro
{
	public class CppMeStatementCodeGen : CppStatementCodeGen
	{
		public CppMeStatementCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}

		protected override void GenerateForEachStatement(ForEach statement)
		{
		}
	}
}
