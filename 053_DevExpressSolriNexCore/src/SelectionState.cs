namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The selection of the active document, saved to be put back: the selection and where its
	/// anchor and active point stood.
	/// </summary>
	public class SelectionState
	{
		readonly TextSelection _TextSelection;
		readonly int _AnchorLine;
		readonly int _AnchorOffset;
		readonly int _ActiveLine;
		readonly int _ActiveOffset;

		SelectionState(TextSelection selection)
		{
			_TextSelection = selection;
			_AnchorLine = selection.AnchorPoint.Line;
			_AnchorOffset = selection.AnchorPoint.LineCharOffset;
			_ActiveLine = selection.ActivePoint.Line;
			_ActiveOffset = selection.ActivePoint.LineCharOffset;
		}

		/// <summary>
		/// The state of the active document's selection; null when no document is active.
		/// </summary>
		public static SelectionState CreateFromActiveDocument()
		{
			Document document = SolriNex.Documents.Active;
			return document == null ? null : new SelectionState(new TextSelection(document));
		}

		public TextSelection TextSelection
		{
			get { return _TextSelection; }
		}

		/// <summary>
		/// Selects from the saved anchor to the saved active point again.
		/// </summary>
		public void Restore()
		{
			_TextSelection.Select(_AnchorLine, _AnchorOffset, _ActiveLine, _ActiveOffset);
		}
	}
}
