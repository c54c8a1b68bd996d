/*
 * Reports a "Complex member" smell for every member whose maintenance complexity exceeds a
 * threshold. The check covers each type declaration found under the checked scope, and the smell's
 * score grows with that complexity.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core {
	public class ComplexMemberIssueSearcher : BaseCodeIssueSearcher {
		private const double SmellMaxScore = 100.0;
		private const double SmellStartingScore = 0.0;
		private const double SmellMaxComplexity = 1600.0;

		const int ComplexMethodSmell = 800;
		const int ComplexMethodError = 400;
		const int ComplexMethodWarning = 200;
		const int ComplexMethodHint = 100;

		/// <summary>
		/// Thresholds are exclusive: 401 and above gives Error, 201 to 400 Warning, 101 to 200
		/// Hint, and 100 or less None.
		/// </summary>
		private CodeIssueType GetIssueType(Member member, int complexity) {
			if (complexity > ComplexMethodError)
				return CodeIssueType.Error;
			if (complexity > ComplexMethodWarning)
				return CodeIssueType.Warning;
			if (complexity > ComplexMethodHint)
				return CodeIssueType.Hint;
			return CodeIssueType.None;
		}
		private bool MemberSmells(Member member, int complexity) {
			return complexity > ComplexMethodSmell;
		}
		/// <summary>
		/// Complexity is capped at 1600 and scaled to 0–100; for example 1000 gives 100 * 1000 /
		/// 1600 = 62.5. Since smells need more than 800, reported scores lie above 50.
		/// </summary>
		private double GetMemberSmellScore(Member member, int complexity) {
			return SmellStartingScore + SmellMaxScore * Math.Min(complexity, SmellMaxComplexity) / SmellMaxComplexity;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			LanguageElement scopeElement = ea.Scope as LanguageElement;
			if (scopeElement == null) return;
			SourceFile sourceFile = scopeElement as SourceFile;
			// Source files that are not open are skipped, while other scope elements are searched.
			if (sourceFile != null && !sourceFile.IsOpened) return;
			ElementEnumerable types = new ElementEnumerable(scopeElement, typeof(TypeDeclaration), true);
			foreach (TypeDeclaration type in types) {
				foreach (Member member in type.AllMembers) {
					// Designer-generated InitializeComponent methods are excluded.
					if (IsInitializeComponent(member))
						continue;
					int memberComplexity = member.GetMaintenanceComplexity();
					if (MemberSmells(member, memberComplexity)) {
						double score = GetMemberSmellScore(member, memberComplexity);
						ea.AddSmell(member.Range, "Complex member", score);
					}
				}
			}
		}
	}
}
