using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A region of a document that the editor can collapse to its banner text and expand again.
	/// </summary>
	public interface ICollapsibleRegion
	{
		void Collapse(bool undoable);
		void Collapse();
		void Expand(bool undoable);
		void Expand();
		bool Collapsed { get; set; }
		bool Expanded { get; set; }
		bool IsValid { get; }
		SourceRange Range { get; }
		string Text { get; set; }
		TextDocument TextDocument { get; }
	}
}
