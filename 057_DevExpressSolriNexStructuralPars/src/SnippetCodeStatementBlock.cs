using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Statements given as code text, line breaks and all, such as a body taken from the source;
	/// code generation writes the text as it is, with no terminator of its own.
	/// </summary>
	public class SnippetCodeStatementBlock : SnippetCodeStatement
	{
		public SnippetCodeStatementBlock()
		{
		}
		public SnippetCodeStatementBlock(string code)
			: base(code, false)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			SnippetCodeStatementBlock result = new SnippetCodeStatementBlock();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.SnippetCodeStatementBlock; }
		}
	}
}
