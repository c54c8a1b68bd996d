using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	#region TypeElementCollection
	/// <summary>
	/// This class is used to enumerate TypeElement elements.
	/// </summary>
	public interface ITypeElementCollection : ICollection
	{
		/// <summary>
		/// Returns the zero-based position of t in the collection.
		/// </summary>
		int IndexOf(ITypeElement t);
		/// <summary>
		/// Zero-based access to a type element.
		/// </summary>
		ITypeElement this[int index] { get; }
	}
	#endregion
}
