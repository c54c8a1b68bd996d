using System.Drawing;

namespace DevExpress.SolriNex.StructuralParser
{
	#region ITextView
	/// <summary>
	/// This class represents a text view.
	/// </summary>
	public interface ITextView
	{
		/// <summary>
		/// Returns a logical point from the specified text position.
		/// </summary>
		/// <param name="lineNumber">The line number.</param>
		/// <param name="offset">The column offset.</param>
		Point GetPointFromLineAndOffset(int lineNumber, int offset);
		/// <summary>
		/// Returns the selecton and cursor (caret) positions.
		/// </summary>
		/// <param name="anchorLine">The selection anchor line number.</param>
		/// <param name="anchorOffset">The selection anchor column offset.</param>
		/// <param name="activeLine">The selection active line number (cursor position).</param>
		/// <param name="activeOffset">The selection active column offset (cursor position).</param>
		void GetSelection(out int anchorLine, out int anchorOffset, out int activeLine, out int activeOffset); // Cursor/selection
		/// <summary>
		/// Returns the selecton and cursor (caret) positions.
		/// </summary>
		/// <param name="anchorPoint">The selection anchor source point.</param>
		/// <param name="activePoint">The selection active source point (cursor position).</param>
		void GetSelection(out SourcePoint anchorPoint, out SourcePoint activePoint); // Cursor/selection
		/// <summary>
		/// Returns the selection source range.
		/// </summary>
		/// <param name="range">The selection source range.</param>
		void GetSelection(out SourceRange range); // Cursor/selection
		/// <summary>
		/// Returns true if the specified position is inside of selection.
		/// </summary>
		/// <param name="lineNumber">The line number.</param>
		/// <param name="columnOffset">The column offset.</param>
		bool InsideSelection(int lineNumber, int columnOffset);
		/// <summary>
		/// Sets the selection and cursor (caret) positions.
		/// </summary>
		/// <param name="anchorLine">The selection anchor line number.</param>
		/// <param name="anchorOffset">The selection anchor column offset.</param>
		/// <param name="activeLine">The selection active line number (cursor position).</param>
		/// <param name="activeOffset">The selection active column offset (cursor position).</param>
		void SetSelection(int anchorLine, int anchorOffset, int activeLine, int activeOffset);
		/// <summary>
		/// Sets the selection and cursor (caret) positions.
		/// </summary>
		/// <param name="anchorLine">The selection anchor line number.</param>
		/// <param name="anchorOffset">The selection anchor column offset.</param>
		/// <param name="activeLine">The selection active line number (cursor position).</param>
		/// <param name="activeOffset">The selection active column offset (cursor position).</param>
		/// <param name="ensureVisible">Scroll text to ensure that selection is visible.</param>
		void SetSelection(int anchorLine, int anchorOffset, int activeLine, int activeOffset, bool ensureVisible);
		/// <summary>
		/// Sets the selection and cursor (caret) positions.
		/// </summary>
		/// <param name="anchorPoint">The selection anchor source point.</param>
		/// <param name="activePoint">The selection active source point (cursor position).</param>
		void SetSelection(SourcePoint anchorPoint, SourcePoint activePoint);
		/// <summary>
		/// Sets the selection and cursor (caret) positions.
		/// </summary>
		/// <param name="anchorPoint">The selection anchor source point.</param>
		/// <param name="activePoint">The selection active source point (cursor position).</param>
		/// <param name="ensureVisible">Scroll text to ensure that selection is visible.</param>
		void SetSelection(SourcePoint anchorPoint, SourcePoint activePoint, bool ensureVisible);
		/// <summary>
		/// Selects the specified range.
		/// </summary>
		/// <param name="range">The selection source range.</param>
		void SetSelection(SourceRange range);
		/// <summary>
		/// Selects the specified range.
		/// </summary>
		/// <param name="range">The selection source range.</param>
		/// <param name="ensureVisible">Scroll text to ensure that selection is visible.</param>
		void SetSelection(SourceRange range, bool ensureVisible);
		/// <summary>
		/// Draws colored text overlay.
		/// </summary>
		void OverlayText(string aText, int line, int column, Color aColor);
		/// <summary>
		/// Draws text at a pixel point in view coordinates, unlike OverlayText which takes a line
		/// and column.
		/// </summary>
		void DrawString(string aText, Point point, Font aFont, Color aColor);
		/// <summary>
		/// Moves the cursor to the specified position.
		/// </summary>
		/// <param name="lineNumber">The target line number.</param>
		/// <param name="column">The target column number.</param>
		void SetCaretPos(int lineNumber, int column);
		/// <summary>
		/// Makes the specified source range visible.
		/// </summary>
		/// <param name="startLine">The start line number.</param>
		/// <param name="startOffset">The start column offset.</param>
		/// <param name="endLine">The end line number.</param>
		/// <param name="endOffset">The end column offset.</param>
		void EnsureSpanIsVisible(int startLine, int startOffset, int endLine, int endOffset);
		/// <summary>
		/// Adjusts the given line and column to the closest valid text position; both are read and
		/// written.
		/// </summary>
		void GetNearestPosition(ref int lineNumber, ref int columnOffset); // Scroll bar
		/// <summary>
		/// Returns top and bottom visible lines.
		/// </summary>
		/// <param name="topLine">Top visible line number.</param>
		/// <param name="bottomLine">Bottom visible line number.</param>
		void GetTopAndBottomLines(out int topLine, out int bottomLine);
		/// <summary>
		/// Returns true if the specified line is displayed in window.
		/// </summary>
		/// <param name="line">The line number.</param>
		bool LineInView(int line);
		/// <summary>
		/// Returns true if the specified line is displayed and visible in window (not hidden by out-lining).
		/// </summary>
		/// <param name="line">The line number.</param>
		bool LineIsVisible(int line);
		/// <summary>
		/// Invalidates the entire client area of text window.
		/// </summary>
		void Invalidate();
		/// <summary>
		/// Invalidates the specified rectangle of client area of text window.
		/// </summary>
		/// <param name="rect">The client rectangle to invalidate.</param>
		void Invalidate(Rectangle rect);
		/// <summary>
		/// Invalidates the specified region of client area of text window.
		/// </summary>
		/// <param name="rgn">The window region to invalidate.</param>
		void Invalidate(Region rgn);
		/// <summary>
		/// Invalidates the specified source range.
		/// </summary>
		/// <param name="range">The source range to invalidate.</param>
		void Invalidate(SourceRange range);
		/// <summary>
		/// Invalidates the specified language element.
		/// </summary>
		/// <param name="element">The language element to invalidate.</param>
		void Invalidate(LanguageElement element);
		/// <summary>
		/// Invalidates region around than specified text point.
		/// </summary>
		/// <param name="textPoint">The text point.</param>
		/// <param name="width">The region width.</param>
		/// <param name="height">The region height.</param>
		void Invalidate(EnvDTE.TextPoint textPoint, int width, int height);
		/// <summary>
		/// Invalidates region around than specified text position.
		/// </summary>
		/// <param name="lineNumber">The text line number.</param>
		/// <param name="offset">The column offset.</param>
		/// <param name="width">The region width.</param>
		/// <param name="height">The region height.</param>
		void Invalidate(int lineNumber, int offset, int width, int height);
		/// <summary>
		/// Returns the source file element associated with this text view.
		/// </summary>
		LanguageElement FileNode { get; }
		/// <summary>
		/// Returns a display context of this text view.
		/// </summary>
		Graphics Graphics { get; }

	}
	#endregion
}
