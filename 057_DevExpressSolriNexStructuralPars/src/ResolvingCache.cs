/*
 * Caches parser resolution results in eight Hashtables, keyed by element or, for metadata, by full
 * name. Each table is guarded by locking its own SyncRoot, so callers only wait on each other
 * within one table. Most regions repeat an Add/Get/Contains triple: Add overwrites, Get returns
 * null on a miss, and Contains tells a stored null from a missing key. Module members hold a
 * nested name-keyed storage for each element. Sibling helpers are created lazily and shared per
 * parent member.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System;
    using System.Collections;
    internal class ResolvingCache : IResolvingCache
    {
        /// <summary>
        /// Every table is created up front, so each method can lock its SyncRoot without a null
        /// check.
        /// </summary>
        public ResolvingCache()
        {
            this._ElementType = new Hashtable();
            this._SourceType = new Hashtable();
            this._Modules = new Hashtable();
            this._ModuleMembers = new Hashtable();
            this._MethodGroups = new Hashtable();
            this._MetaData = new Hashtable();
            this._TypeRef = new Hashtable();
            this._SiblingHelpers = new Hashtable();
        }

        #region ElementType
        /// <summary>
        /// A null element is ignored because Hashtable rejects null keys. A null type is stored,
        /// which ContainsElementType then reports as present.
        /// </summary>
        public void AddElementType(IElement element, IElement type)
        {
            if (element == null)
                return;
            Hashtable table = _ElementType;
            lock (table.SyncRoot)
            {
                // Add throws on a duplicate key, so an existing entry is replaced through the
                // indexer instead, and the last call wins.
                if (table.Contains(element))
                    table[element] = type;
                else
                    table.Add(element, type);
            }
        }
        /// <summary>
        /// Null means one of three things: the element is unknown, null was stored for it, or the
        /// stored value is not an IElement. ContainsElementType separates the first case from the
        /// other two.
        /// </summary>
        public IElement GetElementType(IElement element)
        {
            if (element == null)
                return null;
            lock (_ElementType.SyncRoot)
                return _ElementType[element] as IElement;
        }
        public bool ContainsElementType(IElement element)
        {
            if (element == null)
                return false;
            lock (_ElementType.SyncRoot)
                return (_ElementType == null ? false : _ElementType.Contains(element));
        }
        #endregion
        #region Resolved Element
        /// <summary>
        /// These methods use _SourceType, a table separate from the element-type table, under the
        /// same overwrite and null rules.
        /// </summary>
        public void AddResolvedElement(IElement element, IElement type)
        {
            if (element == null)
                return;
            Hashtable table = _SourceType;
            lock (table.SyncRoot)
            {
                if (table.Contains(element))
                    table[element] = type;
                else
                    table.Add(element, type);
            }
        }
        public IElement GetResolvedElement(IElement element)
        {
            if (element == null)
                return null;
            lock (_SourceType.SyncRoot)
                return _SourceType[element] as IElement;
        }
        public bool ContainsResolvedElement(IElement element)
        {
            if (element == null)
                return false;
            lock (_SourceType.SyncRoot)
                return (_SourceType == null ? false : _SourceType.Contains(element));
        }
        #endregion
        #region Modules
        /// <summary>
        /// The collection object itself is stored, so later changes to it show up in
        /// GetElementModules.
        /// </summary>
        public void AddElementModules(IElement element, IElementCollection modules)
        {
            if (element == null)
                return;
            Hashtable table = _Modules;
            lock (table.SyncRoot)
            {
                if (table.Contains(element))
                    table[element] = modules;
                else
                    table.Add(element, modules);
            }
        }
        public IElementCollection GetElementModules(IElement element)
        {
            if (element == null)
                return null;
            lock (_Modules.SyncRoot)
                return _Modules[element] as IElementCollection;
        }
        public bool ContainsElementModules(IElement element)
        {
            if (element == null)
                return false;
            if (_Modules == null)
                return false;
            lock (_Modules.SyncRoot)
                return _Modules.Contains(element);
        }
        #endregion
        #region Module members
        /// <summary>
        /// Unlike the other Add methods, the first collection stored under a name stays; later
        /// calls with a name that already matches return without replacing it.
        /// </summary>
        public void AddModuleMembers(IElement element, string name, IElementCollection elements)
        {
            Hashtable table = _ModuleMembers;
            lock (table.SyncRoot)
            {
                HybridObjectStorage hybrid = table[element] as HybridObjectStorage;
                if (hybrid == null)
                {
                    hybrid = new HybridObjectStorage();
                    table.Add(element, hybrid);
                }
                // The check passes true, the same flag GetModuleMembers passes when caseSensitive
                // is false. So "Foo" blocks a later "foo" for the same element.
                if (hybrid.Contains(name, true))
                    return;
                hybrid.Add(name, elements);
            }
        }
        /// <summary>
        /// The caseSensitive flag is inverted before it reaches the storage. Null comes back when
        /// the element has no storage or the name has no entry.
        /// </summary>
        public IElementCollection GetModuleMembers(IElement element, string name, bool caseSensitive)
        {
            lock (_ModuleMembers.SyncRoot)
            {
                HybridObjectStorage hybrid = _ModuleMembers[element] as HybridObjectStorage;
                if (hybrid == null)
                    return null;
                return hybrid.Get(name, !caseSensitive) as IElementCollection;
            }
        }
        public bool ContainsModuleMembers(IElement element, string name, bool caseSensitive)
        {
            lock (_ModuleMembers.SyncRoot)
            {
                HybridObjectStorage hybrid = _ModuleMembers[element] as HybridObjectStorage;
                if (hybrid == null)
                    return false;
                return hybrid.Contains(name, !caseSensitive);
            }
        }
        #endregion
        #region Method Group
        /// <summary>
        /// Method-group results live in their own table under the same overwrite and null rules as
        /// element types.
        /// </summary>
        public void AddResolvedMethodGroup(IElement element, IElement type)
        {
            if (element == null)
                return;
            Hashtable table = _MethodGroups;
            lock (table.SyncRoot)
            {
                if (table.Contains(element))
                    table[element] = type;
                else
                    table.Add(element, type);
            }
        }
        public IElement GetResolvedMethodGroup(IElement element)
        {
            if (element == null)
                return null;
            lock (_MethodGroups.SyncRoot)
                return _MethodGroups[element] as IElement;
        }
        public bool ContainsResolvedMethodGroup(IElement element)
        {
            if (element == null)
                return false;
            lock (_MethodGroups.SyncRoot)
                return (_MethodGroups == null ? false : _MethodGroups.Contains(element));
        }
        #endregion
        #region MetaData
        /// <summary>
        /// Keys are full-name strings compared with the default Hashtable equality, so
        /// "System.String" and "system.string" are separate entries. A null or empty name is
        /// ignored.
        /// </summary>
        public void AddMetaDataElement(string fullName, IElement element)
        {
            if (string.IsNullOrEmpty(fullName))
                return;
            Hashtable table = _MetaData;
            lock (table.SyncRoot)
            {
                if (table.Contains(fullName))
                    table[fullName] = element;
                else
                    table.Add(fullName, element);
            }
        }
        public IElement GetMetaDataElement(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return null;
            lock (_MetaData.SyncRoot)
                return _MetaData[fullName] as IElement;
        }
        public bool ContainsMetaDataElement(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return false;
            lock (_MetaData.SyncRoot)
                return _MetaData.Contains(fullName);
        }
        #endregion
        #region TypeRef
        /// <summary>
        /// Maps a type element to a type reference expression, replacing any earlier reference for
        /// that type.
        /// </summary>
        public void AddTypeRef(IElement type, ITypeReferenceExpression reference)
        {
            if (type == null)
                return;
            Hashtable table = _TypeRef;
            lock (table.SyncRoot)
            {
                if (table.Contains(type))
                    table[type] = reference;
                else
                    table.Add(type, reference);
            }
        }
        public ITypeReferenceExpression GetTypeRef(IElement type)
        {
            if (type == null)
                return null;
            lock (_TypeRef.SyncRoot)
                return _TypeRef[type] as ITypeReferenceExpression;
        }
        public bool ContainsTypeRef(IElement type)
        {
            if (type == null)
                return false;
            lock (_TypeRef.SyncRoot)
                return _TypeRef.ContainsKey(type);
        }
        #endregion
        #region SiblingHelper
        /// <summary>
        /// Helpers are stored under the parent member, not under each element. For example, A and B
        /// inside member M: the first call for A finds nothing, gets M, and creates and stores a
        /// helper under M; the call for B finds M's entry and returns the same helper.
        /// </summary>
        public SiblingHelper GetSiblingHelper(IElement element)
        {
            if (element == null)
                return null;
            Hashtable table = _SiblingHelpers;
            // The whole lookup-or-create runs under one lock, so two threads cannot create two
            // helpers for the same parent.
            lock (table.SyncRoot)
            {
                if (table.Contains(element))
                    return table[element] as SiblingHelper;
                IElement parentMember = SiblingHelper.GetParentMember(element);
                // An element with no parent member becomes its own key.
                if (parentMember == null)
                    parentMember = element;
                else if (table.Contains(parentMember))
                    return table[parentMember] as SiblingHelper;
                SiblingHelper siblingHelper = new SiblingHelper(parentMember);
                table.Add(parentMember, siblingHelper);
                return siblingHelper;
            }
        }
        #endregion

        /// <summary>
        /// Each table is replaced with a new empty one rather than emptied. Collections and helpers
        /// already returned to callers remain usable by them.
        /// </summary>
        public void Clear()
        {
            lock (this)
            {
                this._ElementType = new Hashtable();
                this._SourceType = new Hashtable();
                this._Modules = new Hashtable();
                this._ModuleMembers = new Hashtable();
                this._MethodGroups = new Hashtable();
                this._MetaData = new Hashtable();
                this._TypeRef = new Hashtable();
                this._SiblingHelpers = new Hashtable();
            }
        }

        Hashtable _ElementType;
        /// <summary>
        /// _SourceType backs the Resolved Element methods.
        /// </summary>
        Hashtable _SourceType;
        Hashtable _Modules;
        Hashtable _ModuleMembers;
        Hashtable _MethodGroups;
        Hashtable _MetaData;
        Hashtable _TypeRef;
        Hashtable _SiblingHelpers;
    }
}
