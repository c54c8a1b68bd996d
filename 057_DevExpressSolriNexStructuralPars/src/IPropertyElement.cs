namespace DevExpress.SolriNex.StructuralParser
{
	#region IPropertyElement
	/// <summary>
	/// This class represents any property declaration.
	/// </summary>
	public interface IPropertyElement : IMemberElement, IElement, IHasAttributes, IHasType, IWithParameters
	{
		/// <summary>
		/// "true" if this property is an indexer.
		/// </summary>
		bool IsIndexed { get; }
		/// <summary>
		/// Return true if this property is auto-implemented.
		/// </summary>
		bool IsAutoImplemented { get; }
		/// <summary>
		/// Property getter.
		/// </summary>
		IMethodElement GetMethod { get; }
		/// <summary>
		/// Property setter.
		/// </summary>
		IMethodElement SetMethod { get; }
	}
	#endregion
}
