namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The version of the text an element's ranges were read from. Bound to a history slice, the
	/// element's ranges follow the edits made since (DocumentHistorySlice.Follow), so the tree of
	/// a document stays in place over its text until the parts that changed are parsed again.
	/// </summary>
	public partial class LanguageElement
	{
		DocumentHistorySlice _History;

		protected SourceRange FollowHistory(SourceRange range)
		{
			return _History == null ? range : _History.Follow(range);
		}
		/// <summary>
		/// Takes the ranges as they stand now and binds them to history.
		/// </summary>
		protected virtual void MoveToHistory(DocumentHistorySlice history)
		{
			_Range = FollowHistory(_Range);
			_NameRange = FollowHistory(_NameRange);
			_History = history;
		}
		/// <summary>
		/// Before a range is set in the coordinates of the text as it is now: binds the element to
		/// a version that holds no edits yet.
		/// </summary>
		protected void RebaseHistory()
		{
			if (_History == null)
				return;
			DocumentHistorySlice latest = _History.Latest;
			if (latest.HasEdits)
				latest = latest.Branch();
			if (latest != _History)
				MoveToHistory(latest);
		}
		public void SetHistory(DocumentHistorySlice history, bool recursive)
		{
			MoveToHistory(history);
			if (!recursive)
				return;
			SetHistory(DetailNodes, 0, history);
			SetHistory(Nodes, 0, history);
		}
		/// <summary>
		/// Binds the element and its children from startIndex on (with theirs when recursive);
		/// the children before it keep their version.
		/// </summary>
		public void SetHistory(int startIndex, DocumentHistorySlice history, bool recursive)
		{
			MoveToHistory(history);
			if (recursive)
				SetHistory(Nodes, startIndex, history);
			else
				for (int i = startIndex; i < NodeCount; i++)
				{
					LanguageElement child = Nodes[i] as LanguageElement;
					if (child != null)
						child.SetHistory(history, false);
				}
		}
		static void SetHistory(NodeList nodes, int startIndex, DocumentHistorySlice history)
		{
			if (nodes == null)
				return;
			for (int i = startIndex; i < nodes.Count; i++)
			{
				LanguageElement child = nodes[i] as LanguageElement;
				if (child != null)
					child.SetHistory(history, true);
			}
		}
		/// <summary>
		/// Keeps the ranges as they stand now, no longer following edits.
		/// </summary>
		public void ClearHistory()
		{
			MoveToHistory(null);
		}
	}
}
