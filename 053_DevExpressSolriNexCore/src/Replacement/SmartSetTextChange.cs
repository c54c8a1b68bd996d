using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// A SetTextChange that links ranges of its new text once it is in the document (LinkRanges)
	/// and, with AddBlockIfSingleLine, encloses the new text in a block where it replaces the
	/// single statement that a statement holds without block delimiters.
	/// </summary>
	public class SmartSetTextChange : SetTextChange
	{
		private const string STR_LineBreak = "\r\n";
		private ArrayList _LinkRanges = new ArrayList();
		private ArrayList _Links = new ArrayList();
		private bool _AddBlockIfSingleLine;

		public SmartSetTextChange(DocChangeElement parent, SourceRange range, string newText)
			: base(parent, range, newText)
		{
		}

		/// <summary>
		/// The statement whose undelimited single statement the range holds, if any.
		/// </summary>
		private ParentingStatement GetStatementWithoutBlock(SourceRange range)
		{
			SourceFile fileNode = Parent.FileNode;
			if (fileNode == null)
				return null;
			LanguageElement element = fileNode.GetChildAt(range.Start);
			if (element == null)
				return null;
			ParentingStatement statement = element.GetParentParentingStatement();
			if (statement == null || statement.BlockType == DelimiterBlockType.Explicit)
				return null;
			return statement;
		}
		protected override string FormatNewText(TextDocument document, SourceRange range, string text)
		{
			if (!_AddBlockIfSingleLine)
				return text;
			ParentingStatement statement = GetStatementWithoutBlock(range);
			if (statement == null)
				return text;
			BlockInformationArgs block = SolriNex.Language.GetBlockNecessityInformation(statement);
			if (block == null || block.BlockStartTag == string.Empty || block.BlockEndTag == string.Empty)
				return text;
			return block.BlockStartTag + STR_LineBreak + text + STR_LineBreak + block.BlockEndTag;
		}
		protected override void OnExecuted(TextDocument document, SourcePoint textStart)
		{
			foreach (LinkRange linkRange in _LinkRanges)
			{
				ILinkedIdentifierList list = linkRange.List;
				if (list == null)
					list = Parent.GetDefaultLinksList(linkRange.Text);
				if (list == null)
					continue;
				ILinkedIdentifier link = list.Add(linkRange.Range.RestoreToDocument(textStart));
				if (link != null)
					_Links.Add(new DictionaryEntry(list, link));
			}
		}
		public override void ClearLinks()
		{
			foreach (DictionaryEntry entry in _Links)
				((ILinkedIdentifierList)entry.Key).Remove((ILinkedIdentifier)entry.Value);
			_Links.Clear();
		}

		/// <summary>
		/// The LinkRange items to link in the new text.
		/// </summary>
		public ArrayList LinkRanges
		{
			get { return _LinkRanges; }
		}
		public bool AddBlockIfSingleLine
		{
			get { return _AddBlockIfSingleLine; }
			set { _AddBlockIfSingleLine = value; }
		}
	}

	/// <summary>
	/// A SmartSetTextChange that inserts its text at a point.
	/// </summary>
	public class SmartInsertTextChange : SmartSetTextChange
	{
		public SmartInsertTextChange(DocChangeElement parent, SourcePoint point, string text)
			: base(parent, new SourceRange(point, point), text)
		{
		}
	}
}
