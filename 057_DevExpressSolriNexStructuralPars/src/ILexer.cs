/*
 * Token lexer: Advance steps forward, while Token, Value and CharValue read the current token.
 * Reset restarts on a TextReader at a given line and column, and the properties give token and
 * comment positions.
 */
using System.IO;
namespace DevExpress.SolriNex.StructuralParser {
	public interface ILexer {
		bool Advance();
		int Token();
		string Value();
		char CharValue();
		void Reset(TextReader reader, int line, int col);
		int Start { get; }
		int End { get; }
		int Line { get; }
		int Col { get; }
		int EndLine { get; }
		int EndCol { get; }
		string Comment { get; }
		int CommentLine { get; }
		int CommentCol { get; }
		int CommentStart { get; }
		int CommentEnd { get; }
	}
}
