using System;

namespace DevExpress.SolriNex.PlugInCore {
    public delegate void IterateElementEventHandler(object sender, IterateElementEventArgs ea);

    /// <summary>
    /// Asks whether a block target picker may move to an element; it may not unless a handler
    /// sets CanIterate.
    /// </summary>
    public class IterateElementEventArgs : EventArgs {
        private bool _CanIterate;

        public bool CanIterate {
            get { return _CanIterate; }
            set { _CanIterate = value; }
        }
    }
}
