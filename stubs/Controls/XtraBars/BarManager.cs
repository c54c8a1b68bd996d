// Stand-in for the control suite's bar manager (DevExpress.ZenmeRix.Controls.XtraBars): holds the items of a form,
// the tool bars docked at its edges and the popup menus, tracks the highlighted link and raises the items' clicks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.XtraBars.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
	[Flags]
	public enum BarCanDockStyle { Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }

	public class BarManager : Component, ISupportInitialize {
		readonly BarItems items;
		readonly Bars bars;
		readonly List<BarManagerCategory> categories = new List<BarManagerCategory>();
		readonly BarDockControls dockControls;
		readonly RepositoryItemCollection repositoryItems = new RepositoryItemCollection();
		readonly Dictionary<Control, PopupMenu> contextMenus = new Dictionary<Control, PopupMenu>();
		BarManagerHelpers helpers;
		BarItemLink highlightedLink;
		Control form;
		BarAndDockingController controller;
		int lockInit;
		internal bool IsReleasingGroup;
		public event ItemClickEventHandler ItemClick;
		public event HighlightedLinkChangedEventHandler HighlightedLinkChanged;

		public BarManager() {
			items = new BarItems(this);
			bars = new Bars(this);
			dockControls = new BarDockControls(this);
		}
		public BarManager(IContainer container) : this() { if(container != null) container.Add(this); }
		protected virtual BarManagerHelpers CreateHelpers() { return new BarManagerHelpers(this); }
		public BarManagerHelpers Helpers { get { return helpers ?? (helpers = CreateHelpers()); } }
		public BarItems Items { get { return items; } }
		public Bars Bars { get { return bars; } }
		public BarDockControls DockControls { get { return dockControls; } }
		public ArrayList Categories { get { return ArrayList.Adapter(categories); } }
		public RepositoryItemCollection RepositoryItems { get { return repositoryItems; } }
		public ImageList Images { get; set; }
		public int MaxItemId { get; set; }
		public Bar StatusBar { get; set; }
		public bool AllowCustomization { get; set; }
		public bool AllowQuickCustomization { get; set; }
		public bool AllowMoveBarOnToolbar { get; set; }
		public bool AllowShowToolbarsPopup { get; set; }
		public BarAndDockingController Controller { get { return controller; } set { controller = value; } }
		/// <summary>
		/// The controller whose paint style the manager draws with: its own, or the application's default.
		/// </summary>
		public BarAndDockingController GetController() { return controller ?? DefaultBarAndDockingController.Default; }
		/// <summary>
		/// The form (or control) whose edges hold the dock controls.
		/// </summary>
		public Control Form {
			get { return form; }
			set { form = value; dockControls.Arrange(); }
		}
		public BarItemLink HighlightedLink { get { return highlightedLink; } }
		/// <summary>
		/// Highlights a link, as the mouse or the arrow keys do, and tells the listeners.
		/// </summary>
		public void SelectLink(BarItemLink link) {
			if(link == highlightedLink) return;
			BarItemLink previous = highlightedLink;
			highlightedLink = link;
			if(previous != null) previous.Invalidate();
			if(link != null) link.Invalidate();
			if(HighlightedLinkChanged != null) HighlightedLinkChanged(this, new HighlightedLinkChangedEventArgs(link, previous));
		}
		public void BeginInit() { lockInit++; }
		public void EndInit() {
			if(--lockInit == 0) ForceInitialize();
		}
		/// <summary>
		/// Lays the bars out in their dock controls now rather than when the form first shows.
		/// </summary>
		public void ForceInitialize() { dockControls.Arrange(); }
		/// <summary>
		/// Shows the popup menu when the control is right-clicked.
		/// </summary>
		public void SetPopupContextMenu(Control control, PopupMenu menu) {
			if(contextMenus.ContainsKey(control)) control.MouseUp -= OnContextControlMouseUp;
			if(menu == null) { contextMenus.Remove(control); return; }
			contextMenus[control] = menu;
			menu.Manager = this;
			control.MouseUp += OnContextControlMouseUp;
		}
		void OnContextControlMouseUp(object sender, MouseEventArgs e) {
			PopupMenu menu;
			Control control = (Control)sender;
			if(e.Button == MouseButtons.Right && contextMenus.TryGetValue(control, out menu)) menu.ShowPopup(control.PointToScreen(e.Location));
		}
		internal void RaiseItemClick(ItemClickEventArgs e) { if(ItemClick != null) ItemClick(this, e); }
		internal void OnItemChanged(BarItem item) { if(lockInit == 0) dockControls.Arrange(); }
		internal void ReleaseGroup(BarButtonItem pressed) {
			IsReleasingGroup = true;
			try {
				foreach(BarItem item in items) {
					BarButtonItem button = item as BarButtonItem;
					if(button != null && button != pressed && button.GroupIndex == pressed.GroupIndex) button.Down = false;
				}
			}
			finally { IsReleasingGroup = false; }
		}
		protected override void Dispose(bool disposing) {
			if(disposing) foreach(Control control in new List<Control>(contextMenus.Keys)) SetPopupContextMenu(control, null);
			base.Dispose(disposing);
		}
	}

	public class BarItems : CollectionBase {
		readonly BarManager manager;
		internal BarItems(BarManager manager) { this.manager = manager; }
		public BarItem this[int index] { get { return (BarItem)List[index]; } }
		public int Add(BarItem item) { return Contains(item) ? IndexOf(item) : List.Add(item); }
		public void AddRange(BarItem[] items) { foreach(BarItem item in items) Add(item); }
		public bool Contains(BarItem item) { return List.Contains(item); }
		public int IndexOf(BarItem item) { return List.IndexOf(item); }
		public void Remove(BarItem item) { List.Remove(item); }
		protected override void OnInsertComplete(int index, object value) {
			BarItem item = (BarItem)value;
			item.SetManager(manager);
			if(item.Id >= manager.MaxItemId) manager.MaxItemId = item.Id + 1;
		}
		protected override void OnRemoveComplete(int index, object value) { ((BarItem)value).SetManager(null); }
	}

	public class BarOptions {
		public bool AllowQuickCustomization { get; set; } = true;
		public bool DisableClose { get; set; }
		public bool DrawDragBorder { get; set; } = true;
		public bool UseWholeRow { get; set; }
		public bool DisableCustomization { get; set; }
		public bool RotateWhenVertical { get; set; } = true;
		public bool MultiLine { get; set; }
	}

	/// <summary>
	/// A tool bar: a row of links shown in the dock control of its edge.
	/// </summary>
	public class Bar {
		readonly BarItemLinkCollection itemLinks;
		readonly LinksInfo linksPersistInfo;
		readonly BarOptions optionsBar = new BarOptions();
		public Bar() {
			itemLinks = new BarItemLinkCollection(this);
			linksPersistInfo = new LinksInfo(itemLinks);
			itemLinks.Changed += delegate { if(Manager != null) Manager.DockControls.Arrange(); };
		}
		public BarManager Manager { get; internal set; }
		public string BarName { get; set; }
		public string Text { get; set; }
		public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
		public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
		public int DockCol { get; set; }
		public int DockRow { get; set; }
		public BarOptions OptionsBar { get { return optionsBar; } }
		public BarItemLinkCollection ItemLinks { get { return itemLinks; } }
		public LinksInfo LinksPersistInfo { get { return linksPersistInfo; } }
		public bool Visible { get; set; } = true;
		public override string ToString() { return Text ?? BarName; }
	}

	public class Bars : CollectionBase {
		readonly BarManager manager;
		internal Bars(BarManager manager) { this.manager = manager; }
		public Bar this[int index] { get { return (Bar)List[index]; } }
		public int Add(Bar bar) { return List.Add(bar); }
		public void AddRange(Bar[] bars) { foreach(Bar bar in bars) Add(bar); }
		protected override void OnInsertComplete(int index, object value) { ((Bar)value).Manager = manager; manager.DockControls.Arrange(); }
	}

	public class BarDockControls : CollectionBase {
		static readonly DockStyle[] order = { DockStyle.Top, DockStyle.Bottom, DockStyle.Left, DockStyle.Right };
		readonly BarManager manager;
		internal BarDockControls(BarManager manager) { this.manager = manager; }
		public BarDockControl this[int index] { get { return (BarDockControl)List[index]; } }
		/// <summary>
		/// Dock controls are added top, bottom, left, right, and dock to those edges of the form.
		/// </summary>
		public int Add(BarDockControl control) {
			control.Manager = manager;
			control.Dock = order[Count % order.Length];
			return List.Add(control);
		}
		internal BarDockControl Find(BarDockStyle style) {
			foreach(BarDockControl control in List)
				if(control.Dock == (style == BarDockStyle.Bottom ? DockStyle.Bottom : style == BarDockStyle.Left ? DockStyle.Left : style == BarDockStyle.Right ? DockStyle.Right : DockStyle.Top)) return control;
			return null;
		}
		internal void Arrange() { foreach(BarDockControl control in List) control.Arrange(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraBars.Utils {
	/// <summary>
	/// Makes the links of a manager's items; a manager may hand in its own to make links of its own kinds.
	/// </summary>
	public class BarManagerHelpers {
		readonly BarManager manager;
		public BarManagerHelpers(BarManager manager) { this.manager = manager; }
		public BarManager Manager { get { return manager; } }
		public virtual BarItemLink CreateLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject) {
			return item.CreateLink(links, linkedObject);
		}
	}
}
