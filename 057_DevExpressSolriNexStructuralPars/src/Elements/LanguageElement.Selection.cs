using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The element against the active selection of the editor, and its folding.
	/// </summary>
	public abstract partial class LanguageElement
	{
		static SourceRange ActiveSelectionRange
		{
			get
			{
				DevExpress.SolriNex.Core.TextSelection selection = DevExpress.SolriNex.Core.SolriNex.Selection.Active;
				if (selection == null)
					return SourceRange.Empty;
				SourceRange range = selection.Range;
				return new SourceRange(range.Top, range.Bottom);
			}
		}
		/// <summary>
		/// True when the active selection lies inside the element's range (a caret counts as a
		/// selection of no length).
		/// </summary>
		public bool ContainsSelection()
		{
			SourceRange selection = ActiveSelectionRange;
			return !selection.IsEmpty && Range.Contains(selection);
		}
		/// <summary>
		/// True when the active selection covers the element's range exactly.
		/// </summary>
		public bool MatchesSelection()
		{
			SourceRange selection = ActiveSelectionRange;
			return !selection.IsEmpty && Range.Start == selection.Start && Range.End == selection.End;
		}
		/// <summary>
		/// True when the element's language folds it (outlining).
		/// </summary>
		public bool IsCollapsible
		{
			get { return ParserServices.LanguageService != null && ParserServices.LanguageService.IsCollapsible(this); }
		}
	}
}
