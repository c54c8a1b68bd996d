using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// Replaces the text of a range by new text. The line terminator options tell whether the new
	/// text is set on lines of its own: a line break (with the indentation of the line the change
	/// starts on) goes in before it (StartTerminatorOptions) and after it (EndTerminatorOptions).
	/// </summary>
	public class SetTextChange : Change
	{
		private const string STR_LineBreak = "\r\n";
		private string _NewText;
		private LineTerminatorOptions _StartTerminatorOptions = LineTerminatorOptions.NeverInsert;
		private LineTerminatorOptions _EndTerminatorOptions = LineTerminatorOptions.NeverInsert;

		public SetTextChange(DocChangeElement parent, SourceRange range, string newText)
			: base(parent, range)
		{
			_NewText = newText == null ? string.Empty : newText;
		}

		private static bool IsBlank(string text)
		{
			return text == null || text.Trim().Length == 0;
		}
		private static bool StartsWithLineBreak(string text)
		{
			return text.StartsWith("\r") || text.StartsWith("\n");
		}
		private static bool EndsWithLineBreak(string text)
		{
			return text.EndsWith("\r") || text.EndsWith("\n");
		}
		/// <summary>
		/// AlwaysInsert adds the line break; Detect adds it unless the text has one on that side
		/// already or the document's line holds nothing but blanks beyond the border.
		/// </summary>
		private static bool NeedsLineBreak(LineTerminatorOptions options, bool textHasOne, string lineBeyond)
		{
			if (options == LineTerminatorOptions.AlwaysInsert)
				return true;
			if (options == LineTerminatorOptions.Detect)
				return !textHasOne && !IsBlank(lineBeyond);
			return false;
		}
		protected static string GetIndentation(string line)
		{
			if (line == null)
				return string.Empty;
			int length = 0;
			while (length < line.Length && (line[length] == ' ' || line[length] == '\t'))
				length++;
			return line.Substring(0, length);
		}
		/// <summary>
		/// The text that goes into the range: NewText (as FormatNewText gives it) with the line
		/// breaks that the terminator options ask for; prefix is what goes before NewText.
		/// </summary>
		private string GetTextToInsert(TextDocument document, SourceRange range, out string prefix)
		{
			string text = FormatNewText(document, range, _NewText);
			string startLine = document.GetLine(range.Start.Line);
			string endLine = range.End.Line == range.Start.Line ? startLine : document.GetLine(range.End.Line);
			string indentation = GetIndentation(startLine);
			string before = startLine.Substring(0, Math.Min(range.Start.Offset - 1, startLine.Length));
			string after = endLine.Substring(Math.Min(range.End.Offset - 1, endLine.Length));
			prefix = string.Empty;
			if (NeedsLineBreak(_StartTerminatorOptions, StartsWithLineBreak(text), before))
				prefix = STR_LineBreak + indentation;
			if (NeedsLineBreak(_EndTerminatorOptions, EndsWithLineBreak(text), after))
				text += STR_LineBreak + indentation;
			return prefix + text;
		}
		/// <summary>
		/// The new text as it goes into range; descendants indent or enclose it.
		/// </summary>
		protected virtual string FormatNewText(TextDocument document, SourceRange range, string text)
		{
			return text;
		}
		/// <summary>
		/// Called once the text is in the document: textStart is where NewText begins.
		/// </summary>
		protected virtual void OnExecuted(TextDocument document, SourcePoint textStart)
		{
		}
		/// <summary>
		/// Sets the text in the open document. The change's own edit points are let go during the
		/// edit, so the range afterwards covers exactly the new text. A change to a file that is
		/// not open is made with the other file changes (FormFileChanges).
		/// </summary>
		public override void Execute(DocChangeContext context)
		{
			TextDocument document = Parent == null ? null : Parent.Document;
			if (document == null)
				return;
			SourceRange range = GetChangeRange();
			if (range.IsEmpty)
				return;
			string prefix;
			string text = GetTextToInsert(document, range, out prefix);
			ReleaseEditPoints();
			SourceRange newRange = document.SetText(range, text);
			SetRange(newRange);
			SourcePoint textStart = newRange.Start;
			if (prefix.Length > 0)
				textStart = new SourcePoint(newRange.Start.Line + 1, prefix.Length - STR_LineBreak.Length + 1);
			OnExecuted(document, textStart);
		}
		/// <summary>
		/// Adds this change as a file change of the parent's file, for a file that is not open.
		/// </summary>
		public void AddFileChanges(FileChangeCollection fileChanges, DocChangeContext context)
		{
			if (fileChanges == null || Parent == null)
				return;
			fileChanges.Add(new FileChange(Parent.DocumentFullName, GetChangeRange(), _NewText));
		}

		public SourceRange Range
		{
			get { return GetChangeRange(); }
		}
		public string NewText
		{
			get { return _NewText; }
			set { _NewText = value == null ? string.Empty : value; }
		}
		public LineTerminatorOptions StartTerminatorOptions
		{
			get { return _StartTerminatorOptions; }
			set { _StartTerminatorOptions = value; }
		}
		public LineTerminatorOptions EndTerminatorOptions
		{
			get { return _EndTerminatorOptions; }
			set { _EndTerminatorOptions = value; }
		}
	}
}
