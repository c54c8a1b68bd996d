/*
 * Declares a reference searcher. Supports tests a declaration, and Search takes one scope or a
 * scope collection, with an optional int count. Events mark start, references found and stop, and
 * Viewer is settable.
 */
using DevExpress.SolriNex.Common.Processing;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface ISearcher
	{
		bool Supports(IElement declaration);
		IElementCollection Search(IElement scope, IElement declaration);
		IElementCollection Search(IElement scope, IElement declaration, int count);
		IElementCollection Search(IElementCollection scopes, IElement declaration);
		IElementCollection Search(IElementCollection scopes, IElement declaration, int count);
		event FarStartHandler Start;
		event FarReferenceFoundHandler ReferenceFound;
		event FarStopHandler Stop;
		IProcessingViewer Viewer { get; set; }
	}
}
