namespace DevExpress.SolriNex.StructuralParser
{
	#region IQualifiedAliasExpression
	/// <summary>
	/// This class represents an qualified alias expression.
	/// </summary>
	public interface IQualifiedAliasExpression : IElementReferenceExpression, IReferenceExpression, IExpression, IElement, IGenericExpression, IWithSource
	{
		/// <summary>
		/// Returns true if this expression is global.
		/// </summary>
		bool IsGlobal { get; }
	}
	#endregion
}
