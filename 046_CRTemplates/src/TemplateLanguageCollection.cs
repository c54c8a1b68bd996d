using DevExpress.SolriNex.Core;

namespace CR_Templates
{
	/// <summary>
	/// The templates of each language as an options page's storage keeps them: the templates files
	/// in the page's settings folder (TemplateLanguages reads those of the template editor's page).
	/// </summary>
	public class TemplateLanguageCollection : SerializedLanguageStorage
	{
		private TemplateLanguageCollection(string category, string pageName)
			: base(category, pageName, TemplateLanguages.TemplatesFile)
		{
		}

		public static TemplateLanguageCollection CreateFromStorage(DecoupledStorage storage)
		{
			return new TemplateLanguageCollection(storage.Category, storage.PageName);
		}

		protected override System.Runtime.Serialization.SerializationBinder GetBinder()
		{
			return new TemplateSerializationBinder();
		}

		protected override object NewItem()
		{
			return new TemplateCategoryCollection();
		}

		new public TemplateCategoryCollection this[string languageID]
		{
			get { return (TemplateCategoryCollection)base.GetValue(languageID); }
		}
	}
}
