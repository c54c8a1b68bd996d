/*
 * Base for text expansion arguments that wraps a helper: position bookkeeping, the insertion
 * point, the document and the view are all forwarded to it. After the parameterless constructor or
 * ClearValues the helper is null, so these members need SetValues with a helper first.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
    public abstract class BaseTextExpansionEventArgs : EventArgs
    {
        private TextExpansionHelper _Helper;

        public BaseTextExpansionEventArgs(TextExpansionHelper helper)
        {
            this.SetValues(helper);
        }

        /// <summary>
        /// ClearValues is virtual, so a derived override runs here before the derived constructor
        /// body.
        /// </summary>
        public BaseTextExpansionEventArgs()
        {
            this.ClearValues();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public virtual void ClearValues()
        {
            _Helper = null;
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void SetValues(TextExpansionHelper helper)
        {
            _Helper = helper;
        }

        /// <summary>
        /// Named positions are stored, fetched and removed by name through the helper; this class
        /// keeps no state of its own for them.
        /// </summary>
        public EditPoint GetPosition(string name)
        {
            return _Helper.GetPosition(name);
        }
        public void RemovePosition(string name)
        {
            _Helper.RemovePosition(name);
        }
        public void StorePosition(string name)
        {
            _Helper.StorePosition(name);
        }
        public void StorePosition(string name, bool anchorable)
        {
            _Helper.StorePosition(name, anchorable);
        }

        /// <summary>
        /// Obsolete alias of InsertionPoint.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Obsolete("Use InsertionPoint")]
        public EditPoint Caret
        {
            get { return this.InsertionPoint; }
        }
        public EditPoint InsertionPoint { get { return _Helper.InsertionPoint; } }

        public TextDocument TextDocument
        {
            get { return _Helper.TextDocument; }
        }

        public TextView TextView
        {
            get { return _Helper.TextView; }
        }
    }
}
