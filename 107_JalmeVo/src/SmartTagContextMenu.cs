/*
 * Adds smart tag provider items to the editor's context menu, removes them again, and raises
 * Accepted when one of them is clicked. AddContextMenu always clears earlier items through
 * RemoveContextMenu before adding. The controls it creates are kept in _MenuItems, which
 * RemoveContextMenu and IsContextMenu read. A click either runs the matching smart tag item or,
 * when the path names a provider instead, reopens that provider's popup one line below the smart
 * tag point.
 */
using System;
using System.Drawing;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.Win32;

namespace JalmeVo {
	public class SmartTagContextMenu {
		#region Private Fields
		/// <summary>
		/// Passed negated as the fourth argument to SmartTagUtils.AddMenuItems; the parameterless
		/// constructor sets it to false.
		/// </summary>
		bool _AddSmartTagsOnly;
		/// <summary>
		/// Controls created by the last AddContextMenu; null when nothing has been added or after
		/// RemoveContextMenu.
		/// </summary>
		IMenuControl[] _MenuItems;
		#endregion

		public SmartTagContextMenu() : this(false) {
		}
		public SmartTagContextMenu(bool addSmartTagsOnly) {
			_AddSmartTagsOnly = addSmartTagsOnly;
		}

		#region Private Methods
		IMenuContainer GetEditorContextMenu() {
			return Manager.Menus.Bars[VsCommonBar.Context];
		}
		void OnAccepted() {
			if(Accepted != null) {
				Accepted(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Providers hear OnContextMenuShow before any item is built, and the returned controls are
		/// stored so they can be deleted later.
		/// </summary>
		void AddContextMenuItems(IMenuContainer menu, SmartTagProviderBase[] items) {
			OnContextMenuShow();
			_MenuItems = SmartTagUtils.AddMenuItems(
				menu,
				items,
				true,
				!_AddSmartTagsOnly,
				new MenuButtonClickEventHandler(ehButtonClick)
			);
		}
		/// <summary>
		/// Every registered provider is invalidated and cleared, whether or not this instance added
		/// items for it.
		/// </summary>
		void OnContextMenuInvalidate() {
			System.Array.ForEach(SolriNex.SmartTags.Providers, smartTag => {
				smartTag.OnContextMenuInvalidate();
				smartTag.ClearMenuItems();
			});
		}
		void OnContextMenuShow() {
			System.Array.ForEach(SolriNex.SmartTags.Providers, smartTag => smartTag.OnContextMenuShow());
		}
		/// <summary>
		/// Point.Empty means no active view, and ehButtonClick then shows nothing. Otherwise the
		/// smart tag point moves down one line, e.g. y 100 with LineHeight 16 becomes 116.
		/// </summary>
		Point GetPopupMenuPoint() {
			Point result = Point.Empty;
			TextView view = SolriNex.TextViews.Active;
			if(view == null)
				return result;
			result = SolriNex.SmartTags.GetPopupMenuPoint();
			result.Offset(0, view.LineHeight);
			return result;
		}

		#endregion
		#region Public Methods
		/// <summary>
		/// Failures are logged, not rethrown; null or empty items, or an unsupported language,
		/// leave the menu cleared.
		/// </summary>
		public void AddContextMenu(SmartTagProviderBase[] items) {
			try {
				RemoveContextMenu();
				if(items == null || items.Length == 0)
					return;

				if(!ProductManager.SupportsLanguage(SolriNex.Language.Active))
					return;

				IMenuContainer contextMenu = GetEditorContextMenu();
				AddContextMenuItems(contextMenu, items);
			} catch(Exception ex) {
				DevExpress.SolriNex.Diagnostics.General.Log.SendException(ex);
			}
		}
		void ehButtonClick(object sender, DevExpress.SolriNex.Menus.MenuButtonClickEventArgs e) {
			IMenuButton button = e.Button;
			if(button == null)
				return;

			try {
				OnAccepted();

				// A new delegate for the same method and target compares equal, so this detaches
				// the handler that was attached.
				button.Click -= new MenuButtonClickEventHandler(ehButtonClick);

				string path = e.Button.DescriptionText;
				ISmartTagItem menuItem = SolriNex.SmartTags.GetSmartTagItem(path);
				// No item for the path means it names a provider, whose popup is shown instead.
				if(menuItem == null) {
					// replay popup menu
					SmartTagProviderBase smartTag = SolriNex.SmartTags.Get(path);
					if(smartTag != null) {
						Point point = GetPopupMenuPoint();
						if(!point.IsEmpty) {
							// The source is reparsed and the context refreshed so the popup
							// reflects the current text.
							SolriNex.Source.ParseIfTextChanged();
							SolriNex.SmartTags.UpdateContext();
							smartTag.ShowPopupMenu(point, true);
							e.CancelDefault = true;
						}
					} else
						Log.SendWarning("Could not find smart tag menu item with the given path:, '{0}'", path);
					return;
				}
				SmartTagUtils.Execute(menuItem);
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		public void RemoveContextMenu() {
			OnContextMenuInvalidate();
			if(_MenuItems == null)
				return;
			for(int i = 0; i < _MenuItems.Length; i++) {
				IMenuControl menuItem = _MenuItems[i];

				// recursively deletes menu items
				if(menuItem is IMenuPopup)
					SmartTagUtils.CleanUpMenuItems((IMenuPopup) menuItem);

				menuItem.Delete();
			}
			_MenuItems = null;
		}

		public bool IsContextMenu(string name) {
			if(_MenuItems == null)
				return false;

			if(name == null || name.Length == 0)
				return false;

			// Only popup controls whose bar name matches the converted name count; plain buttons
			// never match.
			string barName = SmartTagUtils.GetBarName(name);
			for(int i = 0; i < _MenuItems.Length; i++) {
				IMenuPopup popup = _MenuItems[i] as IMenuPopup;
				if(popup != null && popup.Bar.Name == barName)
					return true;
			}

			return false;
		}
		#endregion
		#region Public Events
		public event EventHandler Accepted;
		#endregion
	}
}
