/*
 * Holds the one coding-language setting used by the move-to-code-behind refactoring, starting at
 * C#. LoadFrom builds a default instance and then overlays the value stored under section
 * "General", key "CodingLanguages", and Save writes that same pair back. A null storage leaves the
 * current value unchanged in both directions.
 */
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core.ASP;

namespace Refactor_MoveToCodeBehind
{
    public class MoveToCodeBehindOptions
    {
        private static readonly CodingLanguages ENUM_CodingLanguageDefault = CodingLanguages.CSharp;
        private CodingLanguages _CodingLanguage;

        public MoveToCodeBehindOptions()
        {
            ResetToDefaults();
        }

        private void ResetToDefaults()
        {
            _CodingLanguage = CodingLanguages.CSharp;
        }

        public static MoveToCodeBehindOptions LoadFrom(DecoupledStorage storage)
        {
            // The constructor resets to C# first, so a null storage or a missing value still
            // yields the default.
            MoveToCodeBehindOptions options = new MoveToCodeBehindOptions();
            options.Load(storage);
            return options;
        }

        public void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            // CSharp is passed as the fallback value for ReadEnum.
            _CodingLanguage = (CodingLanguages)storage.ReadEnum("General", "CodingLanguages", typeof(CodingLanguages), CodingLanguages.CSharp);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            storage.WriteEnum("General", "CodingLanguages", _CodingLanguage);
        }

        public static MoveToCodeBehindOptions Default
        {
            // Each access returns a new instance, so callers can change it without touching any
            // shared state.
            get { return new MoveToCodeBehindOptions(); }
        }

        public CodingLanguages CodingLanguage
        {
            get { return _CodingLanguage; }
            set
            {
                if (_CodingLanguage == value)
                    return;
                _CodingLanguage = value;
            }
        }
    }
}
