/*
 * An element that, given a source tree resolver, resolves to another IElement.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #IXmlNode
	public interface IXmlNode : IElement
	{
		IElement Resolve(ISourceTreeResolver resolver);
	}
#endregion
}
#endregion
