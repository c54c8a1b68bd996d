/*
 * Declares a marker engine that is itself an ICollection, with an indexer returning IMarker. It
 * drops markers and selection markers at a line and column with a style, life span and hidden and
 * undoable flags, collects, swaps or removes them, and draws them with GDI+. Bookmarks are
 * addressed by a string index name and support add, toggle, goto, next, previous and remove.
 */
using System.Collections;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	public interface IMarkerEngine : ICollection
	{
		IMarker Collect();
		void Draw(Graphics graphics, PointF topPoint, Color color, float height, float halfBase);
		void DrawSelection(Graphics graphics, Point caretPoint, Point anchorPoint, Color color, float height, float width);
		IMarker Drop(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden, bool undoable);
		ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden, bool undoable);
		void Paint(TextDocument textDocument);
		void Remove(IMarker marker);
		IMarker Swap();
		void AddBookmark(TextDocument document, int line, int column);
		void ToggleBookmark(string indexName, TextDocument document, int line, int column);
		void GotoBookmark(string indexName);
		void GotoNextBookmark();
		void GotoPreviousBookmark();
		void RemoveBookmark(string indexName);
		void DrawBookmark(Graphics graphics, PointF topPoint, Color color, float height, float halfBase, string indexName);
		IMarker Top { get; }
		IMarker this[int index] { get; }
	}
}
