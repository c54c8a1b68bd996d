namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents template parameter.
	/// </summary>
	public interface ITemplateParameter : ITypeParameter, IElement
	{
		/// <summary>
		/// Default value.
		/// </summary>
		IExpression DefaultValue { get; }
	}
}
