using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	#region ISourceFileCollection
	/// <summary>
	/// This class is used to enumerate ISourceFile elements.
	/// </summary>
	public interface ISourceFileCollection : ICollection
	{
		/// <summary>
		/// Returns index of ISourceFile f in collection.
		/// </summary>
		/// <param name="f">ISourceFile, search index of this element.</param>
		/// <returns>The zero-based index of the element.</returns>
		int IndexOf(ISourceFile f);

		/// <summary>
		/// Accesses the ISourceFile element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element.</param>
		/// <value>ISourceFile in this index.</value>
		ISourceFile this[int index] { get; }
	}
	#endregion
}
