/*
 * Holds one boolean setting, whether to create a with block, which starts as true and is read from
 * and written to the "General" section of a storage object; Load and Save do nothing when storage
 * is null.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;

namespace Refactor_Initializers {
    public class ConvertToCreateSetOptions {
        const string STR_CreateWithBlock = "CreateWithBlock";

        const bool BOOL_CreateWithBlock = true;

        bool _CreateWithBlock;

        public ConvertToCreateSetOptions() {
            ResetToDefaults();
        }
        void ResetToDefaults() {
            _CreateWithBlock = BOOL_CreateWithBlock;
        }
        public static ConvertToCreateSetOptions LoadFrom(DecoupledStorage storage) {
            ConvertToCreateSetOptions options = new ConvertToCreateSetOptions();
            options.Load(storage);
            return options;
        }
        public void Load(DecoupledStorage storage) {
            if (storage == null)
                return;
            _CreateWithBlock = storage.ReadBoolean("General", STR_CreateWithBlock, BOOL_CreateWithBlock);
        }
        public void Save(DecoupledStorage storage) {
            if (storage == null)
                return;
            storage.WriteBoolean("General", STR_CreateWithBlock, _CreateWithBlock);
        }
        public static ConvertToCreateSetOptions Default {
            // Builds a new instance on each call, so changing the returned object never alters
            // later defaults.
            get { return new ConvertToCreateSetOptions(); }
        }
        public bool CreateWithBlock {
            // Reads true only when the current language is Basic and the stored flag is set, while
            // Save writes the raw stored flag.
            get { return SolriNex.Language.IsBasic && _CreateWithBlock; }
            set { _CreateWithBlock = value; }
        }
    }
}
