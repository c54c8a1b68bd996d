using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_References {
	/// <summary>
	/// What a row of the usage tree shows: a group (project, file, namespace, type or member) by
	/// its name, or a reference by the text of its line (leading white space off), split round the
	/// reference's name, with the line and offset it stands at and the number of the file that
	/// holds it.
	/// </summary>
	public class NodeInfo {
		readonly IElement _Element;
		readonly NodeType _NodeType;
		readonly int _FileIndex;
		readonly string _Text;
		readonly string _LeftText = string.Empty;
		readonly string _CenterText = string.Empty;
		readonly string _RightText = string.Empty;
		readonly int _Line;
		readonly int _Offset;
		readonly string _LanguageID;
		string _Summary;
		TokenCollection _Tokens;

		NodeInfo(IElement element, NodeType nodeType, int fileIndex, string text) {
			_Element = element;
			_NodeType = nodeType;
			_FileIndex = fileIndex;
			_Text = text == null ? string.Empty : text;
			_LanguageID = SolriNex.Language.GetLanguageID(element);
		}
		NodeInfo(LineReaderBase lineReader, IElement reference, int fileIndex, SourceRange range)
			: this(reference, NodeType.Reference, fileIndex, lineReader.GetLine(range.Start.Line).TrimStart()) {
			_Line = range.Start.Line;
			_Offset = range.Start.Offset;
			string line = lineReader.GetLine(_Line);
			int indent = line.Length - _Text.Length;
			int start = Math.Max(0, Math.Min(_Offset - 1 - indent, _Text.Length));
			int end = range.End.Line == _Line ? Math.Max(start, Math.Min(range.End.Offset - 1 - indent, _Text.Length)) : _Text.Length;
			_LeftText = _Text.Substring(0, start);
			_CenterText = _Text.Substring(start, end - start);
			_RightText = _Text.Substring(end);
		}

		/// <summary>
		/// The row of a group; null for an element that groups nothing.
		/// </summary>
		public static NodeInfo Create(IElement element, int fileIndex) {
			NodeType nodeType;
			if (element is IProjectElement)
				nodeType = NodeType.Project;
			else if (element is ISourceFile)
				nodeType = NodeType.File;
			else if (element is INamespaceElement)
				nodeType = NodeType.Namespace;
			else if (element is ITypeElement)
				nodeType = NodeType.Type;
			else if (element is IMemberElement)
				nodeType = NodeType.Member;
			else
				return null;
			return new NodeInfo(element, nodeType, fileIndex, nodeType == NodeType.Namespace ? element.FullName : element.Name);
		}
		/// <summary>
		/// The row of a reference, at its name.
		/// </summary>
		public static NodeInfo Create(LineReaderBase lineReader, IElement reference, int fileIndex) {
			ITextRangeCollection ranges = reference.NameRanges != null && reference.NameRanges.Count > 0 ? reference.NameRanges : reference.Ranges;
			if (lineReader == null || ranges == null || ranges.Count == 0)
				return null;
			return new NodeInfo(lineReader, reference, fileIndex, (SourceRange)ranges[0]);
		}

		/// <summary>
		/// The references under the row: 1 for a reference, else the sum of its rows'.
		/// </summary>
		public int GetTotalRefCount(TreeListNode node) {
			if (IsReference)
				return 1;
			int result = 0;
			if (node != null)
				foreach (TreeListNode child in node.Nodes) {
					NodeInfo info = child.Tag as NodeInfo;
					if (info != null)
						result += info.GetTotalRefCount(child);
				}
			return result;
		}
		public void SetSummary(string summary) {
			_Summary = summary;
		}

		public IElement Element {
			get { return _Element; }
		}
		public NodeType NodeType {
			get { return _NodeType; }
		}
		public bool IsReference {
			get { return _NodeType == NodeType.Reference; }
		}
		public int FileIndex {
			get { return _FileIndex; }
		}
		public string Text {
			get { return _Text; }
		}
		public object QuickText {
			get { return _Text; }
		}
		public string LeftText {
			get { return _LeftText; }
		}
		public string CenterText {
			get { return _CenterText; }
		}
		public string RightText {
			get { return _RightText; }
		}
		public int Line {
			get { return _Line; }
		}
		public int Offset {
			get { return _Offset; }
		}
		public string LanguageID {
			get { return _LanguageID; }
		}
		/// <summary>
		/// The group's count of references, as the window words it; null until it is set.
		/// </summary>
		public string Summary {
			get { return _Summary; }
		}
		public int ImageIndex {
			get { return IsReference ? -1 : _Element.ImageIndex; }
		}
		/// <summary>
		/// The tokens of a reference's text in its language, read when first asked for.
		/// </summary>
		public TokenCollection Tokens {
			get {
				if (_Tokens == null)
					_Tokens = SolriNex.Language.GetTokens(_Text, _LanguageID);
				return _Tokens;
			}
		}
	}
}
