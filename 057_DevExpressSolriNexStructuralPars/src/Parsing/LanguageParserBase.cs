using System.Collections;
using EnvDTE;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What a language plug-in knows of its language, apart from the plug-in's language extension
	/// that hands the questions on: its parser, tokens, type names, code generator and element
	/// builder, and how it writes inheritance and interface implementations.
	/// </summary>
	public abstract class LanguageParserBase
	{
		ParserBase _Parser;

		protected abstract ParserBase CreateParser();
		public abstract string GetSimpleTypeName(string fullName);
		public abstract string GetFullTypeName(string simpleName);
		public abstract bool CheckKeyword(string keyword);
		public abstract bool CheckNumber(string number);
		public abstract bool IsStandardType(string typeName);
		public abstract string GetContinueStatement();
		public abstract ProjectLoaderBase CreateProjectLoader();
		public abstract bool IsProjectSupported(Project project);
		public abstract TokenCollection GetTokenCollection(string text);
		public abstract string GetTokenCategory(Token token);
		public abstract ElementBuilder GetElementBuilder();
		public abstract CodeGen GetCodeGenerator();
		public abstract string GenerateImplementsCode(Interface element, Member member, bool isFirstImplements);
		public abstract void ImplementInterfaceForType(TypeDeclaration type, Interface newInterface);
		public abstract string GenerateInheritsCode(TypeDeclaration ancestor);
		public abstract void InheritType(TypeDeclaration type, TypeDeclaration ancestor);
		public abstract Expression GetNullReferenceExpression();
		public abstract TypeReferenceExpression GetObjectTypeReferenceExpression();

		/// <summary>
		/// The reference "qualifier.reference", such as String.Empty.
		/// </summary>
		protected virtual Expression GetQualifiedElementReferernce(string qualifier, string reference)
		{
			return new QualifiedElementReference(new ElementReferenceExpression(qualifier), reference, SourceRange.Empty);
		}
		/// <summary>
		/// The value a variable of the primitive's type starts with: zero for a number, False for
		/// a Boolean, DateTime.MinValue, Char.MinValue, and the null reference for the rest.
		/// </summary>
		public virtual Expression GetDefaultValueExpression(PrimitiveExpression primitive)
		{
			if (primitive == null)
				return null;
			switch (primitive.PrimitiveType)
			{
				case PrimitiveType.Byte:
				case PrimitiveType.SByte:
				case PrimitiveType.Int16:
				case PrimitiveType.Int32:
				case PrimitiveType.Int64:
				case PrimitiveType.UInt16:
				case PrimitiveType.UInt32:
				case PrimitiveType.UInt64:
				case PrimitiveType.Single:
				case PrimitiveType.Double:
				case PrimitiveType.Decimal:
					PrimitiveExpression zero = new PrimitiveExpression("0");
					zero.PrimitiveValue = 0;
					zero.PrimitiveType = PrimitiveType.Int32;
					return zero;
				case PrimitiveType.Boolean:
					PrimitiveExpression no = new PrimitiveExpression(false.ToString());
					no.PrimitiveValue = false;
					no.PrimitiveType = PrimitiveType.Boolean;
					return no;
				case PrimitiveType.DateTime:
					return GetQualifiedElementReferernce("DateTime", "MinValue");
				case PrimitiveType.Char:
					return GetQualifiedElementReferernce("Char", "MinValue");
			}
			return GetNullReferenceExpression();
		}
		/// <summary>
		/// Puts a token for each comment among tokens, in the order of their places in the text.
		/// </summary>
		protected void AddComments(TokenCollection tokens, CommentCollection comments)
		{
			if (tokens == null || comments == null)
				return;
			foreach (Comment comment in comments)
			{
				SourceRange range = comment.Range;
				Token token = new Token(comment.StartPos, comment.EndPos, range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset, CommentTokenType, comment.Name);
				int index = 0;
				while (index < tokens.Count && tokens[index].StartPosition <= token.StartPosition)
					index++;
				tokens.Insert(index, token);
			}
		}

		/// <summary>
		/// The kind of the tokens that AddComments puts in for comments; no kind of a language's
		/// own tokens.
		/// </summary>
		public const int CommentTokenType = -1;
		/// <summary>
		/// The language's parser, made on first use.
		/// </summary>
		public ParserBase Parser
		{
			get
			{
				if (_Parser == null)
					_Parser = CreateParser();
				return _Parser;
			}
		}
		public abstract LanguageTokensBase Tokens { get; }
		public abstract string MemberAccessOperator { get; }
		/// <summary>
		/// True for a language with macros that expand in its source (C++).
		/// </summary>
		public virtual bool SupportsMacroses
		{
			get { return false; }
		}
	}
}
