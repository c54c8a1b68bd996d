namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Where a view stood (TextView.GetPosition): its document, its top line and its selection,
	/// which follows the edits made since. Restore puts the view back there.
	/// </summary>
	public class ViewPosition
	{
		private TextView _TextView;
		private int _TopLine;
		private ISavedSelection _Selection;
		private string _FullDocName;

		public ViewPosition(TextView textView)
		{
			_TextView = textView;
			_TopLine = textView.TopLine;
			_Selection = textView.Selection.Save();
			TextDocument document = textView.TextDocument;
			_FullDocName = document != null ? document.FullName : string.Empty;
		}

		/// <summary>
		/// Returns the view, or null when it was closed since.
		/// </summary>
		public TextView Restore()
		{
			if (_TextView.IsDisposed)
				return null;
			_Selection.Restore();
			_TextView.SetTopLine(_TopLine);
			return _TextView;
		}

		public TextView TextView
		{
			get { return _TextView; }
		}
		/// <summary>
		/// The full name of the view's document, kept so the document can be found again.
		/// </summary>
		public string FullDocName
		{
			get { return _FullDocName; }
		}
	}
}
