namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Text that goes before (Prefix) and after (Suffix) a linked identifier when it is put in
	/// place; PrefixOffset and SuffixOffset are the columns the identifier's start and end move
	/// by for it.
	/// </summary>
	public class LinkedIdentifierAffix
	{
		private string _Prefix;
		private string _Suffix;
		private int _PrefixOffset;
		private int _SuffixOffset;

		public LinkedIdentifierAffix(string prefix, string suffix)
		{
			_Prefix = prefix;
			_Suffix = suffix;
		}

		public string Prefix
		{
			get { return _Prefix; }
		}
		public string Suffix
		{
			get { return _Suffix; }
		}
		public int PrefixOffset
		{
			get { return _PrefixOffset; }
			set { _PrefixOffset = value; }
		}
		public int SuffixOffset
		{
			get { return _SuffixOffset; }
			set { _SuffixOffset = value; }
		}
	}
}
