using System;
using System.IO;
using System.Text;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.SolriNex.StructuralParser;

namespace CR_References {
	/// <summary>
	/// Reads the lines (1-based) of a file that holds references: from its open text buffer
	/// (TextBufferLineReader) or from the file on disk (FileLineReader).
	/// </summary>
	public abstract class LineReaderBase {
		public abstract string GetLine(int line);
		/// <summary>
		/// The lines startLine to endLine, joined by line breaks.
		/// </summary>
		public string GetLines(int startLine, int endLine) {
			StringBuilder result = new StringBuilder();
			for (int line = startLine; line <= endLine; line++) {
				if (line > startLine)
					result.Append(Environment.NewLine);
				result.Append(GetLine(line));
			}
			return result.ToString();
		}
	}
	public class TextBufferLineReader : LineReaderBase {
		readonly ITextBuffer _TextBuffer;
		public TextBufferLineReader(ITextBuffer textBuffer) {
			_TextBuffer = textBuffer;
		}
		public override string GetLine(int line) {
			if (line < 1 || line > _TextBuffer.LineCount)
				return string.Empty;
			return _TextBuffer.GetLine(line);
		}
	}
	public class FileLineReader : LineReaderBase {
		readonly string[] _Lines;
		public FileLineReader(SourceFile file) {
			_Lines = File.Exists(file.FilePath) ? File.ReadAllLines(file.FilePath) : new string[0];
		}
		public override string GetLine(int line) {
			if (line < 1 || line > _Lines.Length)
				return string.Empty;
			return _Lines[line - 1];
		}
	}
}
