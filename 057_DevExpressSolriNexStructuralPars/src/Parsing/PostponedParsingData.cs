namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The body of a member kept unparsed until it is needed: its code, where it stands from the
	/// member's start, the region it lies in and its comments.
	/// </summary>
	public class PostponedParsingData
	{
		ISourceReader _UnparsedCode;
		int _LineOffset;
		int _ColumnOffset;
		RegionDirective _RegionContext;
		readonly CommentCollection _Comments = new CommentCollection();

		public ISourceReader UnparsedCode
		{
			get { return _UnparsedCode; }
			set { _UnparsedCode = value; }
		}
		/// <summary>
		/// The lines from the member's start to the body's.
		/// </summary>
		public int LineOffset
		{
			get { return _LineOffset; }
			set { _LineOffset = value; }
		}
		public int ColumnOffset
		{
			get { return _ColumnOffset; }
			set { _ColumnOffset = value; }
		}
		public RegionDirective RegionContext
		{
			get { return _RegionContext; }
			set { _RegionContext = value; }
		}
		public CommentCollection Comments
		{
			get { return _Comments; }
		}
	}
}
