/*
 * Base for editor event arguments that holds the text view. The constructors call the virtual
 * ClearValues or SetValues, so subclass overrides run before the subclass constructor body; the
 * overrides chain to the base to assign the view.
 */
using System;

namespace DevExpress.SolriNex.Core
{
    public class EditorEventArgs : EventArgs
    {
        #region Fields
        private TextView _TextView;
        #endregion

        internal EditorEventArgs()
        {
            ClearValues();
        }
        internal EditorEventArgs(TextView view)
        {
            SetValues(view);
        }

        protected internal virtual void ClearValues()
        {
            _TextView = null;
        }

        protected internal virtual void SetValues(TextView view)
        {
            _TextView = view;
        }

        /// <summary>
        /// Falls back to a fixed message when no view is set.
        /// </summary>
        public override string ToString()
        {
            if (_TextView != null)
                return _TextView.ToString();
            else
                return "TextView is not assigned.";
        }

        public TextView TextView
        {
            get { return _TextView; }
        }
    }
}
