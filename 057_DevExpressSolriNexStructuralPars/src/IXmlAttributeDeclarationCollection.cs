/*
 * A non-generic ICollection of attribute declarations, adding typed read-only indexing and
 * IndexOf; it declares no add or remove.
 */
#region Usings

using System.Collections;
using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #IXmlAttributeDeclarationCollection
	public interface IXmlAttributeDeclarationCollection : ICollection
	{
		int IndexOf(IXmlAttributeDeclaration e);
		IXmlAttributeDeclaration this[int index] { get; }
	}
#endregion
}
#endregion
