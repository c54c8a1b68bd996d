using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	#region ITextRangeCollection
	/// <summary>
	/// This class is used to enumerate TextRange elements.
	/// </summary>
	public interface ITextRangeCollection : ICollection
	{
		/// <summary>
		/// Returns the zero-based position of r in the collection.
		/// </summary>
		int IndexOf(TextRange r);
		/// <summary>
		/// Zero-based access to a range.
		/// </summary>
		TextRange this[int index] { get; }
	}
	#endregion
}
