/*
 * Holds IDE automation windows in an untyped list. Disconnect hides each non-null window and then
 * empties the list. The indexer casts items back to Window.
 */
using System.Collections.Generic;
using EnvDTE;

namespace DevExpress.SolriNex.Core {
	public class WindowCollection : System.Collections.CollectionBase {
		public void Add(Window aWindow) {
			InnerList.Add(aWindow);
		}
		public void Remove(Window aWindow) {
			InnerList.Remove(aWindow);
		}
		public void Disconnect() {
			foreach(Window window in this) {
				if(window == null)
					continue;
				window.Visible = false;
			}
			InnerList.Clear();
		}
		public Window this[int aIndex] {
			get {   // get the property
				return (Window)InnerList[aIndex];
			}
		}
	}
}
