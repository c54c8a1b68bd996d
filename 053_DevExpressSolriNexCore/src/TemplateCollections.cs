using System;
using System.Collections;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The templates of a category.
	/// </summary>
	[Serializable]
	public class TemplateCollection : CollectionBase
	{
		public int Add(Template template)
		{
			return InnerList.Add(template);
		}
		public void Remove(Template template)
		{
			InnerList.Remove(template);
		}
		public Template this[int index]
		{
			get { return (Template)InnerList[index]; }
		}
	}

	/// <summary>
	/// The expansions of a template, the first that applies in the caret's context wins.
	/// </summary>
	[Serializable]
	public class TemplateDataCollection : CollectionBase
	{
		public int Add(TemplateData data)
		{
			return InnerList.Add(data);
		}
		public void AddRange(TemplateDataCollection items)
		{
			InnerList.AddRange(items.InnerList);
		}
		public int IndexOf(TemplateData data)
		{
			return InnerList.IndexOf(data);
		}
		public void Remove(TemplateData data)
		{
			InnerList.Remove(data);
		}
		public TemplateData this[int index]
		{
			get { return (TemplateData)InnerList[index]; }
		}
	}

	/// <summary>
	/// The categories of a language, or the subcategories of a category.
	/// </summary>
	[Serializable]
	public class TemplateCategoryCollection : CollectionBase
	{
		public int Add(TemplateCategory category)
		{
			return InnerList.Add(category);
		}
		public void Remove(TemplateCategory category)
		{
			InnerList.Remove(category);
		}
		public TemplateCategory this[int index]
		{
			get { return (TemplateCategory)InnerList[index]; }
		}
	}
}
