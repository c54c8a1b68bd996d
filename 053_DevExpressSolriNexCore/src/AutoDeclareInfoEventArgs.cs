/*
 * Mutable pair of a type name and a flag that handlers can set, starting as an empty string and
 * false; it does not derive from EventArgs.
 */
using System;

namespace DevExpress.SolriNex.Core {
    public class AutoDeclareInfoEventArgs {
        #region Fields
        string _Type;
        bool _UseArgs;
        #endregion
        public AutoDeclareInfoEventArgs() {
            _Type = String.Empty;
            _UseArgs = false;
        }
        #region Properties
        public bool UseArgs {
            get { return _UseArgs; }
            set { _UseArgs = value; }
        }
        public string Type {
            get { return _Type; }
            set { _Type = value; }
        }
        #endregion
    }
}
