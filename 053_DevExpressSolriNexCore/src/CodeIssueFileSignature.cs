/*
 * Pairs a file name with an issue count.
 */
namespace DevExpress.SolriNex.Core
{
	using StructuralParser;

	/// <summary>
	/// Because this is a value type, setting a property on a copy leaves the original unchanged.
	/// </summary>
	public struct CodeIssueFileSignature
	{
		private int _IssueCount;
		private string _FileName;

		public CodeIssueFileSignature(string fileName, int issueCount)
		{
			_IssueCount = issueCount;
			_FileName = fileName;
		}

		public int IssueCount
		{
			get { return _IssueCount; }
			set { _IssueCount = value; }
		}
		
		public string FileName
		{
			get { return _FileName; }
			set { _FileName = value; }
		}
	}
}
