using System;
using System.IO;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// ISourceReader over text held in memory. StartLine and StartColumn give the document
	/// coordinates of its first character and default to 1, 1.
	/// </summary>
	public class SourceStringReader : DisposableObject, ISourceReader {
		readonly string _Text;
		int _StartLine = 1;
		int _StartColumn = 1;

		public SourceStringReader(string text) {
			_Text = text == null ? String.Empty : text;
		}
		public SourceStringReader(string text, int line, int column) : this(text) {
			_StartLine = line;
			_StartColumn = column;
		}

		#region ISourceReader Members
		public int StartLine {
			get { return _StartLine; }
		}
		public int StartColumn {
			get { return _StartColumn; }
		}
		bool ISourceReader.IsDocumentReader {
			get { return false; }
		}
		/// <summary>
		/// A new reader from the start of the text on each call.
		/// </summary>
		public TextReader GetStream() {
			return new StringReader(_Text);
		}
		/// <summary>
		/// Moves the coordinates that the first character is reported at.
		/// </summary>
		public void OffsetSubStream(int line, int column) {
			_StartLine = line;
			_StartColumn = column;
		}
		/// <summary>
		/// The part of the text from pos (relative to this reader's text), length characters long,
		/// reported from line and column.
		/// </summary>
		public ISourceReader GetSubStream(int pos, int length, int line, int column) {
			int start = Math.Max(0, Math.Min(pos, _Text.Length));
			int count = Math.Max(0, Math.Min(length, _Text.Length - start));
			return new SourceStringReader(_Text.Substring(start, count), line, column);
		}
		bool ISourceReader.IsDisposing {
			get { return this.IsDisposing; }
		}
		bool ISourceReader.IsDisposed {
			get { return this.IsDisposed; }
		}
		#endregion
	}
}
