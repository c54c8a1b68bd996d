/*
 * Keeps per-feature settings (state, description, options page, group, visibility and a count
 * raised by IncrementQuery) and persists them through a DecoupledStorage. FeatureSettingsTable
 * maps feature names to their settings. Its Save writes the entry count and an index of names,
 * then lets each FeatureSettings write its values into a section named after the feature. Its Load
 * reads that same layout back to rebuild the entries. Both table methods dispose the storage they
 * are given once they finish.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.Messages;

namespace ObmeLin
{
    public class FeatureSettings
    {
        #region Vars & ini
        private const string STR_State = "State";
        private const string STR_Description = "Description";
        private const string STR_OptionsPage = "OptionsPage";
        private const string STR_QueryCount = "QueryCount";
        private const string STR_Scope = "Scope";
        private const string STR_ShowInFeatureOptions = "ShowInFeatureOptions";

        private string _Name;
        private string _Description;
        private string _OptionsPage;
        private string _FeatureScope;
        private FeatureState _State;
        private int _QueryCount;
    
        /// <summary>
        /// Constructors chain so that the forms without an options page leave State at Never and
        /// QueryCount at 0, while every form that takes an options page starts QueryCount at -1.
        /// </summary>
        public FeatureSettings(string name) : this(name, FeatureState.Never) { }
        public FeatureSettings(string name, string description) : this(name, description, FeatureState.Never) { }
      
        /// <summary>
        /// Defaults to true, which matches the fallback Load uses when the key is absent.
        /// </summary>
        bool _ShowInFeatureOptions = true;
        public FeatureSettings(string name, FeatureState state)
        {
            _Name = name;
            _State = state;
        }
        public FeatureSettings(string name, string description, FeatureState state) : this(name, state)
        {
            _Description = description;
        }
        public FeatureSettings(string name, string description, string optionsPage) : this(name, description, optionsPage, -1) { }
        /// <summary>
        /// Chains through the three-string form, so QueryCount is -1 here as well, and then
        /// replaces State.
        /// </summary>
        public FeatureSettings(string name, string description, string optionsPage, FeatureState state) : this(name, description, optionsPage)
        {
            _State = state;
        }
        public FeatureSettings(string name, string description, string optionsPage, int queryCount) : this(name, description, FeatureState.Never)
        {
            _OptionsPage = optionsPage;
            _QueryCount = queryCount;
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Every value goes into the section named by Name, so Name must be set and must differ per
        /// feature; two features with one name write over each other's values.
        /// </summary>
        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            storage.WriteEnum(Name, STR_State, State);
            storage.WriteInt32(Name, STR_QueryCount, QueryCount);
            storage.WriteString(Name, STR_Description, Description, true);
            storage.WriteString(Name, STR_OptionsPage, OptionsPage, true);
            storage.WriteString(Name, STR_Scope, FeatureScope, true);
            storage.WriteBoolean(Name, STR_ShowInFeatureOptions, ShowInFeatureOptions);

        }
        /// <summary>
        /// Reads back what Save wrote, falling back to Never, 0, empty strings and true for missing
        /// keys. Name is not read; it selects the section.
        /// </summary>
        public void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            State = storage.ReadEnum<FeatureState>(Name, STR_State, FeatureState.Never);
            // Assigned to the field because QueryCount has no setter.
            _QueryCount = storage.ReadInt32(Name, STR_QueryCount, 0);
            Description = storage.ReadString(Name, STR_Description, string.Empty, true);
            OptionsPage = storage.ReadString(Name, STR_OptionsPage, string.Empty, true);
            FeatureScope = storage.ReadString(Name, STR_Scope, string.Empty, true);
            ShowInFeatureOptions = storage.ReadBoolean(Name, STR_ShowInFeatureOptions, true);
        }
        public void IncrementQuery()
        {
            _QueryCount++;
        }
        #endregion
        #region Props
        public string Name { get { return _Name; } set { _Name = value; } }
        public string Description { get { return _Description; } set { _Description = value; } }
        [Browsable(false)]
        public FeatureState State { get { return _State; } set { _State = value; } }
        [Browsable(false)]
        public string OptionsPage { get { return _OptionsPage; } set { _OptionsPage = value; } }
        /// <summary>
        /// Shown in a property grid as Execution Count and read-only there; it changes only through
        /// IncrementQuery, the constructors or Load.
        /// </summary>
        [DisplayName("Execution Count")]
        public int QueryCount { get { return _QueryCount; } }
        [DisplayName("Feature Group")]
        public string FeatureScope { get { return _FeatureScope; } set { _FeatureScope = value; } }
        [Browsable(false)]
        public bool ShowInFeatureOptions { get { return _ShowInFeatureOptions; } set { _ShowInFeatureOptions = value; } }   
        #endregion
    }
    /// <summary>
    /// Dictionary from feature name to that feature's settings, with its own storage layout on top.
    /// </summary>
    public class FeatureSettingsTable : Dictionary<string, FeatureSettings>
    {
        #region Vars
        const string STR_General = "General";
        const string STR_Features = "Features";
        const string STR_F = "F";
        const string STR_Count = "Count";
        #endregion

        /// <summary>
        /// Updates the state of an existing entry, or adds a new FeatureSettings with default
        /// values and then sets its state, so the name is present after the call.
        /// </summary>
        public void ChangeState(string name, FeatureState state)
        {
            FeatureSettings fs = null;
            if (ContainsKey(name))
                fs = this[name];
            if (fs == null)
            {
                fs = new FeatureSettings(name);
                this.Add(name, fs);
            }
            fs.State = state; 
        }

        #region Methods
        /// <summary>
        /// Writes Count in section General, then keys F0 to F(n-1) in section Features, each
        /// holding one name in the order of Keys, then each feature's own section. For example,
        /// entries A and B give General/Count=2, Features/F0=A and Features/F1=B, plus sections A
        /// and B. The using block disposes the storage afterwards, so the caller must not reuse it.
        /// </summary>
        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            Log.SendStackTrace(string.Format("Feature UI settings saved. Count ({0})", Count));

            // Names are copied to an array first so each one gets a fixed index i for its F key.
            string[] features = new string[Count];
            this.Keys.CopyTo(features, 0);
            using (storage)
            {
                storage.WriteInt32(STR_General, STR_Count, this.Count);
                for (int i = 0; i < features.Length; i++)
                {
                    string featureName = features[i];
                    string sKey = string.Format("{0}{1}", STR_F, i);
                    storage.WriteString(STR_Features, sKey, featureName);
                    FeatureSettings fs = this[featureName];
                    fs.Save(storage);
                }
            }

            
        }
        public void Load(DecoupledStorage storage)
        {
            // Cleared before the null check, so a null storage leaves the table empty.
            this.Clear();
            if (storage == null)
                return;
            using (storage)
            {
                int count;
                count = storage.ReadInt32(STR_General, STR_Count, 0);
                for (int i = 0; i < count; i++)
                {
                    string key = string.Format("{0}{1}", STR_F, i);
                    string featureName = storage.ReadString(STR_Features, key, string.Empty);
                    // Index slots with no name are skipped while i still advances, so later names
                    // keep their own slots. A name listed twice makes Dictionary.Add throw.
                    if (!string.IsNullOrEmpty(featureName))
                    {
                        FeatureSettings fs = new FeatureSettings(featureName);
                        fs.Load(storage);
                        this.Add(featureName, fs);
                    }
                }
            }
            Log.SendStackTrace(string.Format("Feature UI settings loaded. Count ({0})", Count));
        }
        /// <summary>
        /// A name absent from the table, or mapped to null, reads as Disabled rather than the Never
        /// that new entries start with.
        /// </summary>
        public FeatureState GetFeatureState(string name)
        {
            if (!ContainsKey(name))
                return FeatureState.Disabled;
            FeatureSettings fs = this[name];
            return fs != null ? fs.State : FeatureState.Disabled;
        }
        #endregion 
    }
}
