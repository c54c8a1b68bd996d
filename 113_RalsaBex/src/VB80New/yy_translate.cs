/*
 * Maps each input character to the character the scanner matches on. Tab, newline, carriage return
 * and backspace pass through unchanged. Printable ASCII passes through with uppercase letters
 * lowered. Any other letter, including letter-like numbers, becomes 'c', and every remaining
 * character becomes a space.
 */
using System;
using System.Globalization;

namespace RalsaBex.VB80New
{
	class yy_translate
	{
		public static char translate(char c){
			switch(c){
			    case '\t':
			    case '\n':
			    case '\r':
			    case '\b':
					return c;
				default:
					UnicodeCategory uc;
					// 'A' gives 'a' and '5' gives '5', since this range returns before the broader
					// switch below.
					if(c >= ' ' && c <= '~'){
						uc = Char.GetUnicodeCategory(c);
						if(uc == UnicodeCategory.UppercaseLetter)
							return Char.ToLower(c);
						else
							return c;
					}
					else
						uc = Char.GetUnicodeCategory(c);
					// Only characters outside printable ASCII reach here: 'é' gives 'c', while a
					// non-ASCII digit gives a space.
					switch(uc){
						case UnicodeCategory.LowercaseLetter:
						case UnicodeCategory.UppercaseLetter:
						case UnicodeCategory.OtherLetter:
						case UnicodeCategory.ModifierLetter:
						case UnicodeCategory.TitlecaseLetter:
						case UnicodeCategory.LetterNumber:
							return 'c';
						case UnicodeCategory.DecimalDigitNumber:
						case UnicodeCategory.NonSpacingMark:
						case UnicodeCategory.Format:
						case UnicodeCategory.ConnectorPunctuation:
						case UnicodeCategory.SpacingCombiningMark:
							return ' ';
						default:
							return ' ';
					}
			}
		}
	}
}
