/*
 * Parses a C# constructor initializer such as ": base(x, y)" or ": this()" and renders it back to
 * text. Parse consumes the colon and the keyword. ReadArguments then strips the parentheses around
 * the arguments, which are read by the element parser.
 */
using DevExpress.SolriNex.StructuralParser;
using System.Text;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed ConstructorInitializer element for C-like languages.
	/// </summary>
	public class ConstructorInitializer : DevExpress.SolriNex.StructuralParser.ConstructorInitializer
	{		
		public ConstructorInitializer() : base()
		{			
		}
		protected void ReadArguments(ParseData data)
		{
			// The opening parenthesis is dropped only if present, so argument reading starts at
			// the first argument token.
			if ((data.TokenCount > 0) && data.CurrentToken.Match(TokenType.OpenParen))
				data.Dequeue();
			SetArguments(data.Parser.ElementParser.ReadArguments(data, this));
			// The end is marked on the closing parenthesis before it is dequeued, so the element's
			// range includes it.
			if ((data.TokenCount > 0) && data.CurrentToken.Match(TokenType.CloseParen))
			{
				MarkEndPosition(data);
				data.Dequeue();
			}
		}
		public override string ToString()
		{
			// Any initializer not flagged as this is printed with base.
			string identifier = base.IsThis ? "this" : "base";
			System.Text.StringBuilder output = new System.Text.StringBuilder();
			if (base.Arguments != null)
			{
				for(int i = 0; i < base.Arguments.Count; i++)
				{
					LanguageElement element = base.Arguments[i];
					// Comments among the arguments are left out of the text.
					if (element is Comment)
						continue;
					string comma = (i > 0) ? ", " : "";
					output.AppendFormat("{0}{1}", comma, element.ToString());
				}
			}
			// With IsThis set and arguments a and b, the result is ":this(a, b)".
			return ":" + identifier + "(" + output.ToString() + ")";
		}
		public override void Parse(ParseData data)
		{
			if ((data.TokenCount > 0) && data.CurrentToken.Match(TokenType.Colon))
			{
				data.Dequeue();
				// The token after the colon sets the base or this flag. If it is neither, no flag
				// is set, but the arguments are still read.
				Token token = data.Dequeue();
				if (token.Match(TokenType.Base)) 
					SetIsBase(true);
				else if(token.Match(TokenType.This))
					SetIsThis(true);
				ReadArguments(data);
			}
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ConstructorInitializer result = new ConstructorInitializer();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
