using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Text held in memory, such as a piece cut out of a document, with references to ranges of
	/// it. Lines and offsets count from 1 at the start of the text. An edit through a reference,
	/// or through the whole Text, moves the other references as the text around them moves.
	/// </summary>
	public class SmartTextBuffer
	{
		private string _Text;
		private ArrayList _TextReferences = new ArrayList();
		/// <summary>
		/// While false, edits leave the references where they are.
		/// </summary>
		protected bool _HandleTextChanges = true;

		public SmartTextBuffer(string text)
		{
			_Text = text == null ? string.Empty : text;
		}

		private static int MovePosition(int position, int start, int end, int newEnd, bool isEnd, bool moveAtInsertion)
		{
			if (position > end || (position == end && (isEnd || start != end || moveAtInsertion)))
				return position + newEnd - end;
			if (position > start)
				return start;
			return position;
		}
		/// <summary>
		/// Replaces the text between two positions, moving the references: one that ends at the
		/// edit or holds it grows with the new text, one inside it shrinks to its start, and one
		/// that starts where text is inserted takes it in unless its OffsetStartPos is set.
		/// </summary>
		internal void Replace(int start, int end, string text)
		{
			SetText(start, end, text, false);
		}
		/// <summary>
		/// Replaces the characters from startPos to endPos, both included.
		/// </summary>
		public void SetText(int startPos, int endPos, string text)
		{
			Replace(startPos, endPos + 1, text);
		}
		/// <summary>
		/// With moveAtInsertion, text inserted where a reference starts goes before the reference
		/// instead of into it.
		/// </summary>
		void SetText(int start, int end, string text, bool moveAtInsertion)
		{
			if (text == null)
				text = string.Empty;
			_Text = _Text.Substring(0, start) + text + _Text.Substring(end);
			if (!_HandleTextChanges)
				return;
			int newEnd = start + text.Length;
			foreach (TextReference reference in _TextReferences)
			{
				reference.StartPos = MovePosition(reference.StartPos, start, end, newEnd, false, moveAtInsertion || reference.OffsetStartPos);
				reference.EndPos = Math.Max(reference.StartPos, MovePosition(reference.EndPos, start, end, newEnd, true, moveAtInsertion));
			}
		}
		/// <summary>
		/// Replaces the text of the reference's range.
		/// </summary>
		public void SetText(TextReference reference, string text)
		{
			Replace(reference.StartPos, reference.EndPos, text);
		}
		public void SetText(SourceRange range, string text)
		{
			int start = ToIndex(range.Top);
			Replace(start, Math.Max(start, ToIndex(range.Bottom)), text);
		}
		/// <summary>
		/// Inserts the text at the point. With moveReferences, a reference that starts at the point
		/// moves past the text; otherwise it takes the text in.
		/// </summary>
		public void PasteText(string text, SourcePoint point, bool moveReferences)
		{
			int index = ToIndex(point);
			SetText(index, index, text, moveReferences);
		}
		public void PasteText(string text, SourcePoint point)
		{
			PasteText(text, point, false);
		}
		public void PasteText(string text, int index)
		{
			SetText(index, index, text, false);
		}
		/// <summary>
		/// Widens the reference to the end of its last line, the line break included, and to the
		/// start of its first line where only white space stands before it there.
		/// </summary>
		public void ExtendToEndOfLine(TextReference reference)
		{
			int lineStart = reference.StartPos;
			while (lineStart > 0 && (_Text[lineStart - 1] == ' ' || _Text[lineStart - 1] == '\t'))
				lineStart--;
			if (lineStart == 0 || _Text[lineStart - 1] == '\n')
				reference.StartPos = lineStart;
			int lineBreak = _Text.IndexOf('\n', reference.EndPos);
			reference.EndPos = lineBreak < 0 ? _Text.Length : lineBreak + 1;
		}
		/// <summary>
		/// Widens the reference as ExtendToEndOfLine where only white space follows it on its line.
		/// </summary>
		public void ExtendToEndOfLineIfNeeded(TextReference reference)
		{
			int lineBreak = _Text.IndexOf('\n', reference.EndPos);
			string rest = _Text.Substring(reference.EndPos, (lineBreak < 0 ? _Text.Length : lineBreak) - reference.EndPos);
			if (rest.Trim().Length == 0)
				ExtendToEndOfLine(reference);
		}
		/// <summary>
		/// Removes the reference's text and the reference.
		/// </summary>
		public void DestroyReference(TextReference reference)
		{
			Replace(reference.StartPos, reference.EndPos, string.Empty);
			RemoveReference(reference);
		}
		/// <summary>
		/// The references whose ranges lie inside the range.
		/// </summary>
		public ArrayList GetReferencesInRange(ref SourceRange range)
		{
			ArrayList result = new ArrayList();
			foreach (TextReference reference in _TextReferences)
				if (range.Contains(reference.Range))
					result.Add(reference);
			return result;
		}
		internal string GetText(int start, int end)
		{
			return _Text.Substring(start, end - start);
		}
		/// <summary>
		/// The position in the text of a line and offset; past the end of a line or of the text
		/// it is brought back to that end.
		/// </summary>
		public int ToIndex(SourcePoint point)
		{
			int index = 0;
			for (int line = 1; line < point.Line; line++)
			{
				int lineBreak = _Text.IndexOf('\n', index);
				if (lineBreak < 0)
					return _Text.Length;
				index = lineBreak + 1;
			}
			int lineEnd = _Text.IndexOf('\n', index);
			if (lineEnd < 0)
				lineEnd = _Text.Length;
			else if (lineEnd > index && _Text[lineEnd - 1] == '\r')
				lineEnd--;
			return Math.Min(index + Math.Max(point.Offset - 1, 0), lineEnd);
		}
		public SourcePoint ToSourcePoint(int index)
		{
			int line = 1;
			int lineStart = 0;
			for (int i = 0; i < index && i < _Text.Length; i++)
			{
				if (_Text[i] == '\n')
				{
					line++;
					lineStart = i + 1;
				}
			}
			return new SourcePoint(line, index - lineStart + 1);
		}
		public string GetText(SourceRange range)
		{
			int start = ToIndex(range.Top);
			return GetText(start, Math.Max(start, ToIndex(range.Bottom)));
		}
		/// <summary>
		/// A reference to range that follows the edits of the text.
		/// </summary>
		public TextReference CreateReference(SourceRange range)
		{
			int start = ToIndex(range.Top);
			return AddReference(start, Math.Max(start, ToIndex(range.Bottom)));
		}
		/// <summary>
		/// Puts the text in as a line of its own before the line (1-based), ended with the line
		/// break the buffer already uses; the references from that line on move down with it.
		/// </summary>
		public void InsertLine(int line, string text)
		{
			int index = ToIndex(new SourcePoint(line, 1));
			string lineBreak = _Text.IndexOf("\r\n") >= 0 || _Text.IndexOf('\n') < 0 ? "\r\n" : "\n";
			string inserted = index == _Text.Length && index > 0 && _Text[index - 1] != '\n' ? lineBreak + text : text + lineBreak;
			_Text = _Text.Insert(index, inserted);
			foreach (TextReference reference in _TextReferences)
			{
				if (reference.EndPos > index || reference.StartPos >= index)
					reference.EndPos += inserted.Length;
				if (reference.StartPos >= index)
					reference.StartPos += inserted.Length;
			}
		}
		public void RemoveReference(TextReference reference)
		{
			_TextReferences.Remove(reference);
		}
		internal TextReference AddReference(int start, int end)
		{
			TextReference reference = new TextReference(this, start, end);
			_TextReferences.Add(reference);
			return reference;
		}
		/// <summary>
		/// Copies of the references that stand apart from the buffer: edits do not move them.
		/// </summary>
		protected ArrayList CloneReferences(ArrayList references)
		{
			ArrayList result = new ArrayList();
			foreach (TextReference reference in references)
				result.Add(reference.Copy());
			return result;
		}

		#region Links
		/// <summary>
		/// Links the characters from start to end, both included, to the list of linked
		/// identifiers, as one more identifier of it once the text goes to a document.
		/// </summary>
		public void CreateLink(int start, int end, ILinkedIdentifierList list)
		{
			_TextReferences.Add(new LinkReference(this, start, end + 1, list));
		}
		public void CreateLink(SourcePoint start, SourcePoint end, ILinkedIdentifierList list)
		{
			int startPos = ToIndex(start);
			_TextReferences.Add(new LinkReference(this, startPos, Math.Max(startPos, ToIndex(end)), list));
		}
		/// <summary>
		/// The links inside the range.
		/// </summary>
		public ArrayList GetLinksInRange(SourceRange range)
		{
			ArrayList result = new ArrayList();
			foreach (TextReference reference in _TextReferences)
				if (reference is LinkReference && range.Contains(reference.Range))
					result.Add(reference);
			return result;
		}
		public void RemoveLinks()
		{
			RemoveLinksReferencesFromRange(Range);
		}
		public void RemoveLinksReferencesFromRange(SourceRange range)
		{
			foreach (TextReference link in GetLinksInRange(range))
				_TextReferences.Remove(link);
		}
		/// <summary>
		/// Takes the links (of this buffer) in again.
		/// </summary>
		public void AddLinks(ArrayList links)
		{
			foreach (LinkReference link in links)
				if (!_TextReferences.Contains(link))
					_TextReferences.Add(link);
		}
		/// <summary>
		/// Moves the references together, so that the first of them starts at the index.
		/// </summary>
		public void MoveReferencesToIndex(ArrayList references, int index)
		{
			if (references == null || references.Count == 0)
				return;
			int first = Int32.MaxValue;
			foreach (TextReference reference in references)
				first = Math.Min(first, reference.StartPos);
			foreach (TextReference reference in references)
			{
				reference.StartPos += index - first;
				reference.EndPos += index - first;
			}
		}
		/// <summary>
		/// Copies of the links that stand apart from their buffer until it takes them in again.
		/// </summary>
		public static ArrayList CloneLinks(ArrayList links)
		{
			ArrayList result = new ArrayList();
			if (links != null)
				foreach (LinkReference link in links)
					result.Add(link.Copy());
			return result;
		}
		#endregion

		/// <summary>
		/// The references of the buffer, links included.
		/// </summary>
		public ArrayList TextReferences
		{
			get { return _TextReferences; }
		}
		/// <summary>
		/// The range of the whole text.
		/// </summary>
		public SourceRange Range
		{
			get { return new SourceRange(ToSourcePoint(0), ToSourcePoint(_Text.Length)); }
		}
		/// <summary>
		/// Setting the text replaces the whole of it.
		/// </summary>
		public string Text
		{
			get { return _Text; }
			set { Replace(0, _Text.Length, value); }
		}
	}

	/// <summary>
	/// A range of a SmartTextBuffer, kept as the positions of its start and end in the text.
	/// Setting its Text replaces that range in the buffer.
	/// </summary>
	public class TextReference
	{
		private SmartTextBuffer _Buffer;
		private int _StartPos;
		private int _EndPos;
		private bool _OffsetStartPos;

		internal TextReference(SmartTextBuffer buffer, int startPos, int endPos)
		{
			_Buffer = buffer;
			_StartPos = startPos;
			_EndPos = endPos;
		}

		/// <summary>
		/// Another reference of the buffer to the same range, following the edits on its own.
		/// </summary>
		public TextReference Clone()
		{
			return _Buffer.AddReference(_StartPos, _EndPos);
		}
		/// <summary>
		/// A copy that stands apart from the buffer.
		/// </summary>
		internal virtual TextReference Copy()
		{
			TextReference result = new TextReference(_Buffer, _StartPos, _EndPos);
			result.CopyProperties(this);
			return result;
		}
		/// <summary>
		/// Takes the positions and options of the other reference.
		/// </summary>
		public virtual void CopyProperties(TextReference source)
		{
			_StartPos = source._StartPos;
			_EndPos = source._EndPos;
			_OffsetStartPos = source._OffsetStartPos;
		}

		public SourceRange Range
		{
			get { return new SourceRange(_Buffer.ToSourcePoint(_StartPos), _Buffer.ToSourcePoint(_EndPos)); }
			set
			{
				_StartPos = _Buffer.ToIndex(value.Top);
				_EndPos = Math.Max(_StartPos, _Buffer.ToIndex(value.Bottom));
			}
		}
		public string Text
		{
			get { return _Buffer.GetText(_StartPos, _EndPos); }
			set { _Buffer.Replace(_StartPos, _EndPos, value); }
		}
		public int StartPos
		{
			get { return _StartPos; }
			set { _StartPos = value; }
		}
		public int EndPos
		{
			get { return _EndPos; }
			set { _EndPos = value; }
		}
		/// <summary>
		/// Whether text inserted where the reference starts goes before it (and moves its start)
		/// instead of into it.
		/// </summary>
		public bool OffsetStartPos
		{
			get { return _OffsetStartPos; }
			set { _OffsetStartPos = value; }
		}
		protected SmartTextBuffer Buffer
		{
			get { return _Buffer; }
		}
	}

	/// <summary>
	/// A range of a SmartTextBuffer that is one identifier of a list of linked identifiers.
	/// </summary>
	public class LinkReference : TextReference
	{
		ILinkedIdentifierList _List;

		internal LinkReference(SmartTextBuffer buffer, int startPos, int endPos, ILinkedIdentifierList list)
			: base(buffer, startPos, endPos)
		{
			_List = list;
		}

		internal override TextReference Copy()
		{
			LinkReference result = new LinkReference(Buffer, StartPos, EndPos, _List);
			result.CopyProperties(this);
			return result;
		}
		public override void CopyProperties(TextReference source)
		{
			base.CopyProperties(source);
			LinkReference link = source as LinkReference;
			if (link != null)
				_List = link._List;
		}
		/// <summary>
		/// Forgets the list.
		/// </summary>
		public void ClearFields()
		{
			_List = null;
		}

		public ILinkedIdentifierList List
		{
			get { return _List; }
		}
	}
}
