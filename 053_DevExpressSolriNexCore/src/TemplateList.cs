using System.Collections;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The templates one trigger can expand: those of the enabled categories of a language and of
	/// every language, the language's first. FromName picks those whose name matches a text.
	/// </summary>
	public class TemplateList : CollectionBase
	{
		private TemplateList()
		{
		}

		public TemplateList(TemplateCategoryCollection allLanguages, TemplateCategoryCollection language, bool isSecondaryTrigger)
		{
			AddTemplates(language, isSecondaryTrigger);
			AddTemplates(allLanguages, isSecondaryTrigger);
		}

		private void AddTemplates(TemplateCategoryCollection categories, bool isSecondaryTrigger)
		{
			if (categories == null)
				return;
			foreach (TemplateCategory category in categories)
			{
				if (!category.Enabled)
					continue;
				foreach (Template template in category.Templates)
					if (isSecondaryTrigger ? template.IsSecondaryTriggered : template.IsPrimaryTriggered)
						InnerList.Add(template);
				AddTemplates(category.Categories, isSecondaryTrigger);
			}
		}

		/// <summary>
		/// The templates whose name matches the text, each with the text as its MatchingName.
		/// </summary>
		public TemplateList FromName(string name)
		{
			TemplateList result = new TemplateList();
			foreach (Template template in InnerList)
				if (template.NameMatches(name))
				{
					template.SetMatchingName(name);
					result.InnerList.Add(template);
				}
			return result;
		}

		public Template this[int index]
		{
			get { return (Template)InnerList[index]; }
		}
	}
}
