using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Code text that stands for elements (members, statements) in a built tree; code generation
	/// writes it as it is.
	/// </summary>
	public class SnippetCodeElement : LanguageElement, ISnippetCodeElement
	{
		string _Code = String.Empty;

		public SnippetCodeElement()
		{
		}
		public SnippetCodeElement(string code)
		{
			_Code = code == null ? String.Empty : code;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SnippetCodeElement snippet = source as SnippetCodeElement;
			if (snippet != null)
				_Code = snippet._Code;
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
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.SnippetCodeElement; }
		}
	}
}
