using DevExpress.SolriNex.Core;

namespace ObreRio
{
	/// <summary>
	/// Options page under Core for the dynamic lists of a language, a property grid over the
	/// lists (SettingsGridOptionsPage) kept in the page's storage.
	/// </summary>
	public class OptDynamicLists : SettingsGridOptionsPage<DynamicListCollection>
	{
		public OptDynamicLists()
			: base(storage => { DynamicListCollection lists = new DynamicListCollection(); lists.Load(storage); return lists; },
				(lists, storage) => lists.Save(storage), () => new DynamicListCollection())
		{
		}

		public static string GetCategory()
		{
			return "Core";
		}

		public static string GetPageName()
		{
			return "Dynamic Lists";
		}

		public override string Category
		{
			get { return GetCategory(); }
		}

		public override string PageName
		{
			get { return GetPageName(); }
		}
	}
}
