/*
 * Parses one Visual Studio binding string, such as "Text Editor::Ctrl+K, Ctrl+C", into an optional
 * scope and up to two keystroke chords stored as VsBindingKey. HasConflicts compares those chords
 * with a pair of ShortcutBase keys. Equals matches bindings by command and keys. IsAvailable asks
 * the running DTE whether the bound command can be run now.
 */
namespace ObmeLin
{
    using System;
    using DevExpress.SolriNex.Core;

    internal class VsBinding
    {
        private const string STR_ScopeSeparator = "::";
        private const string STR_KeySeparator = ",";

        private string _Binding;
        private string _CommandName;
        private string _ScopeName;
        private VsBindingKey _FirstKey;
        private VsBindingKey _SecondKey;

        public VsBinding(string binding, string commandName)
        {
            _Binding = binding;
            _CommandName = commandName;
            Initialize();
        }

        private void Initialize()
        {
            // With a null or empty binding, the scope and both keys stay null.
            if (string.IsNullOrEmpty(_Binding))
                return;

            string bind = _Binding;
            int scopeIndex = bind.IndexOf(STR_ScopeSeparator);
            // The test is > 0, not >= 0, so a string that starts with "::" gets no scope and is
            // parsed whole as keys.
            if (scopeIndex > 0)
            {
                _ScopeName = bind.Substring(0, scopeIndex);
                bind = bind.Remove(0, scopeIndex + STR_ScopeSeparator.Length);
            }

            string firstKeyString = "";
            string secondKeyString = "";

            // For "Ctrl+K, Ctrl+C" the first chord is "Ctrl+K" and the second is " Ctrl+C";
            // VsBindingKey trims that leading space.
            int keysSepIndex = bind.IndexOf(STR_KeySeparator);
            if (keysSepIndex > 0)
            {
                firstKeyString = bind.Substring(0, keysSepIndex);
                secondKeyString = bind.Substring(keysSepIndex + STR_KeySeparator.Length);
            }
            else
            {
                firstKeyString = bind;
            }

            if (!string.IsNullOrEmpty(firstKeyString))
                _FirstKey = new VsBindingKey(firstKeyString);
            if (!string.IsNullOrEmpty(secondKeyString))
                _SecondKey = new VsBindingKey(secondKeyString);
        }

        /// <summary>
        /// A single-chord binding is judged on firstKey alone and ignores secondKey. A two-chord
        /// binding conflicts only when both chords match, in order.
        /// </summary>
        public bool HasConflicts(ShortcutBase firstKey, ShortcutBase secondKey)
        {
            if (SecondKey == null)
                return FirstKey.Conflicts(firstKey);
            return FirstKey.Conflicts(firstKey) && SecondKey.Conflicts(secondKey);
        }

        public override bool Equals(object obj)
        {
            VsBinding itemToCompare = obj as VsBinding;
            if (itemToCompare == null)
                return base.Equals(obj);

            if (this.CommandName != itemToCompare.CommandName)
                return false;
            // Keys are compared only when both sides have them. A null key on either side does not
            // make the bindings unequal, so "Ctrl+K" and "Ctrl+K, Ctrl+C" on the same command
            // count as equal.
            if (this.FirstKey != null && itemToCompare.FirstKey != null)
                if (!this.FirstKey.Equals(itemToCompare.FirstKey))
                    return false;
            if (this.SecondKey != null && itemToCompare.SecondKey != null)
                if (!this.SecondKey.Equals(itemToCompare.SecondKey))
                    return false;

            return true;
        }

        public override string ToString()
        {
            return CommandName;
        }

        public string Binding
        {
            get { return _Binding; }
        }

        public string CommandName
        {
            get { return _CommandName; }
        }

        public string ScopeName
        {
            get { return _ScopeName; }
        }

        public VsBindingKey FirstKey
        {
            get { return _FirstKey; }
        }

        public VsBindingKey SecondKey
        {
            get { return _SecondKey; }
        }

        public bool IsAvailable
        {
            get
            {
                try
                {
                    var vsDTE = SolriNex.ApplicationObject;
                    // The -1 ID argument goes with the command name to the DTE Commands lookup.
                    // Any exception from the lookup or the query is reported as not available.
                    var cmd = vsDTE.Commands.Item(CommandName, -1);
                    return cmd.IsAvailable;
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
