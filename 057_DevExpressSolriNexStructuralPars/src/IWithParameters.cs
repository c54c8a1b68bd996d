namespace DevExpress.SolriNex.StructuralParser
{
	#region IWithParameters
	/// <summary>
	/// This interface represents an element that might have parameter elements.
	/// </summary>
	/// <seealso cref="DelegateElement">DelegateElement</seealso>
	/// <seealso cref="MethodElement">MethodElement</seealso>
	public interface IWithParameters
	{
		/// <summary>
		/// The collection of ParameterElements.
		/// </summary>
		IParameterElementCollection Parameters { get; }
	}
	#endregion
}
