using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
	#region IWithArguments
	/// <summary>
	/// This interface represents elements that have arguments list.
	/// </summary>
	public interface IWithArguments
	{
		/// <summary>
		/// Argument list.
		/// </summary>
		IExpressionCollection Args { get; }
	}
	#endregion
}
