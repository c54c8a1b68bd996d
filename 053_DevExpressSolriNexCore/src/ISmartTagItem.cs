/*
 * Declares one smart tag menu item: it may have sub-items looked up by name, can be executed,
 * selected within and previewed in a rectangle, and carries captions, hint text, type and images.
 * One ShowPreview overload also returns rectangles and a legend HintSurface through out
 * parameters.
 */
using System.Drawing;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.SolriNex.Core
{
	public interface ISmartTagItem
	{
		ISmartTagItem[] GetSubMenuItems();
		ISmartTagItem GetSubMenuItem(string name);
		void SelectMenuItem(ISmartTagItem item);
		void Execute();
		void ShowPreview(Rectangle rectangle);
		void ShowPreview(Rectangle rectangle, out Rectangle[] rectangles, out HintSurface legend);
		void HidePreview(Rectangle rectangle);
		string GetContextString();

		string Name { get; }
		string Caption { get; }
		string HintCaption { get; }
		string HintText { get; }
		bool HasSubMenuItems { get; }
		SmartTagItemType ItemType { get; }
		Bitmap Image { get; set; }
		Color ImageBackColor { get; set; }
		TransparentBitmap TransparentBitmap { get; }
		SmartTagProviderBase Provider { get; set; }
	}
}
