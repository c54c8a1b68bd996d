/*
 * An XML node that holds its attribute declarations as one collection, reached through the
 * read-only AttributesDecl property.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #IXmlAttributeListDeclaration
	public interface IXmlAttributeListDeclaration : IBaseXmlNode
	{
		IXmlAttributeDeclarationCollection AttributesDecl { get; }
	}
#endregion
}
#endregion
