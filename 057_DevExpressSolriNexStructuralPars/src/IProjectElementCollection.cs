using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	#region IProjectElementCollection
	/// <summary>
	/// This class is used to enumerate ProjectElement elements.
	/// </summary>
	public interface IProjectElementCollection : ICollection
	{
		/// <summary>
		/// Returns index of ProjectElement e in collection.
		/// </summary>
		/// <param name="e">ProjectElement, search index of this element.</param>
		/// <returns>The zero-based index of the element.</returns>
		int IndexOf(IProjectElement e);
		/// <summary>
		/// Accesses the ProjectElement element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element.</param>
		/// <value>ProjectElement in this index.</value>
		IProjectElement this[int index] { get; }
	}
	#endregion
}
