/*
 * Holds six code-issue settings in memory and moves them to and from a DecoupledStorage under the
 * General section. The constructor calls ResetToDefaults, so a new instance, including the shared
 * Default, carries the DEFAULT_ values until Load is called. Load passes each DEFAULT_ value as
 * the fallback for its key. Save writes the same six keys, so a later Load returns what was saved.
 */
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
    public class CodeIssueOptions {
        private const string SECTION_General = "General";

        private const string KEY_Enabled = "Enabled";
        private const string KEY_PixelsCount = "PixelsCount";
        private const string KEY_FilesCount = "FilesCount";
        private const string KEY_ShowProjectBar = "ShowProjectBar";
        private const string KEY_SolutionWide = "SolutionWide";
        private const string KEY_CheckDesignerGeneratedFiles = "CheckDesignerGeneratedFiles";

        private static readonly bool DEFAULT_Enabled = false;
        private static readonly bool DEFAULT_ShowProjectBar = false;
        private static readonly int DEFAULT_PixelsCount = 4;
        private static readonly int DEFAULT_FilesCount = 7;
        private static readonly bool DEFAULT_SolutionWide = false;
        private static readonly bool DEFAULT_CheckDesignerGeneratedFiles = false;

        private bool _Enabled;
        private bool _SolutionWide;
        private bool _ShowProjectBar;
        private int _PixelsCount;
        private int _FilesCount;
        private bool _CheckDesignerGeneratedFiles;

        /// <summary>
        /// Built only by the constructor, so it holds the defaults; nothing in this class loads it
        /// from storage.
        /// </summary>
        public static readonly CodeIssueOptions Default = new CodeIssueOptions ();

        public CodeIssueOptions () {
            ResetToDefaults ();
        }
        /// <summary>
        /// Reads the six keys in the same order and under the same section and key names that Save
        /// writes.
        /// </summary>
        public void Load (DecoupledStorage storage) {
            _Enabled = storage.ReadBoolean(SECTION_General, KEY_Enabled, DEFAULT_Enabled);
            _SolutionWide = storage.ReadBoolean(SECTION_General, KEY_SolutionWide, DEFAULT_SolutionWide);
            _ShowProjectBar = storage.ReadBoolean(SECTION_General, KEY_ShowProjectBar, DEFAULT_ShowProjectBar);
            _PixelsCount = storage.ReadInt32(SECTION_General, KEY_PixelsCount, DEFAULT_PixelsCount);
            _FilesCount = storage.ReadInt32(SECTION_General, KEY_FilesCount, DEFAULT_FilesCount);
            _CheckDesignerGeneratedFiles = storage.ReadBoolean(SECTION_General, KEY_CheckDesignerGeneratedFiles, DEFAULT_CheckDesignerGeneratedFiles);
        }
        public void Load () {
            // The storage from OptCodeIssues is disposed by the using block as soon as the six
            // values are read, so the caller keeps no handle to it.
            using (DecoupledStorage storage = OptCodeIssues.Storage)
                Load(storage);
        }
        /// <summary>
        /// Any key renamed here must also be renamed in Load, or saved values will no longer be
        /// found there.
        /// </summary>
        public void Save (DecoupledStorage storage) {
            storage.WriteBoolean(SECTION_General, KEY_Enabled, _Enabled);
            storage.WriteBoolean(SECTION_General, KEY_SolutionWide, _SolutionWide);
            storage.WriteBoolean(SECTION_General, KEY_ShowProjectBar, _ShowProjectBar);
            storage.WriteInt32(SECTION_General, KEY_PixelsCount, _PixelsCount);
            storage.WriteInt32(SECTION_General, KEY_FilesCount, _FilesCount);
            storage.WriteBoolean(SECTION_General, KEY_CheckDesignerGeneratedFiles, _CheckDesignerGeneratedFiles);
        }
        /// <summary>
        /// Changes only the fields, not any storage; call Save afterwards to persist the defaults.
        /// </summary>
        public void ResetToDefaults () {
            _Enabled = DEFAULT_Enabled;
            _SolutionWide = DEFAULT_SolutionWide;
            _ShowProjectBar = DEFAULT_ShowProjectBar;
            _PixelsCount = DEFAULT_PixelsCount;
            _FilesCount = DEFAULT_FilesCount;
            _CheckDesignerGeneratedFiles = DEFAULT_CheckDesignerGeneratedFiles;

        }

        public bool Enabled {
            get { return _Enabled; }
            set {
                // Equal values return early, and the setter has no other effect, so assigning the
                // same value changes nothing.
                if (_Enabled == value)
                    return;
                _Enabled = value;
            }
        }
        public bool SolutionWide {
            get { return _SolutionWide; }
            set { _SolutionWide = value; }
        }
        public bool ShowProjectBar {
            get { return _ShowProjectBar; }
            set {
                if (_ShowProjectBar == value)
                    return;
                _ShowProjectBar = value;
            }
        }
        public int FilesCount {
            get { return _FilesCount; }
            set { _FilesCount = value; }
        }
        /// <summary>
        /// No range check is made: any int, including zero or a negative value, is kept and saved
        /// as is.
        /// </summary>
        public int PixelsCount {
            get { return _PixelsCount; }
            set { _PixelsCount = value; }
        }
        public bool CheckDesignerGeneratedFiles {
            get { return _CheckDesignerGeneratedFiles; }
            set { _CheckDesignerGeneratedFiles = value; }
        }
    }
}
