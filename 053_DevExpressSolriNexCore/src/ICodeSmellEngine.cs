/*
 * Declares the code-issue engine surface: UI invalidation, issue refresh for the active document,
 * text marker creation over a source range, suppression checks and two hint-activity flags.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.TextMarkers;

namespace DevExpress.SolriNex.Core
{
	public interface ICodeSmellEngine
	{
		void					InvalidateUI			();
		void					RefreshActiveDocumentIssues				();
		ITextMarker				CreateTextMarker		( TextMarkerType type, TextDocument document, SourceRange range );
		bool					IsSuppressed			( CodeIssueProvider provider, IElement element );
		/// <summary>
		/// This overload checks suppression against a scope, such as one already obtained from
		/// GetSuppressionScope.
		/// </summary>
		bool					IsSuppressed			( CodeIssueProvider provider, ISuppressionScope scope );
		ISuppressionScope		GetSuppressionScope		( IElement element );

		bool					CodeFixHintIsActive		{get;}
		bool					ZoomWindowHintIsActive	{get;}
	}
}
