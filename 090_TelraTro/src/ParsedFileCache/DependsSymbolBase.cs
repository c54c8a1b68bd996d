/*
 * Defines the preprocessor dependency records a parsed file keeps: constants and macros with their
 * definitions, and names with a defined flag. It also defines a typed NodeList collection that
 * holds these records and is saved and restored by CacheSerializingHelper.
 */
namespace TelraTro.ParsedFileCache {
    using DevExpress.SolriNex.StructuralParser;

    #region Depends classes
    /// <summary>
    /// Base of the dependency records; the constructors keep the name non-null, although the setter
    /// accepts null.
    /// </summary>
    public class DependsSymbolBase {
        private string _Name;
        protected DependsSymbolBase() {
            _Name = string.Empty;
        }
        public DependsSymbolBase(string name)
            : this() {
            if (name != null)
                _Name = name;
        }
        public string Name {
            get { return _Name; }
            set { _Name = value; }
        }
    }

    public class DependsConst : DependsSymbolBase {
        private string _Definition;
        /// <summary>
        /// A null definition is stored as an empty string.
        /// </summary>
        public DependsConst(string name, string definition)
            : base(name) {
            if (definition != null)
                _Definition = definition;
            else
                _Definition = string.Empty;
        }
        public string Definition {
            get { return _Definition; }
            set { _Definition = value; }
        }
    }

    public class DependsMacro : DependsSymbolBase {
        private string _Definition;
        /// <summary>
        /// The definition is stored as given, including null; saving writes null as empty, so it
        /// reloads as an empty string.
        /// </summary>
        public DependsMacro(string name, string definition)
            : base(name) {
            _Definition = definition;
        }
        public string Definition {
            get { return _Definition; }
            set { _Definition = value; }
        }
    }

    public class DependsDefined : DependsSymbolBase {
        private bool _Defined;
        /// <summary>
        /// Records a name together with whether it was defined; saved with tag 2.
        /// </summary>
        public DependsDefined(string name, bool defined)
            : base(name) {
            _Defined = defined;
        }
        public bool Defined {
            get { return _Defined; }
            set { _Defined = value; }
        }
    }
    #endregion

    /// <summary>
    /// Typed view over NodeList for dependency records; the typed helpers are protected, while the
    /// public indexer casts each element to DependsSymbolBase.
    /// </summary>
    public class DependsSymbolBaseCollection : NodeList {
        protected int Add(DependsSymbolBase element) {
            return base.Add(element);
        }
        protected void AddRange(DependsSymbolBaseCollection collection) {
            base.AddRange(collection);
        }
        protected int IndexOf(DependsSymbolBase element) {
            return base.IndexOf(element);
        }
        protected void Insert(int index, DependsSymbolBase element) {
            base.Insert(index, element);
        }
        protected void Remove(DependsSymbolBase element) {
            base.Remove(element);
        }
        /// <summary>
        /// Returns the stored element at the index IndexOf reports, or null when that index is
        /// negative; Contains is true only when Find returns an element.
        /// </summary>
        protected DependsSymbolBase Find(DependsSymbolBase element) {
            int index = IndexOf(element);
            if (index >= 0)
                return this[index];
            return null;
        }
        protected bool Contains(DependsSymbolBase element) {
            return (Find(element) != null);
        }
        /// <summary>
        /// Lets NodeList create new instances of this same collection type.
        /// </summary>
        protected override NodeList CreateInstance() {
            return new DependsSymbolBaseCollection();
        }
        /// <summary>
        /// Reading an element that is not a DependsSymbolBase throws InvalidCastException.
        /// </summary>
        public new DependsSymbolBase this[int index] {
            get { return (DependsSymbolBase)base[index]; }
            set { base[index] = value; }
        }
    }
}
