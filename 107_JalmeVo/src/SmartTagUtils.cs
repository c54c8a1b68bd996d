/*
 * Builds menus from smart tag providers and runs the chosen items. The public AddMenuItems sorts
 * providers by MenuOrder, then, for each provider, adds either one button, a popup holding its
 * items, or its items straight into the given menu. Items are fetched through GetItems, which
 * reorders them with SmartTagHistory. Nested items recurse through the private AddMenuItem and
 * AddMenuItems pair, which store a backslash-joined path in each button's DescriptionText. Popups
 * instead carry their tag plus a marker suffix that IsSubMenu detects. Execute records usage in
 * SmartTagHistory before running an item and then notifies the item's provider.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.Refactor.Core;

namespace JalmeVo
{
	public sealed class SmartTagUtils
	{
		/// <summary>
		/// Appended to popup DescriptionText so IsSubMenu can tell popups apart from leaf buttons,
		/// whose DescriptionText holds an item path.
		/// </summary>
		const string STR_MenuSuffix = " [:MENU:]";

		private SmartTagUtils()
		{}

		/// <summary>
		/// Example: parent "Refactor" and item name "Rename" give "Refactor\Rename"; a null or
		/// empty parent gives just "Rename"; a null item gives an empty string.
		/// </summary>
		private static string GetPath(string parentPath, ISmartTagItem item)
		{
			if(item == null)
				return string.Empty;

			if(parentPath == null || parentPath.Length == 0)
				return item.Name;

			return string.Format("{0}\\{1}", parentPath, item.Name);
		}

		private static IMenuPopup AddSubMenu(IMenuContainer menu, string caption, string tag)
		{
			IMenuPopup subMenu = menu.AddPopup();
			subMenu.Caption = caption;
			subMenu.DescriptionText = tag + STR_MenuSuffix;
			return subMenu;
		}

		/// <summary>
		/// Recursive step: an item without sub items becomes a clickable button, and any other item
		/// becomes a popup filled by calling AddMenuItems with its sub items and the path extended
		/// by the item's name.
		/// </summary>
		private static void AddMenuItem(SmartTagProviderBase smartTag,
									    IMenuContainer menu,
									    ISmartTagItem item,
									    string parentPath,
										MenuButtonClickEventHandler handler)
		{
			if(menu == null || item == null)
				return;

			if(item.HasSubMenuItems == false)
			{
				IMenuButton menuItem = menu.AddButton();
				menuItem.Caption = item.Caption;
				menuItem.DescriptionText = GetPath(parentPath, item);

				if(item.Image != null)
					menuItem.SetFace(item.TransparentBitmap.Bitmap, item.TransparentBitmap.MaskBitmap);

				menuItem.Click += handler;
			}
			else
			{
				IMenuPopup subMenu = AddSubMenu(menu, item.Caption, item.Name);
				ISmartTagItem[] subItems = item.GetSubMenuItems();
				// Each nesting level adds one path segment, so a leaf two levels down gets a
				// description like "Provider\Group\Item".
				AddMenuItems(smartTag, subMenu, subItems, GetPath(parentPath, item), handler);
			}
		}

		private static void AddMenuItems(SmartTagProviderBase smartTag,
										 IMenuContainer menu,
			                             ISmartTagItem[] items,
				                         string parentPath,
										 MenuButtonClickEventHandler clickHandler)
		{
			// A null or empty item array adds nothing, which also ends the recursion for popups
			// without sub items.
			if(menu == null || items == null || items.Length == 0)
				return;

			for(int i = 0; i < items.Length; i ++)
				AddMenuItem(smartTag, menu, items[i], parentPath, clickHandler);
		}

		/// <summary>
		/// Three cases. With addProviders and addSubItems, the provider's items go into a new
		/// popup, which is returned. With addProviders only, a single button for the whole provider
		/// is returned, and its items are not added. Without addProviders, the items go straight
		/// into menu and null is returned, because subMenu stays null.
		/// </summary>
		private static IMenuControl AddMenuItem(IMenuContainer menu,
			                                    SmartTagProviderBase provider,
												bool addProviders,
												bool addSubItems,
												MenuButtonClickEventHandler clickHandler)
		{
			if(menu == null || provider == null)
				return null;

			string providerName = provider.ProviderName;
			IMenuContainer bar = menu;

			IMenuPopup subMenu = null;
			if(addProviders)
			{
				if(addSubItems)
				{
					subMenu = AddSubMenu(menu, providerName, providerName);
					// The popup's bar gets a letters-only name with a "Dx" prefix, built by
					// GetBarName from the provider name.
					subMenu.Bar.Name = GetBarName(providerName);
					bar = subMenu;
				}
				else
				{
					IMenuButton menuItem = menu.AddButton();
					menuItem.Caption = providerName + "...";	// "..." suffix for single provider items.
					menuItem.DescriptionText = providerName;

					if(provider.Image != null)
						menuItem.SetFace(provider.TransparentBitmap.Bitmap, provider.TransparentBitmap.MaskBitmap);

					menuItem.Click += clickHandler;
					return menuItem;
				}
			}

			ISmartTagItem[] items = GetItems(provider);
			AddMenuItems(provider, bar, items, providerName, clickHandler);
			return subMenu;
		}

		/// <summary>
		/// Uses the defaults: one popup per provider, filled with that provider's items.
		/// </summary>
		public static IMenuControl[] AddMenuItems(IMenuContainer menu,
												 SmartTagProviderBase[] providers,
												 MenuButtonClickEventHandler clickHandler)
		{
			return AddMenuItems(menu, providers, true, clickHandler);
		}

		public static IMenuControl[] AddMenuItems(IMenuContainer menu,
			                                     SmartTagProviderBase[] providers,
												 bool addProviders,
												 MenuButtonClickEventHandler clickHandler)
		{
			return AddMenuItems(menu, providers, addProviders, true, clickHandler);
		}

		/// <summary>
		/// Returns only the per-provider popups or buttons. Providers whose items were placed
		/// directly into menu give null and are left out. An empty array comes back for a null menu
		/// or for null or empty providers.
		/// </summary>
		public static IMenuControl[] AddMenuItems(IMenuContainer menu,
										 SmartTagProviderBase[] providers,
										 bool addProviders,
										 bool addSubItems,
										 MenuButtonClickEventHandler clickHandler)
		{
			if(menu == null || providers == null || providers.Length == 0)
				return new IMenuControl[0];

			// Sorts the caller's array in place, so the caller sees the new order afterwards.
			Sort(providers);

			ArrayList items = new ArrayList();
			for(int i = 0; i < providers.Length; i ++)
			{
				IMenuControl menuItem = AddMenuItem(menu, providers[i], addProviders, addSubItems, clickHandler);
				if(menuItem == null || menuItem == menu)
					continue;

				items.Add(menuItem);
			}
			return (IMenuControl[])items.ToArray(typeof(IMenuControl));
		}

		/// <summary>
		/// Keeps only the letters of tag and adds "Dx" unless the result already starts with it.
		/// For example, "My Tool 2" gives "MyTool" and then "DxMyTool", while "DxTools" stays
		/// "DxTools". A null tag gives an empty string, and an empty tag gives "Dx".
		/// </summary>
		public static string GetBarName(string tag)
		{
			string barName = string.Empty;
			if(tag == null)
				return barName;

			foreach(char c in tag)
				if(char.IsLetter(c))
					barName += c;

			if(barName.StartsWith("Dx"))		// Avoid a duplicate 'Dx' prefix.
				return barName;

			return "Dx" + barName;
		}

		public static bool IsSubMenu(string text)
		{
			if(text == null)
				return false;

			return text.IndexOf(STR_MenuSuffix) >= 0;
		}

		public static void CleanUpMenuItems(IMenuContainer menu)
		{
			if(menu == null)
				return;

			// Walks backwards so that deleting entry i does not shift entries that are still to be
			// visited. The children of each container are deleted before the container itself.
			for(int i = menu.Count - 1; i >= 0; i --)
			{
				IMenuContainer subMenu = menu[i] as IMenuContainer;
				if(subMenu != null)
					CleanUpMenuItems(subMenu);

				menu[i].Delete();
			}
		}

		/// <summary>
		/// Usage is tracked before the item runs, so the history is updated even if Execute throws.
		/// For a SubMenuItem, its Provider is tracked in its place, but the original item is the
		/// one executed and passed to OnItemExecute.
		/// </summary>
		public static void Execute(ISmartTagItem item)
		{
			if(item == null)
				return;

			ISmartTagItem realItem;
			SubMenuItem subMenuItem = item as SubMenuItem;
			if(subMenuItem != null)
				realItem = subMenuItem.Provider;	// Track entire menu.
			else
				realItem = item;

			// Track items.
			SmartTagHistory.Instance.Track(realItem);

			item.Execute();

			SmartTagProviderBase provider = item.Provider;
			if(provider != null)
				provider.OnItemExecute(item);
		}

		// Allow sources to work with items in sorted order.
		public static ISmartTagItem[] GetItems(SmartTagProviderBase provider)
		{
			if(provider == null)
				return new ISmartTagItem[0];

			ISmartTagItem[] items = provider.GetItems();
			return SmartTagHistory.Instance.Sort(provider, items);
		}

		/// <summary>
		/// Get the last menu item in the provider menu.
		/// </summary>
		public static ISmartTagItem GetLastItem(SmartTagProviderBase provider)
		{
			if(provider == null)
				return null;

			// Passes the provider's items unsorted; choosing the last item is left to
			// SmartTagHistory.FindLastItem.
			return GetLastItem(provider.GetItems());
		}

		public static ISmartTagItem GetLastItem(ISmartTagItem[] items)
		{
			if(items == null)
				return null;

			return SmartTagHistory.Instance.FindLastItem(items);
		}

		/// <summary>
		/// Sort providers based on their MenuOrder property.
		/// </summary>
		public static void Sort(SmartTagProviderBase[] providers)
		{
			// Reads MenuOrder from every element, so the array must not contain nulls. Array.Sort
			// is not stable, so providers with equal MenuOrder may end up in any relative order.
			Array.Sort(
				providers,
					delegate(DevExpress.SolriNex.Core.SmartTagProviderBase x, DevExpress.SolriNex.Core.SmartTagProviderBase y) {
						return Comparer.Default.Compare(x.MenuOrder, y.MenuOrder);
					}
				);
		}
	}
}
