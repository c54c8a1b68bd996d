using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The state of one text expansion: the insertion point that the expanded text goes to (it
	/// moves behind each piece inserted), the document and view, and the named positions the
	/// expansion's commands keep (shared by nested expansions).
	/// </summary>
	public class TextExpansionHelper : IDisposable
	{
		private TextView _TextView;
		private TextDocument _TextDocument;
		private Hashtable _Positions;
		private EditPoint _InsertionPoint;
		private int _StartColumn = 1;

		public TextExpansionHelper(TextView view, TextDocument document, Hashtable positions)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			_TextView = view;
			_TextDocument = document;
			_Positions = positions != null ? positions : new Hashtable();
			SourcePoint caret = view != null ? view.Caret.SourcePoint : new SourcePoint(1, 1);
			_InsertionPoint = SolriNex.EditPoints.New(document, caret, true, "Text expansion insertion point");
		}

		public void Dispose()
		{
			if (_InsertionPoint == null)
				return;
			_InsertionPoint.Dispose();
			_InsertionPoint = null;
		}

		/// <summary>
		/// Takes the display column of the insertion point as the column the expansion's lines
		/// align to.
		/// </summary>
		public void SetStartColumn()
		{
			_StartColumn = _InsertionPoint.Column;
		}
		/// <summary>
		/// Keeps the insertion point's place under name; an anchorable position survives the
		/// deletion of the text around it.
		/// </summary>
		public void StorePosition(string name, bool anchorable)
		{
			RemovePosition(name);
			EditPoint position = _InsertionPoint.Clone();
			position.IsAnchorable = anchorable;
			_Positions[name] = position;
		}
		public void StorePosition(string name)
		{
			StorePosition(name, false);
		}
		public EditPoint GetPosition(string name)
		{
			return _Positions[name] as EditPoint;
		}
		public void RemovePosition(string name)
		{
			EditPoint position = GetPosition(name);
			if (position == null)
				return;
			_Positions.Remove(name);
			position.Dispose();
		}

		public EditPoint InsertionPoint
		{
			get { return _InsertionPoint; }
		}
		public TextDocument TextDocument
		{
			get { return _TextDocument; }
		}
		public TextView TextView
		{
			get { return _TextView; }
		}
		public int StartColumn
		{
			get { return _StartColumn; }
		}
	}
}
