/*
 * Holds the one option that controls whether a default case is generated. It is stored as a
 * boolean under the "General" section of the plugin's storage and defaults to false. LoadFrom
 * creates an instance and fills it from storage, and Save writes the current value back.
 */
using DevExpress.SolriNex.Core;

namespace Refactor_CreateCaseBlocks
{
    class CreateCaseBlocksSettings
    {
        private const string STR_GeneralSection = "General"; // Do not localize
        private const string STR_GenerateDefaultBlock = "GenerateDefaultBlock"; // Do not localize
        private const bool DEFAULT_GenerateDefaultBlock = false;

        #region Properies

        private bool _GenerateDefaultBlock;

        public CreateCaseBlocksSettings()
        {
            _GenerateDefaultBlock = DEFAULT_GenerateDefaultBlock;
        }

        public bool GenerateDefaultBlock
        {
            get { return _GenerateDefaultBlock; }
            set { _GenerateDefaultBlock = value; }
        }

        #endregion

        #region Persistence

        internal static CreateCaseBlocksSettings LoadFrom(DecoupledStorage storage)
        {
            CreateCaseBlocksSettings settings = new CreateCaseBlocksSettings();
            settings.Load(storage);
            return settings;
        }

        internal void Load(DecoupledStorage storage)
        {
            // A missing entry falls back to the default, so a fresh storage yields false.
            GenerateDefaultBlock = storage.ReadBoolean(STR_GeneralSection, STR_GenerateDefaultBlock, DEFAULT_GenerateDefaultBlock);
        }

        internal void Save(DecoupledStorage storage)
        {
            storage.WriteBoolean(STR_GeneralSection, STR_GenerateDefaultBlock, GenerateDefaultBlock);
        }

        /// <summary>
        /// Returns a new instance with the built-in default and does not touch storage.
        /// </summary>
        internal static CreateCaseBlocksSettings GetDefault()
        {
            return new CreateCaseBlocksSettings();
        }

        #endregion

    }
}
