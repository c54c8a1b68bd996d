/*
 * Parses XML doc text, read from a source reader or given as a string, into either a list of nodes
 * or one node.
 */
#region Usings

using System.Collections;
using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #IXmlDocParser
	public interface IXmlDocParser
	{
		ArrayList ParseXmlDocNodes(ISourceReader reader);
		ArrayList ParseXmlDocNodes(string xmlDoc);
		XmlNode ParseXmlDocNode(ISourceReader reader);
		XmlNode ParseXmlDocNode(string xmlDoc);
	}
#endregion
}
#endregion
