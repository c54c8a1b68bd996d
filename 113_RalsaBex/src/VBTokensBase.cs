using System;
using DevExpress.SolriNex.StructuralParser;
using RalsaBex.VB90;

namespace RalsaBex
{
	/// <summary>
	/// The words of a version of Visual Basic (71, 80 or 90) over the token kinds that the
	/// scanner reads (VB90.Tokens): its keywords, standard types and number literals, and the
	/// framework names of its type keywords.
	/// </summary>
	public abstract class VBTokensBase : LanguageTokensBase
	{
		readonly int _Version;

		protected VBTokensBase(int version)
		{
			_Version = version;
		}

		/// <summary>
		/// True for a word the version reserves, standard type names among them; a word that only
		/// a later version reserves is a name.
		/// </summary>
		public override bool IsKeyword(string value)
		{
			if (String.IsNullOrEmpty(value))
				return false;
			return IsKeyword(VB90Scanner.GetKeyword(value, _Version));
		}
		public bool IsKeyword(int tokenType)
		{
			return Array.IndexOf(Tokens.Keywords, tokenType) >= 0;
		}
		public override bool IsNumber(int tokenType)
		{
			return tokenType == Tokens.IntegerLiteral || tokenType == Tokens.FloatingPointLiteral || tokenType == Tokens.SingleLiteral;
		}
		/// <summary>
		/// True for a type keyword of the version ("Integer", and "UInteger" from Visual Basic 8.0)
		/// or the framework name of one ("System.Int32").
		/// </summary>
		public override bool IsStandardType(string typeName)
		{
			string keyword = VB90Parser.GetSimpleTypeName(typeName);
			if (!IsKeyword(keyword))
				return false;
			string fullName = VB90Parser.FullTypeName(keyword);
			return fullName != null && fullName != keyword;
		}
		/// <summary>
		/// The framework name of a type keyword ("Integer" gives "System.Int32"); other names as
		/// they are.
		/// </summary>
		public string GetFullTypeName(string simpleName)
		{
			if (!IsStandardType(simpleName))
				return simpleName;
			return VB90Parser.FullTypeName(simpleName);
		}
		/// <summary>
		/// The type keyword of a framework name ("System.Int32" gives "Integer"); other names, and
		/// the types the version names no keyword for, as they are.
		/// </summary>
		public string GetSimpleTypeName(string fullName)
		{
			string simpleName = VB90Parser.GetSimpleTypeName(fullName);
			return IsStandardType(simpleName) ? simpleName : fullName;
		}

		/// <summary>
		/// The text of a token kind ("(" or "Class"); empty for names and literals.
		/// </summary>
		public string GetTokenString(int tokenType)
		{
			return VB90Scanner.GetTokenText(tokenType);
		}
		/// <summary>
		/// The version of Visual Basic: 71, 80 or 90.
		/// </summary>
		public int Version
		{
			get { return _Version; }
		}
	}

	/// <summary>
	/// The words of Visual Basic 7.1 (Visual Studio 2002 and 2003).
	/// </summary>
	public class VB71Tokens : VBTokensBase
	{
		static readonly VB71Tokens _Instance = new VB71Tokens();

		VB71Tokens()
			: base(71)
		{
		}
		public static VB71Tokens Instance
		{
			get { return _Instance; }
		}
	}

	/// <summary>
	/// The words of Visual Basic 8.0 (Visual Studio 2005).
	/// </summary>
	public class VB80Tokens : VBTokensBase
	{
		static readonly VB80Tokens _Instance = new VB80Tokens();

		VB80Tokens()
			: base(80)
		{
		}
		public static VB80Tokens Instance
		{
			get { return _Instance; }
		}
	}
}
