/*
 * Holds the outcome of one resolve run: the list of resolved references, the distinct declarations
 * they point to, and the scope that was walked. The two lookup mappings are built from the
 * reference list on demand and discarded whenever a reference or declaration is added. They
 * therefore always match the list but are rebuilt after every batch of additions. Per-method
 * event-handler checks, the single-type test and a snapshot of the scope's elements are memoized
 * for repeated use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace DevExpress.SolriNex.StructuralParser {
	
	public class ScopeResolveResult {
		bool _CalculationWasAborted;
		IElement _Scope;
		/// <summary>
		/// Used as a set: each declaration is stored as both key and value.
		/// </summary>
		Hashtable _Declarations;// IElement
		ResolvedReferenceCollection _References;//ResolvedReference
		ReferenceDeclarationMapping _ReferenceDeclarationMapping;
		DeclarationReferencesMapping _DeclarationReferencesMapping;
		ISourceTreeResolver _Resolver;
		Dictionary<IMethodElement, bool> _EventHandlersCache;
		bool? _ContainsSingleType = null;
		List<IElement> _ElementsInScope;
		public ScopeResolveResult()
			: this(null) {
		}
		public ScopeResolveResult(IElement scope) {
			_Scope = scope;
			_Declarations = new Hashtable();
			_References = new ResolvedReferenceCollection();
		}
		IElement GetGenericTemplate(IElement element) {
			if(element == null)
				return null;
			IGenericElement generic = element as IGenericElement;
			if(generic != null && generic.IsActivatedGeneric) {
				return generic.GenericTemplate;
			}
			return element;
		}
		/// <summary>
		/// Rebuilds both mappings from scratch in reference order. A reference to an activated
		/// generic is also listed under its generic template, so looking up the template finds uses
		/// of every activation.
		/// </summary>
		void UpdateMapping() {
			_ReferenceDeclarationMapping = new ReferenceDeclarationMapping();
			_DeclarationReferencesMapping = new DeclarationReferencesMapping();
			if(_References == null)
				return;
			int refsCount = _References.Count;
			for(int i = 0; i < refsCount; i++) {
				ResolvedReference reference = _References[i];
				if(reference != null) {
					_ReferenceDeclarationMapping.Add(reference.Reference, reference.Declaration);
					_DeclarationReferencesMapping.Add(reference.Declaration, reference.Reference);
					IElement genericTemplate = GetGenericTemplate(reference.Declaration);
					if(genericTemplate != null && genericTemplate != reference.Declaration) {
						_DeclarationReferencesMapping.Add(genericTemplate, reference.Reference);
					}
				}
			}
		}
		/// <summary>
		/// Counts only non-nested types and stops at the second one. A null scope, or a scope with
		/// no types, counts as single.
		/// </summary>
		bool CheckContainsSingleType(IElement scope) {
			if(scope == null)
				return true;
			int typesCount = 0;
			IEnumerable<IElement> enumerator = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(ITypeElement)));
			foreach(IElement element in enumerator) {
				ITypeElement type = element as ITypeElement;
				if(type != null && !type.IsNestedType) {
					typesCount++;
					if(typesCount > 1)
						return false;
				}
			}
			return true;
		}
		internal void SetResolver(ISourceTreeResolver resolver) {
			if(resolver == null)
				return;
			_Resolver = resolver;
		}
		/// <summary>
		/// Nulls and duplicates are ignored; a new declaration invalidates both mappings.
		/// </summary>
		public void AddDeclaration(IElement declaration) {
			if(declaration == null)
				return;
			if(_Declarations.ContainsKey(declaration))
				return;
			_Declarations.Add(declaration, declaration);
			_DeclarationReferencesMapping = null;
			_ReferenceDeclarationMapping = null;
		}
		/// <summary>
		/// References are not deduplicated, and each add invalidates both mappings.
		/// </summary>
		public void AddReference(ResolvedReference reference) {
			if(reference == null)
				return;
			_References.Add(reference);
			_DeclarationReferencesMapping = null;
			_ReferenceDeclarationMapping = null;
		}
		public ReferenceDeclarationMapping GetReferenceDeclarationMapping() {
			if(_ReferenceDeclarationMapping == null)
				UpdateMapping();
			return _ReferenceDeclarationMapping;
		}
		public DeclarationReferencesMapping GetDeclarationReferencesMapping() {
			if(_DeclarationReferencesMapping == null)
				UpdateMapping();
			return _DeclarationReferencesMapping;
		}
		/// <summary>
		/// The filtered copy has no scope and no resolver set. It contains only the declarations
		/// reached by the references that were kept.
		/// </summary>
		public ScopeResolveResult ApplyFilter(IElementFilter filter) {
			ScopeResolveResult result = new ScopeResolveResult();
			ResolvedReferenceCollection filteredReferences = _References.Filter(filter);
			foreach(ResolvedReference reference in filteredReferences) {
				result.AddDeclaration(reference.Declaration);
				result.AddReference(reference);
			}
			return result;
		}
		/// <summary>
		/// Caches the SourceModelUtils.IsEventHandler answer per method for the lifetime of this
		/// result.
		/// </summary>
		public bool IsEventHandler(IMethodElement method) {
			if(method == null)
				return false;
			if(_EventHandlersCache == null)
				_EventHandlersCache = new Dictionary<IMethodElement, bool>();
			bool result;
			if(_EventHandlersCache.TryGetValue(method, out result))
				return result;
			result = SourceModelUtils.IsEventHandler(method);
			_EventHandlersCache.Add(method, result);
			return result;
		}
		private List<IElement> GetElementsInScope(IElement scope) {
			List<IElement> list = new List<IElement>();
			if(scope == null)
				return list;
			IEnumerable<IElement> array = SourceModelUtils.GetElementEnumerator(scope, null);
			if(array == null)
				return list;
			foreach(IElement element in array) {
				list.Add(element);
			}
			return list;
		}
		/// <summary>
		/// Nothing runs until enumeration starts. For this result's own scope, the full element
		/// list is captured on first enumeration and then filtered in memory, so later changes to
		/// the tree are not seen. Other scopes are enumerated live, with the filter passed through.
		/// </summary>
		public IEnumerable<IElement> GetElementEnumerator(IElement scope, IElementFilter filter) {
			if(scope != null && scope == _Scope) {
				if(_ElementsInScope == null)
					_ElementsInScope = GetElementsInScope(scope);
				foreach(IElement element in _ElementsInScope) {
					if(filter == null || filter.Apply(element)) {
						yield return element;
					}
				}
				yield break;
			} else {
				IEnumerable<IElement> enumerator = SourceModelUtils.GetElementEnumerator(scope, filter);
				foreach(IElement element in enumerator) {
					yield return element;
				}
			}
		}
		public bool CalculationWasAborted {
			get { return _CalculationWasAborted; }
			internal set { _CalculationWasAborted = value; }
		}
		/// <summary>
		/// Returns a new array on each call, in Hashtable key order, which is unspecified.
		/// </summary>
		public IElement[] Declarations {
			get {
				IElement[] array = new IElement[_Declarations.Keys.Count];
				_Declarations.Keys.CopyTo(array, 0);
				return array;
			}
		}
		public ResolvedReferenceCollection References {
			get { return _References; }
		}
		public IElement Scope {
			get { return _Scope; }
		}
		/// <summary>
		/// Computed on first read and cached for all later reads.
		/// </summary>
		public bool ContainsSingleType {
			get {
				if(!_ContainsSingleType.HasValue)
					_ContainsSingleType = CheckContainsSingleType(Scope);
				return _ContainsSingleType.Value;
			}
		}
		public ISourceTreeResolver Resolver {
			get { return _Resolver; }
		}
	}
}
