/*
 * Wraps a RangedFileReader as an ISourceReader, together with the line and column where its text
 * starts. It can also create new readers over part of the same file, each with its own position.
 */
using System.Text;
using System.IO;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser {
	public class SourceReader : DisposableObject, ISourceReader {
		RangedFileReader _StreamReader;
		/// <summary>
		/// Line and column default to 1, so positions count from one unless the constructor that
		/// takes a line and column sets them.
		/// </summary>
		int _StartLine = 1;
		int _StartColumn = 1;

		public SourceReader(RangedFileReader reader) {
			_StreamReader = reader;
		}

		public SourceReader(string filename) {
			_StreamReader = new RangedFileReader(filename);
		}
		public SourceReader(string filename, Encoding encoding) {
			_StreamReader = new RangedFileReader(filename, encoding);
		}
		public SourceReader(RangedFileReader reader, int line, int column) : this(reader) {
			this._StartLine = line;
			this._StartColumn = column;
		}
		/// <summary>
		/// The underlying reader is closed only on explicit disposal; setting it to null makes a
		/// second Dispose do nothing.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposing) return;
			if (_StreamReader == null) return;
			_StreamReader.Close();
			_StreamReader = null;
		}
		#region ISourceReader Members

		public int StartLine {
			get {
				return _StartLine;
			}
		}

		public int StartColumn {
			get {
				return _StartColumn;
			}
		}

		bool ISourceReader.IsDocumentReader {
			get {
				return false;
			}
		}

		/// <summary>
		/// This returns the ranged reader itself, not a copy, so reading from it moves this
		/// reader's position forward.
		/// </summary>
		public TextReader GetStream() {
			return _StreamReader;
		}

		public void OffsetSubStream(int line, int column) {
		}

		/// <summary>
		/// pos is counted from the start of this reader's range; for example, StartPos 100 and pos
		/// 20 open a new reader on the same path at character 120 for length characters, tagged
		/// with the given line and column.
		/// </summary>
		public virtual ISourceReader GetSubStream(int pos, int length, int line, int column) {
			int newPos = _StreamReader.StartPos + pos;
			RangedFileReader rangedReader = new RangedFileReader(_StreamReader.Path, newPos, length);
			return new SourceReader(rangedReader, line, column);
		}

		bool ISourceReader.IsDisposing {
			get {
				return this.IsDisposing;
			}
		}

		bool ISourceReader.IsDisposed {
			get {
				return this.IsDisposed;
			}
		}
		#endregion
	}
}
