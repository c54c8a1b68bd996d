/*
 * Keeps one rule collection per language ID, read from and written to the duplicate-line options
 * category and page. Each new entry starts as an empty rule collection.
 */
using DevExpress.SolriNex.Core;

namespace CR_DuplicateLine {
	public class DuplicateLineLanguages : LanguageStorage {
		public DuplicateLineLanguages(OptionsPage optionsPage)
			: base(optionsPage.Category, optionsPage.PageName) {
		}
		public DuplicateLineLanguages()
			: base(OptDuplicateLine.GetCategory(), OptDuplicateLine.GetPageName()) {
		}

		/// <summary>
		/// The storage calls this when a language ID has no entry yet.
		/// </summary>
		protected override object NewItem() {
			return new DuplicateLineRegexCollection();
		}
		public DuplicateLineRegexCollection this[string languageID] {
			get {
				return (DuplicateLineRegexCollection)GetValue(languageID);
			}
		}
	}
}
