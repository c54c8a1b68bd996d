namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// How a code generator lays out the text it writes: the text of one indent level and the
	/// line break.
	/// </summary>
	public class CodeGenOptions
	{
		string _IndentString = "\t";
		string _LineTerminator = "\r\n";

		public string IndentString
		{
			get { return _IndentString; }
			set { _IndentString = value == null ? string.Empty : value; }
		}
		public string LineTerminator
		{
			get { return _LineTerminator; }
			set { _LineTerminator = value == null ? "\r\n" : value; }
		}
	}
}
