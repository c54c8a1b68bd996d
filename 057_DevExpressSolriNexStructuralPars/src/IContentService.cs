/*
 * Service contract that checks whether a named provider is available for an element, with or
 * without a scope resolve result and optional issue checks, and creates code preview windows.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IContentService {
		bool IsAvailable(string providerName, IElement element, bool checkIssues = false);
		bool IsAvailable(string providerName, ScopeResolveResult resolverResult, IElement element, bool checkIssues = false);
		ICodePreviewWindowBase GetCodePreviewWindowInstance(object textView, SourcePoint point, bool moveByHalfLineUp, bool drawBottom);
	}
}
