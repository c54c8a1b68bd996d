/*
 * Wraps a Visual Studio command-bar popup and makes it behave like a menu bar. Every listing,
 * adding, finding, inserting and removing member forwards to the MenuBar that wraps the popup's
 * own CommandBar. That bar is resolved through the shared menu manager's GetBar on every access
 * rather than stored, so each forwarded call performs a fresh lookup.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.VisualStudio.CommandBars;
using EnvDTE;
using EnvDTE80;
using _VSC = DevExpress.SolriNex.VSCore;

namespace DevExpress.SolriNex.Menus
{
    public class MenuPopup90 : MenuControl90, IMenuPopup
    {
        internal MenuPopup90(CommandBarPopup popup) : base(popup) { }

        // Properties
        internal CommandBarPopup Popup
        {
            get { return Control as CommandBarPopup; }
        }
        public MenuBar Bar
        {
            get
            {
                // A popup without a command bar yields null here. The forwarding members below
                // rely on a bar being present.
                CommandBar V = this.Popup.CommandBar;
                if (V == null)
                    return null;
                // Looked up on every access instead of being kept in a field.
                return _VSC.Manager.Menus.GetBar(V);
            }
        }
        /// <summary>
        /// Hidden from IntelliSense by EditorBrowsableState.Never but still public. Values are
        /// mapped to and from the Mso OLE menu group enum by EnumConverter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OLEMenuGroup OLEMenuGroup
        {
            get { return EnumConverter.ToOLEMenuGroup(this.Popup.OLEMenuGroup); }
            set { this.Popup.OLEMenuGroup = EnumConverter.ToMsoOLEMenuGroup(value); }
        }
        // Enumeration
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator forwards to the generic one, which enumerates the bar's
            // controls.
            return GetEnumerator();
        }
        public IEnumerator<IMenuControl> GetEnumerator()
        {
            return Bar.GetEnumerator();
        }
        // Methods
        public IMenuControl Add(ControlType type)
        {
            return Bar.Add(type);
        }
        public IMenuButton AddButton()
        {
            return Bar.AddButton();
        }
        public IMenuComboBox AddComboBox()
        {
            return Bar.AddComboBox();
        }
        public IMenuControl AddDropdown()
        {
            return Bar.AddDropdown();
        }
        public IMenuControl AddEdit()
        {
            return Bar.AddEdit();
        }
        public IMenuPopup AddPopup()
        {
            return Bar.AddPopup();
        }
        /// <summary>
        /// The Find and FindByCaption overloads pass every argument unchanged to the bar, so their
        /// behavior comes entirely from the bar.
        /// </summary>
        public IMenuControl Find(ControlType type, string tag, bool recursive)
        {
            return Bar.Find(type, tag, recursive);
        }
        public IMenuControl Find(ControlType type, string tag)
        {
            return Bar.Find(type, tag);
        }
        public IMenuControl Find(ControlType type, bool recursive)
        {
            return Bar.Find(type, recursive);
        }
        public IMenuControl Find(ControlType type)
        {
            return Bar.Find(type);
        }
        public IMenuControl Find(string tag, bool recursive)
        {
            return Bar.Find(tag, recursive);
        }
        public IMenuControl Find(string tag)
        {
            return Bar.Find(tag);
        }
        public IMenuControl FindByCaption(ControlType type, string caption, bool recursive)
        {
            return Bar.FindByCaption(type, caption, recursive);
        }
        public IMenuControl FindByCaption(ControlType type, string caption)
        {
            return Bar.FindByCaption(type, caption);
        }
        public IMenuControl FindByCaption(string caption, bool recursive)
        {
            return Bar.FindByCaption(caption, recursive);
        }
        public IMenuControl FindByCaption(string caption)
        {
            return Bar.FindByCaption(caption);
        }
        public IMenuControl Insert(int index, ControlType type)
        {
            // The index is passed to the bar unchanged; no zero- or one-based shift happens here.
            return Bar.Insert(index, type);
        }
        public void Remove(IMenuControl control)
        {
            Bar.Remove(control);
        }
        public void RemoveAt(int index)
        {
            Bar.RemoveAt(index);
        }
        // Properties
        public int Count
        {
            get { return Bar.Count; }
        }
        public bool IsEmpty
        {
            get { return Bar.IsEmpty; }
        }
        public IMenuControl this[int index]
        {
            // Read-only; controls change only through Insert, Remove or RemoveAt.
            get { return Bar[index]; }
        }
    }
}
