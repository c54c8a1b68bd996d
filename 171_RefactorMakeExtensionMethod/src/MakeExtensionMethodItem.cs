/*
 * Models choices for turning a method parameter into the receiver of an extension method. Each
 * item pairs a parameter with an existing type, or with no type, in which case a new, uniquely
 * named Extensions class is proposed. Items are gathered in a collection that can be sorted for
 * display and searched by target and type or by a concatenated submenu key. A separate helper
 * caches, for each source file, a list of namespace names and an insertion point, and fills both
 * through FillNamespaces the first time they are requested.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_MakeExtensionMethod {
    public class MakeExtensionMethodItem {
        public Param Parameter;
        public TypeDeclaration TargetType;
        public int Index;
        /// <summary>
        /// Cached result of GetUniqueName; it stays null until TargetName is first read on an item
        /// with no TargetType.
        /// </summary>
        private string _NewTargetName = null;
        const string STR_ExtensionsClass = "Extensions";
        public MakeExtensionMethodItem(Param parameter, int index, TypeDeclaration targetType) {
            Parameter = parameter;
            TargetType = targetType;
            Index = index;
        }
        /// <summary>
        /// Computes the new class name once and reuses it afterwards, so later reads return the
        /// same name even if the scope gains an Extensions type. An empty result would be
        /// recomputed on the next call. The scope is the parameter's namespace, or its file when
        /// the parameter sits outside any namespace.
        /// </summary>
        string GetUniqueName() {
            if(!string.IsNullOrEmpty(_NewTargetName))
                return _NewTargetName;

            Namespace ns = Parameter.GetParentNamespace();
            if(ns != null) {
                _NewTargetName = NameCollision.GetUniqueNameInsideScope(ns, STR_ExtensionsClass);
            }
            else {
                _NewTargetName = NameCollision.GetUniqueNameInsideScope(Parameter.FileNode, STR_ExtensionsClass);
            }

            return _NewTargetName;
        }
        public string Name {
            get {
                if(Parameter == null)
                    return string.Empty;
                return Parameter.Name;
            }
        }
        public string TypeName {
            get {
                if(Parameter == null)
                    return string.Empty;
                return Parameter.MemberType;
            }
        }
        public string TargetName {
            get {
                if(TargetType == null)
                    return GetUniqueName();
                return TargetType.Name;
            }
        }
        public string TargetFullName {
            get {
                if(TargetType == null)
                    return string.Empty;
                return TargetType.FullName;
            }
        }
        /// <summary>
        /// Key built by plain concatenation: target NS.Foo, type int and parameter x give
        /// NS.Foointx. For a new target the full name is empty, so the key is just intx.
        /// </summary>
        public string SubmenuIndex {
            get {
                return TargetFullName + TypeName + Name;
            }
        }
        public bool IsNewTarget {
            get {
                return TargetType == null;
            }
        }
    }
    public class MakeExtensionMethodItems : CollectionBase {
        public int Add(MakeExtensionMethodItem item) {
            return this.List.Add(item);
        }
        public void Sort() {
            InnerList.Sort(new MakeExtensionMethodItemSorter());
        }
        /// <summary>
        /// An item counts as present when one already in the list has the same Parameter and
        /// TargetType by ==. Index is ignored, so a parameter paired with the same target is
        /// counted only once.
        /// </summary>
        public bool Contains(MakeExtensionMethodItem item) {
            foreach(MakeExtensionMethodItem it in this) {
                if(it.Parameter == item.Parameter && it.TargetType == item.TargetType)
                    return true;
            }
            return false;
        }
        public MakeExtensionMethodItem this[int index] {
            get {
                return (MakeExtensionMethodItem)List[index];
            }
        }
        /// <summary>
        /// The second argument is compared with TypeName, not Name. The first item in list order
        /// wins, and null means no match.
        /// </summary>
        public MakeExtensionMethodItem this[string targetFullName, string name] {
            get {
                foreach(MakeExtensionMethodItem it in this) {
                    if(it.TargetFullName == targetFullName && it.TypeName == name)
                        return it;
                }
                return null;
            }
        }
        /// <summary>
        /// Suffix match: a request for intx returns the first item whose key ends with it, such as
        /// NS.Foointx, even when an exact key comes later in the list.
        /// </summary>
        public MakeExtensionMethodItem this[string submenuIndex] {
            get {
                foreach(MakeExtensionMethodItem it in this) {
                    if(it.SubmenuIndex.EndsWith(submenuIndex))
                        return it;
                }
                return null;
            }
        }
    }
    /// <summary>
    /// Sorts null items first, then compares TargetName, TypeName and Name in turn. An item with a
    /// new target sorts under its generated class name.
    /// </summary>
    public class MakeExtensionMethodItemSorter : IComparer {
        public int Compare(object x, object y) {
            MakeExtensionMethodItem a = x as MakeExtensionMethodItem;
            MakeExtensionMethodItem b = y as MakeExtensionMethodItem;
            if(a == null) {
                if(b == null) return 0;
                return -1;
            }
            if(b == null) return 1;
            if(a.TargetName != b.TargetName)
                return string.Compare(a.TargetName, b.TargetName);
            if(a.TypeName != b.TypeName)
                return string.Compare(a.TypeName, b.TypeName);
            return string.Compare(a.Name, b.Name);
        }
    }
    public partial class UsedNamespaceHelper {
        private Hashtable _UsedNamespaces;
        private Hashtable _LastPositons;

        public UsedNamespaceHelper() {
            Clear();
        }
        public bool IsFileContainsNamespace(SourceFile file, string namespaceName) {
            if(file == null || string.IsNullOrEmpty(namespaceName))
                return false;
            // The list for a file is built on the first request and reused until Clear replaces
            // both tables.
            if(_UsedNamespaces[file] == null) FillNamespaces(file);
            ArrayList fileNamespaces = _UsedNamespaces[file] as ArrayList;
            if(fileNamespaces == null)
                return false;
            return fileNamespaces.Contains(namespaceName);
        }
        public SourcePoint GetNamespaceInsertionPoint(SourceFile file) {
            if(file == null) return SourcePoint.Empty;
            if(_LastPositons[file] == null) FillNamespaces(file);
            return (SourcePoint)_LastPositons[file];
        }
        /// <summary>
        /// Discards cached data for every file. The constructor calls this so that both tables
        /// exist before any lookup.
        /// </summary>
        public void Clear() {
            _LastPositons = new Hashtable();
            _UsedNamespaces = new Hashtable();
        }
        public string[] GetNamespaces(SourceFile file) {
            if(file == null) return null;
            if(_UsedNamespaces[file] == null)
                FillNamespaces(file);

            ArrayList files = _UsedNamespaces[file] as ArrayList;
            return (string[])files.ToArray(typeof(string));
        }
    }
}
