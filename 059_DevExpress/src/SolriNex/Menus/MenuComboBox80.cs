/*
 * Wraps a command bar combo box or drop-down as an IMenuComboBox, forwarding list, text, style and
 * drop-down sizing to the CommandBarComboBox. Item positions are zero-based on this side and
 * one-based on the host, so every index that crosses the boundary is shifted by one. Change
 * handlers share one delegate whose add and remove also call the hook helpers, and ehChange
 * reports host changes through a reused MenuComboBoxEventArgs.
 */
using System;
using Microsoft.VisualStudio.CommandBars;
using DevExpress.SolriNex.VSCore;

namespace DevExpress.SolriNex.Menus
{
    public partial class MenuComboBox80 : MenuControl80, IMenuComboBox
    {
        private bool _ChangeHooked;
        private MenuComboBoxEventHandler _Change;
        private MenuComboBoxEventArgs _ChangeArgs;
        internal MenuComboBox80(CommandBarComboBox comboBox) : base(comboBox)
        {
        }
        /// <summary>
        /// Host change callback. Unlike the button's click callback, it ignores Ctrl and does no
        /// instance check; it fills the cached args, passes them to the handlers and then clears
        /// them.
        /// </summary>
        private void ehChange(CommandBarComboBox Ctrl)
        {
            if (_Change == null)
                return;

            MenuComboBoxEventArgs eventArgs = ChangeArgs;
            eventArgs.SetValues(this as IMenuComboBox);
            _Change(this, eventArgs);
            eventArgs.ClearValues();
        }

        #region Event: Change
        public event MenuComboBoxEventHandler Change { add { _Change += value; HookChangeIfNeeded(); } remove { _Change -= value; UnhookChangeIfNeeded(); } }
        #endregion

        #region ChangeArgs
        /// <summary>
        /// Lazily creates the single args instance that ehChange reuses for every change.
        /// </summary>
        private MenuComboBoxEventArgs ChangeArgs
        {
            get
            {
                if (_ChangeArgs == null)
                    _ChangeArgs = new MenuComboBoxEventArgs();
                return _ChangeArgs;
            }
        }
        #endregion
        #region DeleteControl
        protected override void DeleteControl()
        {
            // The unhook step runs before base.DeleteControl removes the control.
            UnhookChangeIfNeeded();
            base.DeleteControl();
        }
        #endregion
        #region ComboBox
        internal CommandBarComboBox ComboBox { get { return Control as CommandBarComboBox; } }
        #endregion

        #region AddItem(string,int)
        public void AddItem(string text, int index)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            // Shifts from zero-based to the host's one-based position, so index 2 becomes 3.
            // AddItem(text) passes -1, which reaches the host as 0.
            index++;
            ComboBox.AddItem(text, index);
        }
        #endregion
        #region AddItem(string)
        public void AddItem(string text)
        {
            AddItem(text, -1);
        }
        #endregion
        #region Clear
        public void Clear()
        {
            ComboBox.Clear();
        }
        #endregion
        #region RemoveItem(int)
        public void RemoveItem(int index)
        {
            // Same zero-to-one-based shift as AddItem, so index 0 removes the host's first item.
            index++;
            ComboBox.RemoveItem(index);
        }
        #endregion
        #region Count
        public int Count
        {
            get { return ComboBox.ListCount; }
        }
        #endregion
        #region DropDownLines
        /// <summary>
        /// The new value is applied only when the control is not built in and is a combo box or
        /// drop-down; otherwise it is ignored without error.
        /// </summary>
        public int DropDownLines
        {
            get { return ComboBox.DropDownLines; }
            set
            {
                if (!BuiltIn)
                    if (Type == ControlType.ComboBox || Type == ControlType.DropDown)
                        ComboBox.DropDownLines = value;
            }
        }
        #endregion
        #region DropDownWidth
        public int DropDownWidth
        {
            get { return ComboBox.DropDownWidth; }
            set
            {
                // Same silent guard as DropDownLines: the new width is ignored for built-in
                // controls and for other control types.
                if (!BuiltIn)
                    if (Type == ControlType.ComboBox || Type == ControlType.DropDown)
                        ComboBox.DropDownWidth = value;
            }
        }
        #endregion
        #region HeaderCount
        public int HeaderCount
        {
            get { return ComboBox.ListHeaderCount; }
            set { ComboBox.ListHeaderCount = value; }
        }
        #endregion
        #region SelectedIndex
        /// <summary>
        /// The host's ListIndex is one-based, with 0 meaning nothing is selected, so the getter
        /// subtracts one (0 becomes -1). The setter adds one, so SelectedIndex = 2 sets ListIndex
        /// to 3.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return ComboBox.ListIndex - 1;
            }
            set
            {
                ComboBox.ListIndex = value + 1;
            }
        }
        #endregion
        #region Style
        public ComboStyle Style
        {
            get { return EnumConverter.ToComboStyle(ComboBox.Style); }
            set { ComboBox.Style = EnumConverter.ToMsoComboStyle(value); }
        }
        #endregion
        #region Text
        public string Text
        {
            get { return ComboBox.Text; }
            set { ComboBox.Text = value; }
        }
        #endregion
        #region this[int]
        public string this[int index]
        {
            get
            {
                // The range is checked against Count before the shift, so valid indices are 0 to
                // Count - 1. With an empty list every index throws, and the message reports -1 as
                // the upper bound.
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException("index", index,
                      String.Format("index is out of range. Valid values are 0 to {0}", Count - 1));
                index++;
                return ComboBox.List[index];
            }
            set
            {
                // Same bounds check and one-based shift as the getter.
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException("index", index,
                      String.Format("index is out of range. Valid values are 0 to {0}", Count - 1));
                index++;
                ComboBox.List[index] = value;
            }
        }
        #endregion
    }
}
