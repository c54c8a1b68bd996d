/*
 * Stores a DynamicListCollection per language ID in the storage file DynamicLists.bin, and
 * supplies a new empty collection through NewItem.
 */
using System.Runtime.Serialization;

using DevExpress.SolriNex.Core;

namespace ObreRio
{
	public class DynamicListLanguages : SerializedLanguageStorage
	{
		const string STR_TemplatesFile = "DynamicLists.bin";

		public DynamicListLanguages()
			: base(OptDynamicLists.GetCategory(), OptDynamicLists.GetPageName(), STR_TemplatesFile)
		{
		}

		/// <summary>
		/// Takes the category and page name from the given options page instead of from
		/// OptDynamicLists.
		/// </summary>
		public DynamicListLanguages(OptionsPage optionsPage)
			: base(optionsPage.Category, optionsPage.PageName, STR_TemplatesFile)
		{
		}

		protected override SerializationBinder GetBinder()
		{
			return null;
		}

		protected override object NewItem()
		{
			return new DynamicListCollection();
		}

		public DynamicListCollection this[string languageID]
		{
			// The cast assumes that every stored value is a DynamicListCollection.
			get { return (DynamicListCollection)GetValue(languageID); }
			set { SetValue(languageID, value); }
		}

		public static string TemplatesFile
		{
			get { return STR_TemplatesFile; }
		}
	}
}
