using DevExpress.SolriNex.StructuralParser;
using RalsaBex.Basic;

namespace RalsaBex {
	public abstract class VBTokenizerBase : TokenizerBase {
		private Token emptyToken;

		public VBTokenizerBase(ISourceReader aSourceReader)
			: base(aSourceReader) { }
		public VBTokenizerBase(ISourceReader reader, ScannerExtension extension)
			: base(reader, extension) { }

		private void AddTextString(string val) {
			AddTextString(val, false);
		}
		private void AddTextString(string val, bool isVerbatim) {
			if(string.IsNullOrEmpty(val))
				return;
			// Text strings are recorded only when a collection has been supplied; otherwise the
			// literal is still returned as a token.
			if(TextStrings == null)
				return;
			// Strips the opening and closing quote, or two leading characters and one closing one
			// when isVerbatim; e.g. a 7-character literal yields 5 characters of content.
			TextString ts = new TextString(val.Substring(isVerbatim ? 2 : 1, val.Length - (isVerbatim ? 3 : 2)), !isVerbatim);
			// The range covers only the content, so the start column skips the opening delimiter
			// and the end column stops before the closing quote.
			ts.SetRange(Lexer.Line, Lexer.Col + (isVerbatim ? 2 : 1), Lexer.EndLine, Lexer.EndCol - 1);
			TextStrings.AddUnique(ts);
		}
		private bool IsCodeBlockEnd() {
			return CurrentToken.Type == 1031
				& (NextToken.Type == 1080
				|| NextToken.Type == 1037
				|| NextToken.Type == 4
				|| NextToken.Type == 22
				|| NextToken.Type == 94
				|| NextToken.Type == 60
				|| NextToken.Type == 156);
		}
		private Token FastGotoNext() {
			string tokenValue;
			int currentToken;
			while(Lexer.Advance()) {
				currentToken = Lexer.Token();
				switch(currentToken) {
					case -1:
					// Comments are skipped here and not recorded, unlike in GetNextTokenFromLexer.
					case 152:
					case 154:
						continue;
					case 4:
					case 1031:
					case 1037:
					case 1080:
						return new Token(Lexer.Start, Lexer.End, Lexer.Line, Lexer.Col, Lexer.EndLine, Lexer.EndCol, Lexer.Token(), VBTokens.GetTokenString(Lexer.Token()));
					case 132:
						tokenValue = Lexer.Value();
						// String literals are still recorded while skipping a block.
						AddTextString(tokenValue);
						return new Token(Lexer.Start, Lexer.End, Lexer.Line, Lexer.Col, Lexer.EndLine, Lexer.EndCol, Lexer.Token(), GlobalStringStorage.Intern(tokenValue));
					default:
						return emptyToken;
				}
			}
			return null;
		}
		protected override Token GetNextTokenFromLexer() {
			string val;
			while(Lexer.Advance()) {
				switch(Lexer.Token()) {
					case -1: continue;
					case 154:
						XmlDocComment xmlc = new XMLDocComment();
						xmlc.SetCommentType(CommentType.SingleLine);
						xmlc._Name = Lexer.Value();
						xmlc.StartPos = Lexer.Start;
						xmlc.EndPos = Lexer.End;
						xmlc.SetRange(Lexer.Line, Lexer.Col, Lexer.EndLine, Lexer.EndCol);
						Comments.Add(xmlc);
						continue;
					case 152:
						AddCommentNode(CommentType.SingleLine);
						continue;
					case 162:
						// This token's end line and column are set to its start line and column.
						return new Token(
							Lexer.Start, Lexer.End, Lexer.Line, Lexer.Col, Lexer.Line, Lexer.Col, Lexer.Token(), Lexer.Value());
					case 80:
						return new Token(
							Lexer.Start, Lexer.End, Lexer.Line, Lexer.Col, Lexer.EndLine, Lexer.EndCol, Lexer.Token(), GlobalStringStorage.Intern(Lexer.Value().TrimStart(' ', '\t')));
					case 1:
					case 131:
					case 133:
					case 134:
					case 1108:
						return new Token(
							Lexer.Start, Lexer.End, Lexer.Line, Lexer.Col, Lexer.EndLine, Lexer.EndCol, Lexer.Token(), GlobalStringStorage.Intern(Lexer.Value()));
					case 132:
						val = Lexer.Value();
						AddTextString(val);
						return new Token(
							Lexer.Start, Lexer.End, Lexer.Line, Lexer.Col, Lexer.EndLine, Lexer.EndCol, Lexer.Token(), GlobalStringStorage.Intern(val));
					default: {
							string aValue = Lexer.Value();
							// Keywords keep their source text; other tokens take the canonical
							// string for their type.
							if(VBTokens.IsKeyword(aValue))
								aValue = GlobalStringStorage.Intern(aValue);
							else
								aValue = VBTokens.GetTokenString(Lexer.Token());
							return new Token(
								Lexer.Start, Lexer.End, Lexer.Line, Lexer.Col, Lexer.EndLine, Lexer.EndCol, Lexer.Token(), aValue);
						}
				}
			}
			return null;
		}

		protected override Token GotoNext() {
			return GotoNextWithScannerExtension();
		}
		protected abstract ILexer Lexer { get; }
		protected abstract VBTokensBase VBTokens { get; }
		protected bool IsRemCommentStart(string text) {
			if(string.IsNullOrEmpty(text) || text.Length < 3)
				return false;
			if((text[0] == 'R' || text[0] == 'r') && (text[1] == 'E' || text[1] == 'e') && (text[2] == 'M' || text[2] == 'm'))
				return true;
			return false;
		}
		public override void Reset(ISourceReader sourceReader) {
			base.Reset(sourceReader);
			int startLine = SourceReader.StartLine;
			int startColumn = SourceReader.StartColumn;
			Lexer.Reset(SourceReader.GetStream(), startLine, startColumn);
			// Called twice to fill both the current and the next token.
			MoveForward();
			MoveForward();
		}
		public void AddCommentNode(CommentType aType) {
			Comment aCommentNode = null;
			// Skips the one-character comment marker, or three characters when the text starts
			// with REM in any case, and then any spaces after it.
			int aStartOffset = 1;
			string xmlText = Lexer.Value();
			aCommentNode = new Comment();
			if(IsRemCommentStart(xmlText))
				aStartOffset = 3;
			while(aStartOffset < xmlText.Length && xmlText[aStartOffset] == ' ')
				aStartOffset++;
			aCommentNode.SetCommentType(aType);
			aCommentNode.SetTextStartOffset(aStartOffset);
			// A comment with nothing after its marker gets empty text.
			if(xmlText.Length > aStartOffset)
				xmlText = xmlText.Substring(aStartOffset);
			else
				xmlText = string.Empty;
			aCommentNode.StartPos = Lexer.Start;
			aCommentNode.EndPos = Lexer.End;
			aCommentNode.SetRange(Lexer.Line, Lexer.Col, Lexer.EndLine, Lexer.EndCol);
			aCommentNode._Name = xmlText;
			Comments.Add(aCommentNode);
		}
		public override Token GetCodeBlock(Token token) {
			if(token == null)
				return null;
			// FastGotoNext hands back this token for anything it does not track, so the window
			// keeps moving without building real tokens.
			emptyToken = new Token();
			int aStart = token.EndPosition;
			int aLine = token.EndLine;
			int aColumn = token.EndColumn;
			// Shifts the two-token window with FastGotoNext until the current and next tokens
			// match the closing pair, or input runs out.
			while(!IsCodeBlockEnd()) {
				Token tmp = FastGotoNext();
				if(tmp == null)
					break;
				CurrentToken = NextToken;
				NextToken = tmp;
			}
			// Reached on end of input as well, so the check is repeated; without a closing pair
			// the result is null.
			if(IsCodeBlockEnd()) {
				int anEndPosition = CurrentToken.StartPosition;
				int anEndLine = CurrentToken.Line;
				int anEndColumn = CurrentToken.Column;
				// The block runs from the end of the opening token to the start of the closing
				// token.
				return new Token(aStart, anEndPosition, aLine, aColumn, anEndLine, anEndColumn, 155, string.Empty);
			}
			return null;
		}
	}
}
