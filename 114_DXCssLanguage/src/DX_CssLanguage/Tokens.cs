/*
 * Assigns each CSS token kind a distinct integer constant, running without gaps from EOF at 0 to
 * MULTILINECOMMENT at 39.
 */
namespace DX_CssLanguage {
	public class Tokens {
		public const int EOF = 0;
		public const int CDO = 1;
		public const int CDC = 2;
		public const int CHARSETSYM = 3;
		public const int STRING = 4;
		public const int SEMICOLON = 5;
		public const int IMPORTSYM = 6;
		public const int URI = 7;
		public const int COMMA = 8;
		public const int MEDIASYM = 9;
		public const int CURLYOPEN = 10;
		public const int CURLYCLOSE = 11;
		public const int IDENT = 12;
		public const int PAGESYM = 13;
		public const int COLON = 14;
		public const int SLASH = 15;
		public const int PLUS = 16;
		public const int GREATER = 17;
		public const int MINUS = 18;
		public const int HASH = 19;
		public const int DOT = 20;
		public const int STAR = 21;
		public const int BRACKETOPEN = 22;
		public const int EQUALSIGN = 23;
		public const int INCLUDES = 24;
		public const int DASHMATCH = 25;
		/// <summary>
		/// NUMBER through FREQ take one contiguous run, 30 to 37, so these value kinds sit next to
		/// each other.
		/// </summary>
		public const int BRACKETCLOSE = 26;
		public const int FUNCTION = 27;
		public const int PARENCLOSE = 28;
		public const int IMPORTANTSYM = 29;
		public const int NUMBER = 30;
		public const int PERCENTAGE = 31;
		public const int LENGTH = 32;
		public const int EMS = 33;
		public const int EXS = 34;
		public const int ANGLE = 35;
		public const int TIME = 36;
		public const int FREQ = 37;
		public const int SINGLELINECOMMENT = 38;
		public const int MULTILINECOMMENT = 39;
		/// <summary>
		/// One past the highest kind: the kinds run from 0 through 39, so 40 counts all of them,
		/// EOF included.
		/// </summary>
		public const int MaxTokens = 40;

		/// <summary>
		/// Left empty, so no token kind is listed here as a keyword.
		/// </summary>
		public static int[] Keywords =  new int[] {
		};
	}
}
