using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A statement given as code text. Code generation writes the text, ends it with the
	/// language's statement terminator when AddsTerminator is set, and puts it in a block of its
	/// own when NeedsBlock is.
	/// </summary>
	public class SnippetCodeStatement : Statement, ISnippetCodeElement
	{
		string _Code = String.Empty;
		bool _AddsTerminator = true;
		bool _NeedsBlock;

		public SnippetCodeStatement()
		{
		}
		public SnippetCodeStatement(string code)
			: this(code, true)
		{
		}
		public SnippetCodeStatement(string code, bool addsTerminator)
			: this(code, addsTerminator, false)
		{
		}
		public SnippetCodeStatement(string code, bool addsTerminator, bool needsBlock)
		{
			_Code = code == null ? String.Empty : code;
			_AddsTerminator = addsTerminator;
			_NeedsBlock = needsBlock;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SnippetCodeStatement snippet = source as SnippetCodeStatement;
			if (snippet == null)
				return;
			_Code = snippet._Code;
			_AddsTerminator = snippet._AddsTerminator;
			_NeedsBlock = snippet._NeedsBlock;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			SnippetCodeStatement result = new SnippetCodeStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override string ToString()
		{
			return _Code;
		}

		public string Code
		{
			get { return _Code; }
			set { _Code = value == null ? String.Empty : value; }
		}
		public bool AddsTerminator
		{
			get { return _AddsTerminator; }
		}
		public bool NeedsBlock
		{
			get { return _NeedsBlock; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.SnippetCodeStatement; }
		}
	}
}
