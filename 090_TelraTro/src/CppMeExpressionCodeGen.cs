/*
 * Changes two expression cases for Managed C++: null is written as 0, and object creation gets a
 * "__gc new " prefix.
 */
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro
{
	public class CppMeExpressionCodeGen : CppExpressionCodeGen
	{
		public CppMeExpressionCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}

		protected override void GenerateNullLiteral()
		{
			Code.Write("0");  // 0 is the Managed C++ equivalent of null
		}

		protected override void GenerateManagedObjectCreationExpression(ManagedObjectCreationExpression expression)
		{
			Code.Write("__gc new ");
			// With no argument list, only the "__gc new " prefix is written, with no type or
			// parentheses.
			if (expression.Arguments != null)
			{
				GenerateExpression(expression.ObjectType);
				Code.Write("(");
				GenerateExpressionList(expression.Arguments);
				Code.Write(")");
			}
		}
	}
}
