using System.Collections.Generic;

namespace DevExpress.SolriNex.Menus
{
	/// <summary>
	/// What holds menu controls: a menu bar or a popup. Controls are added to it and found in it.
	/// </summary>
	public interface IMenuContainer : IEnumerable<IMenuControl>
	{
		IMenuButton AddButton();
		IMenuPopup AddPopup();
		IMenuControl Find(ControlType type, string tag);
		IMenuControl FindByCaption(string caption);

		int Count { get; }
		IMenuControl this[int index] { get; }
	}
}
