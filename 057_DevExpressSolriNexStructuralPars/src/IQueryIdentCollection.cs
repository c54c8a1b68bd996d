using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	#region IQueryIdentCollection
	/// <summary>
	/// This class is used to enumerate QueryIdent elements.
	/// </summary>
	public interface IQueryIdentCollection : ICollection
	{
		/// <summary>
		/// Returns index of QueryIdent e in collection.
		/// </summary>
		/// <param name="e">QueryIdent, search index of this element.</param>
		/// <returns>The zero-based index of the element.</returns>
		int IndexOf(IQueryIdent e);
		/// <summary>
		/// Accesses the QueryIdent element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element.</param>
		/// <value>QueryIdent in this index.</value>
		IQueryIdent this[int index] { get; }
	}
	#endregion
}
