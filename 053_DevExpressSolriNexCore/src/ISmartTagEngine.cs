/*
 * Shows or hides a smart tag and a popup menu built from smart tag providers; the popup overloads
 * add notification and key-handling flags, and GetPopupMenuPoint returns a location.
 */
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	public interface ISmartTagEngine
	{
		void ShowSmartTag(SmartTagProviderBase[] providers);
		void HideSmartTag();
		void ShowPopupMenu(Point location, SmartTagProviderBase[] providers);
		void ShowPopupMenu(Point location, SmartTagProviderBase[] providers, bool showNotification);
		void ShowPopupMenu(Point location, SmartTagProviderBase[] providers, bool handleKeys, bool showNotification);
		void HidePopupMenu();
		void ClosePopupMenu();
		bool IsSmartTagVisible { get; }
		Point GetPopupMenuPoint();
	}
}
