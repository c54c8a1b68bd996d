/*
 * Represents one entry of a smart tag menu, which can hold nested entries, an image and hint
 * texts. Calls that come from the smart tag UI through the ISmartTagItem interface are turned into
 * the public events ShowPreview, HidePreview, ItemSelected and Execute. They pass through
 * protected virtual On methods, so a subclass can override them or a handler can subscribe.
 * Sub-items are added with AddItem and looked up by name.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.StructuralParser;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
    public class SmartTagItem : ISmartTagItem
    {
        string _Name;
        string _Caption;
        string _HintCaption;
        string _HintText;
        SmartTagItemType _ItemType;
        SmartTagItemCollection _Items;
        SmartTagProviderBase _Provider;
        /// <summary>
        /// Created with the item, so Image and ImageBackColor can be set without a null check.
        /// </summary>
        TransparentBitmap _Image = new TransparentBitmap();

        public SmartTagItem() : this(String.Empty) {}

        /// <summary>
        /// The caption starts equal to the name; the parameterless constructor gives both an empty
        /// string.
        /// </summary>
        public SmartTagItem(string name)
        {
            _Name = name;
            _Caption = name;
            _Items = new SmartTagItemCollection();
        }

        ISmartTagItem[] ISmartTagItem.GetSubMenuItems()
        {
            return _Items.ToArray();
        }

        ISmartTagItem ISmartTagItem.GetSubMenuItem(string name)
        {
            return FindItem(name);
        }

        void ISmartTagItem.ShowPreview(Rectangle rect)
        {
            OnShowPreview(new SmartTagShowPreviewEventArgs(rect));
        }

        /// <summary>
        /// The out values are copied from the args in a finally block. Whatever a handler put on
        /// the args before throwing still reaches the caller, while the exception propagates.
        /// </summary>
        void ISmartTagItem.ShowPreview(Rectangle rect, out Rectangle[] previewRectangles, out HintSurface hintLegend)
        {
            previewRectangles = null;
            hintLegend = null;

            SmartTagShowPreviewEventArgs args = new SmartTagShowPreviewEventArgs(rect);
            try
            {
                OnShowPreview(args);
            }
            finally
            {
                previewRectangles = args.Rectangles;
                hintLegend = args.HintLegend;
            }
        }

        void ISmartTagItem.HidePreview(Rectangle rect)
        {
            OnHidePreview(new SmartTagHidePreviewEventArgs(rect));
        }

        /// <summary>
        /// An item that is not a SmartTagItem arrives at OnItemSelected as null.
        /// </summary>
        void ISmartTagItem.SelectMenuItem(ISmartTagItem item)
        {
            SmartTagItem menuItem = item as SmartTagItem;
            OnItemSelected(menuItem);
        }

        void ISmartTagItem.Execute()
        {
            OnExecute();
        }

        /// <summary>
        /// Returns an empty string for this class.
        /// </summary>
        string ISmartTagItem.GetContextString()
        {
            return String.Empty;
        }

        bool ISmartTagItem.HasSubMenuItems
        {
            get { return HasSubItems; }
        }

        protected virtual void OnShowPreview(SmartTagShowPreviewEventArgs args)
        {
            if (ShowPreview != null)
                ShowPreview(this, args);
        }

        protected virtual void OnHidePreview(SmartTagHidePreviewEventArgs args)
        {
            if (HidePreview!= null)
                HidePreview(this, args);
        }

        /// <summary>
        /// The sub-item is passed as the second argument, and this item is the sender.
        /// </summary>
        protected virtual void OnItemSelected(SmartTagItem item)
        {
            if (ItemSelected != null)
                ItemSelected(this, item);
        }

        protected virtual void OnExecute()
        {
            if (Execute != null)
                Execute(this, EventArgs.Empty);
        }

        public void AddItem(SmartTagItem item)
        {
            _Items.Add(item);
        }

        /// <summary>
        /// Compares names case-sensitively and returns the first match, so of two items with the
        /// same name only the one added earlier is found. Returns null when there are no sub-items
        /// or no match.
        /// </summary>
        public SmartTagItem FindItem(string name)
        {
            if (!HasSubItems)
                return null;
            foreach (SmartTagItem item in _Items)
            {
                if (String.Compare(item.Name, name, false) == 0)
                    return item;
            }
            return null;
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }

        public string HintCaption
        {
            get { return _HintCaption; }
            set { _HintCaption = value; }
        }

        public string HintText
        {
            get { return _HintText; }
            set { _HintText = value; }
        }

        private bool HasSubItems
        {
            get { return _Items != null && _Items.Count > 0; }
        }

        /// <summary>
        /// Builds a new ReadOnlySmartTagItemCollection from the internal collection on each call;
        /// items are added only through AddItem.
        /// </summary>
        public ReadOnlySmartTagItemCollection Items
        {
            get { return new ReadOnlySmartTagItemCollection(_Items); }
        }

        public SmartTagItemType ItemType
        {
            get { return _ItemType; }
            set { _ItemType = value; }
        }

        public Bitmap Image
        {
            get { return _Image.Bitmap; }
            set {_Image.Bitmap = value;}
        }
        public Color ImageBackColor
        {
            get { return _Image.TransparentColor; }
            set { _Image.TransparentColor = value; }
        }

        [Browsable(false),  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TransparentBitmap TransparentBitmap
        {
            get { return _Image; }
        }     

        public event SmartTagShowPreviewEventHandler ShowPreview;
        public event SmartTagHidePreviewEventHandler HidePreview;
        public event SmartTagItemSelectedEventHandler ItemSelected;

        /// <summary>
        /// Raised through OnExecute with EventArgs.Empty when the UI calls ISmartTagItem.Execute.
        /// </summary>
        public event EventHandler Execute;

        public SmartTagProviderBase Provider
        {
            get { return _Provider; }
            set { _Provider = value; }
        }
    }
}
