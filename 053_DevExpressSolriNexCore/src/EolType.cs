namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The end of a line in a text buffer, numbered as the host's EOLTYPE numbers it; Unknown when
	/// the buffer cannot tell.
	/// </summary>
	public enum EolType
	{
		Unknown = -1,
		CrLf = 0,
		Cr = 1,
		Lf = 2,
		UnicodeLineSeparator = 3,
		UnicodeParagraphSeparator = 4,
		EndOfFile = 5,
		None = 6
	}
}
