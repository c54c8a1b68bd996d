using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A language's expression parser: reads an expression or a type reference from source text,
	/// for the parser it belongs to. The language's subclass gives the parts of its grammar.
	/// </summary>
	public abstract class ExpressionParserBase
	{
		readonly ParserBase _Parser;

		protected ExpressionParserBase(ParserBase parser)
		{
			_Parser = parser;
		}

		/// <summary>
		/// The expression the reader holds, or null.
		/// </summary>
		public abstract Expression Parse(ISourceReader reader);
		/// <summary>
		/// The type reference the reader holds, or null: its text read by the text form. A
		/// language's parser gives one of the two forms.
		/// </summary>
		public virtual TypeReferenceExpression ParseTypeReferenceExpression(ISourceReader reader)
		{
			if (reader == null)
				return null;
			using (TextReader text = reader.GetStream())
				return ParseTypeReferenceExpression(text.ReadToEnd());
		}
		/// <summary>
		/// The type reference the text holds, or null: read by the reader form.
		/// </summary>
		public virtual TypeReferenceExpression ParseTypeReferenceExpression(string expression)
		{
			if (expression == null)
				return null;
			return ParseTypeReferenceExpression(new SourceStringReader(expression));
		}
		/// <summary>
		/// The node of a type check ("x is T") of left against right; token is the operator.
		/// </summary>
		protected abstract TypeCheck CreateTypeCheckOperator(Expression left, Token token, Expression right);
		/// <summary>
		/// The type arguments that start the queue, taken off it.
		/// </summary>
		protected abstract TypeReferenceExpressionCollection ParseGenericTypeArguments(TokenQueueBase queue);
		/// <summary>
		/// The range of a nullable mark ("?") that starts the queue, taken off it.
		/// </summary>
		protected abstract SourceRange ParseNullableTypeModifier(TokenQueueBase queue);

		public ParserBase Parser
		{
			get { return _Parser; }
		}
	}
}
