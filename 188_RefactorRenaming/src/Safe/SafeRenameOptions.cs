/*
 * Holds two safe-rename settings, the Obsolete warning text and a name prefix, with built-in
 * defaults. They are loaded from and saved to a DecoupledStorage under the Options section. The
 * warning text carries %NewName% as a placeholder that the renaming code replaces.
 */
using DevExpress.SolriNex.Core;

namespace Refactor_Renaming.Safe
{
    public class SafeRenameOptions
    {
        private const string STR_ObsoleteWarningMessage = "Use %NewName% instead.";
        private const string STR_DefaultNamePrefix = "New";

        private string _AttrWarningMessage;
        private string _NamePrefix;

        public SafeRenameOptions()
        {
            _AttrWarningMessage = STR_ObsoleteWarningMessage;
            _NamePrefix = STR_DefaultNamePrefix;
        }

        /// <summary>
        /// Each read returns a new instance with default values, so changes made to it are not
        /// shared.
        /// </summary>
        public static SafeRenameOptions Default
        {
            get { return new SafeRenameOptions(); }
        }

        public string NamePrefix
        {
            get { return _NamePrefix; }
            set
            {
                if (_NamePrefix == value)
                    return;
                _NamePrefix = value;
            }
        }

        public string AttrWarningMessage
        {
            get { return _AttrWarningMessage; }
            set
            {
                if (_AttrWarningMessage == value)
                    return;
                _AttrWarningMessage = value;
            }
        }

        public static SafeRenameOptions LoadFrom(DecoupledStorage storage)
        {
            SafeRenameOptions options = new SafeRenameOptions();
            options.Load(storage);
            return options;
        }

        /// <summary>
        /// A null storage leaves the current values unchanged. Otherwise the constants are passed
        /// as the fallback values to each read.
        /// </summary>
        public void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            _AttrWarningMessage = storage.ReadString("Options", "WarningMessage", STR_ObsoleteWarningMessage);
            _NamePrefix = storage.ReadString("Options", "NamePrefix", STR_DefaultNamePrefix);
        }

        /// <summary>
        /// Writes under the same section and keys that Load reads, so a saved pair loads back; a
        /// null storage does nothing.
        /// </summary>
        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            storage.WriteString("Options", "WarningMessage", this.AttrWarningMessage);
            storage.WriteString("Options", "NamePrefix", this.NamePrefix);
        }
    }
}
