/*
 * Builds HTML help pages for code templates: an indented table of nested categories, one
 * category's list of templates, and one template's page showing each expansion with its context.
 * Templates are found through the NewTemplateEngine passed to the constructor. Category trees come
 * from ObtainCategoryCollection, which filters the engine by language before it reads them.
 * Expansion text goes through GetFullExpansion, which escapes angle brackets and then rewrites
 * «:name», «?name» and «name» markers into inlined template text or into links. Category names
 * travel inside link parameters with their slashes encoded, and they are decoded again when a path
 * is resolved.
 */
using DevExpress.SolriNex.Core;
using System;
using System.ComponentModel;

namespace CR_Templates
{
	public class TemplateDoc
	{
		private const string STR_TemplateImg = "HdrImg_Template.gif";
		private const string STR_TemplateWithAlternateExpansionsImg = "HdrImg_TemplateWithAlternateExpansions.gif";
		private const string STR_TemplateCategoryImg = "HdrImg_TemplateCategory.gif";
		private const string STR_GradientLineImg = @"..\ZenmeRix\LightBlueGradientLine.gif";
		private const string STR_TemplateCategoryDoc = "TemplateCategoryDoc.htm";
		private const string STR_TemplateDoc = "TemplateDoc.htm";
		private const string STR_TextCommandDoc = "TextCommandDoc.htm";
		private const string STR_StringProviderDoc = "StringProviderDoc.htm";
		private const string STR_ContextProviderDoc = "ContextProviderDoc.htm";
		/// <summary>
		/// The raw « » characters mark embedded commands inside expansions, and the &amp;laquo; and
		/// &amp;raquo; entities are the HTML forms written back out.
		/// </summary>
		private const string STR_LeftAngle = "«";
		private const string STR_RightAngle = "»";
		private const string STR_LeftAngleHtml = "&laquo;";
		private const string STR_RightAngleHtml = "&raquo;";

		private NewTemplateEngine _TemplateEngine;
		private string _Language;

		public TemplateDoc(NewTemplateEngine engine)
		{
			_TemplateEngine = engine;
		}

		public string Language
		{
			get	{ return _Language; }
			set
			{
				if(_Language == value)
					return;
				_Language = value;
			}
		}

		/// <summary>
		/// Returns the text before the first "(", so "Date(yyyy)" gives "Date", while text with no
		/// parenthesis comes back whole.
		/// </summary>
		private string ExtractCommandName(string contents)
		{			
			string Result = contents;
			
			int index = contents.IndexOf("(");
			if(index > -1)
			{
				contents.Substring(index);
				Result = contents.Substring(0, index);
			}
			
			return Result;
		}
		
		/// <summary>
		/// Handles «:...» markers by treating their contents as a template name. The marker becomes
		/// the first expansion of the first matching template, or "" if there is none. That text
		/// passes through GetFullExpansion again, so references nested inside it are expanded as
		/// well.
		/// </summary>
		private string ReplaceTemplateAlias(string contents)
		{
			return GetFullTemplateExpansion(contents);
		}
				
		/// <summary>
		/// The link targets the bare provider name but still carries the full contents. The result
		/// is wrapped in entity-encoded « and », so it holds no raw « for the later plain-marker
		/// pass to match again.
		/// </summary>
		private string ReplaceStringProvider(string contents)
		{
			string Result = ExtractCommandName(contents);
			Result = GetStringProviderLink(Result, contents);
			Result = STR_LeftAngleHtml + "?" + Result + STR_RightAngleHtml;
			return Result;
		}
		
		private string ReplaceTextCommand(string contents)
		{
			string Result = ExtractCommandName(contents);
			Result = GetTextCommandLink(Result, contents);
			Result = STR_LeftAngleHtml + Result + STR_RightAngleHtml;
			return Result;
		}			
		
		/// <summary>
		/// The order matters. Literal &lt; and &gt; are escaped first so expansion code displays as
		/// text. The «: and «? passes then run before the plain « pass, which would otherwise also
		/// match their markers.
		/// </summary>
		private string GetFullExpansion(string expansion)
		{
			string Result = FormatDocString(expansion);
			// Expand template references
			Result = SolriNex.StrUtil.ReplaceInnerText(Result, STR_LeftAngle + ":", STR_RightAngle, new ReplaceTextDelegate(ReplaceTemplateAlias));
			// Expand string providers
			Result = SolriNex.StrUtil.ReplaceInnerText(Result, STR_LeftAngle + "?", STR_RightAngle, new ReplaceTextDelegate(ReplaceStringProvider));
			// Expand text commands
			Result = SolriNex.StrUtil.ReplaceInnerText(Result, STR_LeftAngle, STR_RightAngle, new ReplaceTextDelegate(ReplaceTextCommand));
			return Result;
		}
		
		private string GetFullTemplateExpansion(Template template)
		{
			return GetFullTemplateExpansion(template, 0);
		}
		
		private string GetFullTemplateExpansion(string templateName)
		{
			return GetFullTemplateExpansion(templateName, 0, 0);
		}

		/// <summary>
		/// Gives "" instead of throwing when the template has no items or the index is out of
		/// range.
		/// </summary>
		private string GetFullTemplateExpansion(Template template, int index)
		{
			string Result = "";
			if(template.Items.Count > 0 && index >= 0 && index <= template.Items.Count - 1)
			{
				Result = GetFullExpansion(template.Items[index].Expansion);
			}
			return Result;
		}
		
		/// <summary>
		/// Takes the templateIndex-th template found by FindTemplateList and then its
		/// expansionIndex-th item; any index out of range gives "".
		/// </summary>
		private string GetFullTemplateExpansion(string templateName, int templateIndex, int expansionIndex)
		{
			string Result = "";
			TemplateList templates = FindTemplateList(templateName);
			if((templates.Count > 0) && (templateIndex >= 0) && (templateIndex <= templates.Count - 1))
			{
				Template template = templates[templateIndex];
				Result = GetFullTemplateExpansion(template, expansionIndex);
			}
			return Result;
		}
		
		private string FormatDocString(string s)
		{
			// Converts "<" to "&lt;" and ">" to "&gt;"
			string Result = s;
			Result = Result.Replace("<", "&lt;");
			Result = Result.Replace(">", "&gt;");
			return Result;
		}
		
		/// <summary>
		/// Runs on text that GetFullExpansion has already processed. Leftover raw « » become
		/// entities, each tab becomes two non-breaking spaces and each CRLF becomes a "&lt;/br&gt;"
		/// marker. GetFirstLineOfExpansion searches for that exact marker.
		/// </summary>
		private string FormatExpansion(string expansion)
		{
			string Result = "";
			Result = expansion.Replace(STR_LeftAngle, STR_LeftAngleHtml);
			Result = Result.Replace(STR_RightAngle, STR_RightAngleHtml);
			Result = Result.Replace("\t", Html.nbsp() + Html.nbsp());
			Result = Result.Replace("\r\n", "</br>");
			return Html.Code(Result);
		}
		
		/// <summary>
		/// Reverses EncodePath, so "A$s$B" becomes "A\B" and "A$bs$B" becomes "A/B".
		/// </summary>
		private string DecodePath(string path)
		{
			string Result = path.Replace("$s$", @"\");
			Result = Result.Replace("$bs$", @"/");
			return Result;
		}
		
		/// <summary>
		/// Lets a category name travel inside link parameters without raw separators; for example
		/// "C#/Loops" becomes "C#$bs$Loops".
		/// </summary>
		private string EncodePath(string path)
		{
			string Result = path.Replace(@"\", "$s$");
			Result = Result.Replace(@"/", "$bs$");
			return Result;
		}

		private string GetStringProviderLink(string target, string contents)
		{
			return Html.CommandLink(target, STR_StringProviderDoc, contents);
		}
		
		private string GetTextCommandLink(string target, string contents)
		{
			return Html.CommandLink(target, STR_TextCommandDoc, contents);
		}
		
		/// <summary>
		/// Serves as the ContextNameDecorator for readable contexts. A name such as "InClass(Foo)"
		/// is cut to "InClass", and the path is cut at its own "(". The link carries a DocTitle
		/// decoration holding the bare name.
		/// </summary>
		private string GetContextLink(string name, string path)
		{
			int index = name.IndexOf("(");
			if(index != -1)
			{
				name = name.Substring(0, index);
				index = path.IndexOf("(");
				path = path.Substring(0, index);
			}
			string decoration = "(DocTitle=" + name + ")";
			return Html.CommandLink(path, decoration, TemplateDoc.STR_ContextProviderDoc, name);
		}

		/// <summary>
		/// DocPath adds a backslash and the encoded name to the parent path. For example, the
		/// top-level call uses path "", so a category named For gets "\For", and its child Loop
		/// gets "\For\Loop". A category with no direct templates is shown in bold instead of as a
		/// link.
		/// </summary>
		private string GetCategoryLink(string path, TemplateCategory category)
		{
			string Result = category.Name;
			Result = EncodePath(Result);
			string DocPath = path + @"\" + Result;
			string Parameters = String.Format("(Language={0},Category={1},Path={2})", _Language, category.Name, DocPath);
			if (category.Templates.Count > 0)
				Result = Html.CommandLink(Result, Parameters, TemplateDoc.STR_TemplateCategoryDoc, category.Name);
			else
				Result = Html.Bold(Result);
			return Result;
		}

		/// <summary>
		/// Double quotes in the name become &amp;quot; in both the shown title and the Template=
		/// parameter, while the category name is passed through EncodePath.
		/// </summary>
		private string GetTemplateLink(Template template)
		{
			string Title = template.Name.Replace("\"", "&quot;");
			string Parameters = String.Format("(Category={0},Template={1})", EncodePath(template.Category.Name), Title);
			Title = Html.CommandLink(Title, Parameters, TemplateDoc.STR_TemplateDoc, template.Name);
			return Title;
		}

		public TemplateCategory FindCategory(TemplateCategoryCollection collection, string name)
		{
			foreach(TemplateCategory category in collection)
			{
				if(category.Name == name)
					return category;
			}
			return null;
		}	
		
		/// <summary>
		/// Walks down one level for each '/'-separated segment and decodes each segment before
		/// looking it up. It returns null as soon as any segment is missing. For example, "/A/B"
		/// finds A at the top and then B among A's subcategories.
		/// </summary>
		public TemplateCategory FindCategoryByPath(TemplateCategoryCollection collection, string path)
		{
			TemplateCategory result = null;
			if(path.StartsWith("/"))
				path = path.Substring(1);
			string[] names = path.Split(new char[] {'/'});
			foreach(string name in names)
			{
				string categoryName = DecodePath(name);
				result = FindCategory(collection, categoryName);
				if(result == null)
					return null;
				collection = result.Categories;
			}
			return result;
		}
		
		/// <summary>
		/// Calls Find with false first and retries with true only when that first call returns
		/// nothing.
		/// </summary>
		public TemplateList FindTemplateList(string name)
		{
			TemplateList templates = _TemplateEngine.Find(name, false);
			if (templates.Count == 0)
				templates = _TemplateEngine.Find(name, true);
			return templates;
		}

		/// <summary>
		/// Returns null when the engine has no entry for the language; GetCategoriesListDoc turns a
		/// null collection into its no-templates message.
		/// </summary>
		public TemplateCategoryCollection ObtainCategoryCollection(string language)
		{
			// Force filtering to generate a template list that matches the current language.
			_TemplateEngine.FilterTemplates(language);
			TemplateLanguages collection = _TemplateEngine.Templates;
			if(collection.Contains(language))
				return collection[language];
			return null;
		}

		/// <summary>
		/// Adds three non-breaking spaces per level and then increments the caller's counter. For
		/// example, indent 2 gives six spaces and leaves indent at 3, so the recursive calls indent
		/// their children one step deeper.
		/// </summary>
		private string GetIndent(ref int indent)
		{
			string Result = "";
			for(int i = 0; i < indent; i++)
				Result += Html.nbsp() + Html.nbsp() + Html.nbsp();
			indent++;
			return Result;
		}
		
		/// <summary>
		/// Used as a fallback description. "..." is added only when the formatted text holds two or
		/// more "&lt;/br&gt;" markers, so with exactly one marker the second line is simply
		/// dropped.
		/// </summary>
		private string GetFirstLineOfExpansion(TemplateDataCollection items)
		{
			string Result = "";
			if(items.Count > 0)
			{
				string expansion = GetFullExpansion(items[0].Expansion);
				expansion = FormatExpansion(expansion);
				int firstIndex = expansion.IndexOf("</br>");
				int lastIndex = expansion.LastIndexOf("</br>");
				if(firstIndex > -1)
				{
					Result += expansion.Substring(0, firstIndex);
				}
				else
				{
					Result += expansion;
				}
				if(lastIndex != firstIndex)
					Result += "...";
				Result += Html.br();
			}
			return Result;
		}

		/// <summary>
		/// Picks which of the same-named templates to document and lists every other one as an
		/// alias link with its category. With an empty category the first template is the default.
		/// Otherwise it is the one whose category matches, and the last match wins if there are
		/// several. If nothing matches, the result is "".
		/// </summary>
		public string GetTemplatesDoc(string category, TemplateList templates)
		{
			string Result = "";
			
			bool first = true;
			string aliases = "";
			Template defaultTemplate = null;
			foreach(Template template in templates)
			{
				if(string.IsNullOrEmpty(category))
				{
					if(first)
					{
						defaultTemplate = template;
						first = false;
						continue;
					}
				}
				if(template.Category.Name == category)
					defaultTemplate = template;
				else
					aliases += " " + GetTemplateLink(template) + " in " + Html.Bold(template.Category.Name) + ";";
			}
			
			if(defaultTemplate != null)
			{
				// More than one item means the template has alternate expansions, so a different
				// header image is used.
				if(defaultTemplate.Items.Count > 1)
					Result += Html.GetTitleTable(STR_TemplateWithAlternateExpansionsImg, defaultTemplate.Name);
				else
					Result += Html.GetTitleTable(STR_TemplateImg, defaultTemplate.Name);
				
				if(defaultTemplate.Comment != null && defaultTemplate.Comment != "")
					Result += Html.GetDescription(defaultTemplate.Comment) + Html.br();

				Result += "Category: " + Html.Bold(defaultTemplate.Category.Name)  + Html.br();
				Result += "Enabled: " + Html.Bold(defaultTemplate.Category.Enabled.ToString())  + Html.br();
				
				if(aliases != "")
					Result += "Aliases: " + aliases + Html.br();
				
				Result += Html.br();
				Result += Html.br();
				Result +=Html.p("To trigger this template, enter " + Html.Code(Html.Bold(defaultTemplate.Name)) + " in the editor, followed by [keycmd command=\"TemplateExpand\"/]*.");
				Result +=this.GetTemplateItemsDoc(defaultTemplate.Items);
				Result += "*" + Html.Link("Key_Context.htm", "Context") + " must be satisfied before templates can expand.";
			}
			return Result;
		}
		
		/// <summary>
		/// The category arrives encoded as it is in link parameters, so it is decoded before
		/// matching. An unknown template name gives a red message instead of an empty page.
		/// </summary>
		public string GetTemplateDoc(string template, string category)
		{
			string Result = "";

			string templateName = template;
			string categoryName = DecodePath(category);
			TemplateList templates = FindTemplateList(templateName);
			if(templates.Count > 0)
			{
				Result += GetTemplatesDoc(categoryName, templates);
			}
			else
			{
				Result += Html.RedText(String.Format("Template {0} is not found", templateName));
			}
			return Result;
		}

		/// <summary>
		/// Each item gets a heading, numbered from 1 when there are alternates. It is followed by
		/// the fully expanded text in blue and by its readable context, with context names turned
		/// into links through GetContextLink.
		/// </summary>
		private string GetTemplateItemsDoc(TemplateDataCollection items)
		{
			string Result = "";
			int alternateCount = 1;
			foreach(TemplateData data in items)
			{
				if(items.Count > 1)
				{
					Result += Html.h3("Alternate Expansion " + alternateCount++);
				}
				else
				{
					Result += Html.h3("Expansion");
				}
				string templateData = Html.BlueText(FormatExpansion(GetFullExpansion(data.Expansion)));
				Result +=Html.p(templateData);
				Result += Html.h4("Context");
				if(data.ReadableContext != null && data.ReadableContext != "")
				{
					Result +=Html.p(data.GetReadableContext(new ContextNameDecorator(GetContextLink)));
				}
				else
				{
					Result +=Html.p("A binding context has not been specified for this item.");
				}
				Result += Html.img(TemplateDoc.STR_GradientLineImg) + Html.br();
			}
			return Result;
		}
		
		/// <summary>
		/// An empty collection produces nothing. In the table, a template without a comment is
		/// described by the first line of its first expansion, and index is passed by ref to every
		/// Html.Row call.
		/// </summary>
		private string GetTemplatesListDoc(TemplateCollection templates)
		{
			string Result = "";
			int index = 0;

			if(templates.Count > 0)
			{
				Result += Html.TableStart();
				Result += Html.HeaderRow(new string[] {"Template", "Description"});
				foreach(Template template in templates)
				{
					string templateLink = GetTemplateLink(template);
					string description = Html.GetDescription(template.Comment);
					if(template.Comment == null || template.Comment == "")
					{
						description = GetFirstLineOfExpansion(template.Items);
					}
					Result += Html.Row(ref index, new object[] {templateLink, description});
				}
				Result += Html.TableEnd();
				Result += Html.br();
			}
			return Result;
		}
		
		/// <summary>
		/// A null category gets a fixed message instead of a page.
		/// </summary>
		public string GetCategoryDoc(TemplateCategory category)
		{
			if(category == null)
				return "Category contains no templates.";

			string Result = "";
			Result += Html.GetTitleTable(STR_TemplateCategoryImg, category.Name);
			if(category.Comments != null && category.Comments != "")
			{
				Result += Html.GetDescription(category.Comments);
			}
			Result += Html.p("Enabled: " + Html.Bold(category.Enabled.ToString()));
			Result += GetTemplatesListDoc(category.Templates);

			return Result;		
		}
		
		/// <summary>
		/// Starts the recursive listing inside a single table, with row index 0, an empty path and
		/// indent 0.
		/// </summary>
		public string GetCategoriesListDoc(TemplateCategoryCollection categories)
		{
			string Result = "";
			int index = 0;
 
			Result +="The table below lists all currently registered template categories:";
			Result += Html.TableStart();
			Result += Html.HeaderRow(new string[] {"Category", "Comments"});
			Result += GetCategoriesListDoc(ref index, "", 0, categories);
 			Result += Html.TableEnd();
			return Result;
		}
		
		/// <summary>
		/// Works depth first, so each category's row is followed at once by the rows of its
		/// subcategories and the table reads as an indented tree. The index counter is shared by
		/// ref across the whole recursion.
		/// </summary>
		public string GetCategoriesListDoc(ref int index, string path, int indent, TemplateCategoryCollection categories)
		{
			if(categories == null)
				return String.Format("No {0} templates found.", _Language);

			string Result = "";
			string idt = GetIndent(ref indent);			

			foreach(TemplateCategory category in categories)
			{
				string categoryLink = this.GetCategoryLink(path, category);
				string path2 = path + @"\" + category.Name;
				string comment = Html.GetDescription(category.Comments);
				Result += Html.Row(ref index, new object[] {idt + categoryLink, comment});
				Result += GetCategoriesListDoc(ref index, path2, indent, category.Categories);
			}
			return Result;
		}
	}
}
