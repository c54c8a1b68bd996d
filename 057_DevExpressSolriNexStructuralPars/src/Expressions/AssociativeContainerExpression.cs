namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Operands selected out of a chain of one associative operator, such as "b + c" out of
	/// "a + b + c", standing together as one expression. The operands stay where they are in the
	/// tree; the container spans them.
	/// </summary>
	public class AssociativeContainerExpression : Expression
	{
		ExpressionCollection _Operands;

		protected AssociativeContainerExpression()
		{
		}
		public AssociativeContainerExpression(ExpressionCollection operands)
		{
			_Operands = operands;
			if (operands != null && operands.Count > 0)
				SetRange(new SourceRange(operands[0].Range.Start, operands[operands.Count - 1].Range.End));
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			AssociativeContainerExpression container = source as AssociativeContainerExpression;
			if (container != null)
				_Operands = container._Operands;
		}
		/// <summary>
		/// The operands in their order; each keeps its place below its binary operator.
		/// </summary>
		public ExpressionCollection Operands
		{
			get { return _Operands; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Expression; }
		}
	}
}
