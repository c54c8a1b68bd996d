using System.Collections;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Menus
{
	/// <summary>
	/// Windows Forms menu items gathered to be put on a context menu.
	/// </summary>
	public class MenuItemCollection : CollectionBase
	{
		public void Add(MenuItem item)
		{
			InnerList.Add(item);
		}
	}
}
