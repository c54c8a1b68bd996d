// Stand-in for the control suite's bar items (DevExpress.ZenmeRix.Controls.XtraBars): the commands a bar manager
// holds, the links that show them on bars and in menus, and the click events they raise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }
	public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
	public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
	public enum BarStaticItemSize { None, Content, Spring }
	public enum BarLinkUserDefines { None = 0, Caption = 1, Width = 2, PaintStyle = 4 }

	public class ItemClickEventArgs : EventArgs {
		public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
		public BarItem Item { get; private set; }
		public BarItemLink Link { get; private set; }
	}
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class HighlightedLinkChangedEventArgs : EventArgs {
		public HighlightedLinkChangedEventArgs(BarItemLink link, BarItemLink prevLink) { Link = link; PrevLink = prevLink; }
		public BarItemLink Link { get; private set; }
		public BarItemLink PrevLink { get; private set; }
	}
	public delegate void HighlightedLinkChangedEventHandler(object sender, HighlightedLinkChangedEventArgs e);

	public class BarManagerCategory {
		public BarManagerCategory() : this(string.Empty, Guid.NewGuid()) { }
		public BarManagerCategory(string name, Guid guid) { Name = name; Guid = guid; }
		public string Name { get; set; }
		public Guid Guid { get; set; }
	}

	/// <summary>
	/// One command of a bar manager. Each place it shows in (a bar, a menu) holds a link to it.
	/// </summary>
	public class BarItem : Component {
		readonly List<BarItemLink> links = new List<BarItemLink>();
		BarManager manager;
		string caption = string.Empty;
		bool enabled = true;
		BarItemVisibility visibility = BarItemVisibility.Always;
		public event ItemClickEventHandler ItemClick;

		public BarItem() { }
		public BarItem(BarManager manager, string caption) : this() {
			Caption = caption;
			if(manager != null) manager.Items.Add(this);
		}
		public BarManager Manager { get { return manager; } set { if(manager != value) { manager = value; if(value != null && !value.Items.Contains(this)) value.Items.Add(this); } } }
		internal void SetManager(BarManager value) { manager = value; }
		public string Caption { get { return caption; } set { caption = value ?? string.Empty; Changed(); } }
		public int Id { get; set; }
		public string Name { get; set; }
		public string Hint { get; set; }
		public Guid CategoryGuid { get; set; }
		public object Tag { get; set; }
		public Image Glyph { get; set; }
		public Image GlyphDisabled { get; set; }
		public int ImageIndex { get; set; } = -1;
		public BarItemPaintStyle PaintStyle { get; set; }
		public BorderStyles Border { get; set; }
		/// <summary>
		/// The size of the item where it shows first; a width set here overrides the width its content takes.
		/// </summary>
		public int Width { get { return width > 0 ? width : ShownBounds.Width; } set { width = value; Changed(); } }
		public int Height { get { return ShownBounds.Height; } }
		int width;
		Rectangle ShownBounds {
			get {
				foreach(BarItemLink link in links) if(link.BarControl != null) return link.Bounds;
				return Rectangle.Empty;
			}
		}
		public Font OwnFont { get; set; }
		public bool UseOwnFont { get; set; }
		public bool Enabled { get { return enabled; } set { enabled = value; Changed(); } }
		public BarItemVisibility Visibility { get { return visibility; } set { visibility = value; Changed(); } }
		/// <summary>
		/// The links that show this item, in bars and menus.
		/// </summary>
		public BarItemLinkReadOnlyCollection Links { get { return new BarItemLinkReadOnlyCollection(links); } }
		internal void AddLink(BarItemLink link) { links.Add(link); }
		internal void RemoveLink(BarItemLink link) { links.Remove(link); }
		protected void Changed() {
			foreach(BarItemLink link in links) link.Invalidate();
			if(manager != null) manager.OnItemChanged(this);
		}
		protected internal virtual BarItemLink CreateLink(BarItemLinkReadOnlyCollection links, object linkedObject) {
			return new BarItemLink(links, this, linkedObject);
		}
		/// <summary>
		/// Raises ItemClick for the item and its manager, as clicking a link to it does.
		/// </summary>
		public void PerformClick() { PerformClick(links.Count > 0 ? links[0] : null); }
		protected internal virtual void PerformClick(BarItemLink link) {
			if(!enabled) return;
			ItemClickEventArgs e = new ItemClickEventArgs(this, link);
			if(ItemClick != null) ItemClick(this, e);
			if(manager != null) manager.RaiseItemClick(e);
		}
		public override string ToString() { return caption; }
	}

	public class BarButtonItem : BarItem {
		bool down;
		public event ItemClickEventHandler DownChanged;
		public BarButtonItem() { }
		public BarButtonItem(BarManager manager, string caption) : base(manager, caption) { }
		public BarButtonStyle ButtonStyle { get; set; }
		public int GroupIndex { get; set; }
		public bool AllowAllUp { get; set; }
		public PopupMenu DropDownControl { get; set; }
		public bool ActAsDropDown { get; set; }
		/// <summary>
		/// The pressed state of a check button; pressing one of a group (a GroupIndex above zero) releases the others.
		/// </summary>
		public bool Down {
			get { return down; }
			set {
				if(down == value) return;
				if(!value && GroupIndex > 0 && !AllowAllUp && Manager != null && !Manager.IsReleasingGroup) return;
				down = value;
				if(value && GroupIndex > 0 && Manager != null) Manager.ReleaseGroup(this);
				Changed();
				if(DownChanged != null) DownChanged(this, new ItemClickEventArgs(this, Links.Count > 0 ? Links[0] : null));
			}
		}
		protected internal override void PerformClick(BarItemLink link) {
			if(!Enabled) return;
			if(ActAsDropDown && DropDownControl != null && link != null) {
				DropDownControl.ShowPopup(link.ScreenBounds.Location + new Size(0, link.Bounds.Height));
				return;
			}
			if(ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown) {
				if(!Down) Down = true;
				else if(GroupIndex == 0 || AllowAllUp) Down = false;
			}
			base.PerformClick(link);
		}
	}

	public class BarCheckItem : BarButtonItem {
		public BarCheckItem() {
			ButtonStyle = BarButtonStyle.Check;
			AllowAllUp = true;
			DownChanged += delegate(object sender, ItemClickEventArgs e) { if(CheckedChanged != null) CheckedChanged(this, e); };
		}
		public event ItemClickEventHandler CheckedChanged;
		public bool Checked { get { return Down; } set { Down = value; } }
	}

	public class BarStaticItem : BarItem {
		public BarStaticItemSize AutoSize { get; set; }
		public StringAlignment TextAlignment { get; set; }
	}

	/// <summary>
	/// An item that shows an editor made from its Edit settings; its value is EditValue.
	/// </summary>
	public class BarEditItem : BarItem {
		object editValue;
		public event EventHandler EditValueChanged;
		public RepositoryItem Edit { get; set; }
		public object EditValue {
			get { return editValue; }
			set {
				if(Equals(editValue, value)) return;
				editValue = value;
				Changed();
				if(EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// An item that holds links of its own: a menu, a sub-menu.
	/// </summary>
	public class BarCustomContainerItem : BarItem {
		readonly BarItemLinkCollection itemLinks;
		readonly LinksInfo linksPersistInfo;
		public event EventHandler Popup;
		public event EventHandler CloseUp;
		public BarCustomContainerItem() {
			itemLinks = new BarItemLinkCollection(this);
			linksPersistInfo = new LinksInfo(itemLinks);
		}
		public BarCustomContainerItem(BarManager manager, string caption) : this() {
			Caption = caption;
			if(manager != null) manager.Items.Add(this);
		}
		public BarItemLinkCollection ItemLinks { get { return itemLinks; } }
		public LinksInfo LinksPersistInfo { get { return linksPersistInfo; } }
		public BarItemLink AddItem(BarItem item) { return itemLinks.Add(item); }
		protected internal override BarItemLink CreateLink(BarItemLinkReadOnlyCollection links, object linkedObject) {
			return new BarSubItemLink(links, this, linkedObject);
		}
		internal void RaisePopup() { if(Popup != null) Popup(this, EventArgs.Empty); }
		internal void RaiseCloseUp() { if(CloseUp != null) CloseUp(this, EventArgs.Empty); }
	}

	public class BarSubItem : BarCustomContainerItem {
		public BarSubItem() { }
		public BarSubItem(BarManager manager, string caption) : base(manager, caption) { }
	}

	/// <summary>
	/// One place an item shows in: its collection, the bar control that draws it and its bounds there.
	/// </summary>
	public class BarItemLink {
		readonly BarItemLinkReadOnlyCollection links;
		readonly BarItem item;
		public BarItemLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject) {
			this.links = links;
			this.item = item;
		}
		public BarItem Item { get { return item; } }
		public BarItemLinkReadOnlyCollection Links { get { return links; } }
		/// <summary>
		/// The item whose links hold this one (a sub-menu), or null for a bar or a popup menu.
		/// </summary>
		public BarItem OwnerItem { get { return links == null ? null : links.Owner as BarItem; } }
		public BarManager Manager { get { return item.Manager; } }
		public bool BeginGroup { get; set; }
		public string UserCaption { get; set; }
		public int UserWidth { get; set; }
		public string Caption { get { return string.IsNullOrEmpty(UserCaption) ? item.Caption : UserCaption; } }
		/// <summary>
		/// The caption without the ampersands that mark its access key.
		/// </summary>
		public string DisplayCaption { get { return Caption.Replace("&&", "\u0001").Replace("&", string.Empty).Replace("\u0001", "&"); } }
		internal Control BarControl { get; set; }
		internal Rectangle BoundsCore { get; set; }
		public Rectangle Bounds { get { return BoundsCore; } }
		public Rectangle ScreenBounds { get { return BarControl == null ? Rectangle.Empty : BarControl.RectangleToScreen(BoundsCore); } }
		public void Invalidate() { if(BarControl != null && !BarControl.IsDisposed) BarControl.Invalidate(BoundsCore); }
	}

	public class BarCustomContainerItemLink : BarItemLink {
		CustomPopupBarControl subControl;
		public BarCustomContainerItemLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject) : base(links, item, linkedObject) { }
		public BarCustomContainerItem ContainerItem { get { return (BarCustomContainerItem)Item; } }
		public bool Opened { get { return subControl != null && subControl.Form != null && subControl.Form.Visible; } }
		internal CustomPopupBarControl OpenedControl { get { return subControl; } }
		public BarItemLinkReadOnlyCollection VisibleLinks { get { return ContainerItem.ItemLinks.VisibleLinks; } }
		protected virtual CustomPopupBarControl CreateSubBarControl() { return new SubMenuBarControl(Manager, this); }
		/// <summary>
		/// Opens the sub-menu beside the link.
		/// </summary>
		internal void OpenSubMenu() {
			if(Opened) return;
			subControl = CreateSubBarControl();
			ContainerItem.RaisePopup();
			Rectangle bounds = ScreenBounds;
			subControl.ShowAt(new Point(bounds.Right, bounds.Top), BarControl as CustomPopupBarControl);
		}
		public bool CanOpenMenu { get { return Item.Enabled && BarControl != null && ContainerItem.ItemLinks.VisibleLinks.Count > 0; } }
		public void OpenMenu() {
			CustomPopupBarControl owner = BarControl as CustomPopupBarControl;
			if(owner != null) owner.OpenSubMenu(this);
			else OpenSubMenu();
		}
		public void CloseMenu() {
			CustomPopupBarControl owner = BarControl as CustomPopupBarControl;
			if(owner != null) owner.CloseSubMenu();
			else CloseSubMenu();
		}
		internal void CloseSubMenu() {
			if(subControl == null) return;
			CustomPopupBarControl control = subControl;
			subControl = null;
			control.ClosePopup();
			ContainerItem.RaiseCloseUp();
		}
	}

	public class BarSubItemLink : BarCustomContainerItemLink {
		public BarSubItemLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject) : base(links, item, linkedObject) { }
	}

	public class BarItemLinkReadOnlyCollection : IEnumerable {
		protected readonly List<BarItemLink> list;
		readonly object owner;
		internal BarItemLinkReadOnlyCollection(List<BarItemLink> list) : this(list, null) { }
		internal BarItemLinkReadOnlyCollection(List<BarItemLink> list, object owner) { this.list = list; this.owner = owner; }
		public object Owner { get { return owner; } }
		public int Count { get { return list.Count; } }
		public BarItemLink this[int index] { get { return list[index]; } }
		public int IndexOf(BarItemLink link) { return list.IndexOf(link); }
		public IEnumerator GetEnumerator() { return list.ToArray().GetEnumerator(); }
	}

	/// <summary>
	/// The links of a bar, a popup menu or a sub-menu; adding an item makes a link to it.
	/// </summary>
	public class BarItemLinkCollection : BarItemLinkReadOnlyCollection {
		public event EventHandler Changed;
		public BarItemLinkCollection(object owner) : base(new List<BarItemLink>(), owner) { }
		public BarItemLink Add(BarItem item) { return Insert(list.Count, item, false); }
		public BarItemLink Add(BarItem item, bool beginGroup) { return Insert(list.Count, item, beginGroup); }
		public BarItemLink Insert(int index, BarItem item, bool beginGroup) {
			BarItemLink link = item.Manager != null ? item.Manager.Helpers.CreateLink(this, item, Owner) : item.CreateLink(this, Owner);
			link.BeginGroup = beginGroup;
			list.Insert(index, link);
			item.AddLink(link);
			RaiseChanged();
			return link;
		}
		public void Remove(BarItemLink link) {
			if(!list.Remove(link)) return;
			link.Item.RemoveLink(link);
			RaiseChanged();
		}
		public void Clear() {
			foreach(BarItemLink link in list) link.Item.RemoveLink(link);
			list.Clear();
			RaiseChanged();
		}
		/// <summary>
		/// The links of items that show at run time.
		/// </summary>
		public BarItemLinkReadOnlyCollection VisibleLinks {
			get {
				List<BarItemLink> shown = new List<BarItemLink>();
				foreach(BarItemLink link in list)
					if(link.Item.Visibility == BarItemVisibility.Always || link.Item.Visibility == BarItemVisibility.OnlyInRuntime) shown.Add(link);
				return new BarItemLinkReadOnlyCollection(shown, Owner);
			}
		}
		internal void RaiseChanged() { if(Changed != null) Changed(this, EventArgs.Empty); }
	}

	/// <summary>
	/// How a designer lists the links of a bar or menu: the item, and the settings of its link.
	/// </summary>
	public class LinkPersistInfo {
		public LinkPersistInfo(BarItem item) : this(item, false) { }
		public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; Visible = true; }
		public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, string userCaption, bool beginGroup, bool visible, bool userDefined, int userWidth) {
			UserDefines = userDefines; Item = item; UserCaption = userCaption; BeginGroup = beginGroup; Visible = visible; UserWidth = userWidth;
		}
		public BarItem Item { get; private set; }
		public bool BeginGroup { get; private set; }
		public bool Visible { get; private set; }
		public BarLinkUserDefines UserDefines { get; private set; }
		public string UserCaption { get; private set; }
		public int UserWidth { get; private set; }
	}

	public class LinksInfo {
		readonly BarItemLinkCollection links;
		internal LinksInfo(BarItemLinkCollection links) { this.links = links; }
		public void Add(LinkPersistInfo info) {
			if(!info.Visible) return;
			BarItemLink link = links.Add(info.Item, info.BeginGroup);
			if((info.UserDefines & BarLinkUserDefines.Caption) != 0) link.UserCaption = info.UserCaption;
			if((info.UserDefines & BarLinkUserDefines.Width) != 0) link.UserWidth = info.UserWidth;
		}
		public void AddRange(LinkPersistInfo[] infos) { foreach(LinkPersistInfo info in infos) Add(info); }
	}
}
