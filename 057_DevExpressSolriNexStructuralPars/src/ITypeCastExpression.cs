namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents type casting.
	/// </summary>
	public interface ITypeCastExpression : IExpression, IElement
	{
		/// <summary>
		/// Cast reference expression.
		/// </summary>
		ITypeReferenceExpression TypeReference { get; }
		/// <summary>
		/// Target expression.
		/// </summary>
		IExpression Target { get; }
	}
}
