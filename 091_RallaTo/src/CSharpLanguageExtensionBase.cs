using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// The C# language as its plug-in (CSharpLanguage) hands it to the core: its parser, its
	/// keywords, standard types, numbers and tokens, the elements that fold, code generation,
	/// adding an interface or an ancestor to a type in the active document, the conversions of
	/// the built-in types and the checks of names typed into links. One parser, C# 3.0, reads
	/// the sources of every IDE version.
	/// </summary>
	public class CSharpLanguageExtensionBase : LanguageParserBase
	{
		Hashtable _WideningConversionTable;
		Hashtable _NarrowingConversionTable;

		public static CSharpLanguageExtensionBase FromVisualStudioVersion(VisualStudioVersion vsVersion)
		{
			return new CSharpLanguageExtensionBase();
		}

		protected override ParserBase CreateParser()
		{
			return new CSharp30Parser();
		}
		public override LanguageTokensBase Tokens
		{
			get { return CSharpTokens.Instance; }
		}
		public override string MemberAccessOperator
		{
			get { return "."; }
		}

		#region Names, keywords, numbers and tokens
		public override string GetFullTypeName(string simpleName)
		{
			return Parser.GetFullTypeName(simpleName);
		}
		public override string GetSimpleTypeName(string fullName)
		{
			return CSharp30Parser.GetSimpleTypeName(fullName);
		}
		public override bool IsStandardType(string typeName)
		{
			return Tokens.IsStandardType(typeName);
		}
		public override bool CheckKeyword(string keyword)
		{
			return Tokens.IsKeyword(keyword);
		}
		/// <summary>
		/// True when the text is one numeric literal.
		/// </summary>
		public override bool CheckNumber(string number)
		{
			TokenCollection tokens = GetTokenCollection(number);
			return tokens.Count == 1 && tokens[0].Value == number && Tokens.IsNumber(tokens[0].Type);
		}
		public override TokenCollection GetTokenCollection(string text)
		{
			return CSharpTokens.GetTokens(text);
		}
		/// <summary>
		/// The name of the token's category (TokenCategory) for coloring.
		/// </summary>
		public override string GetTokenCategory(Token token)
		{
			TokenCategory category = TokenCategory.Operator;
			if (token == null)
				category = TokenCategory.Unknown;
			else if (token.Type == TokenType.XmlDocComment || token.Type == TokenType.XmlMultiLineDocComment)
				category = TokenCategory.XmlComment;
			else if (CSharpTokenReader.IsComment(token.Type))
				category = TokenCategory.Comment;
			else if (CSharpTokenReader.IsDirective(token.Type))
				category = TokenCategory.PreprocessorKeyword;
			else if (CSharpTokens.IsKeywordType(token.Type))
				category = TokenCategory.Keyword;
			else if (token.Type == TokenType.Identifier)
				category = TokenCategory.Identifier;
			else if (Tokens.IsNumber(token.Type))
				category = TokenCategory.Number;
			else if (token.Type >= TokenType.CharLiteral && token.Type <= TokenType.VerbatimStringLiteral)
				category = TokenCategory.String;
			return category.ToString();
		}
		public override string GetContinueStatement()
		{
			return "continue;";
		}
		#endregion

		#region Code
		public override CodeGen GetCodeGenerator()
		{
			return new CSharpCodeGen();
		}
		public override ElementBuilder GetElementBuilder()
		{
			return new ElementBuilder();
		}
		public override Expression GetNullReferenceExpression()
		{
			return new PrimitiveExpression("null");
		}
		public override TypeReferenceExpression GetObjectTypeReferenceExpression()
		{
			return new TypeReferenceExpression("object");
		}
		/// <summary>
		/// The interface as the type's ancestor list writes it: after a colon when it is the first
		/// ancestor, else after a comma.
		/// </summary>
		public override string GenerateImplementsCode(Interface element, Member member, bool isFirstImplements)
		{
			if (element == null)
				return String.Empty;
			return (isFirstImplements ? " : " : ", ") + GetTypeReferenceCode(element);
		}
		public override string GenerateInheritsCode(TypeDeclaration ancestor)
		{
			return ancestor == null ? String.Empty : GetTypeReferenceCode(ancestor);
		}
		string GetTypeReferenceCode(TypeDeclaration type)
		{
			TypeReferenceExpression expression = new TypeReferenceExpression(type.Name);
			if (type.IsGeneric)
				foreach (TypeParameter parameter in type.GenericModifier.TypeParameters)
					expression.TypeArguments.Add(new TypeReferenceExpression(parameter.Name));
			return GetCodeGenerator().GenerateCode(expression);
		}
		/// <summary>
		/// Adds the interface to the type's ancestor list in the active document.
		/// </summary>
		public override void ImplementInterfaceForType(TypeDeclaration type, Interface newInterface)
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null || type == null || newInterface == null)
				return;
			string code = SolriNex.Language.GetImplementsCode(newInterface, null, !HasAncestors(type));
			if (!SolriNex.StrUtil.IsNullOrEmpty(code))
				document.InsertText(GetAncestorListEnd(type), code);
		}
		/// <summary>
		/// Makes ancestor the base class of type in the active document: it goes first in the
		/// ancestor list.
		/// </summary>
		public override void InheritType(TypeDeclaration type, TypeDeclaration ancestor)
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null || type == null || ancestor == null)
				return;
			string code = GenerateInheritsCode(ancestor);
			if (HasAncestors(type))
				document.InsertText(GetFirstAncestor(type).Range.Start, code + ", ");
			else
				document.InsertText(GetAncestorListEnd(type), " : " + code);
		}
		static bool HasAncestors(TypeDeclaration type)
		{
			return GetFirstAncestor(type) != null;
		}
		static TypeReferenceExpression GetFirstAncestor(TypeDeclaration type)
		{
			if (type.PrimaryAncestorType != null)
				return type.PrimaryAncestorType;
			return type.SecondaryAncestorTypes.Count > 0 ? type.SecondaryAncestorTypes[0] : null;
		}
		/// <summary>
		/// Where the type's ancestor list ends: after its last ancestor, else after its name and
		/// type parameters.
		/// </summary>
		static SourcePoint GetAncestorListEnd(TypeDeclaration type)
		{
			SourcePoint end = type.IsGeneric && !type.GenericModifier.Range.IsEmpty ? type.GenericModifier.Range.End : type.NameRange.End;
			if (type.PrimaryAncestorType != null && type.PrimaryAncestorType.Range.End > end)
				end = type.PrimaryAncestorType.Range.End;
			foreach (TypeReferenceExpression ancestor in type.SecondaryAncestorTypes)
				if (ancestor.Range.End > end)
					end = ancestor.Range.End;
			return end;
		}
		#endregion

		#region Folding
		/// <summary>
		/// Namespaces, types, members with bodies, regions and comments over more than one line
		/// fold.
		/// </summary>
		protected internal bool IsLanguageElementCollapsible(LanguageElement element)
		{
			if (element == null || element.Range.Start.Line == element.Range.End.Line)
				return false;
			if (element is Comment || element is RegionDirective || element is Namespace || element is TypeDeclaration)
				return true;
			return element is Member && !((Member)element).BlockStart.IsEmpty;
		}
		/// <summary>
		/// A region or comment folds whole; a namespace, type or member folds from the end of
		/// its head (its opening brace's line) to its end.
		/// </summary>
		protected internal SourceRange GetCollapsibleRangeFromLanguageElement(LanguageElement element)
		{
			if (!IsLanguageElementCollapsible(element))
				return SourceRange.Empty;
			if (element is Comment || element is RegionDirective)
				return element.Range;
			SourcePoint start = element.NameRange.IsEmpty ? element.Range.Start : element.NameRange.End;
			DelimiterCapableBlock block = element as DelimiterCapableBlock;
			if (block != null && !block.BlockStart.IsEmpty)
				start = block.BlockStart.Start;
			return new SourceRange(start, element.Range.End);
		}
		#endregion

		#region Projects
		/// <summary>
		/// True for a C# project (the IDE's project kind of C#).
		/// </summary>
		public override bool IsProjectSupported(EnvDTE.Project project)
		{
			return project != null && String.Compare(project.Kind, "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", StringComparison.OrdinalIgnoreCase) == 0;
		}
		public override ProjectLoaderBase CreateProjectLoader()
		{
			return new ProjectLoaderBase();
		}
		#endregion

		#region Conversions
		/// <summary>
		/// The implicit conversions of the built-in types: each full name with those it converts
		/// to implicitly, itself and System.Object included, comma-separated.
		/// </summary>
		public Hashtable GetBuiltInTypeWideningConversionTable()
		{
			if (_WideningConversionTable != null)
				return _WideningConversionTable;
			_WideningConversionTable = new Hashtable();
			AddConversions(_WideningConversionTable, "System.Object", "");
			AddConversions(_WideningConversionTable, "System.String", "");
			AddConversions(_WideningConversionTable, "System.Boolean", "");
			AddConversions(_WideningConversionTable, "System.SByte", "Int16, Int32, Int64, Single, Double, Decimal");
			AddConversions(_WideningConversionTable, "System.Byte", "Int16, UInt16, Int32, UInt32, Int64, UInt64, Single, Double, Decimal");
			AddConversions(_WideningConversionTable, "System.Int16", "Int32, Int64, Single, Double, Decimal");
			AddConversions(_WideningConversionTable, "System.UInt16", "Int32, UInt32, Int64, UInt64, Single, Double, Decimal");
			AddConversions(_WideningConversionTable, "System.Int32", "Int64, Single, Double, Decimal");
			AddConversions(_WideningConversionTable, "System.UInt32", "Int64, UInt64, Single, Double, Decimal");
			AddConversions(_WideningConversionTable, "System.Int64", "Single, Double, Decimal");
			AddConversions(_WideningConversionTable, "System.UInt64", "Single, Double, Decimal");
			AddConversions(_WideningConversionTable, "System.Char", "UInt16, Int32, UInt32, Int64, UInt64, Single, Double, Decimal");
			AddConversions(_WideningConversionTable, "System.Single", "Double");
			AddConversions(_WideningConversionTable, "System.Double", "");
			AddConversions(_WideningConversionTable, "System.Decimal", "");
			return _WideningConversionTable;
		}
		/// <summary>
		/// The explicit (casting) conversions of the built-in numeric types: each full name with
		/// those it converts to only by a cast, comma-separated.
		/// </summary>
		public Hashtable GetBuiltInTypeNarrowingConversionTable()
		{
			if (_NarrowingConversionTable != null)
				return _NarrowingConversionTable;
			_NarrowingConversionTable = new Hashtable();
			AddNarrowing("System.SByte", "Byte, UInt16, UInt32, UInt64, Char");
			AddNarrowing("System.Byte", "SByte, Char");
			AddNarrowing("System.Int16", "SByte, Byte, UInt16, UInt32, UInt64, Char");
			AddNarrowing("System.UInt16", "SByte, Byte, Int16, Char");
			AddNarrowing("System.Int32", "SByte, Byte, Int16, UInt16, UInt32, UInt64, Char");
			AddNarrowing("System.UInt32", "SByte, Byte, Int16, UInt16, Int32, Char");
			AddNarrowing("System.Int64", "SByte, Byte, Int16, UInt16, Int32, UInt32, UInt64, Char");
			AddNarrowing("System.UInt64", "SByte, Byte, Int16, UInt16, Int32, UInt32, Int64, Char");
			AddNarrowing("System.Char", "SByte, Byte, Int16");
			AddNarrowing("System.Single", "SByte, Byte, Int16, UInt16, Int32, UInt32, Int64, UInt64, Char, Decimal");
			AddNarrowing("System.Double", "SByte, Byte, Int16, UInt16, Int32, UInt32, Int64, UInt64, Char, Single, Decimal");
			AddNarrowing("System.Decimal", "SByte, Byte, Int16, UInt16, Int32, UInt32, Int64, UInt64, Char, Single, Double");
			return _NarrowingConversionTable;
		}
		void AddNarrowing(string type, string targets)
		{
			_NarrowingConversionTable.Add(type, "System." + targets.Replace(", ", ", System."));
		}
		/// <summary>
		/// Adds type with itself, the targets (short names in System) and System.Object.
		/// </summary>
		static void AddConversions(Hashtable table, string type, string targets)
		{
			string result = type;
			if (targets.Length > 0)
				result += ", System." + targets.Replace(", ", ", System.");
			if (type != "System.Object")
				result += ", System.Object";
			table.Add(type, result);
		}
		#endregion

		#region Link clients
		protected internal ITypeLinkClient GetTypeLinkClient()
		{
			return new TypeLinkClient();
		}
		protected internal ILinkClient GetLinkClient()
		{
			return new LinkClient();
		}
		/// <summary>
		/// Accepts the characters of an identifier: letters, digits, '_' and a leading '@'.
		/// </summary>
		protected class LinkClient : DefaultLinkClient
		{
			public override bool IsValidInsert(char ch, string text, int position)
			{
				return base.IsValidInsert(ch, text, position) || (ch == '@' && position == 0);
			}
		}
		/// <summary>
		/// Accepts the characters of a type name as well: qualifiers, type arguments, array ranks,
		/// nullable and pointer marks.
		/// </summary>
		protected class TypeLinkClient : LinkClient, ITypeLinkClient
		{
			public override bool IsValidInsert(char ch, string text, int position)
			{
				return base.IsValidInsert(ch, text, position) || "., <>[]?*".IndexOf(ch) >= 0;
			}
		}
		#endregion
	}
}
