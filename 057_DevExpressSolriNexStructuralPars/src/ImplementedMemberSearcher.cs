/*
 * Collects the interface members that a given member implements, starting from the member's own
 * type. It follows explicit Implements clauses, base interfaces and, for interfaces, their
 * descendant types. Descendant work is not handled by recursion: GetFromTypes queues (type,
 * member) pairs in _Tasks, and the internal GetImplementedMembers drains every task added after it
 * starts, even while the queue grows. Resolved base types, descendants and visited (interface,
 * start type) pairs are cached on the instance until Clear runs. Results are gathered as Hashtable
 * keys, so each member appears once.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	internal class ImplementedMemberSearcher { 
		/// <summary>
		/// Records visited (interface, start type) pairs, keyed by the concatenation of both full
		/// names; the values are unused. Add ignores a pair that is already present, so a repeated
		/// visit never throws from Hashtable.Add.
		/// </summary>
		private class TypesCache {
			private Hashtable _Members;
			public TypesCache() {
				_Members = new Hashtable();
			}
			public void Add(ITypeElement element, ITypeElement startType) {
				if(IsContain(element, startType))
					return;
				_Members.Add(element.FullName + startType.FullName, null);
			}
			public bool IsContain(ITypeElement element, ITypeElement startType) {
				return _Members.Contains(element.FullName + startType.FullName);
			}
			public void Clear() {
				_Members.Clear();
			}
		}
		/// <summary>
		/// One pending search: look for Member starting at Type. Tasks are queued by GetFromTypes
		/// and run by the drain loop in GetImplementedMembers.
		/// </summary>
		private class ImplementedSearchTask {
			public ITypeElement Type;
			public IMemberElement Member;
			public ImplementedSearchTask(ITypeElement type, IMemberElement member) {
				this.Type = type;
				this.Member = member;
			}
		}
		private TypesCache _Cache = null;
		private Hashtable _DescendantsCache;
		private Hashtable _BaseTypesCache;
		private ISourceTreeResolver _Resolver = null;
		/// <summary>
		/// Set only through the scope overloads. It overrides the scope GetScope would derive, and
		/// it stays in effect for later calls until Clear.
		/// </summary>
		private LanguageElement _Scope = null;
		ArrayList _Tasks;
		/// <summary>
		/// When true, GetFromType and GetFromBaseInterfaces return as soon as they add a match that
		/// lies in a referenced assembly, and GetFromBaseInterfaces skips its descendant
		/// expansions.
		/// </summary>
		bool _CheckReferencedAssembly = false;
		public ImplementedMemberSearcher(ISourceTreeResolver resolver) {
			this._Resolver = resolver;
			this._DescendantsCache = new Hashtable();
			this._BaseTypesCache = new Hashtable();
			this._Tasks = new ArrayList();
		}
		public ImplementedMemberSearcher(ISourceTreeResolver resolver,  bool checkReferencedAssembly) :
			this(resolver) {
			this._CheckReferencedAssembly = checkReferencedAssembly;
		}
		private TypesCache Cache {
			get {
				if(_Cache == null)
					_Cache = new TypesCache();
				return _Cache;
			}
		}
		/// <summary>
		/// Asks the resolver which members of startType match active. A single match wins outright.
		/// With several matches, an explicit interface member is preferred when its name equals
		/// active's full name or ends it after a dot, so a member named IFoo.Bar fits active
		/// NS.IFoo.Bar. After that the first non-explicit member is taken, and if neither exists
		/// the result is null.
		/// </summary>
		private IMemberElement FindMatchingMember(ISourceTreeResolver resolver, ITypeElement startType, IMemberElement active) {
			if(resolver == null || startType == null || active == null)
				return null;
			IMemberElementCollection allMembers = startType.Members;
			IElementCollection members = new IElementCollection();
			members.AddRange(allMembers);
			IElementCollection matchedMembers = resolver.FindMatchingMembers(members, active, true);
			if(matchedMembers == null)
				return null;
			if(matchedMembers.Count == 1)
				return matchedMembers[0] as IMemberElement;
			foreach(IMemberElement member in matchedMembers) {
				if(member.IsExplicitInterfaceMember) {
					if(active.FullName.EndsWith("." + member.Name) || member.Name == active.FullName)
						return member;
				}
			}
			foreach(IMemberElement member in matchedMembers) {
				if(!member.IsExplicitInterfaceMember)
					return member;
			}
			return null;
		}
		private void HashtableAddRange(Hashtable destination, Hashtable source) {
			if(destination == null || source == null)
				return;
			IDictionaryEnumerator enumerator = source.GetEnumerator();
			while(enumerator.MoveNext()) {
				if(!destination.Contains(enumerator.Key))
					destination.Add(enumerator.Key, enumerator.Value);
			}
		}
		private IMemberElementCollection HashtableToMemberElementCollection(Hashtable table) {
			MemberElementCollection results = new MemberElementCollection();
			if(table == null)
				return results;
			results.AddRange(table.Keys);
			return results;
		}
		/// <summary>
		/// Order of choice: the explicit _Scope, then the element's solution, then its project,
		/// then its first file. Returns null when none of these exists.
		/// </summary>
		private IElement GetScope(IElement element) {
			if(_Scope != null)
				return _Scope;
			if(element == null)
				return null;
			IElement scope = (IElement)element.Solution;
			if(scope != null)
				return scope;
			scope = element.Project;
			if(scope != null)
				return scope;
			if(element.Files == null || element.Files.Count == 0)
				return null;
			return element.Files[0];
		}
		/// <summary>
		/// Only interfaces that belong to a project are expanded. Descendants are looked up once
		/// per interface and cached, even when the array is null or empty. The method always
		/// returns an empty table, because GetFromTypes only queues tasks and their results are
		/// merged later by the drain loop.
		/// </summary>
		private Hashtable GetImplementedMembersFromDescendants(ISourceTreeResolver resolver, ITypeElement startType, IMemberElement active) {
			Hashtable result = new Hashtable();
			if(startType == null || resolver == null  || active == null || startType.Project == null || !(startType is IInterfaceElement))
				return result;
			ITypeElement[] descendants = null;
			if(_DescendantsCache.Contains(startType)) {
				descendants = _DescendantsCache[startType] as ITypeElement[];
			} else {
				IElement parent = GetScope(startType);
				if(parent == null)
					return result;
				descendants = startType.GetDescendants(parent);
				_DescendantsCache.Add(startType, descendants);
			}
			if(descendants == null || descendants.Length == 0)
				return result;
			return GetFromTypes(resolver, descendants, active);
		}
		/// <summary>
		/// For each base interface not yet visited for startType, finds the member matching
		/// forSearch there (current1), then maps current1 back into startType (current2). current1
		/// is added when that mapping fails or lands on current itself; if startType is an
		/// interface, a current1 marked new is not added. When a base interface has no match, its
		/// descendants are still searched, provided forSearch is a non-new interface member.
		/// </summary>
		private Hashtable GetFromBaseInterfaces(ISourceTreeResolver resolver, ITypeElement startType, IMemberElement current, IMemberElement forSearch) {
			Hashtable result = new Hashtable();
			if(resolver == null || startType == null || result == null|| current == null || forSearch == null)
				return result;
			ITypeElement[] baseInterfaces = GetBaseInterfaces(resolver, startType);
			if(baseInterfaces == null)
				return result;
			foreach(ITypeElement element in baseInterfaces) {
				if(!Cache.IsContain(element, startType)) {
					Cache.Add(element, startType);
					IMemberElement current1 = FindMatchingMember(resolver, element, forSearch);
					if(current1 == null) {
						if(!_CheckReferencedAssembly) {
							if(forSearch.Parent != null && forSearch.Parent is IInterfaceElement && !forSearch.IsNew)
							HashtableAddRange(result, GetImplementedMembersFromDescendants(resolver, element, forSearch));
						}
						continue;
					}
					IMemberElement current2 = FindMatchingMember(resolver, startType, current1);
					if(current2 == null || current2 == current) {
						if(!(startType is IInterfaceElement) || !current1.IsNew) {
							if(!result.Contains(current1))
								result.Add(current1, null);
							if(_CheckReferencedAssembly && current1.InReferencedAssembly) return result;
						}
						if(!current1.IsNew && !_CheckReferencedAssembly)
							HashtableAddRange(result, GetImplementedMembersFromDescendants(resolver, element, current1));
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Queues one task per type for active. If a pair is already queued, it returns at once and
		/// queues none of the remaining types. It never returns members itself.
		/// </summary>
		private Hashtable GetFromTypes(ISourceTreeResolver resolver, ITypeElement[] types, IMemberElement active) {
			Hashtable result = new Hashtable();
			if(resolver == null || types == null || active == null)
				return result;
			foreach(ITypeElement element in types) {
				foreach(ImplementedSearchTask task in _Tasks) {
					if(task.Member == active && task.Type == element)
						return result;
				}
				_Tasks.Add(new ImplementedSearchTask(element, active));
			}
			return result;
		}
		/// <summary>
		/// Adds active's counterpart in startType when startType is active's own type, when
		/// active's type is not an interface, or when the counterpart is not marked new. For an
		/// interface, the descendant search then continues from the counterpart, but only if it was
		/// just added; if no counterpart was found, it continues from active. An explicit
		/// counterpart follows its Implements clauses; otherwise base interfaces are walked, and
		/// that walk returns nothing when current1 is null.
		/// </summary>
		private Hashtable GetFromType(ISourceTreeResolver resolver, ITypeElement startType, IMemberElement active) {
			Hashtable result = new Hashtable();
			if(resolver == null || startType == null || active == null)
				return result;
			IMemberElement current1 = FindMatchingMember(resolver, startType, active);
			IMemberElement search = active;
			bool addedFromCurrentType = false;
			if(current1 != null && active.Parent != null) {
				if(active.Parent == startType || 
					(!(active.Parent is IInterfaceElement) || !current1.IsNew)) {
					if(!result.Contains(current1)) {
						result.Add(current1, null);
						addedFromCurrentType = true;
					}
					if(_CheckReferencedAssembly && current1.InReferencedAssembly)
						return result;
				}
			}
			if(startType is IInterfaceElement) {
				if(current1 != null)
					search = current1;
				if((current1 != null && addedFromCurrentType != false) || current1 == null)
					HashtableAddRange(result, GetImplementedMembersFromDescendants(resolver, startType, search));
			}
			if(current1 != null && current1.IsExplicitInterfaceMember)
				HashtableAddRange(result, GetExplicitlyImplementedMembers(resolver, current1));
			else
				HashtableAddRange(result, GetFromBaseInterfaces(resolver, startType, current1, search));
			return result;
		}
		/// <summary>
		/// Returns null rather than an empty array when startType has no base interfaces;
		/// GetFromBaseInterfaces checks for that null.
		/// </summary>
		private ITypeElement[] GetBaseInterfaces(ISourceTreeResolver resolver, ITypeElement startType) {
			if(resolver == null || startType == null)
				return new ITypeElement[0];
			Hashtable types = GetAllBaseInterfaces(resolver, startType);
			if(types.Count == 0)
				return null;
			ArrayList results = new ArrayList();
			results.AddRange(types.Keys);
			return (ITypeElement[])results.ToArray(typeof(ITypeElement));
		}
		/// <summary>
		/// Recursively gathers every interface reachable through base types. Non-interfaces are
		/// skipped, as are interfaces already visited for the current start type. The resolved base
		/// types are cached per type.
		/// </summary>
		private Hashtable GetAllBaseInterfaces(ISourceTreeResolver resolver, ITypeElement startType) {
			Hashtable results = new Hashtable();
			ITypeElement[] interfaces = null;
			if(_BaseTypesCache.Contains(startType)) {
				interfaces = _BaseTypesCache[startType] as ITypeElement[];
			} else {
				interfaces = resolver.ResolveBaseTypes(startType);
				_BaseTypesCache.Add(startType, interfaces);
			}
			foreach(ITypeElement element in interfaces) {
				if(!(element is IInterfaceElement))
					continue;
				if(Cache.IsContain(element, startType))
					continue;
				if(!results.Contains(element)) {
					results.Add(element, null);
					HashtableAddRange(results, GetAllBaseInterfaces(resolver, element));
				}
			}
			return results;
		}
		private IMemberElement FindMatchingMember(ISourceTreeResolver resolver, IMemberElementCollection members, string name, IParameterElementCollection parameters) {
			if(members == null || name == null || name.Length == 0)
				return null;
			int count = members.Count;
			for(int i = 0; i < count; i++) {
				if(IsMatchingMember(resolver, members[i], name, parameters))
					return members[i];
			}
			return null;
		}
		private bool IsMatchingMember(ISourceTreeResolver resolver, IMemberElement member, string name, IParameterElementCollection parameters) {
			if(member == null || name == null || name.Length == 0)
				return false;
			if(member.Name != name)
				return false;
			IWithParameters withParameters = member as IWithParameters;
			IParameterElementCollection foundMemberParameters = withParameters == null
				? null 
				: withParameters.Parameters;
			// Two members that expose no parameters match by name alone. Otherwise both lists,
			// either of which may be null, go to SignatureHelper.ParametersMatch.
			if(foundMemberParameters == null && parameters == null)
				return true;
			return SignatureHelper.ParametersMatch(resolver, foundMemberParameters, parameters);
		}
		/// <summary>
		/// Handles each Implements clause. For a clause IFoo.Bar, the source IFoo must resolve to
		/// an interface, and Bar is then looked up in it with active's parameters. The match is
		/// added, and unless it is marked new, GetFromType continues from IFoo. Clauses that are
		/// not references, or that do not resolve, are skipped.
		/// </summary>
		private Hashtable GetExplicitlyImplementedMembers(ISourceTreeResolver resolver, IMemberElement active) {
			Hashtable results = new Hashtable();
			if(resolver == null || active == null)
				return results;
			IExpressionCollection implements = active.Implements;
			int count = implements.Count;
			for(int i = 0; i < count; i++) {
				IReferenceExpression item = implements[i] as IReferenceExpression;
				if(item == null)
					continue;
				IExpression source = item.Source;
				if(source == null)
					continue;
				IElement sourceElement = resolver.ResolveExpression(source);
				IInterfaceElement expressionElement = sourceElement as IInterfaceElement;
				if(expressionElement == null)
					continue;
				IWithParameters activeWithParameters = active as IWithParameters;
				IParameterElementCollection activeMemberParameters = activeWithParameters == null
					? null
					: activeWithParameters.Parameters;
				IMemberElement current = FindMatchingMember(resolver, expressionElement.Members, item.Name, activeMemberParameters);
				if(current == null)
					continue;
				if(!results.Contains(current))
					results.Add(current, null);
				if(!current.IsNew)
					HashtableAddRange(results, GetFromType(resolver, expressionElement, current));
			}
			return results;
		}
		/// <summary>
		/// Members with Implements clauses take the explicit path; all other members start at
		/// startType. The taskIndex snapshot lets this call drain only the tasks that it queues
		/// itself.
		/// </summary>
		private IMemberElementCollection GetImplementedMembers(ISourceTreeResolver resolver, ITypeElement startType, IMemberElement active) {
			if(resolver == null || startType == null || active == null)
				return null;
			Hashtable results = new Hashtable();
			int taskIndex = _Tasks.Count;
			IExpressionCollection expressions = active.Implements;
			if(expressions != null && expressions.Count > 0)
				results = GetExplicitlyImplementedMembers(resolver, active);
			else
				results = GetFromType(resolver, startType, active);
			// _Tasks.Count is read again on each pass because GetFromType may queue more tasks.
			// Tasks from earlier calls stay in _Tasks, and GetFromTypes does not queue them again.
			while(taskIndex < _Tasks.Count) {
				ImplementedSearchTask task = _Tasks[taskIndex] as ImplementedSearchTask;
				HashtableAddRange(results, GetFromType(resolver, task.Type, task.Member));
				taskIndex ++;
			}
			return HashtableToMemberElementCollection(results);
		}
		public IMemberElementCollection GetImplementedMembers(ISourceTreeResolver resolver, IMemberElement active) {
			if(resolver == null || active == null)
				return null;
			ITypeElement startType = active.ParentType;
			return GetImplementedMembers(resolver, startType, active);
		}
		public IMemberElementCollection GetImplementedMembers(ISourceTreeResolver resolver, IMemberElement active, LanguageElement scope) {
			if(resolver == null || active == null)
				return null;
			_Scope = scope;
			return GetImplementedMembers(resolver, active);
		}
		/// <summary>
		/// Falls back to the global resolver when none was given. The search is wrapped in
		/// BeginResolve/EndResolve, so EndResolve still runs if the search throws.
		/// </summary>
		public IMemberElementCollection GetImplementedMembers(IMemberElement target) {
			if(this._Resolver == null)
				this._Resolver = ParserServices.SourceTreeResolver;
			_Resolver.BeginResolve();
			try {
				return GetImplementedMembers(_Resolver, target);
			}
			finally {
				_Resolver.EndResolve();
			}
		}
		/// <summary>
		/// Unlike the target-only overload, a null target gives an empty collection rather than
		/// null.
		/// </summary>
		public IMemberElementCollection GetImplementedMembers(IMemberElement target, LanguageElement scope) {
			if(target == null)
				return new MemberElementCollection();
			_Scope = scope;
			return GetImplementedMembers(target);
		}
		/// <summary>
		/// Leaves the caches, the task queue, the scope and the resolver all null. Of these, only
		/// the types cache is recreated on demand, and the resolver is refetched by the target
		/// overloads.
		/// </summary>
		public void Clear() {
			if(_Cache != null) {
				_Cache.Clear();
				_Cache = null;
			}
			if(_BaseTypesCache != null) {
				_BaseTypesCache.Clear();
				_BaseTypesCache = null;
			}
			if(_DescendantsCache != null) {
				_DescendantsCache.Clear();
				_DescendantsCache = null;
			}
			if(_Tasks != null) {
				_Tasks.Clear();
				_Tasks = null;
			}
			_Scope = null;
			_Resolver = null;
		}
	}
}
