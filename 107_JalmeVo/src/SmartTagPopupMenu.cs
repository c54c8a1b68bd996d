/*
 * Builds and drives a keyboard-navigable popup menu of smart tag items, hosted in a hint window.
 * Create sorts the providers, shows an invisible zero-size host form and fills a bar-manager popup
 * menu. For each provider with items it adds one title row, then that provider's items, nesting
 * sub-menus recursively. On popup the menu subscribes to editor scroll events and, if key handling
 * was requested, to key events; these move the highlight, open or close sub-menus, accept or
 * cancel, and fade the menu and hint while Ctrl is held. Choosing an item raises Accepted with its
 * ISmartTagItem, and close-up raises MenuClosed and drops the subscriptions.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.SolriNex.Core;



namespace JalmeVo
{    
    public class SmartTagPopupMenu : HintWindowBase
    {
        /// <summary>
        /// Owns the bar manager, popup menu and image list created in InitializeComponent, so
        /// Dispose releases them together.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private PopupMenuBarManager barManager;
        private BarAndDockingController barAndDockingController;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        /// <summary>
        /// Top-level menu whose ItemLinks hold the title rows and first-level items; sub-menu items
        /// live in their BarSubItem's links instead.
        /// </summary>
        private HidablePopupMenu pMenu;
        private ImageList ilImages;

        /// <summary>
        /// Set by CheckSpecialItem when any button gets the DialogResult glyph; reset each time
        /// AddMenuItems rebuilds the menu.
        /// </summary>
        private bool _HasSpecialItems;
        /// <summary>
        /// True only between the pMenu Popup and CloseUp handlers; HidePopup and the key and scroll
        /// handlers do nothing while it is false.
        /// </summary>
        private bool _IsActive;
        /// <summary>
        /// Fixed at construction and read by both InitializeEvents and FinalizeEvents, so key
        /// subscriptions are always added and removed in matching pairs.
        /// </summary>
        private bool _HandleKeys;

        private BaseHintManager _BaseHintManager;
        /// <summary>
        /// Last non-title link that was highlighted, used to restore the highlight when the bar
        /// manager reports no highlighted link.
        /// </summary>
        private BarItemLink _LastBarItemLink;
        /// <summary>
        /// Link to highlight on the next popup instead of the default first item; ehMenuPopup
        /// consumes it and resets it to null.
        /// </summary>
        private BarItemLink _ForceSelectLink;
        /// <summary>
        /// Tracks whether Ctrl is held, so the Ctrl-held transparency is applied once on the
        /// key-down edge and undone once on the key-up edge.
        /// </summary>
        private bool _CTRLKeyIsDown;
        private bool _SHIFTKeyIsDown;
        /// <summary>
        /// Hint opacity and shadow saved by MakeTransparent and written back by MakeOpaque.
        /// </summary>
        private double _HintOpacity;
        private bool _HintHasShadow;

        public bool IsActive
        {
            get { return _IsActive; }
        }

        public bool HasSpecialItems
        {
            get { return _HasSpecialItems; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool HandleKeys
        {
            get { return _HandleKeys; }
        }

        #region Collapsed Code Blocks

        #region Public Events

        public event MenuItemAcceptedEventHandler Accepted;
        public event EventHandler Cancelled;
        public event EventHandler MenuPopuped;
        public event EventHandler MenuClosed;

        #endregion

        #region Private Constructor

        /// <summary>
        /// Builds the controls before creating the hint manager, because BarHintManager is given
        /// the barManager and pMenu that InitializeComponent assigns.
        /// </summary>
        private SmartTagPopupMenu()
            : base()
        {
            InitializeComponent();
            _BaseHintManager = new BarHintManager(barManager, pMenu);
        }

        /// <summary>
        /// handleKeys is stored after construction but is first read only when the menu pops up, so
        /// it is always in place by then.
        /// </summary>
        public SmartTagPopupMenu(bool handleKeys)
            : this()
        {
            _HandleKeys = handleKeys;
        }

        #endregion

        #region Initialization and Finalization

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmartTagPopupMenu));
            this.barManager = new PopupMenuBarManager(this.components);
            this.barDockControlTop = new BarDockControl();
            this.barDockControlBottom = new BarDockControl();
            this.barDockControlLeft = new BarDockControl();
            this.barDockControlRight = new BarDockControl();
            this.pMenu = new HidablePopupMenu(this.components);
            this.ilImages = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.MaxItemId = 2;
            this.barManager.HighlightedLinkChanged += new HighlightedLinkChangedEventHandler(this.ehHighlightedLinkChanged);
            // 
            // pMenu
            // 
            this.pMenu.Manager = this.barManager;
            this.pMenu.Name = "pMenu";
            this.pMenu.CloseUp += new System.EventHandler(this.ehMenuCloseUp);
            this.pMenu.Popup += new System.EventHandler(this.ehMenuPopup);
            // 
            // ilImages
            // 
            this.ilImages.ImageStream = (System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilImages.ImageStream"));
            this.ilImages.TransparentColor = System.Drawing.Color.Lime;
            this.ilImages.Images.SetKeyName(0, "");
            this.ilImages.Images.SetKeyName(1, "");
            this.ilImages.Images.SetKeyName(2, "");
            // 
            // PopupMenu
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(320, 72);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.DisplayTime = 0;
            this.Name = "PopupMenu";
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pMenu)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Called from the popup handler. The scroll handler is always attached; key handlers only
        /// when the menu was created with handleKeys.
        /// </summary>
        private void InitializeEvents()
        {
            EventNexus.EditorScrolled += new EditorScrolledEventHandler(ehEditorScrolled);
            if (_HandleKeys)
            {
                EventNexus.KeyPressed += new KeyPressedEventHandler(ehKeyPressed);
                EventNexus.KeyDown += new KeyDownEventHandler(ehKeyDown);
                EventNexus.KeyUp += new KeyUpEventHandler(ehKeyUp);
            }
        }

        /// <summary>
        /// Removing new delegate instances works because C# delegates compare equal by target and
        /// method, so these undo the matching additions in InitializeEvents.
        /// </summary>
        private void FinalizeEvents()
        {
            EventNexus.EditorScrolled -= new EditorScrolledEventHandler(ehEditorScrolled);
            if (_HandleKeys)
            {
                EventNexus.KeyPressed -= new KeyPressedEventHandler(ehKeyPressed);
                EventNexus.KeyDown -= new KeyDownEventHandler(ehKeyDown);
                EventNexus.KeyUp -= new KeyUpEventHandler(ehKeyUp);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Picks the sibling collection a link belongs to. A link owned by a BarSubItem yields that
        /// sub-menu's links; a null link or a top-level link yields pMenu.ItemLinks.
        /// </summary>
        private BarItemLinkCollection GetLinks(BarItemLink link)
        {
            BarSubItem si = link != null ? link.OwnerItem as BarSubItem : null;
            if (si != null)
                return si.ItemLinks;
            return pMenu.ItemLinks;
        }

        /// <summary>
        /// Position of the link among its siblings, or -1 if there is no collection.
        /// </summary>
        private int GetLinkIndex(BarItemLink link)
        {
            BarItemLinkCollection links = GetLinks(link);
            if (links == null)
                return -1;
            return links.IndexOf(link);
        }

        private int GetLinksIndex(BarItemLink link)
        {
            BarItemLinkCollection links = GetLinks(link);
            if (links == null)
                return -1;
            return links.IndexOf(link);
        }

        /// <summary>
        /// Returns 0 when there is no collection, which lets MoveLink wrap to -1 without indexing.
        /// </summary>
        private int GetLinksCount(BarItemLink link)
        {
            BarItemLinkCollection links = GetLinks(link);
            if (links == null)
                return 0;
            return links.Count;
        }

        /// <summary>
        /// Indexes the same sibling collection GetLinks chooses, so the index must come from
        /// GetLinkIndex or GetLinksCount of a link in that collection.
        /// </summary>
        private BarItemLink GetLink(BarItemLink link, int index)
        {
            BarItemLinkCollection links = GetLinks(link);
            if (links == null)
                return null;
            return links[index];
        }

        /// <summary>
        /// Finds the first of the item's links whose Item is the item itself; returns null when the
        /// item has no links.
        /// </summary>
        private BarItemLink GetLink(BarItem item)
        {
            if (item == null || item.Links == null)
                return null;
            for (int i = 0; i < item.Links.Count; i++)
            {
                if (item.Links[i].Item == item)
                    return item.Links[i];
            }
            return null;
        }

        /// <summary>
        /// Resolves an index within the siblings of the given link and highlights it; negative
        /// indices are ignored.
        /// </summary>
        private void HighlightLink(BarItemLink link, int index)
        {
            if (index < 0)
                return;
            BarItemLink l = GetLink(link, index);
            if (l != null)
                HighlightLink(l);
        }

        /// <summary>
        /// Selects the link in the bar manager and repaints it so the highlight shows at once.
        /// </summary>
        private void HighlightLink(BarItemLink link)
        {
            if (barManager == null)
                return;
            barManager.SelectLink(link);
            link.Invalidate();
        }

        /// <summary>
        /// Top-level-only variant that ignores indices outside 0..Count-1.
        /// </summary>
        private void HighlightLink(int index)
        {
            if (barManager == null || pMenu == null || index < 0 || index > pMenu.ItemLinks.Count - 1)
                return;
            barManager.SelectLink(pMenu.ItemLinks[index]);
            pMenu.ItemLinks[index].Invalidate();
        }

        /// <summary>
        /// Moves the highlight delta steps within the current menu level and wraps at both ends.
        /// Example with 4 links: from index 3 with delta +1, 4 wraps to 0; if link 0 is a provider
        /// title, index steps once more to 1. From index 1 with delta -1 onto a title at 0, index
        /// becomes -1 and wraps to 3.
        /// </summary>
        private void MoveLink(int delta)
        {
            int index;
            BarItemLink curLink = barManager.HighlightedLink;
            // With nothing highlighted the first top-level link is chosen; GetLinks(null) resolves
            // to pMenu.ItemLinks.
            if (curLink == null)
            {
                index = 0;
            }
            else
            {
                index = GetLinkIndex(curLink);
                index += delta;

                int count = GetLinksCount(curLink);
                if (index < 0)
                    index = count - 1;
                if (index > count - 1)
                    index = 0;

                BarItemLink checkLink = GetLink(curLink, index);
                // Title rows are skipped by one further step in the same direction, then wrapped
                // again.
                if (IsTitleLink(checkLink))
                {
                    index += delta;
                }
                if (index < 0)
                    index = count - 1;
                if (index > count - 1)
                    index = 0;
            }
            HighlightLink(curLink, index);
        }

        internal void MoveLinkDown()
        {
            MoveLink(1);
        }

        internal void MoveLinkUp()
        {
            MoveLink(-1);
        }

        /// <summary>
        /// A highlighted sub-menu entry is opened instead of accepted. Otherwise the item in the
        /// link's Tag is passed to OnAccepted after the popup is hidden, and the finally block
        /// hides it again even if the cast or a handler throws.
        /// </summary>
        internal void AcceptLink()
        {
            BarItemLink link = barManager.HighlightedLink;
            if (link == null)
                return;
            if (link is BarSubItemLink)
            {
                LinkOpenMenu();
                return;
            }
            try
            {
                ISmartTagItem item = (ISmartTagItem)link.Item.Tag;
                HidePopup();
                if (item != null)
                    OnAccepted(item);
            }
            finally
            {
                HidePopup();
            }
        }

        /// <summary>
        /// Hides first, then raises Cancelled.
        /// </summary>
        internal void CancelLink()
        {
            HidePopup();
            if (Cancelled != null)
                Cancelled(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the highlighted sub-menu and highlights its first visible link. On a plain item,
        /// or a sub-menu that cannot open, it moves down instead, so Right and Space then act like
        /// Down.
        /// </summary>
        internal void LinkOpenMenu()
        {
            BarItemLink link = barManager.HighlightedLink;
            if (link == null)
                return;
            BarSubItemLink subItem;
            if (link is BarSubItemLink)
            {
                subItem = (BarSubItemLink)link;
                if (subItem.CanOpenMenu)
                {
                    subItem.OpenMenu();
                    if (subItem.VisibleLinks != null && subItem.VisibleLinks.Count > 0)
                    {
                        BarItemLink visLink = subItem.VisibleLinks[0];
                        barManager.SelectLink(visLink);
                        visLink.Invalidate();
                    }
                    return;
                }
            }
            MoveLinkDown();
        }

        /// <summary>
        /// On a top-level link (no OwnerItem) it moves up, so Left then acts like Up. Otherwise it
        /// closes the owning sub-menu and moves the highlight back to that sub-menu's link.
        /// </summary>
        internal void LinkCloseMenu()
        {
            BarItemLink link = barManager.HighlightedLink;
            if (link == null)
                return;
            BarItem item = link.OwnerItem;
            if (item == null)
            {
                MoveLinkUp();
                return;
            }
            BarItemLink parentLink = GetLink(item);
            if (parentLink != null)
            {
                if (parentLink is BarSubItemLink)
                {
                    BarSubItemLink subItem = (BarSubItemLink)parentLink;
                    subItem.CloseMenu();
                }
                barManager.SelectLink(parentLink);
                parentLink.Invalidate();
            }
        }

        /// <summary>
        /// Restores the menu and, if the hint still exists, the opacity and shadow saved by
        /// MakeTransparent.
        /// </summary>
        private void MakeOpaque()
        {
            pMenu.MakeOpaque();
            if (_BaseHintManager.HintIsAlive)
            {
                _BaseHintManager.Hint.Opacity = _HintOpacity;
                _BaseHintManager.Hint.HasShadow = _HintHasShadow;
            }
        }

        /// <summary>
        /// Saves hint opacity and shadow before hiding them, but only when a preview is showing and
        /// the hint exists; otherwise only the menu itself is faded.
        /// </summary>
        private void MakeTransparent()
        {
            pMenu.MakeTransparent();
            if (_BaseHintManager.ShowingPreview && _BaseHintManager.HintIsAlive)
            {
                _HintOpacity = _BaseHintManager.Hint.Opacity;
                _HintHasShadow = _BaseHintManager.Hint.HasShadow;
                _BaseHintManager.Hint.Opacity = 0.0;
                _BaseHintManager.Hint.HasShadow = false;
            }
        }
        #endregion

        #region Menu Adding
        /// <summary>
        /// Adds the non-clickable header row for a provider. Its Tag is the provider, which is how
        /// IsTitleLink recognizes it; one trailing "!" is dropped, so "Refactor!" shows as
        /// "Refactor".
        /// </summary>
        private void AddTitle(SmartTagProviderBase provider)
        {
            BarButtonItem buttonItem = new BarButtonItem();
            string title = provider.DisplayName;
            if (title.EndsWith("!"))
                title = title.Substring(0, title.Length - 1);
            buttonItem.Caption = title;
            buttonItem.Tag = provider;
            AddBarItem(buttonItem);
        }

        private BarSubItem AddSubItem(string caption, object tag)
        {
            BarSubItem subItem = new BarSubItem(barManager, caption);
            subItem.Tag = tag;
            AddBarItem(subItem);
            return subItem;
        }

        /// <summary>
        /// Every top-level entry is registered in the manager's Items and appended to pMenu;
        /// sub-menu children go through BarSubItem.AddItem instead.
        /// </summary>
        private void AddBarItem(BarItem subItem)
        {
            if (subItem == null)
                return;
            AdjustFontSettings(subItem);
            barManager.Items.Add(subItem);
            pMenu.AddItem(subItem);
        }

        /// <summary>
        /// Title rows get the title font size and all other entries the item size, both in the menu
        /// font.
        /// </summary>
        private void AdjustFontSettings(BarItem subItem)
        {
            float fSize;
            if (IsTitleLink(subItem))
                fSize = HidablePopupMenu.MenuTitleTextFontSize;
            else
                fSize = HidablePopupMenu.MenuItemTextFontSize;
            subItem.UseOwnFont = true;
            subItem.OwnFont = new Font(HidablePopupMenu.MenuFontName, fSize);
        }

        /// <summary>
        /// Creates the sub-menu entry, attaches it to its parent (or to the top level when subItem
        /// is null), then recursively fills it from GetSubMenuItems. Nested levels never request a
        /// forced selection.
        /// </summary>
        private BarSubItem AddSubMenuItems(BarSubItem subItem, ISmartTagItem item)
        {
            BarSubItem si = new BarSubItem(barManager, item.Caption);
            AdjustFontSettings(si);
            si.Tag = item;
            if (subItem != null)
                subItem.AddItem(si);
            else
                AddBarItem(si);
            ISmartTagItem[] subItems = item.GetSubMenuItems();
            AddMenuItems(si, subItems);
            return si;
        }

        /// <summary>
        /// Each button carries its ISmartTagItem in Tag so mouse clicks (ehButtonItemClick) and
        /// Enter (AcceptLink) report the same object.
        /// </summary>
        private BarButtonItem AddBarButton(BarSubItem subItem, ISmartTagItem item)
        {
            BarButtonItem barItem = new BarButtonItem(barManager, item.Caption);
            barItem.Tag = item;
            AdjustFontSettings(barItem);
            CheckSpecialItem(item, barItem);
            barItem.ItemClick += new ItemClickEventHandler(ehButtonItemClick);
            if (subItem != null)
                subItem.AddItem(barItem);
            else
                AddBarItem(barItem);
            return barItem;
        }
        private void AddMenuItems(BarSubItem subItem, ISmartTagItem[] items)
        {
            AddMenuItems(subItem, items, false);
        }

        /// <summary>
        /// Adds items in order, choosing a sub-menu or a button by HasSubMenuItems. When
        /// selectFirst is set, the link of the first item added becomes _ForceSelectLink.
        /// </summary>
        private void AddMenuItems(BarSubItem subItem, ISmartTagItem[] items, bool selectFirst)
        {
            if (items == null || items.Length == 0)
                return;
            BarItem firstItem = null;
            for (int i = 0; i < items.Length; i++)
            {
                ISmartTagItem item = items[i];
                BarItem bi = null;
                if (item.HasSubMenuItems)
                    bi = AddSubMenuItems(subItem, item);
                else
                    bi = AddBarButton(subItem, item);
                if (selectFirst && i == 0)
                    firstItem = bi;
            }
            if (selectFirst && firstItem != null)
            {
                BarItemLink l = GetLink(firstItem);
                if (l != null)
                    _ForceSelectLink = l;
            }
        }

        /// <summary>
        /// Clears and rebuilds the whole menu inside BeginUpdate/EndUpdate. menuIsEmpty stays true
        /// unless some provider returns at least one item.
        /// </summary>
        protected void AddMenuItems(SmartTagProviderBase[] providers, out bool menuIsEmpty)
        {
            menuIsEmpty = true;
            pMenu.BeginUpdate();
            try
            {
                barManager.Items.Clear();
                _HasSpecialItems = false;
                foreach (SmartTagProviderBase provider in providers)
                {
                    ISmartTagItem[] items = SmartTagUtils.GetItems(provider);
                    if (items != null && items.Length > 0)
                    {
                        menuIsEmpty = false;
                        AddTitle(provider);
                    }
                    // When GetLastItem returns an item, this provider's first entry is marked for
                    // forced selection; a later provider doing the same replaces the earlier mark.
                    ISmartTagItem select_Me = SmartTagUtils.GetLastItem(items);
                    AddMenuItems(null, items, !(select_Me == null));
                }
            }
            finally
            {
                pMenu.EndUpdate();
            }
        }
        #endregion

        /// <summary>
        /// Clears the hint's selected item before raising Accepted.
        /// </summary>
        protected void OnAccepted(ISmartTagItem item)
        {
            _BaseHintManager.ClearSelectedItem();
            if (Accepted != null)
                Accepted(this, item);
        }

        public static SmartTagPopupMenu Create(Point location, SmartTagProviderBase[] items)
        {
            bool menuIsEmpty;
            return Create(location, items, out menuIsEmpty);
        }

        public static SmartTagPopupMenu Create(Point location, SmartTagProviderBase[] items, out bool menuIsEmpty)
        {
            return Create(location, items, true, out menuIsEmpty);
        }


        /// <summary>
        /// Shows the host form at zero size and zero opacity before filling it, so no empty window
        /// becomes visible. The whole build runs between SolriNex.Content.BeginUpdate and
        /// EndUpdate, with EndUpdate in finally so it also runs when building throws.
        /// </summary>
        public static SmartTagPopupMenu Create(Point location, SmartTagProviderBase[] items, bool handleKeys, out bool menuIsEmpty)
        {
            SolriNex.Content.BeginUpdate();
            try
            {
                SmartTagPopupMenu menu = new SmartTagPopupMenu(handleKeys);
                menu.Size = new Size(0, 0);
                menu.Location = location;
                menu.Show();
                menu.Opacity = 0.0;
                SmartTagUtils.Sort(items);
                menu.AddMenuItems(items, out menuIsEmpty);
                return menu;
            }
            finally
            {
                SolriNex.Content.EndUpdate();
            }
        }

        public void ShowPopup(Point location)
        {
            pMenu.ShowPopup(location);
        }

        /// <summary>
        /// Resets the modifier flags so a Ctrl or Shift state cannot outlive the popup; the menu is
        /// hidden only while it is active.
        /// </summary>
        public void HidePopup()
        {
            _CTRLKeyIsDown = false;
            _SHIFTKeyIsDown = false;
            if (pMenu != null && IsActive)
                pMenu.HidePopup();
        }

        /// <summary>
        /// A link is a title row when its item's Tag is a SmartTagProviderBase, as set by AddTitle.
        /// </summary>
        private bool IsTitleLink(BarItemLink link)
        {
            if (link == null)
                return false;
            BarItem item = link.Item;
            if (item == null)
                return false;
            object tag = item.Tag;
            if (tag == null)
                return false;
            return tag is SmartTagProviderBase;
        }

        private bool IsTitleLink(BarItem item)
        {
            if (item == null)
                return false;
            object tag = item.Tag;
            if (tag == null)
                return false;
            return tag is SmartTagProviderBase;
        }

        /// <summary>
        /// DialogResult items get image 2 from ilImages and mark the menu as having special items.
        /// </summary>
        private void CheckSpecialItem(ISmartTagItem item, BarButtonItem button)
        {
            int IsSpecialItem = 0;

            if (item.ItemType == SmartTagItemType.DialogResult)
            {
                button.Glyph = this.ilImages.Images[2];
                IsSpecialItem++;
            }

            if (IsSpecialItem > 0)
            {
                _HasSpecialItems = true;
                return;
            }
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Subscribes the event handlers and highlights the first selectable link. That is index 1
        /// when link 0 is a title and another link follows, unless a forced link was recorded while
        /// building; the forced link is used once.
        /// </summary>
        private void ehMenuPopup(object sender, EventArgs e)
        {
            InitializeEvents();
            SolriNex.Refactoring.MenuActivated();
            _LastBarItemLink = null;
            if (pMenu.ItemLinks != null && pMenu.ItemLinks.Count > 0)
            {
                int first_Item_Index = 0;
                if (IsTitleLink(pMenu.ItemLinks[0]) && pMenu.ItemLinks.Count > 1)
                    first_Item_Index = 1;
                BarItemLink firstLink = pMenu.ItemLinks[first_Item_Index];
                if (_ForceSelectLink != null)
                {
                    firstLink = _ForceSelectLink;
                    _ForceSelectLink = null;
                }
                HighlightLink(firstLink);
                _LastBarItemLink = firstLink;
            }
            _IsActive = true;
            if (MenuPopuped != null)
                MenuPopuped(this, EventArgs.Empty);
        }

        /// <summary>
        /// Notifies that the menu is hiding, clears the hint selection and raises MenuClosed before
        /// unsubscribing, so handlers can still react during MenuClosed.
        /// </summary>
        private void ehMenuCloseUp(object sender, EventArgs e)
        {
            EventNexus.OnSmartTagMenuHiding();
            SolriNex.Refactoring.MenuDeactivated();
            _IsActive = false;
            _BaseHintManager.SetSelectedItem(null);
            _LastBarItemLink = null;
            if (MenuClosed != null)
                MenuClosed(this, EventArgs.Empty);
            FinalizeEvents();
        }

        /// <summary>
        /// Mouse path to acceptance; clicks on non-button items are ignored.
        /// </summary>
        private void ehButtonItemClick(Object sender, ItemClickEventArgs e)
        {
            BarButtonItem clickedItem = e.Item as BarButtonItem;
            if (clickedItem == null)
                return;
            ISmartTagItem item = (ISmartTagItem)clickedItem.Tag;
            if (item != null)
            {
                OnAccepted(item);
            }
        }

        private void SubItem_Popup(object sender, EventArgs e)
        {
            _BaseHintManager.HideHint();
        }

        /// <summary>
        /// A title getting the highlight is stepped past with MoveLinkDown. A smart tag item is
        /// selected and sent to the hint manager, and the link is remembered. When the highlight
        /// becomes null, the remembered link is highlighted again so the menu keeps a selection.
        /// </summary>
        private void ehHighlightedLinkChanged(object sender, HighlightedLinkChangedEventArgs e)
        {
            if (e.Link != null && e.Link.Item != null)
            {
                BarItem item = e.Link.Item;

                if (IsTitleLink(e.Link))
                {
                    MoveLinkDown();
                    return;
                }

                if (item.Tag is ISmartTagItem)
                {
                    ISmartTagItem sti = (ISmartTagItem)item.Tag;
                    sti.SelectMenuItem(sti);
                    _BaseHintManager.SetSelectedItem(sti);
                }
                else
                {
                    _BaseHintManager.ClearSelectedItem();
                }
                _LastBarItemLink = e.Link;
            }
            else if (e.Link == null && _LastBarItemLink != null)
            {
                HighlightLink(_LastBarItemLink);
            }
            else
            {
                _BaseHintManager.ClearSelectedItem();
            }
        }
        #endregion

        #region KeyHandling

        /// <summary>
        /// Handles keys only while the menu is open and visible. While Ctrl or Shift is held, any
        /// key makes the menu and preview opaque and is consumed.
        /// </summary>
        private void ehKeyPressed(KeyPressedEventArgs ea)
        {
            if (!IsActive || pMenu is null || pMenu.Opened == false || pMenu.Visible == false)
                return;

            if (_CTRLKeyIsDown || _SHIFTKeyIsDown)
            {
                MakeOpaque();
                DevExpress.SolriNex.UserControls.CodePreviewWindowManager.MakeOpaque();
                ea.EatKey();
                ea.EatKey();
                return;
            }

            // Keys with a modifier pass through to the editor without being consumed.
            if (ea.AltKeyDown || ea.CtrlKeyDown || ea.ShiftKeyDown)
                return;
            switch (ea.KeyCode)
            {
                // Paging keys are swallowed so the editor does not scroll under the open menu.
                case (int)Keys.PageUp:
                case (int)Keys.PageDown:
                case (int)Keys.Home:
                case (int)Keys.End:
                {
                        ea.EatKey();
                        break;
                    }
                case (int)Keys.Down:
                {
                        MoveLinkDown();
                        ea.EatKey();
                        break;
                    }
                case (int)Keys.Up:
                {
                        MoveLinkUp();
                        ea.EatKey();
                        break;
                    }

                case (int)Keys.Space:
                case (int)Keys.Right:
                {
                        LinkOpenMenu();
                        break;
                    }

                case (int)Keys.Left:
                {
                        LinkCloseMenu();
                        break;
                    }

                case (int)Keys.Enter:
                {
                        AcceptLink();
                        ea.EatKey();
                        break;
                    }

                case (int)Keys.Escape:
                {
                        CancelLink();
                        ea.EatKey();
                        break;
                    }
            }
            // Every unmodified key that reaches the switch is consumed here, including keys with
            // no case.
            ea.EatKey();
        }

        /// <summary>
        /// Scrolling the editor closes an active menu and repaints the text view.
        /// </summary>
        private void ehEditorScrolled(EditorScrolledEventArgs ea)
        {
            if (!IsActive)
                return;

            HidePopup();

            if (ea.TextView is null == false)
            {
                ea.TextView.Invalidate();
            }
        }

        /// <summary>
        /// Acts only on the press edge: holding Ctrl fades the menu and hint, holding Shift fades
        /// the code preview window.
        /// </summary>
        private void ehKeyDown(KeyDownEventArgs ea)
        {
            bool CtrlKeyDown = ea.CtrlKeyDown;
            bool ShiftKeyDown = ea.ShiftKeyDown;

            if (CtrlKeyDown && !_CTRLKeyIsDown)
            {
                _CTRLKeyIsDown = true;
                MakeTransparent();
            }

            if (ShiftKeyDown && !_SHIFTKeyIsDown)
            {
                _SHIFTKeyIsDown = true;
                DevExpress.SolriNex.UserControls.CodePreviewWindowManager.MakeTransparent();
            }
        }

        /// <summary>
        /// Mirror of ehKeyDown on the release edge, restoring whatever that press made transparent.
        /// </summary>
        private void ehKeyUp(KeyUpEventArgs ea)
        {
            bool CtrlKeyDown = ea.CtrlKeyDown;
            bool ShiftKeyDown = ea.ShiftKeyDown;

            if (!CtrlKeyDown && _CTRLKeyIsDown)
            {
                _CTRLKeyIsDown = false;
                MakeOpaque();
            }

            if (!ShiftKeyDown && _SHIFTKeyIsDown)
            {
                _SHIFTKeyIsDown = false;
                DevExpress.SolriNex.UserControls.CodePreviewWindowManager.MakeOpaque();
            }
        }

        #endregion
    }
}
