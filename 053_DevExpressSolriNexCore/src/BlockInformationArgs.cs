using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Filled by a language when asked whether a statement needs a block for a new element: the
	/// texts that open and close its block and where they stand; the points stay empty when the
	/// statement has no block delimiters.
	/// </summary>
	public class BlockInformationArgs : EventArgs
	{
		private string _BlockStartTag = string.Empty;
		private string _BlockEndTag = string.Empty;
		private SourcePoint _BlockStartPoint = SourcePoint.Empty;
		private SourcePoint _BlockEndPoint = SourcePoint.Empty;

		public string BlockStartTag
		{
			get { return _BlockStartTag; }
			set { _BlockStartTag = value; }
		}
		public string BlockEndTag
		{
			get { return _BlockEndTag; }
			set { _BlockEndTag = value; }
		}
		public SourcePoint BlockStartPoint
		{
			get { return _BlockStartPoint; }
			set { _BlockStartPoint = value; }
		}
		public SourcePoint BlockEndPoint
		{
			get { return _BlockEndPoint; }
			set { _BlockEndPoint = value; }
		}
	}
}
