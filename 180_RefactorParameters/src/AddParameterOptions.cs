/*
 * Keeps one true/false option and moves it to and from a DecoupledStorage under the "General"
 * section and the UseSpecifiedType key. A new instance starts with the option set to true.
 * LoadFrom builds that default and overlays the stored value, and Save writes it back. A null
 * storage leaves the instance unchanged in both directions.
 */
using DevExpress.SolriNex.Core;

namespace Refactor_Parameters
{
    public class AddParameterOptions
    {
        private const string STR_UseSpecifiedType = "UseSpecifiedType";
        private bool _UseSpecifiedType;

        public AddParameterOptions()
        {
            ResetToDefaults();
        }

        private void ResetToDefaults()
        {
            _UseSpecifiedType = true;
        }

        public static AddParameterOptions LoadFrom(DecoupledStorage storage)
        {
            AddParameterOptions options = new AddParameterOptions();
            options.Load(storage);
            return options;
        }

        public void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            // A missing key falls back to true, matching ResetToDefaults, so loading from empty
            // storage gives the same result as Default.
            _UseSpecifiedType = storage.ReadBoolean("General", STR_UseSpecifiedType, true);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            storage.WriteBoolean("General", STR_UseSpecifiedType, _UseSpecifiedType);
        }

        /// <summary>
        /// Each read builds a fresh instance, so changing the returned object never alters what
        /// later callers get.
        /// </summary>
        public static AddParameterOptions Default { get { return new AddParameterOptions(); } }

        public bool UseSpecifiedType
        {
            get { return _UseSpecifiedType; }
            set
            {
                if (_UseSpecifiedType == value)
                    return;
                _UseSpecifiedType = value;
            }
        }
    }
}
