using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A range in a given file, with data a change attaches to it (such as the ranges to link).
	/// </summary>
	public class FileSourceRange
	{
		SourceFile _File;
		SourceRange _Range;
		object _Data;

		public FileSourceRange(SourceFile file, SourceRange range)
		{
			_File = file;
			_Range = range;
		}

		public SourceFile File
		{
			get { return _File; }
		}
		public SourceRange Range
		{
			get { return _Range; }
			set { _Range = value; }
		}
		public object Data
		{
			get { return _Data; }
			set { _Data = value; }
		}
	}
}
