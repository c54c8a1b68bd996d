// Stand-in for the control suite's popup menus (DevExpress.ZenmeRix.Controls.XtraBars, .Controls, .Forms): a menu
// of item links shown in a borderless form, with sub-menus, the highlighted link following the mouse and the keys,
// and the item's click raised when a link is chosen.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	/// <summary>
	/// Keeps the item links, and ShowPopup builds a PopupMenuBarControl with its
	/// SubMenuControlForm, raises Popup, then lets ShowAt lay out the rows, keep the form inside
	/// the screen's working area and show it. Mouse and key input on that control highlight links
	/// through the manager, and a container link opens a sub-menu control chained through its open
	/// sub-link. Choosing a link closes the chain from its root through CloseRoot, OnControlClosed
	/// and HidePopup before the item's click runs. HidePopup clears subControl before closing, so a
	/// second call on the way does nothing. A deactivated form posts a check that closes the chain
	/// only when no form in it holds focus. BeginUpdate and EndUpdate calls nest, and only the
	/// outermost EndUpdate lays out an open menu again.
	/// </summary>
	public class PopupMenu : Component, ISupportInitialize {
		readonly BarItemLinkCollection itemLinks;
		readonly LinksInfo linksPersistInfo;
		PopupMenuBarControl subControl;
		int updateCount;
		public event EventHandler Popup;
		public event EventHandler CloseUp;

		public PopupMenu() {
			itemLinks = new BarItemLinkCollection(this);
			linksPersistInfo = new LinksInfo(itemLinks);
		}
		public PopupMenu(IContainer container) : this() { if(container != null) container.Add(this); }
		public PopupMenu(BarManager manager) : this() { Manager = manager; }
		public BarManager Manager { get; set; }
		public string Name { get; set; }
		public BarItemLinkCollection ItemLinks { get { return itemLinks; } }
		public LinksInfo LinksPersistInfo { get { return linksPersistInfo; } }
		public BarItemLink AddItem(BarItem item) {
			if(Manager != null && item.Manager == null) Manager.Items.Add(item);
			return itemLinks.Add(item);
		}
		public void BeginUpdate() { updateCount++; }
		public void EndUpdate() {
			if(--updateCount == 0 && subControl != null) subControl.RefreshLinks();
		}
		void ISupportInitialize.BeginInit() { BeginUpdate(); }
		void ISupportInitialize.EndInit() { EndUpdate(); }
		/// <summary>
		/// The control that draws the open menu; null while it is closed.
		/// </summary>
		public PopupMenuBarControl SubControl { get { return subControl; } }
		public bool Opened { get { return subControl != null; } }
		public bool Visible { get { return subControl != null && subControl.Form != null && subControl.Form.Visible; } }
		public Rectangle Bounds { get { return Visible ? subControl.Form.Bounds : Rectangle.Empty; } }
		protected virtual SubMenuControlForm CreateForm(BarManager manager, PopupMenuBarControl control) { return new SubMenuControlForm(manager, control); }
		/// <summary>
		/// Opens the menu with its top-left corner at a point of the screen.
		/// </summary>
		public void ShowPopup(Point point) {
			if(Manager == null) throw new InvalidOperationException("A popup menu needs a bar manager.");
			if(subControl != null) HidePopup();
			subControl = new PopupMenuBarControl(Manager, this);
			subControl.Form = CreateForm(Manager, subControl);
			if(Popup != null) Popup(this, EventArgs.Empty);
			subControl.ShowAt(point, null);
		}
		public void HidePopup() {
			if(subControl == null) return;
			PopupMenuBarControl control = subControl;
			subControl = null;
			control.ClosePopup();
			if(Manager != null) Manager.SelectLink(null);
			if(CloseUp != null) CloseUp(this, EventArgs.Empty);
		}
		internal void OnControlClosed(PopupMenuBarControl control) {
			if(control == subControl) HidePopup();
		}
		protected override void Dispose(bool disposing) {
			if(disposing) HidePopup();
			base.Dispose(disposing);
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraBars.Controls {
	/// <summary>
	/// Lays out the links of a menu control, one row each.
	/// </summary>
	public class CustomPopupBarControlViewInfo {
		readonly CustomPopupBarControl control;
		public CustomPopupBarControlViewInfo(CustomPopupBarControl control) { this.control = control; }
		public BarLinkViewInfo GetLinkViewInfo(BarItemLink link, LinkViewInfoRange range) {
			return link.BarControl == control ? new BarLinkViewInfo(link, link.Bounds) : null;
		}
	}

	/// <summary>
	/// Draws the links of a menu as rows and lets the mouse and the keys highlight and choose them.
	/// </summary>
	public class CustomPopupBarControl : Control {
		public const int LinkHeight = 22, GlyphWidth = 24;
		readonly BarManager manager;
		readonly CustomPopupBarControlViewInfo viewInfo;
		CustomPopupBarControl parentControl;
		BarCustomContainerItemLink openSubLink;
		SubMenuControlForm form;

		public CustomPopupBarControl(BarManager manager) {
			this.manager = manager;
			viewInfo = new CustomPopupBarControlViewInfo(this);
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
		}
		public BarManager Manager { get { return manager; } }
		public SubMenuControlForm Form { get { return form; } set { form = value; } }
		public CustomPopupBarControlViewInfo ViewInfo { get { return viewInfo; } }
		protected virtual BarItemLinkReadOnlyCollection Links { get { return null; } }
		BarColorConstants Colors { get { return manager.GetController().PaintStyle.DrawParameters.Colors; } }
		Font ItemFont(BarItemLink link) { return link.Item.UseOwnFont && link.Item.OwnFont != null ? link.Item.OwnFont : manager.GetController().AppearancesBar.ItemsFont; }

		/// <summary>
		/// Shows the menu's form at the point; a sub-menu keeps its parent menu open.
		/// </summary>
		internal void ShowAt(Point location, CustomPopupBarControl parent) {
			parentControl = parent;
			if(form == null) form = new SubMenuControlForm(manager, this);
			RefreshLinks();
			Rectangle screen = Screen.FromPoint(location).WorkingArea;
			location.X = Math.Max(screen.Left, Math.Min(location.X, screen.Right - form.Width));
			location.Y = Math.Max(screen.Top, Math.Min(location.Y, screen.Bottom - form.Height));
			form.Location = location;
			form.Deactivate += OnFormDeactivate;
			if(parent != null && parent.form != null) form.Show(parent.form);
			else form.Show();
			Focus();
		}
		/// <summary>
		/// Lays the links out again and sizes the form to them.
		/// </summary>
		internal void RefreshLinks() {
			BarItemLinkReadOnlyCollection links = Links;
			ControlFormViewInfo frame = form.ViewInfo;
			int indent = frame.ContentIndent, width = 120, y = 0;
			using(Graphics graphics = CreateGraphics()) {
				foreach(BarItemLink link in links) {
					width = Math.Max(width, indent + GlyphWidth + TextRenderer.MeasureText(graphics, link.DisplayCaption, ItemFont(link)).Width + 40);
					y += LinkHeight + (link.BeginGroup ? 3 : 0);
				}
			}
			y = 0;
			foreach(BarItemLink link in links) {
				if(link.BeginGroup) y += 3;
				link.BarControl = this;
				link.BoundsCore = new Rectangle(indent, y, width - indent, LinkHeight);
				y += LinkHeight;
			}
			Size border = frame.BorderSize;
			Bounds = new Rectangle(border.Width, border.Height, width, Math.Max(y, LinkHeight));
			form.ClientSize = new Size(width + 2 * border.Width, Bounds.Height + 2 * border.Height);
			Invalidate();
		}
		internal virtual void ClosePopup() {
			if(openSubLink != null) openSubLink.CloseSubMenu();
			openSubLink = null;
			if(form == null) return;
			form.Deactivate -= OnFormDeactivate;
			form.Close();
			form.Dispose();
			form = null;
		}
		CustomPopupBarControl Root { get { return parentControl == null ? this : parentControl.Root; } }
		void OnFormDeactivate(object sender, EventArgs e) {
			BeginInvoke(new MethodInvoker(delegate {
				for(CustomPopupBarControl control = Root; control != null; control = control.openSubLink == null ? null : control.OpenSubControl)
					if(control.form != null && control.form.ContainsFocus) return;
				Root.CloseRoot();
			}));
		}
		internal CustomPopupBarControl OpenSubControl { get { return openSubLink == null ? null : openSubLink.OpenedControl; } }
		protected virtual void CloseRoot() { ClosePopup(); }
		BarItemLink LinkAt(Point point) {
			foreach(BarItemLink link in Links) if(link.Bounds.Contains(point)) return link;
			return null;
		}
		void Highlight(BarItemLink link) {
			manager.SelectLink(link);
			BarCustomContainerItemLink container = link as BarCustomContainerItemLink;
			if(openSubLink != null && openSubLink != link) CloseSubMenu();
			if(container != null && container.Item.Enabled) OpenSubMenu(container);
		}
		internal void OpenSubMenu(BarCustomContainerItemLink link) {
			if(openSubLink == link) return;
			CloseSubMenu();
			openSubLink = link;
			link.OpenSubMenu();
		}
		/// <summary>
		/// Chooses the link: its item raises its click and the whole menu closes.
		/// </summary>
		void Choose(BarItemLink link) {
			if(link == null || !link.Item.Enabled || link is BarCustomContainerItemLink) return;
			Root.CloseRoot();
			link.Item.PerformClick(link);
		}
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			BarItemLink link = LinkAt(e.Location);
			if(link != null && link != manager.HighlightedLink) Highlight(link);
		}
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			if(e.Button == MouseButtons.Left) Choose(LinkAt(e.Location));
		}
		protected override bool IsInputKey(Keys keyData) {
			switch(keyData & Keys.KeyCode) { case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right: case Keys.Enter: case Keys.Escape: return true; }
			return base.IsInputKey(keyData);
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			List<BarItemLink> links = new List<BarItemLink>();
			foreach(BarItemLink link in Links) links.Add(link);
			int index = links.IndexOf(manager.HighlightedLink);
			switch(e.KeyCode) {
				case Keys.Down: if(links.Count > 0) Highlight(links[(index + 1) % links.Count]); break;
				case Keys.Up: if(links.Count > 0) Highlight(links[(index + links.Count - 1) % links.Count]); break;
				case Keys.Enter: if(index >= 0) Choose(links[index]); break;
				case Keys.Right: if(OpenSubControl != null) OpenSubControl.Focus(); break;
				case Keys.Left:
				case Keys.Escape:
					if(parentControl != null) { parentControl.CloseSubMenu(); parentControl.Focus(); }
					else if(e.KeyCode == Keys.Escape) CloseRoot();
					break;
				default: return;
			}
			e.Handled = true;
		}
		internal void CloseSubMenu() {
			if(openSubLink != null) openSubLink.CloseSubMenu();
			openSubLink = null;
		}
		protected override void OnPaint(PaintEventArgs e) {
			BarColorConstants colors = Colors;
			Graphics graphics = e.Graphics;
			graphics.FillRectangle(colors.Brushes(BarColor.OfficeMenuFace), ClientRectangle);
			graphics.FillRectangle(colors.Brushes(BarColor.OfficeLeftPanelFace), 0, 0, GlyphWidth + 2, Height);
			foreach(BarItemLink link in Links) {
				Rectangle bounds = link.Bounds;
				if(link.BeginGroup) graphics.DrawLine(colors.Pens(BarColor.OfficeMenuSplitLine), bounds.Left + GlyphWidth + 4, bounds.Top - 2, bounds.Right, bounds.Top - 2);
				if(link == manager.HighlightedLink && link.Item.Enabled) {
					graphics.FillRectangle(colors.Brushes(BarColor.OfficeMenuItemPressedFace), bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
					graphics.DrawRectangle(colors.Pens(BarColor.OfficeMenuItemPressedBorder), bounds.X, bounds.Y, bounds.Width - 2, bounds.Height - 1);
				}
				BarDrawing.DrawGlyph(graphics, manager, link, new Rectangle(bounds.X, bounds.Y, GlyphWidth, bounds.Height));
				Rectangle text = Rectangle.FromLTRB(bounds.X + GlyphWidth + 6, bounds.Y, bounds.Right - 16, bounds.Bottom);
				TextRenderer.DrawText(graphics, link.Caption, ItemFont(link), text,
					link.Item.Enabled ? colors[BarColor.OfficeMenuItemContent] : colors[BarColor.OfficeDisabledLink], TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
				if(link is BarCustomContainerItemLink)
					TextRenderer.DrawText(graphics, "\u25B8", ItemFont(link), Rectangle.FromLTRB(bounds.Right - 16, bounds.Y, bounds.Right, bounds.Bottom), colors[BarColor.OfficeMenuItemContent], TextFormatFlags.VerticalCenter);
			}
			base.OnPaint(e);
		}
	}

	public class PopupMenuBarControl : CustomPopupBarControl {
		readonly PopupMenu menu;
		public PopupMenuBarControl(BarManager manager, PopupMenu menu) : base(manager) { this.menu = menu; }
		public PopupMenu Menu { get { return menu; } }
		protected override BarItemLinkReadOnlyCollection Links { get { return menu.ItemLinks.VisibleLinks; } }
		protected override void CloseRoot() { menu.OnControlClosed(this); }
	}

	public class SubMenuBarControl : CustomPopupBarControl {
		readonly BarCustomContainerItemLink containerLink;
		public SubMenuBarControl(BarManager manager, BarCustomContainerItemLink containerLink) : base(manager) { this.containerLink = containerLink; }
		protected override BarItemLinkReadOnlyCollection Links { get { return containerLink.VisibleLinks; } }
	}

	static class BarDrawing {
		/// <summary>
		/// Draws the item's glyph, or its image from the manager's images, centred in the bounds; a pressed check
		/// button gets a frame.
		/// </summary>
		internal static void DrawGlyph(Graphics graphics, BarManager manager, BarItemLink link, Rectangle bounds) {
			BarItem item = link.Item;
			Image image = !item.Enabled && item.GlyphDisabled != null ? item.GlyphDisabled : item.Glyph;
			if(image == null && manager.Images != null && item.ImageIndex >= 0 && item.ImageIndex < manager.Images.Images.Count) image = manager.Images.Images[item.ImageIndex];
			BarButtonItem button = item as BarButtonItem;
			if(button != null && button.Down) ControlPaint.DrawBorder(graphics, Rectangle.Inflate(bounds, -2, -2), SystemColors.Highlight, ButtonBorderStyle.Solid);
			if(image != null) {
				Rectangle target = new Rectangle(bounds.X + (bounds.Width - 16) / 2, bounds.Y + (bounds.Height - 16) / 2, 16, 16);
				if(item.Enabled || item.GlyphDisabled != null) graphics.DrawImage(image, target);
				else ControlPaint.DrawImageDisabled(graphics, image, target.X, target.Y, SystemColors.Menu);
			}
			else if(button != null && button.Down) TextRenderer.DrawText(graphics, "\u2713", SystemFonts.MenuFont ?? Control.DefaultFont, bounds, SystemColors.MenuText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraBars.Forms {
	/// <summary>
	/// The borderless form a menu control shows in.
	/// </summary>
	public class SubMenuControlForm : Form {
		readonly BarManager manager;
		readonly Control control;
		ControlFormViewInfo viewInfo;
		public SubMenuControlForm(BarManager manager, Control control) {
			this.manager = manager;
			this.control = control;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			KeyPreview = false;
			BackColor = SystemColors.ControlDark;
			Controls.Add(control);
		}
		public BarManager Manager { get { return manager; } }
		public Control Control { get { return control; } }
		public ControlFormViewInfo ViewInfo { get { return viewInfo ?? (viewInfo = CreateViewInfo()); } }
		protected virtual ControlFormViewInfo CreateViewInfo() { return new ControlFormViewInfo(manager, manager.GetController().PaintStyle.DrawParameters, this); }
	}
}
