/*
 * Gives all XML doc comments as one CommentCollection; unlike its neighbours it extends no element
 * interface.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #IXmlDocComments
	public interface IXmlDocComments
	{
		CommentCollection AllXmlDocComments { get; }
	}
#endregion
}
#endregion
