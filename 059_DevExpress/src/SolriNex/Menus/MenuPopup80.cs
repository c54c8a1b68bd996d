/*
 * Wraps a command bar popup (a submenu) as an IMenuPopup. The popup's items live on its inner
 * CommandBar, which Bar obtains through the global menu manager's GetBar on every access. The
 * enumeration, add, find, insert, remove, count and indexer members all forward to that MenuBar
 * with their arguments unchanged. Apart from Bar and Popup, only OLEMenuGroup talks to the
 * CommandBarPopup directly, converting between host and wrapper enums.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.CommandBars;

namespace DevExpress.SolriNex.Menus
{
    public class MenuPopup80 : MenuControl80, IMenuPopup
    {
        #region Constructor
        internal MenuPopup80(CommandBarPopup popup) : base(popup)
        {
        }
        #endregion

        #region Popup
        internal CommandBarPopup Popup { get { return Control as CommandBarPopup; } }
        #endregion
        #region Bar
        /// <summary>
        /// Returns null when the popup has no inner command bar; otherwise GetBar hands back a
        /// wrapper already known to the manager or a new MenuBar80. The members below dereference
        /// Bar without a null check, so they require the inner bar to exist.
        /// </summary>
        public MenuBar Bar
        {
            get
            {
                CommandBar innerBar = Popup.CommandBar;
                if (innerBar == null)
                    return null;
                return SolriNex.VSCore.Manager.Menus.GetBar(innerBar);
            }
        }
        #endregion
        #region OLEMenuGroup
        /// <summary>
        /// This property is provided for compatibility with the DevStudio object model for CommandBars.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public OLEMenuGroup OLEMenuGroup
        {
            get { return EnumConverter.ToOLEMenuGroup(Popup.OLEMenuGroup); }
            set { Popup.OLEMenuGroup = EnumConverter.ToMsoOLEMenuGroup(value); }
        }
        #endregion
        #region IEnumerable Implementation
        #region IEnumerable.GetEnumerator
        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both walk the same controls
        /// of the inner bar.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
        #region GetEnumerator
        /// <summary>
        /// Enumeration is taken from the bar resolved at the moment of the call.
        /// </summary>
        public IEnumerator<IMenuControl> GetEnumerator()
        {
            return Bar.GetEnumerator();
        }
        #endregion
        #endregion
        #region Add
        /// <summary>
        /// Appending, and the choice of the new control's wrapper type, are left entirely to
        /// MenuBar.Add.
        /// </summary>
        public IMenuControl Add(ControlType type)
        {

            return Bar.Add(type);
        }
        #endregion Add
        #region AddButton
        public IMenuButton AddButton()
        {
            return Bar.AddButton();
        }
        #endregion
        #region AddComboBox
        public IMenuComboBox AddComboBox()
        {
            return Bar.AddComboBox();
        }
        #endregion
        #region AddDropdown
        public IMenuControl AddDropdown()
        {
            return Bar.AddDropdown();
        }
        #endregion
        #region AddEdit
        public IMenuControl AddEdit()
        {
            return Bar.AddEdit();
        }
        #endregion
        #region AddPopup
        public IMenuPopup AddPopup()
        {
            return Bar.AddPopup();
        }
        #endregion
        #region Find(ControlType,string,bool)
        /// <summary>
        /// The Find overloads pass type, tag and the recursive flag through unchanged; the
        /// overloads without recursive use whatever MenuBar's matching overload does.
        /// </summary>
        public IMenuControl Find(ControlType type, string tag, bool recursive)
        {
            return Bar.Find(type, tag, recursive);
        }
        #endregion
        #region Find(ControlType,string)
        public IMenuControl Find(ControlType type, string tag)
        {
            return Bar.Find(type, tag);
        }
        #endregion
        #region Find(ControlType,bool)
        public IMenuControl Find(ControlType type, bool recursive)
        {
            return Bar.Find(type, recursive);
        }
        #endregion
        #region Find(ControlType)
        public IMenuControl Find(ControlType type)
        {
            return Bar.Find(type);
        }
        #endregion
        #region Find(string,bool)
        public IMenuControl Find(string tag, bool recursive)
        {
            return Bar.Find(tag, recursive);
        }
        #endregion
        #region Find(string)
        public IMenuControl Find(string tag)
        {
            return Bar.Find(tag);
        }
        #endregion
        #region FindByCaption(ControlType,string,bool)
        /// <summary>
        /// Each FindByCaption overload forwards to the bar's overload with the same parameters.
        /// </summary>
        public IMenuControl FindByCaption(ControlType type, string caption, bool recursive)
        {
            return Bar.FindByCaption(type, caption, recursive);
        }
        #endregion
        #region FindByCaption(ControlType,string)
        public IMenuControl FindByCaption(ControlType type, string caption)
        {
            return Bar.FindByCaption(type, caption);
        }
        #endregion
        #region FindByCaption(string,bool)
        public IMenuControl FindByCaption(string caption, bool recursive)
        {
            return Bar.FindByCaption(caption, recursive);
        }
        #endregion
        #region FindByCaption(string)
        public IMenuControl FindByCaption(string caption)
        {
            return Bar.FindByCaption(caption);
        }
        #endregion
        #region Insert
        /// <summary>
        /// The index goes to MenuBar.Insert unchanged; unlike the combo box wrapper, this class
        /// does no one-based shift of its own.
        /// </summary>
        public IMenuControl Insert(int index, ControlType type)
        {
            return Bar.Insert(index, type);
        }
        #endregion
        #region Remove
        public void Remove(IMenuControl control)
        {
            Bar.Remove(control);
        }
        #endregion
        #region RemoveAt
        /// <summary>
        /// The index is forwarded unchanged, as in Insert.
        /// </summary>
        public void RemoveAt(int index)
        {
            Bar.RemoveAt(index);
        }
        #endregion

        #region Count
        /// <summary>
        /// Count and IsEmpty are read from the bar on every access, and each access resolves Bar
        /// again.
        /// </summary>
        public int Count
        {
            get { return Bar.Count; }
        }
        #endregion
        #region IsEmpty
        public bool IsEmpty
        {
            get
            {
                return Bar.IsEmpty;
            }
        }
        #endregion
        #region this
        /// <summary>
        /// Read-only indexer that forwards the index unchanged to the bar.
        /// </summary>
        public IMenuControl this[int index]
        {
            get
            {
                return Bar[index];
            }
        }
        #endregion
    }
}
