/*
 * Records, for each define name, which file paths use it, with names as DictionaryBase keys and a
 * List<string> of paths as each value. A path is stored once per name, and a name is dropped as
 * soon as its last path is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
    public class DefinesNames: DictionaryBase {
        public DefinesNames() {
        }

        public void AddDefineNames(List<string> names, string filePath) {
            if (names == null || names.Count == 0 || filePath == null) return;

            foreach (string name in names)
                AddDefineName(name, filePath);
        }

        /// <summary>
        /// Null or empty input is ignored. The first path for a name creates its list, and a path
        /// already in the list returns before being added again.
        /// </summary>
        public void AddDefineName(string name, string filePath) {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(filePath)) return;

            List<string> fileNames = null;
            if (Dictionary.Contains(name)) {
                fileNames = Dictionary[name] as List<string>;
                if (fileNames.Contains(filePath)) return;
            }
            else {
                fileNames = new List<string>();
                Dictionary.Add(name, fileNames);
            }

            fileNames.Add(filePath);
        }

        public void Remove(string name) {
            if (string.IsNullOrEmpty(name)) return;

            Dictionary.Remove(name);
        }

        public void Remove(List<string> names, string filePath) {
            if (names == null || names.Count == 0) return;

            foreach (string name in names)
                Remove(name, filePath);
        }

        /// <summary>
        /// When this empties the list, the name is removed too, so a stored list is never empty.
        /// </summary>
        public void Remove(string name, string filePath) {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(filePath)) return;

            if (!Dictionary.Contains(name)) return;
            List<string> fileNames = Dictionary[name] as List<string>;
            fileNames.Remove(filePath);

            if (fileNames.Count == 0)
                Dictionary.Remove(name);
        }

        /// <summary>
        /// Returns the stored list itself, or null for an unknown name, since the backing Hashtable
        /// yields null for a missing key.
        /// </summary>
        public List<string> this[string defineName] {
            get {
                return (List<string>)Dictionary[defineName];
            }
        }
    }
}
