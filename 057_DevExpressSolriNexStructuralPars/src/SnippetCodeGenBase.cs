namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Writes the elements given as code text (snippet elements, members, statements, statement
	/// blocks and expressions) for a language that has its own way of writing them; CodeGen hands
	/// them to it when the language creates one (CodeGen.CreateSnippetGen).
	/// </summary>
	public abstract class SnippetCodeGenBase : LanguageElementCodeGenBase
	{
		protected SnippetCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// Writes the code of a snippet of any kind.
		/// </summary>
		protected abstract bool GenerateSnippet(LanguageElement snippet);
		protected virtual void GenerateSnippetCodeElement(SnippetCodeElement snippet)
		{
			GenerateSnippet(snippet);
		}
		protected virtual void GenerateSnippetCodeMember(SnippetCodeMember snippet)
		{
			GenerateSnippet(snippet);
		}
		protected virtual void GenerateSnippetCodeStatement(SnippetCodeStatement snippet)
		{
			GenerateSnippet(snippet);
		}
		protected virtual void GenerateSnippetCodeStatementBlock(SnippetCodeStatementBlock snippet)
		{
			GenerateSnippet(snippet);
		}
		protected virtual void GenerateSnippetExpression(SnippetExpression snippet)
		{
			GenerateSnippet(snippet);
		}
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is SnippetCodeStatementBlock)
				GenerateSnippetCodeStatementBlock((SnippetCodeStatementBlock)element);
			else if (element is SnippetCodeStatement)
				GenerateSnippetCodeStatement((SnippetCodeStatement)element);
			else if (element is SnippetCodeMember)
				GenerateSnippetCodeMember((SnippetCodeMember)element);
			else if (element is SnippetExpression)
				GenerateSnippetExpression((SnippetExpression)element);
			else if (element is SnippetCodeElement)
				GenerateSnippetCodeElement((SnippetCodeElement)element);
			else if (element is ISnippetCodeElement)
				return GenerateSnippet(element);
			else
				return false;
			return true;
		}
	}
}
