using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Where a parse starts and what it reads: the element the parsed elements go into, the
	/// document, the source reader and the range to parse.
	/// </summary>
	public class ParserContext
	{
		LanguageElement _Context;
		LanguageElement _ContextAfterParse;
		SourceFile _SourceFile;
		IDocument _Document;
		ISourceReader _SourceReader;
		SourceRange _ParseRange;
		bool _AllowCommentsInParseTree;
		RegionDirective _RegionContext;
		CompilerDirective _CompilerDirectiveContext;
		TextStringCollection _TextStrings;
		CommentCollection _Comments = new CommentCollection();

		/// <summary>
		/// Fills what is not set from what is: the document's file node as context and file, and
		/// the file the context belongs to.
		/// </summary>
		public void AutoSetValues()
		{
			if (_Context == null && _Document != null)
				_Context = _Document.FileNode;
			if (_SourceFile == null && _Context != null)
				_SourceFile = _Context.FileNode;
		}

		public LanguageElement Context
		{
			get { return _Context; }
			set { _Context = value; }
		}
		/// <summary>
		/// The context the parser was in when the parse ended.
		/// </summary>
		public LanguageElement ContextAfterParse
		{
			get { return _ContextAfterParse; }
			set { _ContextAfterParse = value; }
		}
		public SourceFile SourceFile
		{
			get { return _SourceFile; }
			set { _SourceFile = value; }
		}
		public IDocument Document
		{
			get { return _Document; }
			set { _Document = value; }
		}
		public ISourceReader SourceReader
		{
			get { return _SourceReader; }
			set { _SourceReader = value; }
		}
		public SourceRange ParseRange
		{
			get { return _ParseRange; }
			set { _ParseRange = value; }
		}
		/// <summary>
		/// The region that the parsed regions go into.
		/// </summary>
		public RegionDirective RegionContext
		{
			get { return _RegionContext; }
			set { _RegionContext = value; }
		}
		/// <summary>
		/// The compiler directive that the parsed directives go into.
		/// </summary>
		public CompilerDirective CompilerDirectiveContext
		{
			get { return _CompilerDirectiveContext; }
			set { _CompilerDirectiveContext = value; }
		}
		/// <summary>
		/// The collection that the parsed string literals go into.
		/// </summary>
		public TextStringCollection TextStrings
		{
			get { return _TextStrings; }
			set { _TextStrings = value; }
		}
		/// <summary>
		/// The comments the parse read.
		/// </summary>
		public CommentCollection Comments
		{
			get { return _Comments; }
		}
		public bool AllowCommentsInParseTree
		{
			get { return _AllowCommentsInParseTree; }
			set { _AllowCommentsInParseTree = value; }
		}
	}
}
