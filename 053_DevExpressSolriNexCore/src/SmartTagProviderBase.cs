/*
 * Base for smart tag providers: it holds menu placement settings and an image, and gets its menu
 * items, colors and availability by raising events that the owner of the provider handles.
 * GetItems and GetItem raise GetSmartTagItems anew on every call and stamp this provider onto each
 * returned item. The latest array is kept until ClearMenuItems drops it. Showing and hiding the
 * tag or the popup menu is handed to SolriNex.SmartTags, with this provider as the source.
 */
using System;
using DevExpress.SolriNex.Common;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
    public abstract class SmartTagProviderBase : ProviderBase
    {
        ISmartTagItem[] _SmartTagItems;
        bool _ShowInContextMenu;
        bool _ShowInPopupMenu;
        int _MenuOrder;
        TransparentBitmap _Image = new TransparentBitmap();

        public SmartTagProviderBase() {}

        public int MenuOrder
        {
            get { return _MenuOrder; }
            set
            {
                if (_MenuOrder == value)
                    return;
                _MenuOrder = value;
            }
        }

        public bool ShowInContextMenu 
        {
            get { return _ShowInContextMenu; }
            set { _ShowInContextMenu = value; }
        }

        public bool ShowInPopupMenu
        {
            get { return _ShowInPopupMenu; }
            set { _ShowInPopupMenu = value; }
        }

        ISmartTagItem[] LoadSmartTagItems()
        {
            return LoadSmartTagItems(false);
        }

        /// <summary>
        /// Replaces the stored array on every load, so it holds the result of the latest request.
        /// </summary>
        ISmartTagItem[] LoadSmartTagItems(bool breakOnFirstAvailable)
        {
            _SmartTagItems = OnGetSmartTagItems(breakOnFirstAvailable);
            return _SmartTagItems;
        }

        void SetProvider(ISmartTagItem[] items)
        {
            if (items == null || items.Length == 0)
                return;
            foreach (ISmartTagItem item in items)
                item.Provider = this;
        }

        /// <summary>
        /// With no GetSmartTagItems handler this returns an empty array. Otherwise it sets each
        /// item's Provider to this and returns whatever the handler put in args.Items, which may be
        /// null or empty. breakOnFirstAvailable is only passed on to handlers through the args.
        /// </summary>
        protected ISmartTagItem[] OnGetSmartTagItems(bool breakOnFirstAvailable)
        {
            if(GetSmartTagItems == null)
                return new ISmartTagItem[0];
            GetSmartTagItemsEventArgs args = new GetSmartTagItemsEventArgs(breakOnFirstAvailable);
            GetSmartTagItems(this, args);
            SetProvider(args.Items);
            return args.Items;
        }

        public void ShowSmartTag()
        {
            SolriNex.SmartTags.ShowSmartTag(this);
        }

        public void HideSmartTag()
        {
            SolriNex.SmartTags.HideSmartTag();
        }

        public void ShowPopupMenu(Point location)
        {
            SolriNex.SmartTags.ShowPopupMenu(location, this);
        }

        public void ShowPopupMenu(Point location, bool showNotification)
        {
            SolriNex.SmartTags.ShowPopupMenu(location, this, showNotification);
        }

        public void HidePopupMenu()
        {
            SolriNex.SmartTags.HidePopupMenu();
        }

        /// <summary>
        /// Loads the items again through the event, then compares names case-sensitively and
        /// returns the first match. Returns null when nothing matches or the handler gave no array.
        /// </summary>
        public ISmartTagItem GetItem(string name)
        {
            ISmartTagItem[] items = GetItems(false);
            if (items == null)
                return null;
            foreach (ISmartTagItem item in items)
            {
                if (String.Compare(item.Name, name, false) == 0)
                    return item;
            }
            return null;
        }

        public ISmartTagItem[] GetItems()
        {
            return GetItems(false);
        }

        public ISmartTagItem[] GetItems(bool breakOnFirstAvailable)
        {
            return LoadSmartTagItems(breakOnFirstAvailable);
        }

        /// <summary>
        /// The args are built even without a handler, in which case the result is the
        /// PopupMenuColors the args start with.
        /// </summary>
        public SmartTagPopupMenuColors GetItemColors()
        {
            GetSmartTagItemColorsEventArgs args = new GetSmartTagItemColorsEventArgs();
            if(GetSmartTagItemColors != null)
                GetSmartTagItemColors(this, args);
            return args.PopupMenuColors;
        }

        /// <summary>
        /// A disabled provider is never available; an enabled one without a
        /// CheckSmartTagAvailability handler always is. With several handlers attached, only the
        /// return value of the last one invoked counts, as with any multicast delegate that returns
        /// a value.
        /// </summary>
        public bool IsAvailable()
        {
            if (!Enabled)
                return false;
            return CheckSmartTagAvailability == null || CheckSmartTagAvailability(this, new EventArgs());
        }

        /// <summary>
        /// Follows the same rule as IsAvailable, using the async handler and the caller's args.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsAvailableAsync(AsyncAvailabilityEventArgs args)
        {
            if (!Enabled)
                return false;
            return CheckSmartTagAvailabilityAsync == null || CheckSmartTagAvailabilityAsync(this, args);
        }

        public void ClearMenuItems()
        {
            _SmartTagItems = null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnContextMenuShow()
        {
            if(ContextMenuShow != null)
                ContextMenuShow(this, EventArgs.Empty);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnContextMenuInvalidate()
        {
            if (ContextMenuInvalidate != null)
                ContextMenuInvalidate(this, EventArgs.Empty);
        }

        /// <summary>
        /// The item, not the provider, is passed as the sender of ItemExecute.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnItemExecute(ISmartTagItem item)
        {
            if (ItemExecute != null)
                ItemExecute(item, EventArgs.Empty);
        }

        [Description("Sets the bitmap image for this this provider. Action images are optional, but can be useful for displaying in the context menu."), Category("UI")]
        public virtual Bitmap Image
        {
            get { return _Image.Bitmap; }
            set { _Image.Bitmap = value; }
        }
        [Category("UI"), Description("Sets the image background color for this provider. It is used to determine which color is to be treated as transparent in the bitmap assigned to the Image property.")]
        public virtual Color ImageBackColor
        {
            get { return _Image.TransparentColor; }
            set { _Image.TransparentColor = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual TransparentBitmap TransparentBitmap
        {
            get { return _Image; }
        }

        public event GetSmartTagItemsEventHandler GetSmartTagItems;
        public event GetSmartTagItemColorsEventHandler GetSmartTagItemColors;
        public event CheckSmartTagAvailabilityEventHandler CheckSmartTagAvailability;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event CheckSmartTagAvailabilityAsyncEventHandler CheckSmartTagAvailabilityAsync;
        public event EventHandler ContextMenuShow;
        public event EventHandler ContextMenuInvalidate;
        public event EventHandler ItemExecute;

        /// <summary>
        /// True only while a CheckSmartTagAvailabilityAsync handler is attached.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SupportsAsyncMode
        {
            get { return CheckSmartTagAvailabilityAsync != null; }
        }
    }
}
