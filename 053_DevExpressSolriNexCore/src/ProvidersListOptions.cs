/*
 * Keeps one provider list per category key in a shared static cache. A list is loaded from storage
 * the first time it is requested and reused after that. The Set methods replace the cached list,
 * the Save methods write the cached list back to storage, and the enabled checks read the cache.
 * If a category has not been loaded yet, an enabled check opens that category's catalog storage
 * once to fill it. A provider that appears in no list counts as enabled.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A provider as a catalog options page lists it: its name and whether it is enabled.
	/// </summary>
	public class ProvidersListItem
	{
		/// <summary>
		/// The name is fixed at construction, while the enabled flag can be toggled in place.
		/// </summary>
		readonly string _Name;
		bool _Enabled;

		public ProvidersListItem(string name, bool enabled)
		{
			_Name = name;
			_Enabled = enabled;
		}

		public string Name
		{
			get { return _Name; }
		}
		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
	}

	/// <summary>
	/// Which providers of each kind (navigations, code modifications, code issues, refactorings)
	/// the user turned off on the kind's catalog options page. Each list is kept in the page's
	/// storage (section "Providers": Count, Name0/Enabled0, Name1/Enabled1 ...) and read from it
	/// once; a provider that is not listed is enabled.
	/// </summary>
	public static class ProvidersListOptions
	{
		const string STR_Section = "Providers";
		const string STR_Count = "Count";
		const string STR_Name = "Name";
		const string STR_Enabled = "Enabled";
		const string STR_Navigations = @"Editor\Navigation";
		const string STR_CodeMods = @"Editor\Code Modification";
		const string STR_CodeIssues = @"Editor\Code Analysis";
		const string STR_Refactorings = @"Editor\Refactoring";
		const string STR_Catalog = "Catalog";

		/// <summary>
		/// Holds one entry per category path, which the Set methods overwrite with the caller's own
		/// list object rather than a copy.
		/// </summary>
		static readonly Dictionary<string, List<ProvidersListItem>> _Lists = new Dictionary<string, List<ProvidersListItem>>();

		static List<ProvidersListItem> GetList(string category, DecoupledStorage storage)
		{
			List<ProvidersListItem> result;
			// Once a category is cached, the storage argument is ignored and the same list object
			// is returned.
			if (_Lists.TryGetValue(category, out result))
				return result;
			result = new List<ProvidersListItem>();
			// With null storage, an empty list is cached for the category and storage is not
			// consulted later.
			if (storage != null)
			{
				// A missing Count reads as zero, giving an empty list. Entries use indexed keys,
				// such as "Name2" and "Enabled2" for i = 2; a missing name reads as empty and a
				// missing flag as true.
				int count = storage.ReadInt32(STR_Section, STR_Count, 0);
				for (int i = 0; i < count; i++)
					result.Add(new ProvidersListItem(storage.ReadString(STR_Section, STR_Name + i, string.Empty), storage.ReadBoolean(STR_Section, STR_Enabled + i, true)));
			}
			_Lists[category] = result;
			return result;
		}

		static void Save(string category, DecoupledStorage storage)
		{
			List<ProvidersListItem> list;
			// Nothing is written if there is no storage or the category was never read or set.
			if (storage == null || !_Lists.TryGetValue(category, out list))
				return;
			// Erasing the section first drops stale keys: an old Count of 5 saved as 3 would
			// otherwise leave Name3 and Name4 behind.
			storage.EraseSection(STR_Section);
			storage.WriteInt32(STR_Section, STR_Count, list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				storage.WriteString(STR_Section, STR_Name + i, list[i].Name);
				storage.WriteBoolean(STR_Section, STR_Enabled + i, list[i].Enabled);
			}
		}

		static bool IsEnabled(string category, string providerName)
		{
			List<ProvidersListItem> list;
			if (!_Lists.TryGetValue(category, out list))
				using (DecoupledStorage storage = SolriNex.Options.GetStorage(category, STR_Catalog))
					list = GetList(category, storage);
			// This is a linear scan in which the first matching name decides, so any later
			// duplicate entries are ignored.
			foreach (ProvidersListItem item in list)
				if (item.Name == providerName)
					return item.Enabled;
			return true;
		}

		public static List<ProvidersListItem> GetNavigationsList(DecoupledStorage storage) { return GetList(STR_Navigations, storage); }
		public static void SetNavigationsList(List<ProvidersListItem> providers) { _Lists[STR_Navigations] = providers; }
		public static void SaveNavigations(DecoupledStorage storage) { Save(STR_Navigations, storage); }
		public static bool IsNavigationEnabled(string providerName) { return IsEnabled(STR_Navigations, providerName); }

		public static List<ProvidersListItem> GetCodeModsList(DecoupledStorage storage) { return GetList(STR_CodeMods, storage); }
		public static void SetCodeModsList(List<ProvidersListItem> providers) { _Lists[STR_CodeMods] = providers; }
		public static void SaveCodeMods(DecoupledStorage storage) { Save(STR_CodeMods, storage); }

		public static List<ProvidersListItem> GetCodeIssuesList(DecoupledStorage storage) { return GetList(STR_CodeIssues, storage); }
		public static void SetCodeIssuesList(List<ProvidersListItem> providers) { _Lists[STR_CodeIssues] = providers; }
		public static void SaveCodeIssues(DecoupledStorage storage) { Save(STR_CodeIssues, storage); }

		public static List<ProvidersListItem> GetRefactoringsList(DecoupledStorage storage) { return GetList(STR_Refactorings, storage); }
		public static void SetRefactoringsList(List<ProvidersListItem> providers) { _Lists[STR_Refactorings] = providers; }
		public static void SaveRefactorings(DecoupledStorage storage) { Save(STR_Refactorings, storage); }
		public static bool IsRefactoringEnabled(string providerName) { return IsEnabled(STR_Refactorings, providerName); }
	}
}
