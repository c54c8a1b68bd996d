namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents sizeof expression (for example, "sizeof(MyVeryBigArrayOfInt64)")
	/// </summary>
	public interface ISizeOfExpression : IExpression, IElement
	{
		/// <summary>
		/// Value reference expression.
		/// </summary>
		IExpression TypeReference { get; }
	}
}
