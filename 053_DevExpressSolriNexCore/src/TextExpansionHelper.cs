using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The state of one text expansion in a view: the insertion point that moves as the text goes
	/// in (it starts at the caret), the column the expansion started at (new lines align to it) and
	/// the named positions that text commands store and read back. The positions table is shared
	/// with nested expansions, so it is not released here.
	/// </summary>
	public class TextExpansionHelper : IDisposable
	{
		TextView _TextView;
		TextDocument _TextDocument;
		Hashtable _Positions;
		EditPoint _InsertionPoint;
		int _StartColumn;

		public TextExpansionHelper(TextView view, TextDocument document, Hashtable positions)
		{
			if (view == null)
				throw new ArgumentNullException("view");
			if (document == null)
				throw new ArgumentNullException("document");
			if (positions == null)
				throw new ArgumentNullException("positions");
			_TextView = view;
			_TextDocument = document;
			_Positions = positions;
			_InsertionPoint = SolriNex.EditPoints.New(document, view.Caret.SourcePoint);
			SetStartColumn();
		}

		public void Dispose()
		{
			if (_InsertionPoint != null)
			{
				_InsertionPoint.Dispose();
				_InsertionPoint = null;
			}
		}

		/// <summary>
		/// Takes the insertion point's column as the one that later lines of the expansion align to.
		/// </summary>
		public void SetStartColumn()
		{
			_StartColumn = _InsertionPoint.Column;
		}

		/// <summary>
		/// Remembers the insertion point under the name (a position stored before under the name is
		/// released). An anchorable position may serve as an anchor once the expansion is done.
		/// </summary>
		public void StorePosition(string name, bool anchorable)
		{
			RemovePosition(name);
			EditPoint point = _InsertionPoint.Clone();
			point.IsAnchorable = anchorable;
			_Positions[name] = point;
		}
		public void StorePosition(string name)
		{
			StorePosition(name, false);
		}

		/// <summary>
		/// The position stored under the name, or null.
		/// </summary>
		public EditPoint GetPosition(string name)
		{
			return (EditPoint)_Positions[name];
		}

		public void RemovePosition(string name)
		{
			EditPoint point = GetPosition(name);
			if (point == null)
				return;
			_Positions.Remove(name);
			point.Dispose();
		}

		public TextView TextView
		{
			get { return _TextView; }
		}
		public TextDocument TextDocument
		{
			get { return _TextDocument; }
		}
		public EditPoint InsertionPoint
		{
			get { return _InsertionPoint; }
		}
		public int StartColumn
		{
			get { return _StartColumn; }
		}
	}
}
