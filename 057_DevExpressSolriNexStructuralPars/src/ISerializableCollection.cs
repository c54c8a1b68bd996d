using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class is used to enumerate collection elements.
	/// </summary>
	public interface ISerializableCollection : IList, ICollection, IEnumerable
	{
		/// <summary>
		/// Tells which kind of collection this instance holds.
		/// </summary>
		CollectionType CollectionType { get; }
	}
}
