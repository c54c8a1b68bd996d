using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A code smell in a view: an issue of the CodeSmell kind, with how bad it is (Score, which the
	/// issue bars shade by).
	/// </summary>
	public class CodeSmell : BaseCodeIssue
	{
		private readonly CodeIssue _Issue;

		public CodeSmell(CodeIssue issue)
		{
			_Issue = issue;
		}

		public CodeIssueType Type
		{
			get { return _Issue.Type; }
		}
		public string Message
		{
			get { return _Issue.Message; }
		}
		public override SourceRange Range
		{
			get { return _Issue.Range; }
		}
		public double Score
		{
			get { return _Issue.Score; }
		}
	}
}
