/*
 * Generates Visual Basic 9.0 code by reusing the Visual Basic generator with a different
 * expression generator, supplied by the CreateExpressionGen override. That expression generator
 * writes a conditional expression as "If(condition, whenTrue, whenFalse)" and passes every other
 * element to the Visual Basic expression generator.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.VB90
{
	/// <summary>
	/// The Visual Basic 9.0 code generator: Visual Basic's, with the conditional expression
	/// written as the If operator that 9.0 brought.
	/// </summary>
	public class VB90CodeGen : VBCodeGen
	{
		public VB90CodeGen()
		{
		}
		public VB90CodeGen(CodeGenOptions options)
			: base(options)
		{
		}
		protected override ExpressionCodeGenBase CreateExpressionGen()
		{
			return new VB90ExpressionCodeGen(this);
		}
	}

	public class VB90ExpressionCodeGen : VBExpressionCodeGen
	{
		public VB90ExpressionCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		public override bool GenerateElement(LanguageElement element)
		{
			ConditionalExpression conditional = element as ConditionalExpression;
			if (conditional == null)
				return base.GenerateElement(element);
			Code.Write("If(");
			// Each operand goes back through the owning generator, so nested conditionals are
			// written the same way.
			CodeGen.GenerateElement(conditional.Condition);
			Code.Write(", ");
			CodeGen.GenerateElement(conditional.TrueExpression);
			Code.Write(", ");
			CodeGen.GenerateElement(conditional.FalseExpression);
			Code.Write(")");
			return true;
		}
	}
}
