/*
 * Maps the full names of the types and namespaces in one referenced assembly to element objects,
 * and builds the elements it does not yet hold. Derived classes do the loading, building and
 * completing; this base keeps a hash of type and namespace elements keyed by full name.
 * BuildRootElementsHash fills that hash from RootElements and their descendants, and lookups that
 * build new elements with caching on add to it. FindElementByFullName checks the hash first, falls
 * back to BuildNewElement, caches the result if asked, then completes it. Lazily loaded type
 * elements are registered with a TypeMembersManager, which is created on first use from a
 * MetaDataCacheManager rooted at GetCachePath, and Clear unregisters them again.
 */
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Common.Collections;
using DevExpress.SolriNex.Interop;
using DevExpress.SolriNex.VSCore;
using DevExpress.ZenmeRix.MetaData;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <devdoc>
    /// This class provides a convenient interface layer between SolriNex components
    /// and CLR metadata for a given Assembly.
    /// </devdoc>
    public abstract class AssemblyModelBase : SourceFile, IAssemblyModel
    {
        #region Fields
        /// <summary>
        /// The assembly this model describes; it is set only by the constructor.
        /// </summary>
        private AssemblyReference _Assembly;
        /// <summary>
        /// Type and namespace elements keyed by full name. Entries are added only through
        /// AddElementToRootHash, so the first element stored under a name is kept.
        /// </summary>
        private HybridObjectStorage _RootElementsHash;
        private IElementCollection _RootElements;
        /// <summary>
        /// Backs FindExtensionMethods and is emptied by Clear.
        /// </summary>
        private ExtensionMethodsCache _ExtensionsCache;
        /// <summary>
        /// Options that LoadCache passes to LoadIfNeeded; ScopeOptions.None selects the overload
        /// without options. It is set through SetScopeOptions.
        /// </summary>
        private ScopeOptions _OptionsForCacheLoad;
        private MetaDataCacheManager _CacheManager;
        private TypeMembersManager _MembersManager;
        #endregion
        /// <summary>
        /// Hooks for derived classes: the cache location, completing a found element, building an
        /// element by name into a collector, and loading the assembly.
        /// </summary>
        protected abstract string GetCachePath();
        protected abstract bool CompleteElement(IElement element, string fullName);
        protected abstract IElement BuildNewElement(IElementCollection collector, string fullName, bool caseSensitive);
        public abstract void LoadIfNeeded();
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract void LoadIfNeeded(ScopeOptions options);
        public abstract void Load();
        protected abstract bool IsLoaded { get; }
        #region Constructor(s)
        public AssemblyModelBase(AssemblyReference assembly)
            : base()
        {
            _Assembly = assembly;
            _RootElementsHash = new HybridObjectStorage();
            _ExtensionsCache = new ExtensionMethodsCache();
        }
        #endregion
        /// <summary>
        /// Guards only the hash lookup in FindElementByFullName; additions to the hash lock on the
        /// instance instead.
        /// </summary>
        private object _NullElementsLock = new object();
        #region Protected methods
        /// <summary>
        /// Makes this model the parent of every element in the collection that implements
        /// IElementModifier and has a different parent. A null collection or null entries are
        /// skipped.
        /// </summary>
        protected void AddElementsToNodes(IElementCollection rootElements)
        {
            if (rootElements == null)
                return;
            for (int i = 0; i < rootElements.Count; i++)
            {
                IElement element = rootElements[i];
                if (element != null && !ReferenceEquals(element.Parent, this) && element is IElementModifier)
                    ((IElementModifier)element).SetParent(this);
            }
        }
        /// <summary>
        /// Stores only types and namespaces. If an entry with the same full name already exists,
        /// the new element is ignored, so repeated calls are harmless.
        /// </summary>
        protected void AddElementToRootHash(IElement element)
        {
            lock (this)
            {
                if (element == null)
                    return;
                if (!ElementFilters.IsTypeOrNamespace(element))
                    return;
                string fullName = element.FullName;
                object existingElement = RootElementsHash[fullName];
                if (null != existingElement)
                    return;
                RootElementsHash.Add(fullName, element);
            }
        }
        /// <summary>
        /// Looks only in the hash and never builds anything. The caseSensitive flag is inverted
        /// before it is passed on. The result is null on a miss or when the stored value is not an
        /// IElement.
        /// </summary>
        protected IElement FindInCache(string fullName, bool caseSensitive)
        {
            object elementInHash = RootElementsHash.Get(fullName, !caseSensitive);
            return elementInHash as IElement;
        }
        private void CollectElements(IEnumerable elements, bool useRecursion)
        {
            if (elements == null)
                return;
            foreach (object obj in elements)
            {
                IElement element = obj as IElement;
                CollectElement(element, useRecursion);
            }
        }
        /// <summary>
        /// Skips nulls and anything that is not a type or namespace, registers lazily loaded type
        /// elements with the members manager, adds the element to the hash, and then, when
        /// recursing, visits AllChildren.
        /// </summary>
        private void CollectElement(IElement element, bool useRecursion)
        {
            if (element == null || !ElementFilters.IsTypeOrNamespace(element))
                return;

            LiteMetaDataTypeElement loadOnDemandElement = element as LiteMetaDataTypeElement;
            if (loadOnDemandElement != null)
            {
                // The flag stays on while AllChildren is enumerated below. It is turned off again
                // only on the recursive path; a call without recursion leaves it true.
                loadOnDemandElement.LoadMembersOnDemand = true;
                MembersManager.Add(loadOnDemandElement, new MembersAccessPriority());
                loadOnDemandElement.RegisterManager(MembersManager);
            }

            AddElementToRootHash(element);
            if (!useRecursion)
                return;
            CollectElements(element.AllChildren, useRecursion);
            if (loadOnDemandElement != null)
                loadOnDemandElement.LoadMembersOnDemand = false;
        }
        /// <summary>
        /// Visits each root element and all of its type and namespace descendants.
        /// </summary>
        protected void BuildRootElementsHash()
        {
            // Add all root elements and all descendants to "Root Elements Hash" for faster access.
            foreach (IElement element in RootElements)
                CollectElement(element, true);
        }
        /// <summary>
        /// With cache set, the element is built into the shared RootElements, which are then
        /// reparented to this model. Otherwise a throwaway collection is used, so the result does
        /// not stay in RootElements.
        /// </summary>
        protected virtual IElement BuildNewElement(string fullName, bool cache, bool caseSensitive)
        {
            if (fullName == null)
                return null;
            IElement element = null;
            if (cache)
            {
                element = BuildNewElement(RootElements, fullName, caseSensitive);
                AddElementsToNodes(RootElements);
            }
            else
            {
                IElementCollection collector = new IElementCollection();
                element = BuildNewElement(collector, fullName, caseSensitive);
                if (element == null)
                    return null;
            }
            return element;
        }
        /// <summary>
        /// Runs the derived load inside a profiling task when parse profiling is on. The finally
        /// block ends the task even if loading throws.
        /// </summary>
        internal override void LoadCache()
        {
            IProfilingTask loadingTask = null;
            IProfilingService profilingService = ParserServices.ProfilingService;
            if (profilingService.NeedProfileParsing)
                loadingTask = profilingService.StartTask(string.Format("Loading assembly {0}", Assembly.Name));
            try
            {
                if (_OptionsForCacheLoad == ScopeOptions.None)
                    LoadIfNeeded();
                else
                    LoadIfNeeded(_OptionsForCacheLoad);
            }
            finally
            {
                if (loadingTask != null)
                    profilingService.EndTask(loadingTask);
            }
        }
        #endregion
        #region Internal methods
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetScopeOptions(ScopeOptions options) { _OptionsForCacheLoad = options; }

        /// <summary>
        /// Skips elements that belong to a project. When full is true, it recurses through
        /// Children, so a whole subtree is completed.
        /// </summary>
        public virtual void CompleteElement(IElement element, bool full)
        {
            if (element == null)
                return;
            if (element.Project != null)
                return;
            CompleteElementIfNeeded(element);
            if (!full)
                return;
            IElementCollection collector = element.Children;
            if (collector == null)
                return;
            int count = collector.Count;
            for (int i = 0; i < count; i++)
            {
                IElement child = collector[i];
                CompleteElement(child, true);
            }
        }
        /// <summary>
        /// Empty by default; derived models override these to fill in element details.
        /// </summary>
        public virtual void CompleteElementIfNeeded(IElement element, string fullName)
        {
        }
        public virtual void CompleteElementIfNeeded(IElement element)
        {
        }
        #endregion
        #region Public API

        /// <summary>
        /// Defaults to caching and to completing the result.
        /// </summary>
        public IElement FindElementByFullName(string fullName, bool caseSensitive)
        {
            return FindElementByFullName(fullName, true, caseSensitive);
        }
        public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive)
        {
            return FindElementByFullName(fullName, cache, caseSensitive, true);
        }
        /// <devdoc>
        /// Searches for an element inside this assembly model which has a particular full name.
        /// </devdoc>
        public virtual IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete)
        {
            // An empty name or an unloaded model gives null without trying to build anything.
            if (fullName == null || fullName.Length == 0)
                return null;
            if (!IsLoaded)
                return null;
            // The normalized name is used both for the hash lookup and for building.
            fullName = SourceModelUtils.ReplaceAccessOperators(fullName);

            // Check root elements for quick find
            IElement result;
            lock (_NullElementsLock)
            {
                result = null;
                result = FindInCache(fullName, caseSensitive);
            }
            if (result == null)
            {
                // On a miss the element is built. It goes into the hash only when cache is true,
                // so uncached lookups build it again on each call.
                result = BuildNewElement(fullName, cache, caseSensitive);
                if (result != null && cache)
                    AddElementToRootHash(result);
            }
            // Completion also runs for hash hits, on every call where complete is true.
            if (result != null && complete)
                CompleteElement(result, fullName);
            return result;
        }
        /// <devdoc>
        /// Returns extension method bearers whose extension methods match passed parameters.
        /// </devdoc>
        public IElementCollection FindExtensionMethods(string fullName, string name, bool isCaseSensitive)
        {
            // The name is resolved with caching. A namespace or type is passed to the extension
            // cache; anything else, including a failed lookup, gives null.
            IElement element = FindElementByFullName(fullName, isCaseSensitive);
            INamespaceElement nameSpace = element as INamespaceElement;
            if (nameSpace != null)
                return _ExtensionsCache.Get(nameSpace, name, isCaseSensitive);
            ITypeElement type = element as ITypeElement;
            if (type != null)
                return _ExtensionsCache.Get(type, name, isCaseSensitive);
            return null;
        }
        /// <summary>
        /// Removes all root and child elements of this assembly model.
        /// </summary>
        public virtual void Clear()
        {
            lock (this)
            {
                // This must run before the hash is cleared, because it enumerates the hash to find
                // the types to unregister. Reading MembersManager may create the manager.
                RemoveTypesFromMemberManager();
                if (_RootElements != null)
                {
                    _RootElements.Clear();
                    _RootElements = null;
                }
                _RootElementsHash.Clear();
                _ExtensionsCache.Clear();
            }
        }

        /// <summary>
        /// Unregisters every hashed value that implements ICachedMemberType from the members
        /// manager.
        /// </summary>
        private void RemoveTypesFromMemberManager()
        {
            if (_RootElementsHash == null)
                return;
            TypeMembersManager membersManager = MembersManager;
            IEnumerable<object> rootElementsHash = _RootElementsHash.GetValues();
            foreach (object typeElementAsObject in rootElementsHash)
            {
                ICachedMemberType typeElement = typeElementAsObject as ICachedMemberType;
                if (typeElement != null)
                    membersManager.RemoveType(typeElement);
            }
        }
        #endregion

        #region Private properties
        private HybridObjectStorage RootElementsHash { get { return _RootElementsHash; } }
        #endregion

        #region Internal properties
        /// <summary>
        /// Created on first access from GetCachePath; the getter takes no lock.
        /// </summary>
        internal MetaDataCacheManager CacheManager
        {
            get
            {
                if (_CacheManager == null)
                    _CacheManager = new MetaDataCacheManager(GetCachePath());
                return _CacheManager;
            }
        }
        /// <summary>
        /// The members manager is built on CacheManager, so the first access to it creates both.
        /// </summary>
        internal TypeMembersManager MembersManager
        {
            get
            {
                if (_MembersManager == null)
                    _MembersManager = new TypeMembersManager(CacheManager);
                return _MembersManager;
            }
        }
        #endregion

        #region Public properties
        public AssemblyReference Assembly { get { return _Assembly; } }

        /// <summary>
        /// Created on demand under the instance lock. After Clear sets it to null, the next access
        /// returns a new, empty collection.
        /// </summary>
        public IElementCollection RootElements
        {
            get
            {
                lock (this)
                {
                    if (_RootElements == null)
                        _RootElements = new IElementCollection();
                    return _RootElements;
                }
            }
        }
        /// <summary>
        /// Both default to null; derived models may override them.
        /// </summary>
        public virtual string[] FriendAssemblyNames { get { return null; } }
        public virtual XmlNamespaces XmlNamespaces { get { return null; } }
        #endregion
    }
}
