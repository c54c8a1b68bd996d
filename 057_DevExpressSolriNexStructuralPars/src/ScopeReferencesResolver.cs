/*
 * Walks an element tree from a given scope and pairs each element it meets with the declaration it
 * resolves to, collecting the pairs into a ScopeResolveResult. Resolve(scope, useProjectCache)
 * sets up a per-run Hashtable keyed first by scope element and then by a source key, so repeated
 * names within one type, namespace or file are resolved once. The recursive Resolve overloads
 * descend either through DetailNodes and Nodes or, for lite elements, through project file
 * snapshots and AllChildren. Each lookup goes first to the per-run table, then to an earlier
 * ResolvedResultCache if one is set, and otherwise to the ISourceTreeResolver. StopResolving sets
 * a flag that the loops check between elements, ending the walk early and marking the result
 * aborted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
namespace DevExpress.SolriNex.StructuralParser {
	
	public class ScopeReferencesResolver {
		bool _IsAborted;
		IElementFilter _Filter;
		ISourceTreeResolver _Resolver;
		ScopeReferencesFlags _Flags;
		/// <summary>
		/// The per-run table maps a scope element to a Hashtable of source key to declaration, with
		/// null recorded for misses. It exists only while Resolve(scope, useProjectCache) runs and
		/// is set back to null afterwards.
		/// </summary>
		Hashtable _ElementsCache;
		/// <summary>
		/// When set, the Resolve*Declaration helpers answer only from this earlier result's
		/// reference mapping and never call the resolver's Find methods.
		/// </summary>
		ScopeResolveResult _ResolvedResultCache;
		public ScopeReferencesResolver() : this(null, ScopeReferencesFlags.None) { }
		public ScopeReferencesResolver(IElementFilter filter) : this(filter, ScopeReferencesFlags.None) { }
		public ScopeReferencesResolver(IElementFilter filter, ScopeReferencesFlags flags) {
			_Filter = filter;
			_Flags = flags;
		}
		/// <summary>
		/// Called lazily by the Resolver property on first use, so each resolver gets a fresh
		/// resolving cache attached before any lookup.
		/// </summary>
		SourceTreeResolver CreateResolver() {
			SourceTreeResolver SourceTreeResolver = new SourceTreeResolver();
			IResolvingCache resolvingCache = SourceModelUtils.CreateResolvingCache();
			SourceTreeResolver.SetResolvingCache(resolvingCache);
			return SourceTreeResolver;
		}
		/// <summary>
		/// Looks the element up in the earlier result's reference-to-declaration map. For a method
		/// call expression or statement with no entry of its own, it falls back to the entry of its
		/// Source element, so a call reuses the declaration recorded for the expression it wraps.
		/// </summary>
		IElement GetResultFromCache(IElement element) {
			if(element == null)
				return null;
			ReferenceDeclarationMapping resolvedReferences = _ResolvedResultCache.GetReferenceDeclarationMapping();
			if(resolvedReferences == null)
				return null;
			IElement declaration = resolvedReferences[element];
			if(declaration == null) {
				IWithSource elementSource = element as IMethodCallExpression;
				if(elementSource  == null)
					elementSource = element as IMethodCallStatement;
				if(elementSource == null || elementSource.Source == null)
					return null;
				declaration = resolvedReferences[elementSource.Source];
			}
			return declaration;
		}
		/// <summary>
		/// HTML attributes are resolved by their Value text rather than by their own name, through
		/// ResolveFirst on the resolver.
		/// </summary>
		IElement ResolveHtmlAttribute(IElement element) {
			if(element == null)
				return null;
			if(!(element is HtmlAttribute))
				return null;
			HtmlAttribute htmlAttribute = (HtmlAttribute)element;
			return Resolver.ResolveFirst(element, htmlAttribute.Value);
		}
		/// <summary>
		/// The three Resolve*Declaration helpers share one order: first the earlier result if one
		/// is set, with no fallback when it misses. Next comes the HTML attribute value, and last
		/// the resolver's local, field or general lookup.
		/// </summary>
		IElement ResolveLocalDeclaration(IElement element) {
			if(_ResolvedResultCache != null)
				return GetResultFromCache(element);
			IElement htmlAttributeDecl = ResolveHtmlAttribute(element);
			if(htmlAttributeDecl != null)
				return htmlAttributeDecl;
			return Resolver.FindLocalDeclaration(element);
		}
		IElement ResolveFieldDeclaration(IElement element) {
			if(_ResolvedResultCache != null)
				return GetResultFromCache(element);
			IElement htmlAttributeDecl = ResolveHtmlAttribute(element);
			if(htmlAttributeDecl != null)
				return htmlAttributeDecl;
			return Resolver.FindFieldDeclaration(element);
		}
		IElement ResolveDeclaration(IElement element) {
			if(_ResolvedResultCache != null)
				return GetResultFromCache(element);
			IElement htmlAttributeDecl = ResolveHtmlAttribute(element);
			if(htmlAttributeDecl != null)
				return htmlAttributeDecl;
			return Resolver.FindFirstElementDeclaration(element);
		}
		/// <summary>
		/// The caching scope is the nearest containing type, else the namespace, else the first
		/// file. When none exists this returns null, and callers then skip the scope-level lookup.
		/// </summary>
		IElement GetScope(IElement source) {
			IElement scope = source.ParentType;
			if(scope == null)
				scope = source.ParentNamespace;
			if(scope == null)
				scope = source.FirstFile;
			return scope;
		}
		IElement GetLocalScope(IElement source) {
			return source.ParentMethodOrAccessor;
		}
		/// <summary>
		/// Builds the key under which a source is cached inside its scope. Method references and
		/// calls key by the element object itself, so each call site resolves on its own. Other
		/// reference expressions key by FullSignature, and anything else by Name, so two plain
		/// references named Foo in the same type share one resolved declaration.
		/// </summary>
		object GetSourceKey(IElement source) {
			if(source == null)
				return string.Empty;
			if(source is IMethodReferenceExpression || source is IMethodCallExpression || source is IMethodCallStatement)
				return source;
			if(source is IReferenceExpression) {
				IReferenceExpression refExp = (IReferenceExpression)source;
				return refExp.FullSignature;
			}
			return source.Name;
		}
		/// <summary>
		/// Creates the scope's inner table on first use. The first value stored for a key wins,
		/// even null, and later calls with the same key are ignored.
		/// </summary>
		void AddDeclaration(Hashtable resolvedElements, IElement scope, IElement source, IElement declaration) {
			object res = resolvedElements[scope];
			Hashtable scopeDeclarations = null;
			if(res != null)
				scopeDeclarations = (Hashtable)res;
			if(scopeDeclarations == null) {
				scopeDeclarations = new Hashtable();
				resolvedElements.Add(scope, scopeDeclarations);
			}
			object sourceKey = GetSourceKey(source);
			if(sourceKey != null && !scopeDeclarations.Contains(sourceKey))
				scopeDeclarations.Add(sourceKey, declaration);
		}
		/// <summary>
		/// Local lookups are cached under the containing method or accessor. A cached hit counts
		/// only if source lies within the cached declaration; otherwise the local resolver runs
		/// again. A miss is cached as null before returning false.
		/// </summary>
		bool GetResolvedLocal(IElement source, Hashtable resolvedElements, out IElement declaration) {
			declaration = null;
			IElement scope = GetLocalScope(source);
			if(scope != null) {
				if(GetResolvedElement(resolvedElements, scope, source, out declaration) && source.IsParentedBy(declaration))
					return true;
				declaration = ResolveLocalDeclaration(source);
				if(declaration != null) {
					AddDeclaration(resolvedElements, scope, source, declaration);
					return true;
				}
				AddDeclaration(resolvedElements, scope, source, declaration);
			}
			return false;
		}
		/// <summary>
		/// Field lookups share the scope-level table with general lookups but accept a cached entry
		/// only when it is a field. Unlike the local path, a miss here is not cached.
		/// </summary>
		bool GetResolvedField(IElement source, Hashtable resolvedElements, out IElement declaration) {
			declaration = null;
			IElement scope = GetScope(source);
			if(scope != null) {
				if(GetResolvedElement(resolvedElements, scope, source, out declaration) && declaration != null && declaration is IFieldElement)
					return true;
				declaration = ResolveFieldDeclaration(source);
				if(declaration != null) {
					AddDeclaration(resolvedElements, scope, source, declaration);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns true whenever the key is present, even if its cached value is null, which lets
		/// callers tell a cached miss from an absent entry.
		/// </summary>
		bool GetResolvedElement(Hashtable resolvedElements, IElement scope, IElement source, out IElement declaration) {
			declaration = null;
			object res = resolvedElements[scope];
			Hashtable scopeDeclarations = null;
			if(res != null) {
				scopeDeclarations = (Hashtable)res;
				object sourceKey = GetSourceKey(source);
				if(sourceKey != null && scopeDeclarations.ContainsKey(sourceKey)) {
					declaration = (IElement)scopeDeclarations[sourceKey];
					return true;
				}
			}
			return false;
		}
		string GetElementInfo(IElement source) {
			if(source == null)
				return "";
			StringBuilder sb = new StringBuilder();
			if(source.ParentMember != null)
				sb.Append("Member: " + source.ParentMember.Name + ", ");
			sb.Append("Element: " + source.Name + " ");
			sb.Append(source.FirstNameRange.ToSourceRange());
			return sb.ToString();
		}
		/// <summary>
		/// Plain references are keyed by name, so one cached entry may come from using the same
		/// name as a type in one place and as a member in another. The cached declaration is
		/// rejected when it is a member but this source is a type reference, or when it is a type
		/// but this source is not.
		/// </summary>
		bool CanUseCachedDeclaration(IElement source, IElement declaration) {
			if(!ElementFilters.IsTypeOrNamespace(declaration) && Resolver.IsTypeReference(declaration, source))//here to be executed only if reference declaration is a member
				return false;
			if(ElementFilters.IsType(declaration) && !Resolver.IsTypeReference(declaration, source))//type declaration for a member
				return false;
			return true;
		}
		/// <summary>
		/// Resolution order for one element is: locals first when Flags equals exactly
		/// ResolveLocals, then the scope table, then a fresh resolve. If the fresh result is a
		/// member while the source is used as a type reference, it is resolved again as a type by
		/// the source's name. The outcome, null included, is cached, but it never replaces a value
		/// already stored for the same key.
		/// </summary>
		IElement GetResolvedElement(IElement source, Hashtable resolvedElements) {
			IElement declaration = null;
			if(Flags == ScopeReferencesFlags.ResolveLocals && GetResolvedLocal(source, resolvedElements, out declaration) && declaration != null)
				return declaration;
			IElement scope = GetScope(source);
			if(scope != null) {
				if(GetResolvedElement(resolvedElements, scope, source, out declaration) && CanUseCachedDeclaration(source, declaration))
					return declaration;
				declaration = ResolveDeclaration(source);
				if(ElementFilters.IsMember(declaration) && Resolver.IsTypeReference(declaration, source) && !ElementFilters.IsTypeOrNamespace(declaration)) {
					declaration = Resolver.ResolveType(source, source.Name);
				}
				AddDeclaration(resolvedElements, scope, source, declaration);
			}
			return declaration;
		}
		/// <summary>
		/// Each visited element that passes the filter produces a ResolvedReference, even when its
		/// declaration is null; AddDeclaration on the result drops the null.
		/// </summary>
		void ResolveElement(ScopeResolveResult result, IElement element, Hashtable resolvedElements) {
			IElement declaration = GetResolvedElement(element, resolvedElements);
			ResolvedReference reference = new ResolvedReference(element, declaration);
			result.AddDeclaration(declaration);
			result.AddReference(reference);
		}
		/// <summary>
		/// The abort flag is checked before each child, so a stop takes effect between siblings.
		/// </summary>
		void Resolve(ScopeResolveResult result, NodeList list, Hashtable resolvedElements) {
			if(list == null || list.Count == 0)
				return;
			int listCount = list.Count;
			for(int i = 0; i < listCount; i++) {
				if(_IsAborted)
					return;
				Resolve(result, list[i] as LanguageElement, resolvedElements, false);
			}
		}
		void ResolveElementCollection(ScopeResolveResult result, IEnumerable<IElement> list, Hashtable resolvedElements) {
			if(list == null)
				return;
			foreach(IElement element in list) {
				if(_IsAborted)
					break;
				Resolve(result, element, resolvedElements, true);
			}
		}
		/// <summary>
		/// DetailNodes are walked before Nodes. SkipChildren on the filter prunes the whole
		/// subtree, while Apply in Resolve only decides whether the element itself is resolved.
		/// </summary>
		void ResolveLanguageElementChildren(ScopeResolveResult result, LanguageElement scope, Hashtable resolvedElements) {
			if(scope == null)
				return;
			if(Filter != null && Filter.SkipChildren(scope))
				return;
			Resolve(result, scope.DetailNodes, resolvedElements);
			Resolve(result, scope.Nodes, resolvedElements);
		}
		/// <summary>
		/// A file's children come from its project's source model snapshot, looked up by file name;
		/// a project with no source model adds nothing for the file.
		/// </summary>
		void ResolveSourceFileChildren(ScopeResolveResult result, ISourceFile file, Hashtable resolvedElements) {
			IProjectElement project = file.Project;
			ProjectSourceModelCache cachedParser = project.SourceModel;
			if(cachedParser == null)
				return;
			IEnumerable<IElement> fileElements = cachedParser.GetFileSnapshot(file.Name);
			ResolveElementCollection(result, fileElements, resolvedElements);
		}
		void ResolveProjectElementChildren(ScopeResolveResult result, IProjectElement project, Hashtable resolvedElements) {
			ISourceFileCollection projectFiles = project.GetAllFiles();
			if(projectFiles == null || projectFiles.Count == 0)
				return;
			int projectFilesCount = projectFiles.Count;
			for(int i = 0; i < projectFilesCount; i++) {
				if(_IsAborted)
					return;
				ResolveLightElementChildren(result, projectFiles[i], resolvedElements);
			}
		}
		/// <summary>
		/// On the lite path, a file that belongs to a project uses the snapshot, and a project fans
		/// out to all its files. Any other element walks AllChildren with the lite path kept on.
		/// </summary>
		void ResolveLightElementChildren(ScopeResolveResult result, IElement scope, Hashtable resolvedElements) {
			if(scope == null)
				return;
			if(Filter != null && Filter.SkipChildren(scope))
				return;
			ISourceFile file = scope as ISourceFile;
			if(file != null && scope.Project != null) {
				ResolveSourceFileChildren(result, file, resolvedElements); 
				return;
			}
			IProjectElement project = scope as IProjectElement;
			if(project != null) {
				ResolveProjectElementChildren(result, project, resolvedElements);
				return;
			}
			ResolveElementCollection(result, scope.AllChildren, resolvedElements);
		}
		/// <summary>
		/// Visits the element, then recurses into its children on either the lite path or the full
		/// path, chosen once at the top by useProjectCache.
		/// </summary>
		void Resolve(ScopeResolveResult result, IElement scope, Hashtable resolvedElements, bool useProjectCache) {
			if(_IsAborted || scope == null)
				return;
			if(Filter == null || Filter.Apply(scope)) {
				ResolveElement(result, scope, resolvedElements);
			}
			if(useProjectCache) {
				ResolveLightElementChildren(result, scope, resolvedElements);
				return;
			}
			ResolveLanguageElementChildren(result, scope as LanguageElement, resolvedElements);
		}
		void SyncProjectSymbols() {
			SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
			if(solution != null)
				solution.SyncProjectSymbols();
		}
		void DisableProjectSymbolsSync() {
			SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
			if(solution != null)
				solution.DisableProjectSymbolsSync();
		}
		void EnableProjectSymbolsSync() {
			SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
			if(solution != null)
				solution.EnableProjectSymbolsSync();
		}
		public void StopResolving() {
			_IsAborted = true;
		}
		public ScopeResolveResult Resolve(IElement scope) {
			bool useProjectCache = scope is LiteElement;
			return Resolve(scope, useProjectCache);
		}
		/// <summary>
		/// Each call starts a fresh run, clearing the abort flag and creating a new cache table. On
		/// the lite path, project symbols are synced once and further syncing is disabled, so the
		/// walk sees the symbols as they were at the start. The finally block ends resolving,
		/// re-enables syncing even if the walk throws, and drops the cache table.
		/// </summary>
		public ScopeResolveResult Resolve(IElement scope, bool useProjectCache) {
			ScopeResolveResult result = new ScopeResolveResult(scope);
			_IsAborted = false;
			_ElementsCache = new Hashtable();
			result.SetResolver(Resolver);
			Resolver.BeginResolve();
			if(useProjectCache) {
				SyncProjectSymbols();
				DisableProjectSymbolsSync();
			}
			try {
				Resolve(result, scope, _ElementsCache, useProjectCache);
			}
			finally {
				Resolver.EndResolve();
				if(useProjectCache)
					EnableProjectSymbolsSync();
				_ElementsCache = null;
			}
			// Set after the finally block, so a StopResolving call during the walk is reported as
			// an aborted, partial result.
			result.CalculationWasAborted = _IsAborted;
			return result;
		}
		/// <summary>
		/// These lookups use ElementsCache, which holds a table only while Resolve(scope, ...) is
		/// running.
		/// </summary>
		public IElement GetDeclaration(IElement element) {
			if(element == null)
				return null;
			return GetResolvedElement(element, ElementsCache);
		}
		public IElement GetLocalDeclaration(IElement element) {
			if(element == null)
				return null;
			IElement declaration = null;
			if(GetResolvedLocal(element, ElementsCache, out declaration)) {
				return declaration;
			}
			return null;
		}
		public IElement GetFieldDeclaration(IElement element) {
			if(element == null)
				return null;
			IElement declaration;
			if(GetResolvedField(element, ElementsCache, out declaration)) {
				return declaration;
			}
			return null;
		}
		public bool IsLocalDeclaration(IElement element) {
			return GetLocalDeclaration(element) != null;
		}
		public bool IsFieldDeclaration(IElement element) {
			return GetFieldDeclaration(element) != null;
		}
		/// <summary>
		/// Tries the local path first, then the field path, each with its own caching rules.
		/// </summary>
		public bool IsLocalOrFieldDeclaration(IElement element) {
			return IsLocalDeclaration(element) || IsFieldDeclaration(element);
		}
		public IElementFilter Filter {
			get {
				return _Filter;
			}
			set {
				_Filter = value;
			}
		}
		public ISourceTreeResolver Resolver {
			get {
				if(_Resolver == null)
					_Resolver = CreateResolver();
				return _Resolver;
			}
		}
		public Hashtable ElementsCache {
			get {
				return _ElementsCache;
			}
		}
		public ScopeReferencesFlags Flags {
			get {
				return _Flags;
			}
			set {
				_Flags = value;
			}
		}
		/// <summary>
		/// Setting an earlier result also adopts its resolver, so later lookups run against the
		/// same resolver that produced the cached mapping.
		/// </summary>
		public ScopeResolveResult ResolvedResultCache {
			get { return _ResolvedResultCache; }
			set { 
				_ResolvedResultCache = value;
				if(_ResolvedResultCache != null)
					_Resolver = _ResolvedResultCache.Resolver;
			}
		}
	}
}
