/*
 * Splits one line of Delphi or C# source into a list of tokens, lets callers edit that list, and
 * rebuilds text from it. Each token holds its text and the count of whitespace that followed it.
 * The two tokenizers are character-by-character state machines that append to the list.
 * ConvertTokensToCS rewrites Delphi operators and string literals in place, and the bracket and
 * phrase-bound searches find operand ranges by index. SwapPhrases, EncloseInParens and
 * RemoveSurplusParens rearrange those ranges, and BuildSubString turns a range back into text. All
 * of these share the one token list, so an index found by one call goes stale once another call
 * inserts or removes tokens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_SelectionInversion
{
  /// <summary>
  /// Typed wrapper over CollectionBase's List in which every element is a Token; the string indexer
  /// exposes only Text, so spacing is read through Spaces(index) or GetToken.
  /// </summary>
  public class TokenHelper : System.Collections.CollectionBase
  {
    /// <summary>
    /// One token holds its text plus Spaces, the number of whitespace units that followed it in the
    /// source (space, tab and \0 count one each, a CRLF counts one); BuildSubString writes that
    /// many spaces back after the text.
    /// </summary>
    public class Token
    {
      private string _Text;
      private int _Spaces;

      public string Text
      {
        get { return _Text; }
        set { _Text = value; }
      }

      public int Spaces
      {
        get { return _Spaces; }
        set { _Spaces = value; }
      }

      internal Token(string aText, int aSpaces)
      {
        _Text = aText;
        _Spaces = aSpaces;
      }
    }

    /// <summary>
    /// Delphi string literals are single-quoted; ConvertTokensToCS swaps the outer quotes for
    /// CSQuoteChar.
    /// </summary>
    private const char DelphiQuoteChar = '\'';
    private const char CSQuoteChar = '\"';

    /// <summary>
    /// Case-sensitive list of words and symbols; TokenizeDelphiText treats a + or - that follows
    /// one of these as a sign rather than a binary operator.
    /// </summary>
    private StringCollection _DelphiOperators = new StringCollection();
    public StringCollection DelphiOperators
    {
      get { return _DelphiOperators; }
    }

    /// <summary>
    /// The C# tokenizer uses this list for sign detection and for two-character operator lookup,
    /// and the phrase-bound searches use it to stop at operator tokens.
    /// </summary>
    private StringCollection _CSharpOperators = new StringCollection();
    public StringCollection CSharpOperators
    {
      get { return _CSharpOperators; }
    }

    public static bool IsTokenChar(char aChar)
    {
      return IsCSharpTokenChar(aChar);
    }

    public static bool IsDelphiTokenChar(char aChar)
    {
      return char.IsLetterOrDigit(aChar) || ("_^@#".IndexOf(aChar) >= 0);
    }

    public static bool IsCSharpTokenChar(char aChar)
    {
      return char.IsLetterOrDigit(aChar) || (aChar == '_');
    }

    public TokenHelper()
    {
      _DelphiOperators.Add("as");
      _DelphiOperators.Add("is");
      _DelphiOperators.Add("in");
      _DelphiOperators.Add("not");
      _DelphiOperators.Add("and");
      _DelphiOperators.Add("or");
      _DelphiOperators.Add("xor");
      _DelphiOperators.Add("div");
      _DelphiOperators.Add("mod");
      _DelphiOperators.Add("shl");
      _DelphiOperators.Add("shr");
      _DelphiOperators.Add("<");
      _DelphiOperators.Add(">");
      _DelphiOperators.Add("<=");
      _DelphiOperators.Add(">=");
      _DelphiOperators.Add("<>");
      _DelphiOperators.Add("=");
      _DelphiOperators.Add(":=");

      _CSharpOperators.Add(">>");
      _CSharpOperators.Add("<<");
      _CSharpOperators.Add("<");
      _CSharpOperators.Add(">");
      _CSharpOperators.Add("<=");
      _CSharpOperators.Add(">=");
      _CSharpOperators.Add("!=");
      _CSharpOperators.Add("=");
      _CSharpOperators.Add("==");
      _CSharpOperators.Add("&");
      _CSharpOperators.Add("^");
      _CSharpOperators.Add("|");
      _CSharpOperators.Add("&&");
      _CSharpOperators.Add("||");
      _CSharpOperators.Add("*=");
      _CSharpOperators.Add("/=");
      _CSharpOperators.Add("%=");
      _CSharpOperators.Add("+=");
      _CSharpOperators.Add("-=");
      _CSharpOperators.Add("<<=");
      _CSharpOperators.Add(">>=");
      _CSharpOperators.Add("&=");
      _CSharpOperators.Add("^=");
      _CSharpOperators.Add("|=");
    }

    /// <summary>
    /// All additions go through here and store the Token object itself, which is how SubList and
    /// SwapPhrases carry existing tokens across lists.
    /// </summary>
    public void Add(Token aToken)
    {
      this.List.Add(aToken);
    }

    public void Add(string aText, int aSpaces)
    {
      this.Add(new Token(aText, aSpaces));
    }

    public void Add(string aText)
    {
      this.Add(aText, 0);
    }

    public void Remove(Token aToken)
    {
      this.List.Remove(aToken);
    }

    public int IndexOf(string aText)
    {
      return this.IndexOf(aText, 0);
    }

    /// <summary>
    /// Case-insensitive linear search from aStartIndex; returns the first match or -1, logging the
    /// outcome either way.
    /// </summary>
    public int IndexOf(string aText, int aStartIndex)
    {
      for (int Searching = aStartIndex;
        Searching < this.List.Count;
        Searching++)
      {
        if (String.Compare(this[Searching], aText, true) == 0)
        {
          Log.SendMsg(String.Format("Looking for {0}, found at {1}", aText, Searching));
          return Searching;
        }
      }
      Log.SendMsg(String.Format("Didn't find {0}", aText));
      return -1;
    }

    public void Insert(int aIndex, string aText)
    {
      this.List.Insert(aIndex, new Token(aText, 0));
    }

    public void Insert(int aIndex, string aText, int aSpaces)
    {
      this.List.Insert(aIndex, new Token(aText, aSpaces));
    }

    /// <summary>
    /// Reads or replaces only the Text of the token at aIndex; its trailing Spaces are left as they
    /// were.
    /// </summary>
    public string this[int aIndex]
    {
      get { return (this.List[aIndex] as Token).Text; }
      set { (this.List[aIndex] as Token).Text = value; }
    }

    public int Spaces(int aIndex)
    {
      return (this.List[aIndex] as Token).Spaces;
    }

    public Token GetToken(int aIndex)
    {
      return this.List[aIndex] as Token;
    }

    /// <summary>
    /// Flushes the pending token text with the whitespace count gathered after it, then resets both
    /// for the next token. With empty pending text nothing is added and aSpaces is kept, which is
    /// why callers reset SpaceCount themselves afterwards.
    /// </summary>
    private bool CheckAddToken(ref string aToken, ref int aSpaces)
    {
      bool Result = (aToken != "");
      if (Result)
      {
        this.Add(aToken, aSpaces);
        aToken = "";
        aSpaces = 0;
      }
      return Result;
    }

    public void TokenizeDelphiText(string aText)
    {
      bool inString = false;
      int SpaceCount = 0;
      bool OperatorOpen = false;
      bool NegativeSign = false;
      string Token = "";
      bool inIgnoreBlock1 = false;
      bool inIgnoreBlock2 = false;
      bool inIgnoreBlock3 = false;
      for (int Looking = 0; Looking < aText.Length; Looking++)
      {
        char CurrChar = aText[Looking];
        // Inside a string everything except a quote is literal, so comment markers and spaces
        // there are kept.
        if (inString && CurrChar != DelphiQuoteChar)
        {
          Token += CurrChar;
        }
        else if (inIgnoreBlock1)
        {
          // A brace comment ends at the first }, with no nesting.
          if (CurrChar == '}')
          {
            Token += "*/";
            inIgnoreBlock1 = false;
          }
          else
          {
            Token += CurrChar;
          }
        }
        else if (inIgnoreBlock2)
        {
          if ((CurrChar == '*') && (Looking < aText.Length - 1) && aText[Looking + 1] == ')')
          {
            Token += "*/";
            ++Looking;
            inIgnoreBlock2 = false;
          }
          else
          {
            Token += CurrChar;
          }
        }
        else if (inIgnoreBlock3)
        {
          // The CRLF ending a // comment is consumed without adding to SpaceCount; BuildSubString
          // later restores a line break after any // token.
          if ((CurrChar == '\r') && (Looking < aText.Length - 1) && aText[Looking + 1] == '\n')
          {
            ++Looking;
            inIgnoreBlock3 = false;
          }
          else
          {
            Token += CurrChar;
          }
        }
        else if (CurrChar == '{')
        {
          inIgnoreBlock1 = true;
          // Flush any pending token first so the comment starts its own token.
          this.CheckAddToken(ref Token, ref SpaceCount);
          Token = "/*";
        }
        else if ((CurrChar == '(') && (Looking < aText.Length - 1) && aText[Looking + 1] == '*')
        {
          inIgnoreBlock2 = true;
          this.CheckAddToken(ref Token, ref SpaceCount);
          ++Looking;
          Token = "/*";
        }
        else if ((CurrChar == '/') && (Looking < aText.Length - 1) && aText[Looking + 1] == '/')
        {
          inIgnoreBlock3 = true;
          this.CheckAddToken(ref Token, ref SpaceCount);
          ++Looking;
          Token = "//";
        }
        else if (SolriNex.StrUtil.CharIn(CurrChar, "\0\t "))
        {
          // Whitespace is not a token; it only lengthens the gap recorded on the token that
          // precedes it.
          ++SpaceCount;
        }
        else if ((CurrChar == '\r') && (Looking < aText.Length - 1) && aText[Looking + 1] == '\n')
        {
          // A CRLF outside a comment counts as a single space, so multi-line text rebuilds onto
          // one line.
          ++Looking;
          ++SpaceCount;
        }
        else
        {
          if (CurrChar == DelphiQuoteChar)
          {
            if (inString)
            {
              // A doubled quote inside a string is an escaped quote: both characters are kept and
              // the string stays open.
              if ((Looking < aText.Length - 1) && (aText[Looking + 1] == DelphiQuoteChar))
              {
                Token += DelphiQuoteChar.ToString() + DelphiQuoteChar;
                ++Looking;
              }
              else
              {
                inString = false;
                Token += DelphiQuoteChar;
              }
            }
            else
            {
              inString = true;
              // The opening quote flushes any pending token and begins a new one holding the
              // quote.
              if (this.CheckAddToken(ref Token, ref SpaceCount))
              {
                OperatorOpen = false;
              }
              Token = DelphiQuoteChar.ToString();
            }
          }
          else if (IsDelphiTokenChar(CurrChar))
          {
            // A gap or a just-completed operator means the pending token has ended. The explicit
            // SpaceCount reset covers the case where nothing was pending, such as leading
            // whitespace, so those spaces are not credited to the new token.
            if ((SpaceCount > 0) || OperatorOpen)
            {
              this.CheckAddToken(ref Token, ref SpaceCount);
              SpaceCount = 0;
              OperatorOpen = false;
            }
            Token += CurrChar;
          }
          else
          {
            OperatorOpen = false;
            // A + or - is a sign when a digit follows and the pending token is empty, an open
            // paren or an operator. In x := -5 the pending ":=" matches and is flushed, and the
            // '-' becomes the pending token that the 5 then joins, giving "-5".
            NegativeSign = (SolriNex.StrUtil.CharIn(CurrChar, "+-") && (Looking < aText.Length - 1) && (SolriNex.StrUtil.CharIn(aText[Looking + 1], '0', '9')) && ((Token == "") || (Token == "(") || (this._DelphiOperators.IndexOf(Token) >= 0)));
            CheckAddToken(ref Token, ref SpaceCount);
            if (NegativeSign)
            {
              Token = CurrChar.ToString();
            }
            else if ((Looking < aText.Length - 1) && IsDelphiTokenChar(aText[Looking + 1]))
            {
              // Punctuation directly followed by an identifier character is added at once with no
              // spacing, so the identifier starts a fresh token; (a yields "(" then "a".
              this.Add(CurrChar.ToString());
            }
            else
            {
              Token = CurrChar.ToString();
              // ":", "<" and ">" may absorb the next character into :=, <=, >= or <>. OperatorOpen
              // then forces the next identifier character to start a new token, so x:=5 yields x,
              // :=, 5 instead of ":=5".
              if (SolriNex.StrUtil.CharIn(CurrChar, ":<>") && (Looking < aText.Length - 1))
              {
                OperatorOpen = true;
                char NextChar = aText[Looking + 1];
                switch (NextChar)
                {
                  case '=':
                    Token += NextChar;
                    ++Looking;
                    break;
                  case '>':
                    if (CurrChar == '<')
                    {
                      Token += NextChar;
                      ++Looking;
                    }
                    break;
                }
              }
            }
            // Punctuation resets the gap, since any whitespace before it was attached to the token
            // flushed above.
            SpaceCount = 0;
          }
        }
      }
      // Flush whatever is still pending at end of input, including an unterminated comment or
      // string.
      CheckAddToken(ref Token, ref SpaceCount);
    }

    public void TokenizeCSharpText(string aText)
    {
      const char CSharpQuote = '"'; 
      const char SingleQuote = '\''; 
      bool lInString = false; 
      int SpaceCount = 0; 
      bool OperatorOpen = false; 
      bool NegativeSign = false; 
      string Token = ""; 
      bool inCS1x = false; 
      bool inCS2x = false;

      for (int charIndex = 0; charIndex < aText.Length; charIndex++)
			{
        char currChar = aText[charIndex];
        // nextChar is \0 past the end; the branches still check the index before relying on it.
        char nextChar = (charIndex < aText.Length - 1 ? aText[charIndex + 1] : (char)0);
				
				
				if (lInString && currChar != CSharpQuote)
				{
					Token += currChar.ToString();
              if ((currChar == '\\') && (charIndex < aText.Length - 1) && (nextChar == CSharpQuote)) // fixes \"
              {
                Token += SingleQuote.ToString();
                ++charIndex;
              }
              else if ((currChar == '\\') && (nextChar == '\\'))
              {
                // A doubled backslash is consumed as a pair, so its second backslash cannot be
                // taken as escaping a closing quote that follows it.
                Token += nextChar.ToString();
                ++charIndex;
              }
				}
				else if (inCS1x) // /*
				{
					if ((currChar == '*') && (charIndex < aText.Length - 1) && (nextChar == '/')) // */
					{
						Token += "*/";
						++charIndex;
						inCS1x = false;
					}
					else
					{
						Token += currChar.ToString();
					}
				}
				else if (inCS2x)
				{
					if ((currChar == '\r') && (charIndex < aText.Length - 1) && (nextChar == '\n'))
					{
						++charIndex;
						inCS2x = false;
					}
					else
					{
						Token += currChar.ToString();
					}
				}
				else if ((currChar == '/') && (charIndex < aText.Length - 1) && (nextChar == '*')) // /*
				{
					inCS1x = true;
					CheckAddToken(ref Token, ref SpaceCount);
					++charIndex;
					Token = "/*";
				}
				else if ((currChar == '/') && (charIndex < aText.Length - 1) && (nextChar == '/')) // //
				{
					inCS2x = true;
					CheckAddToken(ref Token, ref SpaceCount);
					++charIndex;
					Token = "//";
				}
				else if (SolriNex.StrUtil.CharIn(currChar, "\0\t "))
				{
					++SpaceCount;
				}
				else if ((currChar == '\r') && (charIndex < aText.Length - 1) && (nextChar == '\n'))
				{
					++charIndex;
					++SpaceCount;
				}
				else if (currChar == CSharpQuote)
        {
          if (lInString)
          {
            lInString = false;
            Token += CSharpQuote.ToString();
          }
          else
          {
            lInString = true;
            if (CheckAddToken(ref Token, ref SpaceCount))
            {
              OperatorOpen = false;
            }
            Token = CSharpQuote.ToString();
          }
        }
				else if (IsCSharpTokenChar(currChar))
				{
					if ((SpaceCount > 0) || OperatorOpen) // previous was operator or white space
					{
						CheckAddToken(ref Token, ref SpaceCount);
            SpaceCount = 0;
            OperatorOpen = false;
					}
					Token += currChar.ToString();
				}
        else
        {
          OperatorOpen = false;
						
          // Sign detection as in the Delphi tokenizer, checked against CSharpOperators; in a = -1
          // the pending "=" is in the list, so "-1" becomes one token.
          NegativeSign = (SolriNex.StrUtil.CharIn(currChar, "+-") && (charIndex < aText.Length - 1) && (SolriNex.StrUtil.CharIn(nextChar, '0', '9')) &&
            ((Token == "") || (Token == "(") || (this._CSharpOperators.IndexOf(Token) >= 0)));
          CheckAddToken(ref Token, ref SpaceCount);
          if (NegativeSign)
          {
            Token = currChar.ToString();
          }
          else if ((charIndex < aText.Length - 1) && (IsDelphiTokenChar(nextChar)))
          {
            Add(currChar.ToString());
          }
          else if (charIndex < aText.Length - 1)
          {
            Token = currChar.ToString();
            // Only character pairs are looked up. A matched pair such as == or += becomes one
            // token and sets OperatorOpen, while an unmatched character stays pending alone; a==b
            // gives a, ==, b.
            string twoChars = aText.Substring(charIndex, 2);
            if (this._CSharpOperators.IndexOf(twoChars) >= 0)
            {
              OperatorOpen = true;
              Token = twoChars;
              ++charIndex;
            }
          }
          else
          {
            // The last character of the text has no lookahead, so it is left pending alone.
            Token = currChar.ToString();
          }
          SpaceCount = 0;
        }
			}
      CheckAddToken(ref Token, ref SpaceCount);
    }

    /// <summary>
    /// Moves one element so it ends up at aNewIndex in the final list. Moving forward, the copy
    /// goes one slot past the target because removing the original then shifts it back: [A,B,C,D]
    /// with Move(0,2) becomes [A,B,C,A,D], then [B,C,A,D]. Moving backward, the original has
    /// shifted right by one, hence RemoveAt(aOldIndex + 1).
    /// </summary>
    public void Move(int aOldIndex, int aNewIndex)
    {
      if (aOldIndex == aNewIndex)
        return; 
      if (aOldIndex < aNewIndex)
      {
        this.List.Insert(aNewIndex + 1, this.List[aOldIndex]);
        this.List.RemoveAt(aOldIndex);
      }
      else
      {
        this.List.Insert(aNewIndex, this.List[aOldIndex]);
        this.List.RemoveAt(aOldIndex + 1);
      }
    }

    /// <summary>
    /// Rebuilds text for the inclusive token range, writing each token followed by its Spaces as
    /// spaces. A line break goes before { and after ; or a // comment token, and Inserted stops a {
    /// that follows such a break from getting a second one. Tokens a(1) =(1) b(0) ;(0) give a = b;
    /// followed by CRLF.
    /// </summary>
    public string BuildSubString(int aFirstToken, int aLastToken)
    {
      bool Inserted = false;
      string Result = ""; 
      for (int Building = aFirstToken;
        Building <= aLastToken;
        Building++)
      {
        string Token = this[Building];
        int NumSpaces = Spaces(Building);
        if ((Token == "{") && (! Inserted))
        {
          Result += "\r\n";
        }
        Result = Result + Token + new string(' ', NumSpaces); 
        Log.SendString("token=;?", Token); 
        if (!Inserted)
        {
          if ((Token == ";") || (((Token.Length >= 2) && (Token.Substring(0, 2) == "//"))))
          {
            Result += "\r\n";
            Inserted = true; 
            continue; 
          }
        }
        Inserted = false; 
      }
      // A trailing line break is kept; otherwise the last token's trailing spaces are trimmed.
      if (Inserted)
        return Result;
      return Result.TrimEnd();
    }

    public string BuildLine()
    {
      return this.BuildSubString(0, this.Count - 1);
    }
		
		// returns index of open='(' or '['
    public int MatchingOpenIndex(int aCloseIndex, string aOpen, string aClose)
    {
      // Scans left from aCloseIndex, counting closers up and openers down, and returns the opener
      // that brings the count to zero, or -1. The start token is expected to be aClose; tokens ( a
      // ( b ) ) from index 5 count 1, 2, 1, 0 and return 0.
      int brackets = 0; 
      for (int Looking = aCloseIndex;
        Looking >= 0;
        Looking--)
      {
        string Token = this[Looking];
        if (Token == aClose)
        {
          ++brackets;
        }
        else if (Token == aOpen)
        {
          --brackets; 
          if (brackets == 0)
            return Looking; 
        }
      }
      return -1; 
    }

    public int OpeningBracketIndex(int aIndex)
    {
      return MatchingOpenIndex(aIndex, "[", "]");
    }

    public int OpeningParenIndex(int aIndex)
    {
      return MatchingOpenIndex(aIndex, "(", ")");
    }

    public int MatchingCloseIndex(int aOpenIndex, string aOpen, string aClose)
    {
      // Mirror of MatchingOpenIndex scanning right from an opener; it returns -1 if the list ends
      // before the count returns to zero.
      int brackets = 0; 
      for (int Looking = aOpenIndex;
        Looking < this.Count;
        Looking++)
      {
        string Token = this[Looking];
        if (Token == aOpen)
        {
          ++brackets;
        }
        else if (Token == aClose)
        {
          --brackets; 
          if (brackets == 0)
            return Looking; 
        }
      }
      return -1; 
    }

    public int MatchingBracketIndex(int aIndex)
    {
      return MatchingCloseIndex(aIndex, "[", "]");
    }

    public int MatchingParenIndex(int aIndex)
    {
      return MatchingCloseIndex(aIndex, "(", ")");
    }

    /// <summary>
    /// Rewrites Delphi tokens in place for C#. Operators are matched case-insensitively and
    /// replaced, the listed keywords come out lower-case, and single-quoted literals become
    /// double-quoted with C# escaping. An = here is comparison because the tokenizer already split
    /// assignment off as :=.
    /// </summary>
    public void ConvertTokensToCS()
    {
      for (int Iter = 0;
        Iter < this.Count;
        Iter++)
      {
        switch (this[Iter].ToLower())
        {
          case ":=":
            this[Iter] = "=";
            break;
          case "=":
            this[Iter] = "==";
            break;
          case "<>":
            this[Iter] = "!=";
            break;
          case "and":
            this[Iter] = "&&";
            break;
          case "or":
            this[Iter] = "||";
            break;
          case "true":
            this[Iter] = "true"; // translation not needed right now
            break;
          case "false":
            this[Iter] = "false";
            break;
          case "begin":
            this[Iter] = "begin";
            break;
          case "end":
            this[Iter] = "end";
            break;
        }
        string Token = this[Iter];
        // Backslashes and double quotes are escaped before the outer quotes are swapped; 'it''s'
        // becomes "it's".
        if (Token.Length > 0 && Token[0] == DelphiQuoteChar && Token[Token.Length - 1] == DelphiQuoteChar) // string quote
        {
          Token = Token.Replace("\\", "\\\\");
          Token = Token.Replace(CSQuoteChar.ToString(), "\\\"");
          // The empty literal '' is left whole so the Substring below yields an empty string;
          // collapsing it first would leave one character and a negative length.
          if (Token != "''")
            Token = Token.Replace("''", "'");
          Token = CSQuoteChar + Token.Substring(1, Token.Length - 2) + CSQuoteChar;
        }
        this[Iter] = Token;
      }
    }

    /// <summary>
    /// Inclusive range; the new list holds the same Token objects, so editing a token's Text or
    /// Spaces through it also changes this list.
    /// </summary>
    public TokenHelper SubList(int aStart, int aEnd)
    {
      TokenHelper CopyTokens = new TokenHelper(); 
      for (int CopyTokenIndex = aStart;
        CopyTokenIndex <= aEnd;
        CopyTokenIndex++)
      {
        CopyTokens.Add(this.GetToken(CopyTokenIndex));
      }
      return CopyTokens; 
    }

    public bool FindPhraseBoundsFromFront(ref int StartIndex, ref int StopIndex)
    {
      return FindCSPhraseBoundsFromFront(ref StartIndex, ref StopIndex);
    }

    /// <summary>
    /// From StartIndex, extends StopIndex over one operand: identifiers joined by . or ^, with any
    /// [ ] or ( ) groups skipped whole via the matching closer. A second identifier without a
    /// joining dot, an operator word or other punctuation ends it, and StopIndex is left on the
    /// last accepted token. A string literal is a one-token phrase. Tokens a . b [ 1 ] + from 0
    /// give 0..5.
    /// </summary>
    public bool FindCSPhraseBoundsFromFront(ref int StartIndex, ref int StopIndex)
    {
      bool Result = true; 
      StopIndex = StartIndex; 
      if (this[StartIndex].StartsWith(CSQuoteChar.ToString()))
        return Result; 
      bool lastCharWasSimple = true; 
      while (StopIndex < Count)
      {
        string Token = this[StopIndex]; 
        char FirstChar = Char.ToUpper(Token[0]); 
        if (FirstChar == '[')
        {
          StopIndex = this.MatchingBracketIndex(StopIndex); 
          // An unmatched bracket or paren returns false with StopIndex on the last token.
          if (StopIndex < 0)
          {
            StopIndex = Count-1; 
            return false; 
          }
        }
        else if (FirstChar == '(')
        {
          StopIndex = this.MatchingParenIndex(StopIndex); 
          if (StopIndex < 0)
          {
            StopIndex = Count-1; 
            return false; 
          }
        }
        else if ((FirstChar == '.') || (FirstChar == '^'))
        {
          lastCharWasSimple = true; 
        }
        else if (IsCSharpTokenChar(FirstChar) && lastCharWasSimple && (this.CSharpOperators.IndexOf(Token) < 0))
        {
          lastCharWasSimple = false;
        }
        else
          break;
        StopIndex++; 
      }
      // The loop stops one past the phrase, or at Count if it ran off the end, so step back onto
      // the last accepted token.
      StopIndex--; 
      return Result; 
    }

    public bool FindPhraseBoundsFromBack(ref int StartIndex, ref int StopIndex)
    {
      return FindCSPhraseBoundsFromBack(ref StartIndex, ref StopIndex);
    }

    /// <summary>
    /// Leftward counterpart that walks back from StopIndex, jumping from ] or ) to its opener and
    /// then allowing an identifier before it, so calls and indexers are taken with their name.
    /// Tokens x = a . b ( c ) from 7 go 7 to 5, then b, ., a, stop at = and return 2..7.
    /// </summary>
    public bool FindCSPhraseBoundsFromBack(ref int StartIndex, ref int StopIndex)
    {
      bool Result = true; 
      StartIndex = StopIndex; 
      if (this[StopIndex].StartsWith(CSQuoteChar.ToString()))
        return true; 
      bool lastCharWasSimple = true; 
      while (StartIndex >= 0)
      {
        string Token = this[StartIndex]; 
        char FirstChar = Char.ToUpper(Token[0]); 
        if (FirstChar == ']')
        {
          StartIndex = this.OpeningBracketIndex(StartIndex); 
          if (StartIndex < 0)
          {
            StartIndex = 0; 
            return false; 
          }
          lastCharWasSimple = true; 
        }
        else if (FirstChar == ')')
        {
          StartIndex = this.OpeningParenIndex(StartIndex); 
          if (StartIndex < 0)
          {
            StartIndex = 0; 
            return false; 
          }
          lastCharWasSimple = true; 
        }
        else if ((FirstChar == '.') || (FirstChar == '^'))
        {
          lastCharWasSimple = true; 
        }
        else if (IsCSharpTokenChar(FirstChar) && lastCharWasSimple && (this.CSharpOperators.IndexOf(Token) < 0))
        {
          lastCharWasSimple = false;
        }
        else
          break;
        StartIndex--; 
      }
      StartIndex++; 
      return Result; 
    }

    public void SwapPhrases(int StartIndex1, int StopIndex1,
                            int StartIndex2, int StopIndex2)
    {
      // Equal starts, or a first range that reaches the second, leave the list untouched.
      if ((StartIndex1 == StartIndex2) ||
        (StopIndex1 >= StartIndex2))
        return;
      if (StartIndex1 > StartIndex2)
      {
        int lTemp;
        lTemp = StartIndex1;
        StartIndex1 = StartIndex2;
        StartIndex2 = lTemp;
      }
      // The range taken out last is re-inserted first just after StopIndex1, so each later insert pushes
      // the earlier ones right and the original order comes back; e.g. tokens 5..7 saved as 7,6,5
      // land as 5,6,7.
      TokenHelper Saved = new TokenHelper(); 
      for (int Iter = StopIndex2; Iter >= StartIndex2; Iter--)
      {
        Saved.Add(this.GetToken(Iter));
        this.RemoveAt(Iter);
      }
      for (int Iter = 0; Iter < Saved.Count; Iter++)
      {
        this.Insert(StopIndex1 + 1, Saved[Iter], Saved.Spaces(Iter));
      }
      // Phrase 1 now sits directly before phrase 2's tokens, with the middle after them. Moving
      // phrase 1's tokens, last first, to the end of phrase 2's old slot shifts the rest left: A B
      // M C D with ranges 0..1 and 3..4 becomes A B C D M, then C D M A B.
      int Destination = StopIndex2;
      for(int Iter = StopIndex1; Iter >= StartIndex1; Iter--)
      {
        this.Move(Iter, Destination);
        --Destination; 
      }
    }
    
    /// <summary>
    /// Wraps the range in parentheses and widens StartIndex..StopIndex to cover them. It returns
    /// false without change when the range has fewer than two tokens, is already one matched ( )
    /// pair, or, unless EvenIfSinglePhrase, is exactly one phrase as found by
    /// FindPhraseBoundsFromFront.
    /// </summary>
    public bool EncloseInParens(bool EvenIfSinglePhrase,
      ref int StartIndex, ref int StopIndex)
    {
      int NewStopIndex;
      int OldStopIndex = 0; 
      bool result = true; 
      if (StopIndex <= StartIndex)
        return false; 
      if (this[StartIndex] == "(")
      {
        if (this.MatchingParenIndex(StartIndex) == StopIndex)
          return false; // already enclosed
      }
      if (!EvenIfSinglePhrase)
      {
        NewStopIndex = StartIndex; 
        this.FindPhraseBoundsFromFront(ref NewStopIndex, ref OldStopIndex); 
        if (OldStopIndex == StopIndex)
          return false;
      }
      result = true; 
      this.Insert(StartIndex, "("); 
      ++StopIndex;
      
      // The closer takes over the last token's trailing spaces and the last token gets none, so a
      // b ; over a..b rebuilds as (a b) ; with the original gap after the ).
      this.Insert(StopIndex + 1, ")", this.Spaces(StopIndex));
      this.GetToken(StopIndex).Spaces = 0; 
      ++StopIndex;
      return result; 
    }

    /// <summary>
    /// Strips outer ( ) pairs that enclose exactly the range, repeating for nested pairs.
    /// StartIndex stays put because the following token shifts into it, and StopIndex drops by two
    /// per pair; ( ( a ) ) at 0..4 becomes ( a ) at 0..2, then a at 0..0.
    /// </summary>
    public bool RemoveSurplusParens(ref int StartIndex, ref int StopIndex)
    {
      bool Result = false;
      if ((this[StartIndex] != "(") || (this[StopIndex] != ")"))
        return Result;
      while ((StopIndex > StartIndex) && (this[StartIndex] == "(") &&
        (this.MatchingParenIndex(StartIndex) == StopIndex))
      {
        Result = true; 
        // The inner last token inherits the closer's trailing spaces so the gap after the group
        // survives.
        this.GetToken(StopIndex - 1).Spaces = this.Spaces(StopIndex); 
        this.RemoveAt(StopIndex);
        --StopIndex; 
        this.RemoveAt(StartIndex);
        --StopIndex; 
      }
      return Result;
    }

  }
}
