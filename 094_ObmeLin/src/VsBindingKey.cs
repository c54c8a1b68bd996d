/*
 * Splits a single chord such as "Ctrl+Shift+K" into Alt/Ctrl/Shift flags and a bare key name.
 * Conflicts compares the chord with a ShortcutBase through SolriNex.Key.GetName.
 * VsBindingKeyTranslator maps Visual Studio key names such as "Left Arrow" or "PgUp" to the forms
 * used in that comparison and in ToString.
 */
namespace ObmeLin
{
    using System;
    using System.Text;
    using DevExpress.SolriNex.Core;
    using System.Windows.Forms;
    
    internal class VsBindingKey
    {
        private const string STR_KeySeparator = ",";
        private const string STR_Alt = "alt";
        private const string STR_Ctrl = "ctrl";
        private const string STR_Shift = "shift";
        private const string STR_ModifierSeparator = "+";

        private bool _Alt;
        private bool _Ctrl;
        private bool _Shift;
        private string _Key;

        public VsBindingKey(string keyString)
        {
            Initialize(keyString);
        }

        private void Initialize(string keyString)
        {
            // An empty char array makes TrimStart remove leading white space, which strips the
            // space left after the comma in a two-chord binding.
            keyString = keyString.TrimStart(new char[] { });

            // Modifiers are searched in the lowercase copy so "CTRL+" and "ctrl+" both match. The
            // same span is cut from both strings so that _Key keeps its original casing.
            string lowerKeyString = keyString.ToLower();
            // Example: "Ctrl+Alt+Del" loses "Alt+" to become "Ctrl+Del", then loses "Ctrl+" to
            // become "Del"; Shift is false and the key is "Del".
            _Alt = HasModifier(STR_Alt + STR_ModifierSeparator, ref keyString, ref lowerKeyString);
            _Ctrl = HasModifier(STR_Ctrl + STR_ModifierSeparator, ref keyString, ref lowerKeyString);
            _Shift = HasModifier(STR_Shift + STR_ModifierSeparator, ref keyString, ref lowerKeyString);
            _Key = keyString;
        }

        private bool HasModifier(string modifier, ref string keyString, ref string lowerKeyString)
        {
            bool result = false;

            // Only the first occurrence is removed, and the modifier may sit anywhere in the
            // string.
            int modifierIndex = lowerKeyString.IndexOf(modifier);
            result = (modifierIndex >= 0);
            if (result)
            {
                keyString = keyString.Remove(modifierIndex, modifier.Length);
                lowerKeyString = lowerKeyString.Remove(modifierIndex, modifier.Length);
            }

            return result;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The modifiers are always written in the order Ctrl, Alt, Shift, whatever order they
            // had in the source string.
            if (Ctrl)
                sb.Append("Ctrl" + STR_ModifierSeparator);
            if (Alt)
                sb.Append("Alt" + STR_ModifierSeparator);
            if (Shift)
                sb.Append("Shift" + STR_ModifierSeparator);
            sb.Append(VsBindingKeyTranslator.Translate(Key));

            return sb.ToString();
        }

        public override bool Equals(object obj)
        {
            VsBindingKey itemToCompare = obj as VsBindingKey;
            if (itemToCompare == null)
                return base.Equals(obj);

            // The key names are compared as parsed, case-sensitively and untranslated.
            return this.Alt == itemToCompare.Alt &&
                this.Ctrl == itemToCompare.Ctrl &&
                this.Shift == itemToCompare.Shift &&
                this.Key == itemToCompare.Key;
        }

        public bool Conflicts(ShortcutBase key)
        {
            // A null shortcut, or one with neither a key code nor a key state, never conflicts.
            if (key == null || ((Keys)key.KeyCode == Keys.None && (Keys)key.KeyState == Keys.None))
                return false;

            string keyName = SolriNex.Key.GetName(key.KeyState, key.KeyCode, false, false, false);

            // The modifiers must match exactly. The names are compared ignoring case after
            // translation, so a parsed "Left Arrow" is matched against "Left".
            return key.Ctrl == Ctrl &&
                key.Alt == Alt &&
                key.Shift == Shift &&
                string.Compare(keyName, VsBindingKeyTranslator.Translate(Key), true) == 0;
        }

        public bool Alt
        {
            get { return _Alt; }
        }

        public bool Ctrl
        {
            get { return _Ctrl; }
        }

        public bool Shift
        {
            get { return _Shift; }
        }

        public string Key
        {
            get { return _Key; }
        }
    }

    internal class VsBindingKeyTranslator
    {
        /// <summary>
        /// Built once in the static constructor and only read afterwards, by Translate.
        /// </summary>
        private static System.Collections.Hashtable _KeyMap;

        static VsBindingKeyTranslator()
        {
            _KeyMap = DevExpress.SolriNex.StructuralParser.HashtableUtils.CreateHashtable(false);
            _KeyMap.Add("Left Arrow", "Left");
            _KeyMap.Add("Right Arrow", "Right");
            _KeyMap.Add("Up Arrow", "Up");
            _KeyMap.Add("Down Arrow", "Down");
            _KeyMap.Add("PgUp", "Page Up");
            _KeyMap.Add("PgDn", "Page Down");
        }

        private VsBindingKeyTranslator()
        {
        }

        public static string Translate(string vsKey)
        {
            // A null name becomes the empty string, and a name that is not in the map is returned
            // unchanged.
            if (vsKey == null)
                return string.Empty;

            if (_KeyMap.ContainsKey(vsKey))
                return (string)_KeyMap[vsKey];

            return vsKey;
        }
    }
}
