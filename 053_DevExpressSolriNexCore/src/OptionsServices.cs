using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the options pages (SolriNex.Options): the pages the loader registers
	/// from the plug-ins, each named by its category and page name ("Editor\Painting" and "Code
	/// Previews" make "Editor\Painting\Code Previews"), the storage of a page's settings, the user
	/// level a page shows at, and the add-in's folders.
	/// </summary>
	public sealed class OptionsServices : Service
	{
		readonly Dictionary<string, Type> _Pages = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

		internal OptionsServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Options"; }
		}

		/// <summary>
		/// The add-in's folders: where it is installed, its plug-ins and its settings.
		/// </summary>
		public ZenmeRixPaths Paths
		{
			get { return ZenmeRixPaths.GetInstance(); }
		}

		static string CallStatic(Type pageType, string methodName)
		{
			MethodInfo method = pageType.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, Type.EmptyTypes, null);
			if (method == null)
				throw new ArgumentException(string.Format("{0} has no static {1} method.", pageType.FullName, methodName), "pageType");
			return (string)method.Invoke(null, null);
		}

		public string GetCategory(Type pageType)
		{
			return CallStatic(pageType, "GetCategory");
		}

		public string GetPageName(Type pageType)
		{
			return CallStatic(pageType, "GetPageName");
		}

		/// <summary>
		/// The page's category and name as one path.
		/// </summary>
		public string GetFullName(Type pageType)
		{
			string category = GetCategory(pageType);
			string pageName = GetPageName(pageType);
			if (String.IsNullOrEmpty(category))
				return pageName;
			return category + "\\" + pageName;
		}

		/// <summary>
		/// The file of the page's storage, under the settings folder.
		/// </summary>
		public string GetStorageFile(OptionsPage page)
		{
			return Settings.SettingsManager.GetTargetFileName(page.Category, page.PageName);
		}

		/// <summary>
		/// Opens the options dialog on the page of that full name (the Options command).
		/// </summary>
		public void Show(string category, string pageName)
		{
			Show(category + "\\" + pageName);
		}
		public void Show(string fullName)
		{
			SolriNex.Command.Execute("Options", fullName);
		}

		public string GetFullName(OptionsPage page)
		{
			return GetFullName(page.GetType());
		}

		/// <summary>
		/// The language the options open in when none was picked last: the active document's, none
		/// (empty) without one.
		/// </summary>
		public string DefaultLanguage
		{
			get { return SolriNex.Language.Active ?? String.Empty; }
		}

		public DecoupledStorage GetStorage(string category, string pageName)
		{
			return new DecoupledStorage(category, pageName);
		}

		/// <summary>
		/// The storage of settings that belong to no options page, under a name of their own.
		/// </summary>
		public DecoupledStorage GetStorage(string name)
		{
			return GetStorage(string.Empty, name);
		}

		public DecoupledStorage GetStorage(Type pageType)
		{
			return GetStorage(GetCategory(pageType), GetPageName(pageType));
		}

		public DecoupledStorage GetStorage(OptionsPage page)
		{
			return GetStorage(page.GetType());
		}

		/// <summary>
		/// The user level the page shows at (its UserLevel attribute), NewUser when it names none.
		/// </summary>
		public UserLevel GetLevel(Type pageType)
		{
			UserLevelAttribute attribute = (UserLevelAttribute)Attribute.GetCustomAttribute(pageType, typeof(UserLevelAttribute));
			return attribute == null ? UserLevel.NewUser : attribute.Level;
		}

		/// <summary>
		/// Files an options page of a plug-in under its full name (a later page of the same name
		/// takes its place).
		/// </summary>
		public void Register(Type pageType)
		{
			_Pages[GetFullName(pageType)] = pageType;
		}

		public bool IsRegistered(string fullName)
		{
			return _Pages.ContainsKey(fullName);
		}

		public bool IsRegistered(Type pageType)
		{
			Type registered;
			return _Pages.TryGetValue(GetFullName(pageType), out registered) && registered == pageType;
		}

		/// <summary>
		/// A new instance of the page filed under the full name, null when none is.
		/// </summary>
		public OptionsPage GetPage(string fullName)
		{
			Type pageType;
			if (!_Pages.TryGetValue(fullName, out pageType))
				return null;
			return (OptionsPage)Activator.CreateInstance(pageType);
		}

		/// <summary>
		/// The settings files were changed from outside: every registered page is told as changed
		/// (EventNexus.OptionsChanged), so that the plug-ins read their settings again.
		/// </summary>
		public void ReloadAll()
		{
			OptionsPageCollection pages = new OptionsPageCollection();
			foreach (Type pageType in _Pages.Values)
				pages.Add(new OptionsPageType(pageType));
			EventNexus.RaiseOptionsChanged(new OptionsChangedEventArgs(pages));
		}

		/// <summary>
		/// The settings of the pages under these full names changed: the registered ones among them
		/// are told as changed (EventNexus.OptionsChanged), so that the plug-ins read them again.
		/// </summary>
		public void Reload(params string[] fullNames)
		{
			OptionsPageCollection pages = new OptionsPageCollection();
			foreach (string fullName in fullNames)
			{
				Type pageType;
				if (_Pages.TryGetValue(fullName, out pageType))
					pages.Add(new OptionsPageType(pageType));
			}
			EventNexus.RaiseOptionsChanged(new OptionsChangedEventArgs(pages));
		}

		public void Reload(Type pageType)
		{
			Reload(GetFullName(pageType));
		}

		/// <summary>
		/// The full names of the registered pages that show at the level (those of its level and
		/// the levels below it), sorted.
		/// </summary>
		public string[] CollectFullNames(UserLevel level)
		{
			List<string> names = new List<string>();
			foreach (KeyValuePair<string, Type> page in _Pages)
				if (GetLevel(page.Value) <= level)
					names.Add(page.Key);
			names.Sort(StringComparer.OrdinalIgnoreCase);
			return names.ToArray();
		}
	}
}
