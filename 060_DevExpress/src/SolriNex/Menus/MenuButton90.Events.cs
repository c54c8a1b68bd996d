using Microsoft.VisualStudio.CommandBars;

namespace DevExpress.SolriNex.Menus
{
    public partial class MenuButton90
    {
        /// <summary>
        /// Listens to the host button's clicks from the first Click handler on.
        /// </summary>
        private void HookClickIfNeeded()
        {
            if (_ClickHooked || _Click == null)
                return;
            this.Button.Click += new _CommandBarButtonEvents_ClickEventHandler(ehClick);
            _ClickHooked = true;
        }

        /// <summary>
        /// Stops listening once no Click handler is left.
        /// </summary>
        private void UnhookClickIfNeeded()
        {
            if (!_ClickHooked || _Click != null)
                return;
            this.Button.Click -= new _CommandBarButtonEvents_ClickEventHandler(ehClick);
            _ClickHooked = false;
        }
    }
}
