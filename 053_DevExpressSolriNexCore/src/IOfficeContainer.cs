/*
 * Declares a container of office-style controls, hidden from IntelliSense and marked Obsolete in
 * favour of IMenuContainer. Controls are added by type, optionally at a position, or through typed
 * helpers, found by caption, counted and indexed.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Obsolete("Use DevExpress.SolriNex.Menus.IMenuContainer")]
	public interface IOfficeContainer
	{
		OfficeControl Add(OfficeControlType aType, int aPosition);
		OfficeControl Add(OfficeControlType aType);
		OfficeButton AddButton();
		OfficeComboBox AddComboBox();
		OfficeControl AddDropDown();
		OfficeControl AddEdit();
		OfficePopup AddPopup();
		OfficeControl Find(string caption, OfficeControlType type);
		OfficeControl Find(string caption);
		int Count { get; }
		bool IsEmpty { get; }
		OfficeControl this[int index] { get; }
	}
}
