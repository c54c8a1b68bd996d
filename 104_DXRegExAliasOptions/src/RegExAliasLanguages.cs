using DevExpress.SolriNex.Core;

namespace DX_RegExAliasOptions
{
	/// <summary>
	/// Keeps one alias collection per language ID in the storage of the regular expression aliases
	/// page, where SolriNex.RegEx reads them.
	/// </summary>
	public class RegExAliasLanguages : LanguageStorage
	{
		public RegExAliasLanguages(OptionsPage optionsPage) : base(optionsPage.Category, optionsPage.PageName)
		{
		}

		protected override object NewItem()
		{
			return new AliasCollection();
		}

		public AliasCollection this[string languageID]
		{
			get { return (AliasCollection)GetValue(languageID); }
		}
	}
}
