// IDE stand-in (stubs/Ide): the editor's smart tags. The local registry service (SLocalRegistry) creates the editor's
// smart tag window by its CLSID: a plain window that keeps the smart tag data the add-in gives it. A view keeps the
// window the add-in hands it (IVsTextViewEx.UpdateSmartTagWindow) until the add-in dismisses it. When the user opens
// the tag, the window asks its data for the menu (a package's menu, by the package's GUID and the menu's ID) and shows
// that menu's command bar below the tag; a click on an item runs its control. The packages' menus are those of their
// command tables, which the IDE makes command bars of (the sources hold no command table: the stand-in names the one
// menu the add-in asks for, the ZenmeRix package's smart tag menu). Throws NotSupportedException only in the members
// that no caller of this tree calls (type libraries, class objects, and the window's context stream, painting, sizing,
// messages and own dismissal).
namespace IdeStandIn {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using Microsoft.VisualStudio.CommandBars;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;

	/// <summary>Creates the classes that the IDE registers in-process: its smart tag window.</summary>
	public class LocalRegistryObject : ILocalRegistry {
		static readonly Guid SmartTagWindowClass = new Guid("{5A46C6DE-1FE4-43b8-8E1E-598AE65F184A}");
		const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);
		DteObject _Dte;

		public LocalRegistryObject(DteObject dte) {
			_Dte = dte;
		}
		public int CreateInstance(Guid clsid, object punkOuter, ref Guid riid, uint dwFlags, out IntPtr ppvObj) {
			ppvObj = IntPtr.Zero;
			if (clsid != SmartTagWindowClass)
				return REGDB_E_CLASSNOTREG;
			ppvObj = Marshal.GetIUnknownForObject(new SmartTagWindowObject(_Dte.CommandBarsObject));
			return HResult.S_OK;
		}
		public int GetTypeLibOfClsid(Guid clsid, out System.Runtime.InteropServices.ComTypes.ITypeLib pptLib) { throw new NotSupportedException(); }
		public int GetClassObjectOfClsid(ref Guid clsid, uint dwFlags, IntPtr lpReserved, ref Guid riid, out IntPtr ppvClassObject) { throw new NotSupportedException(); }
	}

	/// <summary>The editor's smart tag window: it keeps the add-in's data and opens the menu the data names.</summary>
	public class SmartTagWindowObject : IVsSmartTagTipWindow {
		CommandBarsObject _Bars;
		IVsSmartTagData _Data;

		public SmartTagWindowObject(CommandBarsObject bars) {
			_Bars = bars;
		}
		/// <summary>The view that shows the window.</summary>
		internal TextViewObject View;

		public int SetSmartTagData(IVsSmartTagData pSmartTagData) {
			_Data = pSmartTagData;
			return HResult.S_OK;
		}
		/// <summary>
		/// Opens the tag's menu as the user does: the menu that the data names, filled by the data as it names it, shown
		/// below the first line of the tag's text; null when the data names none.
		/// </summary>
		public ContextMenuStrip ShowMenu() {
			Guid guid;
			int id, position, length;
			IOleCommandTarget target;
			CommandBarObject bar = _Data.GetContextMenuInfo(out guid, out id, out target) < 0 ? null : PackageMenus.Find(_Bars, guid, id);
			if (bar == null)
				return null;
			ContextMenuStrip menu = new ContextMenuStrip();
			AddItems(menu.Items, bar);
			_Data.GetContextStream(out position, out length);
			POINT[] point = new POINT[1];
			View.GetPointOfLineColumn(View.Buffer.LineOf(position), View.Buffer.ColumnOf(position), point);
			menu.Show(View.Pane, new Point(point[0].x, point[0].y + TextViewObject.LineHeight));
			return menu;
		}
		static void AddItems(ToolStripItemCollection items, CommandBarObject bar) {
			foreach (CommandBarControlObject control in bar.ControlList) {
				ToolStripMenuItem item = new ToolStripMenuItem(control.Caption);
				CommandBarPopupObject popup = control as CommandBarPopupObject;
				if (popup != null)
					AddItems(item.DropDownItems, popup.Bar);
				else
					item.Click += delegate { control.Execute(); };
				items.Add(item);
			}
		}

		public int GetContextStream(out int piPos, out int piLength) { throw new NotSupportedException(); }
		public int GetSizePreferences(RECT[] prcScreen, SMARTTAGSIZEDATA[] pSizeData) { throw new NotSupportedException(); }
		public int Paint(IntPtr hdc, RECT[] prc, uint iPartId, uint dwFlags, int fShowMouseOver) { throw new NotSupportedException(); }
		public int Dismiss() { throw new NotSupportedException(); }
		public int WndProc(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam, ref IntPtr plResult) { throw new NotSupportedException(); }
	}

	/// <summary>The packages' menus that the IDE makes command bars of: each by its package's GUID and its ID.</summary>
	static class PackageMenus {
		static readonly Dictionary<KeyValuePair<Guid, int>, string> Menus = new Dictionary<KeyValuePair<Guid, int>, string> {
			{ new KeyValuePair<Guid, int>(new Guid("BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79"), 288), "ZenmeRixSmartTag" },
		};

		/// <summary>Adds the command bars of a package's menus, as the IDE holds them once the package is installed.</summary>
		internal static void Add(CommandBarsObject bars, Guid package) {
			foreach (KeyValuePair<KeyValuePair<Guid, int>, string> menu in Menus)
				if (menu.Key.Key == package)
					bars.Add(menu.Value, MsoBarPosition.msoBarPopup);
		}
		/// <summary>The command bar of a package's menu, or null.</summary>
		internal static CommandBarObject Find(CommandBarsObject bars, Guid package, int id) {
			string name;
			return Menus.TryGetValue(new KeyValuePair<Guid, int>(package, id), out name) ? (CommandBarObject)bars[name] : null;
		}
	}

	public partial class TextViewObject {
		const uint UMSTW_CREATIONMODE_DISMISS = 2;
		/// <summary>The smart tag window that the add-in gave the view, until it dismisses it.</summary>
		public SmartTagWindowObject SmartTagWindow { get; private set; }

		public int UpdateSmartTagWindow(IVsSmartTagTipWindow pSmartTagWnd, uint dwFlags) {
			SmartTagWindow = dwFlags == UMSTW_CREATIONMODE_DISMISS ? null : (SmartTagWindowObject)pSmartTagWnd;
			if (SmartTagWindow != null)
				SmartTagWindow.View = this;
			return HResult.S_OK;
		}
	}
}
