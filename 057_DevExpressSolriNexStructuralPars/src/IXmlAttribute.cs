/*
 * An XML node that adds only a read-only string Value to IXmlNode's members.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #IXmlAttribute
	public interface IXmlAttribute : IXmlNode
	{
		string Value { get; }
	}
#endregion
}
#endregion
