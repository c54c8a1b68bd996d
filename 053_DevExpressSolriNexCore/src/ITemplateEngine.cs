/*
 * Declares a template engine and a TemplateEventHandler delegate that receives one Template.
 * Templates and categories are added, removed, renamed and found by name and category or parent,
 * each with an overload that adds a language, and categories can be listed per language. Expansion
 * works at the cursor or by name, with a secondary-trigger flag throughout, while Find,
 * GetExpansion and GetPossibleTemplateNames expose matches and text. LeftText, RightText, the
 * Primary and Secondary lists and the storage path are read-only.
 */
using System.Collections.Specialized;

namespace DevExpress.SolriNex.Core
{
	public delegate void TemplateEventHandler(Template t);

	public interface ITemplateEngine
	{
		Template AddTemplate(string name, string category);
		Template AddTemplate(string name, string category, string language);
		void RemoveTemplate(string name, string category);
		void RemoveTemplate(string name, string category, string language);
		void RenameTemplate(string name, string newName, string category);
		void RenameTemplate(string name, string newName, string category, string language);
		Template FindTemplate(string name, string category);
		Template FindTemplate(string name, string category, string language);
		TemplateCategory AddCategory(string name, string parent);
		TemplateCategory AddCategory(string name, string parent, string language);
		void RemoveCategory(string name, string parent);
		void RemoveCategory(string name, string parent, string language);
		void RenameCategory(string name, string newName, string parent);
		void RenameCategory(string name, string newName, string parent, string language);
		TemplateCategoryCollection GetCategories();
		TemplateCategoryCollection GetCategories(string language);
		TemplateCategory FindCategory(string name);
		TemplateCategory FindCategory(string name, string language);
		void Save();
		bool ExpandAtCursor(bool isSecondaryTrigger);
		void ExpandTemplate(string name);
		void ExpandTemplate(string name, bool isSecondaryTrigger);
		void FilterTemplates(string language);
		TemplateList Find(string name, bool isSecondaryTrigger);
		string GetExpansion(TemplateData templateData, string templateName, bool isSecondaryTrigger);
		/// <summary>
		/// Returns both the template and its data through out parameters rather than a return
		/// value.
		/// </summary>
		void GetTemplateAtCursor(bool isSecondaryTrigger, out Template template, out TemplateData item);
		StringCollection GetPossibleTemplateNames(string text);
		void Reload();
		bool ExpandingOnEmptyLine { get; }
		bool PossibleTemplateAtCursor { get; }
		string LeftText { get; }
		TemplateList Primary { get; }
		string RightText { get; }
		TemplateList Secondary { get; }
		string TemplateStoragePath { get; }

	}
}
