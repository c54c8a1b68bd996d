/*
 * Holds a private token list with a cursor and hands the tokens out one at a time during macro
 * expansion. ScannerWhichStep reads the token at the cursor, and past the end it yields an EOF
 * token. The insert methods splice tokens in at the cursor, so those tokens are read next.
 * DeleteDoubleSharp strips ## operators at the cursor. IsNextParenOpen looks ahead on a Clone,
 * expanding the next token through MacroHelper, so this list's cursor and tokens stay as they
 * were.
 */
namespace TelraTro.NewPreprocessor
{
	using System;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.StructuralParser;
	using TelraTro.CppParser;
	using TelraTro.CppCompileUnit;
	using TelraTro.CppScanner;
	using System.Collections;
	using System.Collections.Generic;

	public class MacroState
	{
		public SourceFile SourceFile;

		public int StartMacroOffset;
		public int EndMacroOffset;

		public bool SetDummyRange = true;
		public MacroState()
		{
			this.SourceFile = null;
		}
	}

	public class MacroTokenProviderList
	{
		/// <summary>
		/// When set, ScannerWhichStep removes each token it returns instead of moving past it, so
		/// the next token slides into the same slot.
		/// </summary>
		public bool IsDeleteToken;

		public Token FirstToken;

		public ArrayList HeadList;

		private NodeList _NodeList;

		protected DevExpress.SolriNex.StructuralParser.SourceRange _DefaultRange = new DevExpress.SolriNex.StructuralParser.SourceRange(0,0,0,0);

		int _Index;

		CompileUnit _CompileUnit;
		
		public MacroTokenProviderList(NodeList nl,CompileUnit cm)
		{
			this._CompileUnit = cm;
			this._Index = 0;
			_NodeList = nl.DeepClone();
		}
		public override String ToString()
		{
			if(_NodeList == null)
			{
				return null;
			}
			String strResult = String.Empty;
			for (int i = 0 ; i < _NodeList.Count ; i++)
			{
				strResult += ((Token)_NodeList[i]).Value;
			}
			return strResult;
		}
		private bool IsNextDoubleSharp()
		{
			if(_Index >= _NodeList.Count)
			{
				return false;
			}
			Token tempToken = _NodeList[_Index] as Token;
			if(tempToken.Type == CppTokenType.DoubleSharp || tempToken.Value.Trim() == "##")
			{
				return true;
			}			
			return false;
		}
		public bool IsNextStringLiteral()
		{
			if(_Index >= _NodeList.Count)
			{
				return false;
			}			
			Token tempToken = _NodeList[_Index] as Token;
			if(tempToken.Type == CppTokenType.StringLiteral)
			{
				return true;
			}			
			return false;
		}
		public void IncrList()
		{
			this._Index++;
		}
		public void DecrList()
		{
			this._Index--;
		}
		public bool DeleteDoubleSharp(MacroState ms)
		{
			bool bResult = IsNextDoubleSharp();
			// Removes every consecutive ## at the cursor. Example: for a ## b with the cursor at
			// 1, the ## is removed, b is not a delimiter and a is not either, so the result is
			// true.
			while(IsNextDoubleSharp())//是否由##
			{
				_NodeList.RemoveAt(_Index);
				// Returns false at once when the token after the pasting operator is a delimiter
				// operator, with the ## tokens already removed.
				if(NextTokenIsNotJoin())
				{
					return false;
				}
			}
			// Returns false when the token before the cursor is a delimiter operator, even if
			// nothing was removed.
			if(PrevTokenIsNotJoin())
			{
				return false;
			}
			return bResult;
		}
		private bool NextTokenIsNotJoin()
		{
			if(_Index >= _NodeList.Count)
			{
				return false;
			}			
			Token tempToken = _NodeList[_Index] as Token;			
			if(tempToken == null)
			{
				return false;
			}
			return CppParserBase.IsDelimiterOperator(tempToken.Type);
		}
		private bool PrevTokenIsNotJoin()
		{
			int ipreIndex = _Index - 1;
			if(ipreIndex < 0 || ipreIndex >= _NodeList.Count)
			{
				return false;
			}
			Token tempToken = _NodeList[ipreIndex] as Token;
			if(tempToken == null)
			{
				return false;
			}
			return CppParserBase.IsDelimiterOperator(tempToken.Type);
		}
		/// <summary>
		/// Returns EOF without moving the cursor once it reaches Count, so repeated calls at the
		/// end keep returning EOF.
		/// </summary>
		public Token ScannerWhichStep(MacroState ms)
		{			
			if(_Index >= _NodeList.Count)
			{
				return new CppToken(CppTokenType.EOF);
			}
			Token tempToken = _NodeList[_Index] as Token;
			if(this.IsDeleteToken)
			{
				_NodeList.RemoveAt(_Index);
			}
			else
			{
				_Index++;
			}
			return tempToken;
		}
 #region ==========下面是2005.5.29新建的代码，为实现带参的宏定义及展开。==========
		/// <summary>
		/// Steps back to the last token handed out and removes it. At cursor 0 it removes the
		/// current token instead.
		/// </summary>
		public void RemoveLastToken(MacroState ms)
		{
			if(_NodeList.Count == 0)
			{
				return;
			}
			if(_Index != 0)
			{
				_Index--;
			}
			_NodeList.RemoveAt(_Index);
		}

		/// <summary>
		/// Example: for [a,b,c] with the cursor at 1, a is removed and the cursor goes to 0. Then b
		/// is returned and the cursor moves to 1.
		/// </summary>
		public Token GetRemovingLastToken(MacroState ms)
		{
			RemoveLastToken(ms);
			if(_NodeList.Count <= _Index
				|| _NodeList.Count == 0)
			{
				return new CppToken(CppTokenType.EOF);
			}
			return _NodeList[_Index++] as Token;
		}		

		/// <summary>
		/// Gives the end position of the final token, or (0,0) when the list is null, empty or ends
		/// in a non-Token.
		/// </summary>
		public SourcePoint GetBottom()
		{
			if(_NodeList == null || _NodeList.Count == 0)
			{
				return new SourcePoint(0,0);
			}

			Token token = _NodeList[_NodeList.Count - 1] as Token;
			if(token == null)
			{
				return new SourcePoint(0,0);
			}

			return token.Range.Bottom;
		}

		public void InsertList(ArrayList al)
		{
			_NodeList.InsertRange(_Index, al);
		}
		public void InsertLastToken(Token token)
		{
			_NodeList.Insert(_Index, token);
		}

		public MacroTokenProviderList Clone()
		{
			MacroTokenProviderList mpl = new MacroTokenProviderList(_NodeList.DeepClone(),_CompileUnit);
			mpl._Index = this._Index;
			return mpl;
		}

		public bool IsNextParenOpen(bool setMacroRanges)
		{
			if(_Index >= _NodeList.Count)
			{
				return false;
			}
			Token tempToken = _NodeList[_Index] as Token;			
			if(tempToken.Type == CppTokenType.ParenOpen)
			{
				return true;
			}

			MacroTokenProviderList mpl = Clone();
			if(this._Index != 0)
			{
				mpl._Index = this._Index;
			}
			MacroHelper tempMacroHelper = new MacroHelper(_CompileUnit);
			tempMacroHelper.SetMacroRanges = setMacroRanges;
			MacroState macroState = new MacroState();
			// The clone's cursor moves past the token to expand, so GetTokensFromMacro can read
			// any arguments that follow it.
			Token tempToken2 = mpl._NodeList[_Index] as Token;			
			mpl._Index++;
			
			ArrayList alResult = tempMacroHelper.GetTokensFromMacro(tempToken2, mpl, macroState);
			// The answer is true only when the expansion's first token is an opening parenthesis.
			if(alResult != null && alResult.Count != 0)
			{
				tempToken = alResult[0] as Token;
				if(tempToken.Type == CppTokenType.ParenOpen)
				{
					return true;
				}
			}
			return false;
		}
#endregion
	
		/// <summary>
		/// The setter does no bounds check. Values at or past Count make the readers return false
		/// or EOF.
		/// </summary>
		public int Index
		{
			get
			{
				return _Index;
			}
			set
			{
				this._Index = value;
			}
		}
	}
}
