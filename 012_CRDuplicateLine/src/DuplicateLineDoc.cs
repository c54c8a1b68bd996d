using DevExpress.SolriNex.Core;

namespace CR_DuplicateLine {
	/// <summary>
	/// Builds the user guide's pages for the duplicate line rules of one language: the table of the
	/// rules, each linked to its detail page, and the detail page of a rule.
	/// </summary>
	public class DuplicateLineDoc {
		private const string STR_DuplicateLineDetailDoc = @"DuplicateLineDetail.htm";
		private readonly DuplicateLineLanguages _Rules = new DuplicateLineLanguages();
		private string _Language = string.Empty;

		/// <summary>
		/// The language whose rules the pages show.
		/// </summary>
		public string Language {
			get { return _Language; }
			set { _Language = value == null ? string.Empty : value; }
		}

		/// <summary>
		/// The rules of the language, the older entries merged in as the options page does.
		/// </summary>
		public DuplicateLineRegexCollection GetDuplicateLineList() {
			DuplicateLineRegexCollection lines = _Rules[_Language];
			OptDuplicateLine.AddOldItems(lines, _Language);
			return lines;
		}

		private static string Format(string text) {
			if (text == null)
				return string.Empty;
			return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
		}

		private static string GetDetailLink(string name) {
			string target = name.Replace("\"", "&quot;");
			return Html.CommandLink(target, "(DetailName=" + target + ")", STR_DuplicateLineDetailDoc, Format(name));
		}

		/// <summary>
		/// The table of the rules: the name, linked to the rule's page, and the comment, or the new
		/// line where the rule has no comment.
		/// </summary>
		public string GetDuplicateLineDoc(DuplicateLineRegexCollection lines) {
			string result = Html.p(string.Format("The table below lists all currently registered {0} duplicate line rules:", _Language));
			result += Html.TableStart();
			result += Html.HeaderRow("Name", "Comment");
			int row = 0;
			foreach (DuplicateLineRegex line in lines) {
				string comment = string.IsNullOrEmpty(line.Comment) ? Html.Code(Format(line.ReplaceWith)) : Format(line.Comment);
				result += Html.Row(ref row, GetDetailLink(line.Name), comment);
			}
			result += Html.TableEnd();
			return result;
		}

		/// <summary>
		/// The page of the named rule: its comment, the line it matches, the new line and where it
		/// is used; empty for a name no rule has.
		/// </summary>
		public string GetDuplicateLineDetail(string duplicateLineName) {
			foreach (DuplicateLineRegex line in GetDuplicateLineList()) {
				if (line.Name != duplicateLineName)
					continue;
				string result = Html.h4(Format(line.Name));
				if (!string.IsNullOrEmpty(line.Comment))
					result += Html.p(Format(line.Comment));
				result += Html.h4("Match") + Html.Code(Format(line.MatchWith));
				result += Html.h4("New Line") + Html.Code(Format(line.ReplaceWith));
				result += Html.h4("Context");
				string context = line.ReadableContext;
				result += Html.p(string.IsNullOrEmpty(context) ? "A binding context has not been specified for this item." : Format(context));
				return result;
			}
			return string.Empty;
		}
	}
}
