/*
 * Declares delegate signatures for reporting an accepted smart tag item and for supplying an array
 * of smart tag providers.
 */
using DevExpress.SolriNex.Core;

namespace JalmeVo
{
	public delegate void MenuItemAcceptedEventHandler(object sender, ISmartTagItem item);
	public delegate SmartTagProviderBase[] GetSmartTagProvidersHandler();
}
