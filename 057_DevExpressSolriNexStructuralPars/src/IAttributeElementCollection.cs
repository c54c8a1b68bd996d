using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The attributes of a declaration.
	/// </summary>
	public interface IAttributeElementCollection : ICollection
	{
		int IndexOf(IAttributeElement e);
		IAttributeElement this[int index] { get; }
	}
}
