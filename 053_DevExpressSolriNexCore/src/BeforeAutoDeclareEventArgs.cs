using System;

namespace DevExpress.SolriNex.Core
{
    /// <summary>
    /// Raised before an auto-declare writes the name it suggests into the active field; a listener
    /// that handles the field itself cancels it.
    /// </summary>
    public class BeforeAutoDeclareEventArgs : EventArgs
    {
        private string _SuggestedName;
        private bool _Cancel;

        public BeforeAutoDeclareEventArgs(string suggestedName)
        {
            _SuggestedName = suggestedName;
        }

        public string SuggestedName
        {
            get { return _SuggestedName; }
        }
        public bool Cancel
        {
            get { return _Cancel; }
            set { _Cancel = value; }
        }
    }
}
