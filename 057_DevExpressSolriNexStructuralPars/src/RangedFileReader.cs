/*
 * A TextReader over a range of characters in a file. It opens the file on the first read or peek
 * and skips StartPos characters. It then counts the characters it reads in _Position, so reads
 * stop at _EndPos. The path-only constructors cover the whole file, with the end set to
 * Int32.MaxValue.
 */
using System;
using System.Text;
using System.IO;
using DevExpress.SolriNex.Diagnostics.Parser;

namespace DevExpress.SolriNex.StructuralParser {
	public class RangedFileReader : TextReader {
		string _Path;
		int _StartPos;
		int _EndPos;
		int _Position;
		FileStream _FileStream;
		Encoding _Encoding = Encoding.Default;
		private TextReader _Reader;

		#region Constructors
		public RangedFileReader(string path) {
			_Path = path;
			_Position = 0;
			_StartPos = 0;
			_EndPos = Int32.MaxValue;
		}

		public RangedFileReader(string path, Encoding encoding)
			: this(path) {
			_Encoding = encoding;
		}

		/// <summary>
		/// The range runs from startPos up to, but not including, startPos + length, counted in
		/// characters; for example, startPos 10 and length 5 end before 15.
		/// </summary>
		public RangedFileReader(string path, int startPos, int length) {
			_Path = path;
			_StartPos = startPos;
			_Position = _StartPos;
			_EndPos = startPos + length;
		}
		#endregion

		/// <summary>
		/// Close does nothing if the stream was never opened; otherwise it also resets the encoding
		/// to Encoding.Default.
		/// </summary>
		public override void Close() {
			if (_FileStream == null)
				return;
			_Encoding = Encoding.Default;

			_FileStream.Close();
			_FileStream = null;
		}

		protected override void Dispose(bool disposing) {
			if (disposing)
				Close();
			base.Dispose(disposing);
		}

		#region TextReader
		public override int Read() {
			if (_Position >= _EndPos)
				return -1;
			_Position++;

			if (_Reader == null)
				_Reader = Open();
			return _Reader.Read();
		}

		public override int Read(char[] buffer, int index, int count) {
			if (_Position >= _EndPos) return 0;
			// The request is limited to the range: with _EndPos 15, _Position 12 and count 8, only
			// 3 characters are asked for, and _Position then moves on by the number actually read.
			if (count + _Position > _EndPos)
				count = _EndPos - _Position;

			if (_Reader == null)
				_Reader = Open();
			int actualCount = _Reader.Read(buffer, index, count);
			_Position += actualCount;
			return actualCount;
		}

		public override int Peek() {
			if (_Position >= _EndPos)
				return -1;
			return Reader.Peek();
		}

		/// <summary>
		/// A null encoding falls back to Encoding.Default; if the file holds fewer than _StartPos
		/// characters, the skip stops at the end of the file.
		/// </summary>
		protected TextReader Open() {
			Encoding encoding = _Encoding;
			if (encoding == null) encoding = Encoding.Default;
			TextReader reader = new StreamReader(FileStream, encoding);
			// _StartPos counts characters, as the parser's positions do, so they are read past here.
			for (int i = 0; i < _StartPos && reader.Read() >= 0; i++) { }
			return reader;
		}

		#endregion

		protected TextReader Reader {
			get {
				if (_Reader == null)
					_Reader = Open();
				return _Reader;
			}
		}

		/// <summary>
		/// The file is opened read-only on first use; an IOException is logged and swallowed, which
		/// leaves the property null, so the next access tries again.
		/// </summary>
		protected FileStream FileStream {
			get {
				if (_FileStream == null) {
					try {
						_FileStream = File.OpenRead(this.Path);
					}
					catch (IOException e) {
						Log.SendException(e);
					}
				}
				return _FileStream;
			}
		}

		/// <summary>
		/// Eof reports the end of the range by counting position, not by whether the file itself
		/// has more text.
		/// </summary>
		public bool Eof {
			get {
				return _Position >= _EndPos;
			}
		}

		public string Path {
			get {
				return _Path;
			}
		}

		public int StartPos {
			get {
				return _StartPos;
			}
		}
	}
}
