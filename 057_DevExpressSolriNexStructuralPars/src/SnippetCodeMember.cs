using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A member given as code text; code generation writes the text as it is (through the
	/// language's snippet generator, SnippetCodeGenBase.GenerateSnippetCodeMember).
	/// </summary>
	public class SnippetCodeMember : Member, ISnippetCodeElement
	{
		string _Code = String.Empty;

		public SnippetCodeMember()
		{
		}
		public SnippetCodeMember(string code)
		{
			_Code = code == null ? String.Empty : code;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SnippetCodeMember snippet = source as SnippetCodeMember;
			if (snippet != null)
				_Code = snippet._Code;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			SnippetCodeMember result = new SnippetCodeMember();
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
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.SnippetCodeMember; }
		}
	}
}
