/*
 * Subscribes the tracker's four item handlers to the C++ project engine's events and later removes
 * them. It keeps the events object in _Events between the two calls, so the handlers are removed
 * from the same object they were added to.
 */
using VCProjectEngine = Microsoft.VisualStudio.VCProjectEngine;

namespace DevExpress.ZenmeRix.VCProjectInfo
{
	/// <summary>
	/// The tracker's hold on the C++ project engine's item events, taken at Start and given back at
	/// Stop.
	/// </summary>
	public partial class VCProjectEventsTracker
	{
		void HookVCEvents()
		{
			_Events = GetVCProjectEngineEvents();
			// With no events object nothing is subscribed and _Events stays null, which makes
			// UnhookVCEvents return at once.
			if (_Events == null)
				return;
			_Events.ItemAdded += new VCProjectEngine._dispVCProjectEngineEvents_ItemAddedEventHandler(ehItemAdded);
			_Events.ItemRemoved += new VCProjectEngine._dispVCProjectEngineEvents_ItemRemovedEventHandler(ehItemRemoved);
			_Events.ItemRenamed += new VCProjectEngine._dispVCProjectEngineEvents_ItemRenamedEventHandler(ehItemRenamed);
			_Events.ItemMoved += new VCProjectEngine._dispVCProjectEngineEvents_ItemMovedEventHandler(ehItemMoved);
		}
		void UnhookVCEvents()
		{
			if (_Events == null)
				return;
			// A new delegate for the same method on the same tracker equals the one added, so -=
			// finds and removes it.
			_Events.ItemAdded -= new VCProjectEngine._dispVCProjectEngineEvents_ItemAddedEventHandler(ehItemAdded);
			_Events.ItemRemoved -= new VCProjectEngine._dispVCProjectEngineEvents_ItemRemovedEventHandler(ehItemRemoved);
			_Events.ItemRenamed -= new VCProjectEngine._dispVCProjectEngineEvents_ItemRenamedEventHandler(ehItemRenamed);
			_Events.ItemMoved -= new VCProjectEngine._dispVCProjectEngineEvents_ItemMovedEventHandler(ehItemMoved);
			// Clearing _Events makes a second unhook harmless and lets HookVCEvents fetch a fresh
			// object.
			_Events = null;
		}
	}
}
