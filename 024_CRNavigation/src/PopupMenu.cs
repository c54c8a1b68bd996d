/*
 * Shows a keyboard-driven popup menu that lists the elements a NavigationHelperBase offers and
 * reports the chosen one. CreateInstance builds one button per element, with the element stored in
 * the button's Tag, and shows the host window at zero size and zero opacity; ShowPopup then opens
 * the bar menu. Between the menu's Popup and CloseUp, the editor's key and scroll events are
 * subscribed. Up and Down move the highlight with wrap-around, releasing Enter raises Accepted
 * with the element and helper, Esc raises Cancelled, and scrolling hides the menu. While Ctrl is
 * held, the menu turns transparent.
 */
using DevExpress.SolriNex.Core;
using System;
using DevExpress.SolriNex.StructuralParser;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.XtraBars;
using CR_Navigation.NavExt;
using JalmeVo;

namespace CR_Navigation {
    internal class PopupMenu : HintWindowBase {
        /// <summary>
        /// Reset in pMenu_Popup and set only on an Enter key-down, so releasing Enter accepts only
        /// if Enter was also pressed while the menu was open.
        /// </summary>
        bool _ENTERKeyIsDown;

        /// <summary>
        /// item is the object taken from the chosen button's Tag, that is, one of the helper's
        /// NavigableElements.
        /// </summary>
        public delegate void NavAcceptedEventHandler(object sender, object item, NavigationHelperBase helper);

        public event NavAcceptedEventHandler Accepted;
        public event EventHandler Cancelled;
        public event EventHandler MenuClosed;
        public event EventHandler MenuPopuped;

        BarManager barManager;
        BarDockControl barDockControlTop;
        BarDockControl barDockControlBottom;
        BarDockControl barDockControlLeft;
        BarDockControl barDockControlRight;
        HidablePopupMenu pMenu;
        System.Windows.Forms.ImageList ilImages;

        /// <summary>
        /// The last link that was highlighted; if the highlight is cleared, it is selected again so
        /// the menu keeps a selection.
        /// </summary>
        BarItemLink _LastBarItemLink;
        /// <summary>
        /// True from pMenu_Popup until pMenu_CloseUp; the key, scroll and hide paths check it.
        /// </summary>
        bool _Active;
        /// <summary>
        /// While either modifier flag is set, key presses are swallowed instead of moving through
        /// the menu.
        /// </summary>
        bool _CTRLKeyIsDown;
        bool _SHIFTKeyIsDown;

        NavigationHelperBase _Helper;

        public bool Active {
            get { return _Active; }
        }

        /// <summary>
        /// Private, so instances come only from CreateInstance, which also sets the helper and the
        /// items.
        /// </summary>
        private PopupMenu() : base() {
            InitializeComponent();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        System.ComponentModel.IContainer components;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            barManager = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            pMenu = new HidablePopupMenu(components);
            ilImages = new System.Windows.Forms.ImageList(components);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pMenu)).BeginInit();
            SuspendLayout();
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(barDockControlTop);
            this.barManager.DockControls.Add(barDockControlBottom);
            this.barManager.DockControls.Add(barDockControlLeft);
            this.barManager.DockControls.Add(barDockControlRight);
            this.barManager.Form = this;
            this.barManager.MaxItemId = 2;
            this.barManager.HighlightedLinkChanged += new DevExpress.ZenmeRix.Controls.XtraBars.HighlightedLinkChangedEventHandler(barManager_HighlightedLinkChanged);
            // 
            // pMenu
            // 
            this.pMenu.Manager = barManager;
            this.pMenu.Name = "pMenu";
            this.pMenu.CloseUp += new EventHandler(pMenu_CloseUp);
            this.pMenu.Popup += new EventHandler(pMenu_Popup);
            // 
            // imageList
            // 
            this.ilImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ilImages.ImageSize = new System.Drawing.Size(16, 16);
            this.ilImages.TransparentColor = System.Drawing.Color.Transparent;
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
            ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Called from pMenu_Popup and undone by FinalizeEvents in pMenu_CloseUp. Removing with a
        /// new delegate works because delegates for the same method and target compare equal.
        /// </summary>
        void InitializeEvents() {
            EventNexus.EditorScrolled += new EditorScrolledEventHandler(ehEditorScrolled);

            EventNexus.KeyPressed += new KeyPressedEventHandler(ehKeyPressed);
            EventNexus.KeyDown += new KeyDownEventHandler(EventNexus_KeyDown);
            EventNexus.KeyUp += new KeyUpEventHandler(EventNexus_KeyUp);
        }
        void FinalizeEvents() {
            EventNexus.EditorScrolled -= new EditorScrolledEventHandler(ehEditorScrolled);

            EventNexus.KeyPressed -= new KeyPressedEventHandler(ehKeyPressed);
            EventNexus.KeyDown -= new KeyDownEventHandler(EventNexus_KeyDown);
            EventNexus.KeyUp -= new KeyUpEventHandler(EventNexus_KeyUp);
        }

        /// <summary>
        /// Any exception from the image-index lookup yields null, and the button is then left
        /// without a glyph.
        /// </summary>
        Image GetGlyphImage(IElement lElement) {
            Image lHelperImage = null;
            try {
                lHelperImage = SolriNex.Resources.SourceModelImages.Images[lElement.ImageIndex];
            } catch (Exception) { /* Do nothing */
            }

            return lHelperImage;
        }

        /// <summary>
        /// items and itemsDescription are matched by index, so itemsDescription needs at least
        /// items.Count entries; a null description falls back to the element's Name. The old items
        /// are cleared first, so null or empty input leaves an empty menu, and EndUpdate runs in
        /// finally even on that early return.
        /// </summary>
        protected void FillElements(List<IElement> items, List<string> itemsDescription) {
            pMenu.BeginUpdate();
            try {
                barManager.Items.Clear();
                if (items == null || items.Count == 0)
                    return;
                for (int i = 0; i < items.Count; i++) {
                    IElement lElement = items[i];
                    BarButtonItem button = new BarButtonItem();
                    string name = itemsDescription[i];
                    if (name == null)
                        button.Caption = lElement.Name;
                    else
                        button.Caption = name;
                    button.Tag = lElement;
                    Image lHelperImage = GetGlyphImage(lElement);
                    if (lHelperImage != null)
                        button.Glyph = lHelperImage;
                    button.ItemClick += new ItemClickEventHandler(Button_ItemClick);
                    barManager.Items.Add(button);
                    pMenu.AddItem(button);
                }
            } finally {
                pMenu.EndUpdate();
            }
        }

        /// <summary>
        /// The window is shown at zero size and then set to zero opacity, so only the bar menu
        /// opened by ShowPopup becomes visible. Callers attach Accepted and the other events after
        /// this returns.
        /// </summary>
        public static PopupMenu CreateInstance(Point p, NavigationHelperBase helper) {
            PopupMenu pmenu = new PopupMenu();
            pmenu._Helper = helper;

            pmenu.Size = new Size(0, 0);
            pmenu.Location = p;

            pmenu.FillElements(helper.NavigableElements, helper.NavigableElementsDesctiption);
            pmenu.Show();
            pmenu.Opacity = 0;

            return pmenu;
        }

        void OnAccepted(IElement element) {
            Accepted?.Invoke(this, element, _Helper);
        }

        /// <summary>
        /// Handles mouse clicks; a click raises Accepted only when the item is a BarButtonItem
        /// whose Tag is not null.
        /// </summary>
        void Button_ItemClick(object sender, ItemClickEventArgs e) {
            IElement lSelected = null;
            BarButtonItem lButtonItem = e.Item as BarButtonItem;
            if (lButtonItem != null)
                lSelected = (IElement)lButtonItem.Tag;

            if (lSelected != null)
                OnAccepted(lSelected);
        }

        /// <summary>
        /// Links under a BarSubItem owner are searched in that sub-item; any other link, including
        /// null, uses the top-level menu links.
        /// </summary>
        BarItemLinkCollection GetLinks(BarItemLink link) {
            BarSubItem subItem = link?.OwnerItem as BarSubItem;
            if (subItem != null)
                return subItem.ItemLinks;
            else
                return pMenu.ItemLinks;
        }

        BarItemLink GetLink(BarItem item) {
            if (item == null || item.Links == null)
                return null;
            for (int i = 0; i < item.Links.Count; i++) {
                if (item.Links[i].Item == item)
                    return item.Links[i];
            }
            return null;
        }

        /// <summary>
        /// There is no bounds check here; MoveLink wraps the index into range before calling.
        /// </summary>
        BarItemLink GetLink(BarItemLink link, int index) {
            BarItemLinkCollection links = GetLinks(link);
            if (links == null)
                return null;
            return links[index];
        }

        int GetLinkIndex(BarItemLink link) {
            BarItemLinkCollection links = GetLinks(link);
            if (links == null)
                return -1;
            return links.IndexOf(link);
        }

        int GetLinksCount(BarItemLink link) {
            BarItemLinkCollection links = GetLinks(link);
            if (links == null)
                return 0;
            return links.Count;
        }

        /// <summary>
        /// A negative index, such as one from GetLinkIndex on a link it cannot find, is ignored.
        /// </summary>
        void HighlightLink(BarItemLink link, int index) {
            if (index < 0) return;
            BarItemLink newLink = GetLink(link, index);
            if (newLink != null)
                HighlightLink(newLink);
        }

        void HighlightLink(BarItemLink link) {
            if (barManager == null || link == null) return;
            barManager.SelectLink(link);
            link.Invalidate();
        }

        void HighlightLink(int index) {
            if (barManager == null || pMenu == null ||
                index < 0 || index > pMenu.ItemLinks.Count - 1)
                return;
            barManager.SelectLink(pMenu.ItemLinks[index]);
            pMenu.ItemLinks[index].Invalidate();
        }

        void LinkUp() {
            MoveLinkUp();
        }

        void LinkDown() {
            MoveLinkDown();
        }

        /// <summary>
        /// Space and Right only move the highlight down, exactly like Down.
        /// </summary>
        void LinkOpenMenu() {
            LinkDown();
        }

        /// <summary>
        /// A top-level link has no owner item and moves up instead; otherwise the owner item's own
        /// link is selected.
        /// </summary>
        void LinkCloseMenu() {
            BarItemLink link = barManager.HighlightedLink;
            if (link == null)
                return;
            BarItem parentItem = link.OwnerItem;
            if (parentItem == null) {
                LinkUp();
                return;
            }
            BarItemLink newLink = GetLink(parentItem);
            if (newLink == null)
                return;
            barManager.SelectLink(newLink);
            newLink.Invalidate();
        }

        /// <summary>
        /// The index wraps at both ends, e.g. with 3 links, 2+1 gives 3, which becomes 0, and 0-1
        /// gives -1, which becomes 2. With nothing highlighted, link stays null and index 0 picks
        /// the first top-level link.
        /// </summary>
        void MoveLink(int delta) {
            int index;
            BarItemLink link = barManager.HighlightedLink;
            if (link == null)
                index = 0;
            else {

                index = GetLinkIndex(link);

                index = index + delta;

                int count = GetLinksCount(link);
                if (index < 0)
                    index = count - 1;
                if (index > count - 1)
                    index = 0;
            }
            HighlightLink(link, index);
        }

        void MoveLinkDown() {
            MoveLink(1);
        }

        void MoveLinkUp() {
            MoveLink(-1);
        }

        /// <summary>
        /// The popup is hidden before Accepted is raised, and hidden again in finally in case the
        /// Tag cast throws.
        /// </summary>
        void LinkAccept() {
            try {
                BarItemLink link = barManager.HighlightedLink;
                if (link != null) {
                    HidePopup();
                    IElement lSelected = null;

                    lSelected = (IElement)link.Item.Tag;

                    if (lSelected != null)
                        OnAccepted(lSelected);
                }
            } finally {
                HidePopup();
            }
        }

        /// <summary>
        /// Cancelled is raised after the popup is hidden.
        /// </summary>
        void LinkCancel() {
            HidePopup();
            if (Cancelled != null)
                Cancelled(this, EventArgs.Empty);

        }

        void MakeOpaque() {
            pMenu.MakeOpaque();
        }

        void MakeTransparent() {
            pMenu.MakeTransparent();
        }

        public void ShowPopup(Point p) {
            pMenu.ShowPopup(p);
        }

        /// <summary>
        /// The modifier flags are always cleared, but the menu is hidden only while it is active.
        /// </summary>
        public void HidePopup() {
            _CTRLKeyIsDown = false;
            _SHIFTKeyIsDown = false;
            if (pMenu != null && _Active) {
                pMenu.HidePopup();
            }
        }

        /// <summary>
        /// Unsubscribing comes last, after MenuClosed has been raised, and _Active is false before
        /// any handler runs.
        /// </summary>
        void pMenu_CloseUp(object sender, EventArgs e) {
            SolriNex.Refactoring.MenuDeactivated();
            _Active = false;
            _LastBarItemLink = null;
            if (MenuClosed != null)
              MenuClosed(this, System.EventArgs.Empty);
            FinalizeEvents();
        }

        /// <summary>
        /// The handlers are subscribed before anything else. The first link is selected and
        /// remembered, and _Active becomes true just before MenuPopuped is raised.
        /// </summary>
        void pMenu_Popup(object sender, EventArgs e) {
            InitializeEvents();
            SolriNex.Refactoring.MenuActivated();
            _ENTERKeyIsDown = false;
            _LastBarItemLink = null;
            if (pMenu.ItemLinks != null && pMenu.ItemLinks.Count > 0) {
                barManager.SelectLink(pMenu.ItemLinks[0]);
                pMenu.ItemLinks[0].Invalidate();
                _LastBarItemLink = pMenu.ItemLinks[0];
            }
            _Active = true;
            if (MenuPopuped != null)
                MenuPopuped(this, System.EventArgs.Empty);
        }


        /// <summary>
        /// A non-null link is recorded; a cleared highlight is replaced by the last recorded link.
        /// </summary>
        void barManager_HighlightedLinkChanged(object sender, HighlightedLinkChangedEventArgs e) {
            if (e.Link != null && e.Link.Item != null) {
                BarItem item = e.Link.Item;
                IElement lSelected = (IElement)item.Tag;
                _LastBarItemLink = e.Link;
            } else {
                HighlightLink(_LastBarItemLink);
            }
        }

        /// <summary>
        /// Keys are ignored unless the menu is active, opened and visible. While Ctrl or Shift is
        /// held, the menu is made opaque again and the key is swallowed. Codes follow the comments
        /// beside them. The final EatKey swallows every key that reaches the switch, so no key
        /// passes to the editor while the menu is open. Enter is only swallowed here; acceptance
        /// happens on key-up.
        /// </summary>
        void ehKeyPressed(KeyPressedEventArgs ea) {
            if (!_Active || pMenu == null || !pMenu.Opened || !pMenu.Visible) return;
            if (_CTRLKeyIsDown || _SHIFTKeyIsDown) {
                MakeOpaque();
                ea.EatKey();
                ea.EatKey();
                return;
            }
            switch (ea.KeyCode) {
                case 33 /* PGUP */:
                case 34 /* PGDN */:
                case 35 /* END */:
                case 36 /* HOME */:
                    ea.EatKey();
                    break;
                case 40 /* Down */:
                    LinkDown();
                    ea.EatKey();
                    break;
                case 38 /* Up */:
                    LinkUp();
                    ea.EatKey();
                    break;
                case 32 /* SPACE */:
                case 39 /* Right */:
                    LinkOpenMenu();
                    break;
                case 37 /* Left */:
                    LinkCloseMenu();
                    break;
                case 13 /* ENTER */:
                    ea.EatKey();
                    break;
                case 27 /* ESC */:
                    LinkCancel();
                    ea.EatKey();
                    break;
                case 28:
                case 29:
                case 30:
                case 31:
                default:
                    break;
            }
            ea.EatKey();
        }

        /// <summary>
        /// Any editor scroll closes an active menu, and the text view is invalidated so it
        /// repaints.
        /// </summary>
        void ehEditorScrolled(EditorScrolledEventArgs ea) {
            if (!Active) return;
            HidePopup();
            if (ea.TextView != null)
                ea.TextView.Invalidate();
        }

        /// <summary>
        /// Only the first Ctrl key-down makes the menu transparent; Shift and Enter only set their
        /// flags.
        /// </summary>
        void EventNexus_KeyDown(KeyDownEventArgs ea) {
            bool ctlDown = ea.CtrlKeyDown;
            bool shiftDown = ea.ShiftKeyDown;
            bool enterDown = ea.IsEnter;
            if (ctlDown && !_CTRLKeyIsDown) {
                _CTRLKeyIsDown = true;
                MakeTransparent();
            }
            if (shiftDown && !_SHIFTKeyIsDown)
                _SHIFTKeyIsDown = true;
            if (enterDown && !_ENTERKeyIsDown)
                _ENTERKeyIsDown = true;
        }

        /// <summary>
        /// Enter is checked before the flags are cleared, so releasing Enter while Ctrl or Shift is
        /// still held does not accept. Releasing Ctrl restores opacity.
        /// </summary>
        void EventNexus_KeyUp(KeyUpEventArgs ea) {
            bool ctlDown = ea.CtrlKeyDown;
            bool shiftDown = ea.ShiftKeyDown;
            bool enterDown = ea.IsEnter;
            if (enterDown && _ENTERKeyIsDown && !(_CTRLKeyIsDown || _SHIFTKeyIsDown)) {
                LinkAccept();
            }
            if (!ctlDown && _CTRLKeyIsDown) {
                _CTRLKeyIsDown = false;
                MakeOpaque();
            }
            if (!shiftDown && _SHIFTKeyIsDown)
                _SHIFTKeyIsDown = false;
        }
    }
}
