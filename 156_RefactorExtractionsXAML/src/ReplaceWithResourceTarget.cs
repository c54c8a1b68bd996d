/*
 * Holds a resource key and the file it belongs to, and renders the key as a StaticResource markup
 * extension in plain or linked form. The pair also round-trips through a single '?'-joined string
 * used as a submenu index.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_ExtractionsXAML {
    internal class ReplaceWithResourceTarget {
        public ReplaceWithResourceTarget(string key, string file) {
            _Key = key;
            _File = file;
        }

        /// <summary>
        /// The key is inserted verbatim, with no escaping, between "{StaticResource " and the
        /// closing brace.
        /// </summary>
        string GetStaticLink(string key) {
            return "{StaticResource " + key + "}";
        }

        /// <summary>
        /// Returns null unless the string splits into exactly two parts, so a key or path that
        /// contains '?' cannot be parsed. For example, "ButtonTemplate?Main.xaml" gives Key
        /// "ButtonTemplate" and File "Main.xaml".
        /// </summary>
        public static ReplaceWithResourceTarget ParseFromIndex(string subMenuIndex) {
            if (String.IsNullOrEmpty(subMenuIndex))
                return null;
            string[] splits = subMenuIndex.Split('?');
            if (splits == null || splits.Length != 2)
                return null;
            return new ReplaceWithResourceTarget(splits[0], splits[1]);
        }

        /// <summary>
        /// Absolute file path
        /// </summary>
        public string File {
            get { return _File; }
            set { _File = value; }
        }

        /// <summary>
        /// File name
        /// </summary>
        public string ShortFile {
            get {
                if (String.IsNullOrEmpty(File))
                    return String.Empty;
                return System.IO.Path.GetFileName(File);
            }
        }

        /// <summary>
        /// Key value, as in x:Key="KeyValue"
        /// </summary>
        public string Key {
            get { return _Key; }
            set { _Key = value; }
        }

        /// <summary>
        /// KeyValue as in {StaticResource KeyValue}
        /// </summary>
        public string StaticKey {
            get { return GetStaticLink(Key); }
        }

        /// <summary>
        /// Linked KeyValue as in {StaticResource KeyValue}
        /// </summary>
        public string StaticLinkedKey {
            // Wraps the linked form, so the link markup ends up inside the braces rather than
            // around them.
            get { return GetStaticLink(LinkedKey); }
        }

        /// <summary>
        /// KeyValue with link text command markup
        /// </summary>
        public string LinkedKey {
            get { return TextCommands.MultiLink(Key); }
        }

        /// <summary>
        /// Inverse of ParseFromIndex; the round trip holds only when neither part contains '?'.
        /// </summary>
        public string SubMenuIndex {
            get { return Key + "?" + File; }
        }

        private string _Key;
        private string _File;
    }
} // Refactor_ExtractionsXAML
