namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An attribute applied to a declaration.
	/// </summary>
	public interface IAttributeElement : IElement
	{
		/// <summary>
		/// True when the attribute is written on a declaration (not assembly- or module-level).
		/// </summary>
		bool HasTargetNode { get; }
		IExpressionCollection Arguments { get; }
		/// <summary>
		/// The qualifier of the attribute's name, or null.
		/// </summary>
		IExpression Qualifier { get; }
	}
}
