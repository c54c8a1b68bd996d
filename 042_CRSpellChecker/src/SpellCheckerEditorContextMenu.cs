/*
 * Adds a spell-checker popup to the code editor's context menu and rebuilds it each time the menu
 * is about to open. Start subscribes to editor mouse and key events; a right-button press followed
 * by its release, or either of two key events, calls UpdateMenuItems, which raises
 * GetEditorContextMenuItems to collect items from subscribers. The old popup is removed and, when
 * items came back, a new popup gets one button per item tagged with its Name. The collection is
 * kept in _Items so a button click can find its item and raise that item's ItemClick.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Diagnostics.General;

namespace CR_SpellChecker
{
    public class EditorContextMenuExtension : IDisposable
    {
        #region Constants
        private const string STR_SpellCheckerMenuBarContext = "CRSpellcheckerMenuBarContext";
        #endregion
        #region Fields
        private IMenuPopup _Menu;
        private string _MenuBarName;
        private string _MenuCaption;
        private bool _IsActive;
        private bool _Enabled;
        private bool _RightMouseButton;
        private EditorContextMenuItemCollection _Items;
        /// <summary>
        /// Static guard shared by all instances: the constructor sets it and only Dispose clears
        /// it, so a second construction before disposal throws.
        /// </summary>
        private static bool _ExtensionAlreadyCreated;
        #endregion
        #region Constructors
        public EditorContextMenuExtension(string caption)
        {
            if (_ExtensionAlreadyCreated)
                throw new Exception("Spellchecker context menu already exists.");
            else
            {
                _ExtensionAlreadyCreated = true;
                _MenuCaption = caption;
            }
        }
        #endregion
        #region Methods
        #region CreateMenu
        /// <summary>
        /// Adds a new popup to the editor context menu bar, names its bar, captions it and starts a
        /// new group so it is separated from the entries above; the popup is also kept in _Menu so
        /// RemoveMenu can find it.
        /// </summary>
        private IMenuPopup CreateMenu()
        {
            MenuBar lBar = Manager.Menus.Bars[VsCommonBar.CodeEditorContextMenu];

            _Menu = lBar.AddPopup();
            _Menu.Bar.Name = STR_SpellCheckerMenuBarContext;
            _Menu.Caption = MenuCaption;
            _Menu.BeginGroup = true;
            return _Menu;
        }
        #endregion
        #region AddMenuButton
        /// <summary>
        /// Skips a null menu or item. The button Tag holds the item Name, which ehButtonClick later
        /// uses to look the item up in _Items.
        /// </summary>
        private void AddMenuButton(IMenuPopup menu, EditorContextMenuItem item)
        {
            if (menu == null || item == null)
                return;

            IMenuButton lButton = menu.AddButton();

            lButton.Caption = item.Caption;
            lButton.Tag = item.Name;
            lButton.BeginGroup = item.BeginGroup;
            lButton.Click += new DevExpress.SolriNex.Menus.MenuButtonClickEventHandler(ehButtonClick);
        }
        #endregion
        #region FillMenu
        private void FillMenu(IMenuPopup menu, EditorContextMenuItemCollection items)
        {
            if (menu == null || items == null || items.Count == 0)
                return;

            for (int i = 0; i < items.Count; i++)
                AddMenuButton(menu, items[i]);
        }
        #endregion
        #region RemoveMenu
        /// <summary>
        /// Deletes the child buttons from the highest index down to zero, then the popup itself,
        /// and clears _Menu; does nothing when no popup exists.
        /// </summary>
        private void RemoveMenu()
        {
            if (_Menu == null)
                return;

            for (int i = _Menu.Count - 1; i >= 0; i--)
                _Menu[i].Delete();

            _Menu.Delete();
            _Menu = null;
        }
        #endregion
        #region UpdateMenu
        /// <summary>
        /// Replaces the popup with a freshly built one; _Items is updated only after all buttons
        /// were added, and any exception is logged and swallowed so it does not propagate out of
        /// the editor event.
        /// </summary>
        private void UpdateMenu(EditorContextMenuItemCollection items)
        {
            try
            {
                RemoveMenu();
                IMenuPopup lMenu = CreateMenu();
                FillMenu(lMenu, items);
                _Items = items;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        #endregion
        #region GetMenuItems
        /// <summary>
        /// Always returns a new, possibly empty collection. One args object is passed to the
        /// multicast delegate, so every subscriber appends to the same Items list and entries
        /// appear in subscription order; with no subscribers the result is empty.
        /// </summary>
        private EditorContextMenuItemCollection GetMenuItems()
        {
            EditorContextMenuItemCollection items = new EditorContextMenuItemCollection();

            if (_GetEditorContextMenuItems != null)
            {
                GetEditorContextMenuItemsEventArgs args = new GetEditorContextMenuItemsEventArgs();
                _GetEditorContextMenuItems(this, args);
                items.AddRange(args.Items);
            }

            return items;
        }
        #endregion
        #region UpdateMenuItems
        /// <summary>
        /// When nothing was collected the previous popup is removed rather than rebuilt, so no
        /// empty spell-checker submenu stays in the context menu.
        /// </summary>
        private void UpdateMenuItems()
        {
            EditorContextMenuItemCollection items = GetMenuItems();
            if (items == null || items.Count == 0)
            {
                RemoveMenu();
                return;
            }

            UpdateMenu(items);
        }
        #endregion
        #region ehEditorMouseDown
        /// <summary>
        /// Only records that a right-button press began; the menu is rebuilt on the matching mouse
        /// up.
        /// </summary>
        private void ehEditorMouseDown(EditorMouseEventArgs ea)
        {
            if (ea.Button == System.Windows.Forms.MouseButtons.Right)
                _RightMouseButton = true;
        }
        #endregion
        #region ehEditorMouseUp
        private void ehEditorMouseUp(EditorMouseEventArgs ea)
        {
            // Ignores releases not preceded by a right press. The finally block clears the flag
            // even if updating throws, so a later release without a new right press triggers no
            // rebuild.
            if (!_RightMouseButton)
                return;
            try
            {
                UpdateMenuItems();
            }
            finally
            {
                _RightMouseButton = false;
            }
        }
        #endregion
        #region ehButtonClick
        /// <summary>
        /// Looks up the clicked button's item by its Tag among the items from the last rebuild and
        /// raises that item's click; exceptions from the lookup or the item's handlers are logged,
        /// not rethrown.
        /// </summary>
        private void ehButtonClick(object sender, DevExpress.SolriNex.Menus.MenuButtonClickEventArgs e)
        {
            IMenuButton lButton = e.Button;
            if (lButton == null)
                return;
            // The handler is detached from this button before the item runs, so a button raises
            // its item's click at most once.
            lButton.Click -= new DevExpress.SolriNex.Menus.MenuButtonClickEventHandler(ehButtonClick);

            try
            {
                EditorContextMenuItem item = _Items.Find(lButton.Tag);
                if (item != null)
                    item.Click();
            }
            catch (Exception ex)
            {
                Log.SendException("Error accessing lButton.Tag inside RContextMenu.ehButtonClick.", ex);
            }
        }
        #endregion
        /// <summary>
        /// Must be called before the menu reacts to anything, because the constructor subscribes to
        /// no events.
        /// </summary>
        public void Start()
        {
            _IsActive = true;

            EventNexus.EditorMouseDown += new EditorMouseEventHandler(ehEditorMouseDown);
            EventNexus.EditorMouseUp += new EditorMouseEventHandler(ehEditorMouseUp);
            EventNexus.KeyPressed += new DevExpress.SolriNex.Core.KeyPressedEventHandler(EventNexus_KeyPressed);
            EventNexus.KeyDown += new DevExpress.SolriNex.Core.KeyDownEventHandler(EventNexus_KeyDown);
        }
        /// <summary>
        /// Detaches the four handlers Start attached and removes the popup; delegates built from
        /// the same method and target compare equal, so these new delegate instances remove the
        /// originals.
        /// </summary>
        public void Stop()
        {
            EventNexus.EditorMouseDown -= new EditorMouseEventHandler(ehEditorMouseDown);
            EventNexus.EditorMouseUp -= new EditorMouseEventHandler(ehEditorMouseUp);
            EventNexus.KeyPressed -= new DevExpress.SolriNex.Core.KeyPressedEventHandler(EventNexus_KeyPressed);
            EventNexus.KeyDown -= new DevExpress.SolriNex.Core.KeyDownEventHandler(EventNexus_KeyDown);
            RemoveMenu();
            _IsActive = false;
        }
        #endregion
        #region Properties

        #region MenuCaption
        public string MenuCaption
        {
            get { return _MenuCaption; }
        }
        #endregion
        #region IsActive
        public bool IsActive
        {
            get { return _IsActive; }
        }
        #endregion
        #region Enabled
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled == value)
                    return;
                _Enabled = value;
            }
        }
        #endregion

        #endregion
        #region Events
        /// <summary>
        /// Backing delegate that GetMenuItems invokes directly; the event accessors below only
        /// combine handlers into it and remove them.
        /// </summary>
        private GetEditorContextMenuItemsEventHandler _GetEditorContextMenuItems;
        public event GetEditorContextMenuItemsEventHandler GetEditorContextMenuItems
        {
            add { _GetEditorContextMenuItems += value; }
            remove { _GetEditorContextMenuItems -= value; }
        }
        #endregion
        #region EventNexus_KeyPressed
        private void EventNexus_KeyPressed(KeyPressedEventArgs ea)
        {
            // Rebuilds the menu for key code 121 only while Shift is held.
            if (ea.ShiftKeyDown && ea.KeyCode == 121)
                UpdateMenuItems();
        }
        #endregion

        #region EventNexus_KeyDown
        private void EventNexus_KeyDown(KeyDownEventArgs ea)
        {
            // Rebuilds the menu for key code 93 on key down, with no modifier check.
            if (ea.KeyCode == 93)
                UpdateMenuItems();
        }
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Stops listening, removes the popup and clears the static guard so that a new instance
        /// may be created.
        /// </summary>
        public void Dispose()
        {
            Stop();
            _ExtensionAlreadyCreated = false;
        }

        #endregion
    }
    #region GetEditorContextMenuItemsEventArgs
    /// <summary>
    /// Created fresh for each collection pass; its Items list starts empty and is filled by the
    /// subscribed handlers.
    /// </summary>
    public class GetEditorContextMenuItemsEventArgs : EventArgs
    {
        #region Fields
        private EditorContextMenuItemCollection _Items;
        #endregion
        #region Constructors
        public GetEditorContextMenuItemsEventArgs()
        {
            _Items = new EditorContextMenuItemCollection();
        }
        #endregion
        #region Properties
        #region Items
        public EditorContextMenuItemCollection Items
        {
            get { return _Items; }
        }
        #endregion
        #endregion
    }
    #endregion
    #region EditorContextMenuItemClickEventArgs
    public class EditorContextMenuItemClickEventArgs : EventArgs
    {
        private EditorContextMenuItem _Item;
        public EditorContextMenuItemClickEventArgs(EditorContextMenuItem item)
        {
            _Item = item;
        }
        #region Propeties
        public EditorContextMenuItem Item
        {
            get { return _Item; }
        }
        #endregion
    }
    #endregion
    #region EditorContextMenuItem
    /// <summary>
    /// One entry supplied by a subscriber: Name identifies it in lookups, Caption is shown on its
    /// button and BeginGroup is copied to that button.
    /// </summary>
    public class EditorContextMenuItem
    {
        #region Fields
        private string _Name;
        private string _Caption;
        private object _Tag;
        public bool BeginGroup;
        #endregion
        #region Constructors
        public EditorContextMenuItem(string name, string caption)
        {
            _Name = name;
            _Caption = caption;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Raises ItemClick with event args wrapping this item; nothing happens when no handler is
        /// attached.
        /// </summary>
        protected void OnItemClick()
        {
            if (_ItemClick != null)
                _ItemClick(this, new EditorContextMenuItemClickEventArgs(this));
        }
        public void Click()
        {
            OnItemClick();
        }
        #endregion
        #region Properties

        #region Name
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name == value)
                    return;
                _Name = value;
            }
        }
        #endregion
        #region Caption
        public string Caption
        {
            get { return _Caption; }
            set
            {
                if (_Caption == value)
                    return;
                _Caption = value;
            }
        }
        #endregion
        #region Tag
        public object Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }
        #endregion

        #endregion
        #region Events
        #region ItemClick
        private EditorContextMenuItemClickEventHandler _ItemClick;
        public event EditorContextMenuItemClickEventHandler ItemClick
        {
            add { _ItemClick += value; }
            remove { _ItemClick -= value; }
        }
        #endregion
        #endregion
    }
    #endregion
    #region EditorContextMenuItemCollection
    public class EditorContextMenuItemCollection : System.Collections.CollectionBase
    {
        public int Add(EditorContextMenuItem vsContextMenuItem)
        {
            return List.Add(vsContextMenuItem);
        }

        /// <summary>
        /// Appends every item of the given collection straight to the inner list, bypassing the
        /// CollectionBase insert hooks; passing null throws.
        /// </summary>
        public void AddRange(EditorContextMenuItemCollection items)
        {
            InnerList.AddRange(items);
        }

        /// <summary>
        /// Compares by reference, since the item type does not overload ==, and returns -1 when the
        /// item is absent.
        /// </summary>
        public int IndexOf(EditorContextMenuItem vsContextMenuItem)
        {
            for (int i = 0; i < List.Count; i++)
            {
                if (this[i] == vsContextMenuItem)
                    return i;
            }

            return -1;
        }

        public void Insert (int index, EditorContextMenuItem vsContextMenuItem)
        {
            List.Insert(index, vsContextMenuItem);
        }

        public void Remove(EditorContextMenuItem vsContextMenuItem)
        {
            List.Remove(vsContextMenuItem);
        }

        /// <summary>
        /// Returns the first item whose Name equals the given string under ordinal comparison, or
        /// null; when names repeat, only the first of them is ever found.
        /// </summary>
        public EditorContextMenuItem Find(string name)
        {
            foreach (EditorContextMenuItem item in this)
            {
                if (item.Name == name)
                    return item;
            }

            return null;
        }

        public bool Contains(string name)
        {
            return Find(name) != null;
        }

        public EditorContextMenuItem this[int index]
        {
            get { return (EditorContextMenuItem)List[index]; }
            set { List[index] = value; }
        }
    }
    #endregion
}
