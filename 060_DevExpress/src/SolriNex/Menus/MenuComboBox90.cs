/*
 * Wraps a Visual Studio command-bar combo box and presents zero-based item positions, while the
 * COM control counts from one. Every write adds 1 and every read subtracts 1. Subscribing to
 * Change hooks the COM change event, and unsubscribing or deleting the control unhooks it.
 * ehChange raises Change with one reused args object.
 */
using System;
using System.ComponentModel;
using Microsoft.VisualStudio.CommandBars;

namespace DevExpress.SolriNex.Menus
{
    public partial class MenuComboBox90 : MenuControl90, IMenuComboBox
    {
        // Events
        private bool _ChangeHooked;
        /// <summary>
        /// Handler list behind the public Change event; null while nobody is subscribed.
        /// </summary>
        private MenuComboBoxEventHandler _Change;
        private MenuComboBoxEventArgs _ChangeArgs;

        internal MenuComboBox90(CommandBarComboBox comboBox)
            : base(comboBox)
        {
        }

        private void ehChange(CommandBarComboBox Ctrl)
        {
            // Unlike the button's click handler, this makes no control-instance check before
            // raising Change.
            if (_Change == null) return;
            MenuComboBoxEventArgs ea = this.ChangeArgs;
            ea.SetValues(this);
            _Change(this, ea);
            // Resets the shared args after the handlers return.
            ea.ClearValues();
        }

        // Data
        MenuComboBoxEventArgs ChangeArgs
        {
            get
            {
                if (_ChangeArgs == null)
                    _ChangeArgs = new MenuComboBoxEventArgs();
                return _ChangeArgs;
            }
        }

        // Methods
        protected override void DeleteControl()
        {
            UnhookChangeIfNeeded();
            base.DeleteControl();
        }

        // Properties
        internal CommandBarComboBox ComboBox
        {
            get { return Control as CommandBarComboBox; }
        }
        // Methods
        public void AddItem( string text, int index )
        {
            if( text == null )
                throw new ArgumentNullException( "text" );
            // Converts to one-based, so index 2 becomes 3.
            index++;
            this.ComboBox.AddItem( text, index );
        }

        public void AddItem( string text )
        {
            // -1 becomes 0 after the shift in AddItem, so this overload passes 0 to the COM
            // AddItem.
            AddItem( text, -1 );
        }

        public void Clear()
        {
            this.ComboBox.Clear();
        }

        public void RemoveItem( int index )
        {
            // No range check is done here; index 0 removes COM item 1.
            index++;
            this.ComboBox.RemoveItem( index );
        }

        // Properties
        public int Count
        {
            get { return this.ComboBox.ListCount; }
        }
        /// <summary>
        /// Writes are ignored unless the control is custom (not built in) and of type Combo or Temporary.
        /// </summary>
        public int DropDownLines
        {
            get { return this.ComboBox.DropDownLines; }
            set { if (!this.BuiltIn)
                    if (this.Type == ControlType.Combo || this.Type == ControlType.Temporary)
                        this.ComboBox.DropDownLines = value; }
        }
        public int DropDownWidth
        {
            get { return this.ComboBox.DropDownWidth; }
            // Same custom-control and Combo/Temporary guard as DropDownLines; other writes are
            // silently dropped.
            set { if (!this.BuiltIn)
                    if (this.Type == ControlType.Combo || this.Type == ControlType.Temporary)
                        this.ComboBox.DropDownWidth = value; }
        }
        public int HeaderCount
        {
            get { return this.ComboBox.ListHeaderCount; }
            set { this.ComboBox.ListHeaderCount = value; }
        }
        public int SelectedIndex
        {
            // ListIndex 3 reads as 2, and a ListIndex of 0 reads as -1.
            get { return this.ComboBox.ListIndex - 1; }
            // Writing -1 stores ListIndex 0.
            set { this.ComboBox.ListIndex = value + 1;  }
        }
        public ComboStyle Style
        {
            get { return EnumConverter.ToComboStyle(this.ComboBox.Style); }
            set { this.ComboBox.Style = EnumConverter.ToMsoComboStyle(value); }
        }
        public string Text
        {
            get { return this.ComboBox.Text; }
            set { this.ComboBox.Text = value; }
        }
        // Methods
        public string this[int index]
        {
            get
            {
                // Only 0 to Count - 1 is accepted. With an empty list every index throws, and the
                // message reads "0 to -1".
                if( index < 0 || index >= this.Count )
                    throw new ArgumentOutOfRangeException( "index", index, string.Format( "index is out of range. Valid values are 0 to {0}", this.Count - 1 ) );
                // After validation, index 0 reads COM list entry 1.
                index++;
                return this.ComboBox.get_List( index );
            }
            set
            {
                if (index < 0 || index >= this.Count)
                    throw new ArgumentOutOfRangeException("index", index, string.Format("index is out of range. Valid values are 0 to {0}", this.Count - 1));
                index++;
                this.ComboBox.set_List(index, value);
            }
        }

        // Events
        public event MenuComboBoxEventHandler Change
        {
            add
            {
                _Change += value;
                // The handler is added before HookChangeIfNeeded runs. Remove likewise calls
                // UnhookChangeIfNeeded after removing.
                HookChangeIfNeeded();
            }
            remove
            {
                _Change -= value;
                UnhookChangeIfNeeded();
            }
        }
    }
}
