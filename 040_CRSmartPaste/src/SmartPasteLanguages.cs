/*
 * A LanguageStorage that keeps one SmartPasteRegexCollection per language ID; NewItem gives the
 * base class an empty collection, and the indexer casts whatever GetValue returns.
 */
using DevExpress.SolriNex.Core;

namespace CR_SmartPaste
{
	public class SmartPasteLanguages : LanguageStorage
	{
		public SmartPasteLanguages(OptionsPage optionsPage): base(optionsPage.Category, optionsPage.PageName)
		{
		}

		public SmartPasteLanguages(): base(optSmartPaste.GetCategory(), optSmartPaste.GetPageName())
		{
		}

		protected override object NewItem()
		{
			return new SmartPasteRegexCollection();
		}

		public SmartPasteRegexCollection this[string languageID]
		{ get { return (SmartPasteRegexCollection)GetValue(languageID); } }
	}
}
