/*
 * Answers context queries for the host by checking a list of remembered answers, then asking
 * FrmContextUnavailable for anything not yet remembered. Resolve looks up DefaultValues first. On
 * a miss it marks the context as being resolved, asks the form, and, when the form reports passed
 * dependency checks, appends the answer and writes the whole list to
 * OptUnavailableContext.Storage. The list is loaded from that storage at plug-in start-up and
 * again whenever that options page changes.
 */
namespace DX_ContextResolver {
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
    public class ContextResolverPlugIn :StandardPlugIn,IContextResolver {

        public ContextResolverPlugIn() {
            // Hooks OptionsChanged so that edits made on the options page reload the stored
            // defaults.
            InitializeComponent();
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();

            // Defaults are loaded before the resolver is registered, so the first query it
            // receives can already use saved answers.
            LoadDefaultContexts();
            SolriNex.Context.RegisterContextResolver(this);
        }

        private void InitializeComponent() {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.ContextResolverPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        private void AddResolvingContext(string context) {
            if (string.IsNullOrEmpty(context)) return;
            // The set is created lazily on first use. Each key maps to itself, so only key
            // membership matters.
            if (_ResolvingContexts == null) _ResolvingContexts = new Dictionary<string, string>();
            if (_ResolvingContexts.ContainsKey(context)) return;
            _ResolvingContexts.Add(context, context);
        }

        private void RemoveResolvingContext(string context) {
            if (IsResolving(context)) {
                _ResolvingContexts.Remove(context);
            }
        }

        private bool IsResolving(string context) {
            if (string.IsNullOrEmpty(context)) return false;
            if (_ResolvingContexts == null) return false;
            return _ResolvingContexts.ContainsKey(context);
        }
        public  ContextResult Resolve(string context, string parameters) {
            DefaultValue defaultValue = DefaultValues.Find(context, parameters);
            if (defaultValue != null) {
                return defaultValue.ContextResult;
            }
            // A re-entrant query for a context already being resolved returns Available instead of
            // asking again, which would otherwise recurse. The check uses the context name only,
            // so any parameters are treated as the same query.
            if (IsResolving(context)) return ContextResult.Available;

            AddResolvingContext(context);

            // Answers are remembered and saved only when the form sets this flag. Other answers
            // are returned for this call alone.
            bool haveDependencyChecksPassed = false;
            ContextResult result;
            try {
                result = FrmContextUnavailable.GetContext(context, parameters, out haveDependencyChecksPassed);
                if (haveDependencyChecksPassed) {
                    DefaultValues.Add(new DefaultValue(context, parameters, result));
                    SaveDefaultContexts();
                }
            } finally {
                // Runs in finally so that an exception from the form does not leave the context
                // marked as in progress, which would make every later query for it return
                // Available.
                RemoveResolvingContext(context);
            }
            return result;
        }

        Dictionary<string, string> _ResolvingContexts;

        #region Data Storage

        private DefaultValueCollection _DefaultValues;
        public DefaultValueCollection DefaultValues {
            get {
                if (_DefaultValues == null) _DefaultValues = new DefaultValueCollection();
                return _DefaultValues;
            }
        }

        private void LoadDefaultContexts() {
            // Clearing first means a reload replaces the list and does not append to it.
            DefaultValues.Clear();
            DecoupledStorage storage = OptUnavailableContext.Storage;
            using (storage) {
                // A missing Count reads as 0, so an empty store gives an empty list. Entries are
                // stored under keys suffixed with their index, for example Name0, Params0, Value0,
                // IgnoreParams0.
                int count = storage.ReadInt32("General", "Count", 0);
                for (int i = 0; i < count; i++) {
                    string name = storage.ReadString("Defaults", "Name" + i.ToString(), "");
                    string parameters = storage.ReadString("Defaults", "Params" + i.ToString(), "");
                    ContextResult contextResult = (ContextResult)storage.ReadEnum("Defaults", "Value" + i.ToString(), typeof(ContextResult), ContextResult.Unavailable);
                    DefaultValue defaultValue = new DefaultValue(name, parameters, contextResult);
                    defaultValue.IgnoreParameters = storage.ReadBoolean("Defaults", "IgnoreParams" + i.ToString(), false);
                    DefaultValues.Add(defaultValue);
                }
            }
        }

        private void SaveDefaultContexts() {
            DecoupledStorage storage = OptUnavailableContext.Storage;
            // using disposes the storage after the block, so each save works on its own storage
            // object.
            using (storage) {
                int count = DefaultValues.Count;
                storage.WriteInt32("General", "Count", count);
                // Entries are written at index 0 to Count-1, in list order. This is the same
                // layout that LoadDefaultContexts reads back.
                for (int i = 0; i < count; i++) {
                    DefaultValue defaultValue = DefaultValues[i];
                    storage.WriteString("Defaults", "Name" + i.ToString(), defaultValue.Name);
                    storage.WriteString("Defaults", "Params" + i.ToString(), defaultValue.Parameters);
                    storage.WriteEnum("Defaults", "Value" + i.ToString(), defaultValue.ContextResult);
                    storage.WriteBoolean("Defaults", "IgnoreParams" + i.ToString(), defaultValue.IgnoreParameters);
                }
            }
        }

        private void ContextResolverPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            if (ea.OptionsPages.Contains(typeof(OptUnavailableContext))) {
                LoadDefaultContexts();
            }
        }
        #endregion
    }
    public class DefaultValue {
        private string _Name;
        private string _Parameters;
        private ContextResult _ContextResult;
        private bool _IgnoreParameters;

        public DefaultValue(string name, string parameters, ContextResult contextResult) {
            _Name = name;
            _Parameters = parameters;
            _ContextResult = contextResult;
        }


        public void SetContextResult(ContextResult contextResult) {
            _ContextResult = contextResult;
        }

        /// <summary>
        /// Names must match exactly. With IgnoreParameters set, an entry named "X" with parameters
        /// "a" also matches ("X", "b").
        /// </summary>
        public bool Matches(string name, string parameters) {
            if (name != _Name) return false;
            if (_IgnoreParameters) return true;
            return parameters == _Parameters;
        }
        public override string ToString() {
            string paramsName;
            // Wildcard entries show as "X(...)", and others show their stored parameters, for
            // example "X(a)".
            if (_IgnoreParameters) paramsName = "..."; else paramsName = _Parameters;
            return string.Format("{0}({1})", _Name, paramsName);
        }
        #region Properties

        public string Name { get { return _Name; } }
        public string Parameters { get { return _Parameters; } }
        public ContextResult ContextResult { get { return _ContextResult; } }
        public bool IgnoreParameters {
            get { return _IgnoreParameters; }
            set { _IgnoreParameters = value; }
        }
        #endregion
    }
    public class DefaultValueCollection : CollectionBase {
        public int Add(DefaultValue defaultValue) {
            return List.Add(defaultValue);
        }
        public int IndexOf(DefaultValue defaultValue) {
            // Compares references, because DefaultValue does not override equality. An equal but
            // separate instance returns -1.
            for (int i = 0; i < this.List.Count; i++) {
                if (this[i] == defaultValue)
                    return i;
            }
            return -1;
        }
        public void Insert(int index, DefaultValue defaultValue) {
            List.Insert(index, defaultValue);
        }
        public void Remove(DefaultValue defaultValue) {
            List.Remove(defaultValue);
        }
        /// <summary>
        /// Returns the first match in list order. Resolve appends new answers, so older entries,
        /// including wildcard ones, take precedence. Returns null when nothing matches.
        /// </summary>
        public DefaultValue Find(string context, string parameters) {
            foreach (DefaultValue defaultValue in this) {
                if (defaultValue.Matches(context, parameters)) return defaultValue;
            }
            return null;
        }
        public DefaultValue this[int index] {
            get {
                return (DefaultValue)(this.List[index]);
            }
            set {
                this.List[index] = value;
            }
        }
    }
}
