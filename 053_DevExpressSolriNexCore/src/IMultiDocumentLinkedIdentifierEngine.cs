/*
 * Creates multi-document link containers and opens or closes a container group; AddMultiLink,
 * hidden from IntelliSense, adds a link from a text buffer, range and text.
 */
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.SolriNex.Core
{
	public interface IMultiDocumentLinkedIdentifierEngine
	{
		IMultiDocumentLinkedIdentifierContainter	NewContainer			();
		IMultiLidContainerGroup						OpenMultiLidContainerGroup();
		void										CloseMultiLidContainerGroup();
		[EditorBrowsable(EditorBrowsableState.Never)]
		void AddMultiLink(ITextBuffer buffer, SourceRange range, string text);
	}
}
