using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The host commits the changes typed into a range of a document (on a new line, a save, a
	/// lost focus ...).
	/// </summary>
	public class TextChangeCommitEventArgs : EventArgs
	{
		private TextCommitFlags _Flags;
		private SourceRange _Range;

		public TextChangeCommitEventArgs(TextCommitFlags flags, SourceRange range)
		{
			_Flags = flags;
			_Range = range;
		}

		public TextCommitFlags Flags
		{
			get { return _Flags; }
		}
		public SourceRange Range
		{
			get { return _Range; }
		}
	}
}
