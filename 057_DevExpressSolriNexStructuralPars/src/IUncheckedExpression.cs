namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents unhandled exeption check.
	/// </summary>
	public interface IUncheckedExpression : IExpression, IElement
	{
		/// <summary>
		/// Unchecked expression.
		/// </summary>
		IExpression Expression { get; }
	}
}
