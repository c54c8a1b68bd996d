/*
 * Describes one text replacement in a file: the file path, the range to replace and the new text.
 * It also carries an opaque Data object and an internal Order that FileChangeExecutor sets to
 * record a change's position before sorting.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
namespace DevExpress.SolriNex.Core.Replacement{
	public class FileChange
	{
		private string			_Path;
		private SourceRange		_Range;
		private string			_Text;
		private int				_Order;
		private object			_Data;

		/// <summary>
		/// Empty path, Empty range and empty text; the properties are meant to be filled in
		/// afterwards.
		/// </summary>
		public FileChange()
			: this(string.Empty, SourceRange.Empty, string.Empty)
		{
		}

		/// <summary>
		/// A single point becomes a zero-width range, so the text is inserted there without
		/// replacing anything.
		/// </summary>
		public FileChange(string path, SourcePoint point, string text)
			: this(path, new SourceRange(point, point), text)
		{
		}

		public FileChange(string path, SourceRange range, string text)
		{
			_Path = path;
			_Range = range;
			_Text = text;
		}

		public string Path
		{
			get { return _Path; }
			set { _Path = value; }
		}

		public SourceRange Range
		{
			get { return _Range; }
			set { _Range = value; }
		}

		public string Text
		{
			get { return _Text; }
			set { _Text = value; }
		}

		internal int Order
		{
			get { return _Order; }
			set { _Order = value; }
		}

		public object Data
		{
			get { return _Data; }
			set { _Data = value; }
		}
	}
}
