using Microsoft.VisualStudio.CommandBars;

namespace DevExpress.SolriNex.Menus
{
    public partial class MenuComboBox90
    {
        /// <summary>
        /// Listens to the host combo box's changes from the first Change handler on.
        /// </summary>
        private void HookChangeIfNeeded()
        {
            if (_ChangeHooked || _Change == null)
                return;
            this.ComboBox.Change += new _CommandBarComboBoxEvents_ChangeEventHandler(ehChange);
            _ChangeHooked = true;
        }

        /// <summary>
        /// Stops listening once no Change handler is left.
        /// </summary>
        private void UnhookChangeIfNeeded()
        {
            if (!_ChangeHooked || _Change != null)
                return;
            this.ComboBox.Change -= new _CommandBarComboBoxEvents_ChangeEventHandler(ehChange);
            _ChangeHooked = false;
        }
    }
}
