/*
 * Holds a piece of code text as an expression node. The text is never null, because the
 * constructor and the setter both turn null into an empty string.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An expression given as code text, which code generation writes as it is.
	/// </summary>
	public class SnippetExpression : Expression, ISnippetCodeElement
	{
		string _Code = String.Empty;

		public SnippetExpression()
		{
		}
		public SnippetExpression(string code)
		{
			_Code = code == null ? String.Empty : code;
			// The name is set from the code only here; changing Code later leaves the name as it
			// was.
			_Name = _Code;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SnippetExpression snippet = source as SnippetExpression;
			if (snippet != null)
				_Code = snippet._Code;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			SnippetExpression result = new SnippetExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Returns the code text itself, never null.
		/// </summary>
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
			get { return LanguageElementType.SnippetExpression; }
		}
	}
}
