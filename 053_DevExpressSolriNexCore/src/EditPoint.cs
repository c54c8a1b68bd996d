using System;
using System.ComponentModel;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// How an edit point follows the text typed or inserted right at it.
	/// </summary>
	[Flags]
	public enum EditPointOptions
	{
		None = 0,
		/// <summary>
		/// Text inserted at the point pushes it forward, so it stays behind that text.
		/// </summary>
		AlwaysMoveWithEarlierText = 1,
		/// <summary>
		/// The point never moves with text inserted at it, whatever else is set.
		/// </summary>
		FixedPoint = 2,
		/// <summary>
		/// Text inserted at the point lands before it, so the point may follow a copy of the text
		/// it stood at.
		/// </summary>
		AllowDuplicates = 4,
		/// <summary>
		/// The point keeps a caret location.
		/// </summary>
		CaretLocation = 8
	}

	/// <summary>
	/// A position in a text document that moves with the edits made before it. Line and Offset
	/// are the current position; RecentLine and RecentOffset the position as it was when
	/// UpdateCoordinates last ran, so a change can be matched against where the point stood
	/// before it. Points are made by SolriNex.EditPoints and kept by their document until they
	/// are disposed.
	/// </summary>
	public class EditPoint : DisposableObject, ITextEditPoint
	{
		private TextDocument _TextDocument;
		private string _Name;
		private SourcePoint _Point;
		private int _RecentLine;
		private int _RecentOffset;
		private EditPointOptions _Options;
		private bool _IsAnchorable;
		private bool _UseStoring;
		private bool _IsRestored;
		private int _StoredPosition = -1;

		internal EditPoint(TextDocument document, int line, int offset, string name)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			_TextDocument = document;
			_Name = name;
			_Point = new SourcePoint(line, offset);
			Bind();
			UpdateCoordinates();
			document.AddEditPoint(this);
		}

		private void Bind()
		{
			_Point.BindToCode(_TextDocument, MovesWithInsertion);
		}
		private bool MovesWithInsertion
		{
			get
			{
				if ((_Options & EditPointOptions.FixedPoint) != 0)
					return false;
				return (_Options & (EditPointOptions.AlwaysMoveWithEarlierText | EditPointOptions.AllowDuplicates)) != 0;
			}
		}
		private void Rebind(int line, int offset)
		{
			_Point.RemoveAllBindings();
			_Point = new SourcePoint(line, offset);
			if (!IsDisposed && !IsDisposing)
				Bind();
		}
		protected override void Dispose(bool disposing)
		{
			_Point.RemoveAllBindings();
			if (_TextDocument != null)
				_TextDocument.RemoveEditPoint(this);
		}

		public void SetOption(EditPointOptions option, bool value)
		{
			EditPointOptions options = value ? _Options | option : _Options & ~option;
			if (options == _Options)
				return;
			_Options = options;
			Rebind(Line, Offset);
		}
		public bool GetOption(EditPointOptions option)
		{
			return (_Options & option) == option;
		}
		public void Move(SourcePoint point)
		{
			Move(point.Line, point.Offset);
		}
		public void Move(int line, int offset)
		{
			Rebind(line, offset);
		}
		/// <summary>
		/// Moves to a character position of the document (see Position).
		/// </summary>
		public void Move(int position)
		{
			Move(_TextDocument.GetPoint(position));
		}
		/// <summary>
		/// Makes the current position the recent one.
		/// </summary>
		public void UpdateCoordinates()
		{
			_RecentLine = Line;
			_RecentOffset = Offset;
		}
		public void ResetCoordinates(SourcePoint point)
		{
			Move(point);
			UpdateCoordinates();
		}
		/// <summary>
		/// A new point at the same place, with the same name and options.
		/// </summary>
		public EditPoint Clone()
		{
			EditPoint clone = SolriNex.EditPoints.New(_TextDocument, ToSourcePoint(), _Name);
			clone.SetOption(_Options, true);
			clone.IsAnchorable = _IsAnchorable;
			clone.UseStoring = _UseStoring;
			return clone;
		}
		public SourcePoint ToSourcePoint()
		{
			return new SourcePoint(Line, Offset);
		}
		public SourcePoint ToRecentSourcePoint()
		{
			return new SourcePoint(_RecentLine, _RecentOffset);
		}
		/// <summary>
		/// Inserts text at the point and moves the point behind it.
		/// </summary>
		public void Insert(string text)
		{
			SourceRange inserted = _TextDocument.InsertText(ToSourcePoint(), text);
			Move(inserted.End);
		}
		/// <summary>
		/// Keeps the point's place in the text apart from white space, so that Restore finds it
		/// again once white space around it was replaced (as formatting does).
		/// </summary>
		public void Store()
		{
			_StoredPosition = _TextDocument.CountNonWhiteSpace(ToSourcePoint());
			_IsRestored = false;
		}
		/// <summary>
		/// Moves the point back to the place kept by Store; false when nothing was kept or the
		/// text no longer reaches that far.
		/// </summary>
		public bool Restore()
		{
			if (_StoredPosition < 0)
				return false;
			SourcePoint point;
			if (!_TextDocument.FindNonWhiteSpace(_StoredPosition, out point))
				return false;
			Move(point);
			_IsRestored = true;
			return true;
		}

		public TextDocument TextDocument
		{
			get { return _TextDocument; }
		}
		ITextBuffer ITextEditPoint.TextBuffer
		{
			get { return _TextDocument; }
		}
		public string Name
		{
			get { return _Name; }
		}
		public int Line
		{
			get { return _Point.Line; }
		}
		public int Offset
		{
			get { return _Point.Offset; }
		}
		/// <summary>
		/// The display column of the point, tabs expanded.
		/// </summary>
		public int Column
		{
			get { return _TextDocument.OffsetToTabColumn(Line, Offset); }
		}
		/// <summary>
		/// The character position of the point in the buffer, counting from 0.
		/// </summary>
		public int Position
		{
			get { return _TextDocument.GetPosition(ToSourcePoint()); }
		}
		SourcePoint ITextEditPoint.SourcePoint
		{
			get { return ToSourcePoint(); }
		}
		public int RecentLine
		{
			get { return _RecentLine; }
		}
		public int RecentOffset
		{
			get { return _RecentOffset; }
		}
		/// <summary>
		/// A pushable point moves with the text inserted at it.
		/// </summary>
		public bool IsPushable
		{
			get { return GetOption(EditPointOptions.AlwaysMoveWithEarlierText); }
			set { SetOption(EditPointOptions.AlwaysMoveWithEarlierText, value); }
		}
		/// <summary>
		/// An anchorable point outlives the deletion of the text around it.
		/// </summary>
		public bool IsAnchorable
		{
			get { return _IsAnchorable; }
			set { _IsAnchorable = value; }
		}
		/// <summary>
		/// A point that is neither anchorable nor stored goes with the text deleted around it.
		/// </summary>
		public bool IsDeletable
		{
			get { return !_IsAnchorable && !_UseStoring; }
		}
		/// <summary>
		/// A storing point keeps its place through a replacement of the text around it (see
		/// Store and Restore).
		/// </summary>
		public bool UseStoring
		{
			get { return _UseStoring; }
			set { _UseStoring = value; }
		}
		public bool IsRestored
		{
			get { return _IsRestored; }
			set { _IsRestored = value; }
		}
		public override string ToString()
		{
			return String.Format("{0} ({1}:{2})", _Name, Line, Offset);
		}
	}
}
