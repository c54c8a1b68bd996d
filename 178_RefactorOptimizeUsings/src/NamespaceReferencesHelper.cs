/*
 * Finds the namespace import directives in a source file that are not needed, and gathers those
 * directives from the parse tree. GetUnusedReferences collects the file's namespace references and
 * resolves the file through a scope resolver to build the set of namespace names actually used
 * (GetOptimalReferences). It then marks references whose names are missing from that set, plus
 * repeated references with the same name that sit inside the scope of a wider copy. Names are
 * compared case-sensitively only when the active language says so, and for Basic the project root
 * namespace is prefixed to locations. Every member is static and keeps its state local to one
 * call.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Windows.Forms;
using DevExpress.Refactor.Core;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;

namespace Refactor_OptimizeUsings {
	#region NamespaceReferencesHelper
	public class NamespaceReferencesHelper
	{
		private NamespaceReferencesHelper() 
		{
		}
		#region NamespaceReference
		/// <summary>
		/// A null element gives an empty string, so callers can test the result with IsNullOrEmpty.
		/// The active language's naming is preferred, and the element's own FullName is used only
		/// when no language is active.
		/// </summary>
		private static String GetFullName(IElement element)
		{
			if(element == null)
				return String.Empty;
			if(SolriNex.Language != null)
				return SolriNex.Language.GetElementFullName(element);
			return element.FullName;
		}
		private static bool ElementIsValidExtensionMethod(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			return method != null && method.IsExtensionMethod();
		}
		/// <summary>
		/// Yields the direct parent's full name only when that parent is a type or namespace; a
		/// member declared inside a type yields that type's name.
		/// </summary>
		private static String GetParentTypeOrNamespaceLocation(IElement element)
		{
			if(element == null)
				return String.Empty;
			IElement parent = element.Parent;
			if(!(parent is ITypeElement) && !(parent is INamespaceElement))
				return String.Empty;
			return GetFullName(parent);
		}
		/// <summary>
		/// Calling an extension method needs its enclosing namespace imported, so for extension
		/// methods this yields the namespace rather than the declaring class.
		/// </summary>
		private static String GetParentNamespaceLocationForExtensionMethod(IElement element)
		{
			if(element == null)
				return String.Empty;
			if(ElementIsValidExtensionMethod(element))
				return GetFullName(element.ParentNamespace);
			return String.Empty;
		}
		/// <summary>
		/// Types, fields and methods also contribute their own full name, so a reference that names
		/// the element itself can match.
		/// </summary>
		private static String GetTypeLocation(IElement element)
		{
			if(element == null)
				return String.Empty;
			if(element is ITypeElement || element is IFieldElement || element is IMethodElement)
				return GetFullName(element);
			return String.Empty;
		}
		/// <summary>
		/// Applies only when the active language is Basic and the declaration comes from the
		/// current project with a non-empty root namespace. Example: root "App" turns "Data" into
		/// "App.Data", leaves "App.Data" unchanged, and turns an empty location into "App".
		/// </summary>
		private static String AddCurrentNamespaceToLocationIfNeeded(String location, IProjectElement curProject, IProjectElement project)
		{
			if(SolriNex.Language == null || !SolriNex.Language.IsBasic)
				return location;
			// Normalizes null to empty so the Length and StartsWith checks below cannot fail.
			if(location == null || location.Length == 0)
				location = String.Empty;
			if(project == null || project != curProject || curProject.RootNamespace == null || curProject.RootNamespace.Length == 0)
				return location;
			String curNamespace = curProject.RootNamespace;
			if(location.Length == 0)
				return curNamespace;
			if(location.StartsWith(curNamespace + "."))
				return location;
			return String.Format("{0}.{1}", curNamespace, location);
		}
		/// <summary>
		/// Keeps the first occurrence of each name in the original order; the Hashtable lookup is
		/// an exact, case-sensitive match.
		/// </summary>
		private static StringCollection GetUnicNames(StringCollection names)
		{
			if(names == null)
				return null;
			StringCollection unicNames = new StringCollection();
			Hashtable processed = new Hashtable();
			int count =  names.Count;
			for(int i = 0; i < count; i++)
			{
				String curTail = names[i];
				if(processed.ContainsKey(curTail))
					continue;
				processed.Add(curTail, curTail);
				unicNames.Add(curTail);
			}
			return unicNames;
		}
		private static String GetNamespaceReferenceName(IElement reference)
		{
			String[] unused;
			return GetNamespaceReferenceName(reference, out unused);
		}
		/// <summary>
		/// The returned name is the grouping key for duplicates: the alias's name for an alias,
		/// otherwise the name as written. qualifiedNames holds that name and, for a non-alias whose
		/// expression resolves to a namespace, also the resolved namespace's full name, so a used
		/// namespace matches either spelling.
		/// </summary>
		private static String GetNamespaceReferenceName(IElement reference, out String[] qualifiedNames)
		{
			String result = String.Empty;
			qualifiedNames = null;
			ArrayList names = new ArrayList();
			INamespaceReference namespaceRef = reference as INamespaceReference;
			if(namespaceRef == null)
				return result;
			if(namespaceRef.IsAlias && namespaceRef.NameExpression != null)
				result = namespaceRef.NameExpression.Name;
			else
				result = namespaceRef.Name;
			names.Add(result);
			if(!namespaceRef.IsAlias)
			{
				IExpression refExpression = namespaceRef.Expression;
				INamespaceElement ns = refExpression == null ? null : refExpression.GetDeclaration() as INamespaceElement;
				String fullName = GetFullName(ns);
				if(!string.IsNullOrEmpty(fullName))
					names.Add(fullName);
			}
			qualifiedNames = (String[])names.ToArray(typeof(String));
			return result;
		}
		/// <summary>
		/// Picks the nearest enclosing member, then type, then namespace, and falls back to the
		/// file; duplicate references are ranked by this scope.
		/// </summary>
		private static IElement GetElementScope(IElement element)
		{
			IElement scope = element.ParentMember;
			if(scope != null)
				return scope;
			scope = element.ParentType;
			if(scope != null)
				return scope;
			scope = element.ParentNamespace;
			if(scope != null)
				return scope;
			return element.FirstFile;
		}
		/// <summary>
		/// Walks up the ParentNamespace chain from the element, innermost first, prefixing each
		/// name with the project root namespace and the language's type access operator when the
		/// project has a root namespace.
		/// </summary>
		private static StringCollection GetParentNamespaces(IElement element)
		{
			StringCollection result = new StringCollection();
			IProjectElement curProject = element.Project;
			IElement ns = element;
			while(ns != null)
			{
				ns = ns.ParentNamespace;
				if(ns != null)
				{
					string name = ns.FullName;
					if (curProject != null && curProject.RootNamespace != null && curProject.RootNamespace.Length > 0)
						name = curProject.RootNamespace + ParserServices.LanguageService.TypeAccessOperator + name;
					result.Add(name);
				}
			}
			return result;
		}
		/// <summary>
		/// A null or empty name never matches; String.Compare ignores case when isCaseSensitive is
		/// false.
		/// </summary>
		private static bool Contains(StringCollection names, String name, bool isCaseSensitive)
		{
			if(names == null || string.IsNullOrEmpty(name))
				return false;
			int count = names.Count;
			for(int i = 0; i < count; i++)
				if(String.Compare(names[i], name, !isCaseSensitive) == 0)
			    return true;
			return false;
		}
		/// <summary>
		/// True as soon as any one spelling of the reference is in the used set.
		/// </summary>
		private static bool Contains(StringCollection names, String[] qualifiedNames, bool isCaseSensitive)
		{
			if(names == null || qualifiedNames == null)
				return false;
			int count = qualifiedNames.Length;
			for(int i = 0; i < count; i++)
				if(Contains(names, qualifiedNames[i], isCaseSensitive))
			    return true;
			return false;
		}
		/// <summary>
		/// Two passes: CollectUnUsed marks unmatched references and groups every reference by name
		/// in processedReferences, then CollectDuplicates adds redundant copies from those groups.
		/// Returns null when there is nothing to check.
		/// </summary>
		private static IElementCollection GetUnusedReferences(IElementCollection allReferences, StringCollection usedNamespaces)
		{
			if(allReferences == null || allReferences.Count == 0)
				return null;
			Hashtable processedReferences = new Hashtable();
			IElementCollection result = CollectUnUsed(allReferences, usedNamespaces, processedReferences);
			CollectDuplicates(processedReferences, result);
			return result;
		}
		private static void CollectDuplicates(Hashtable processedReferences, IElementCollection result)
		{
			if(processedReferences == null || result == null)
				return;
			IDictionaryEnumerator e = processedReferences.GetEnumerator();
			while(e.MoveNext())
			{
				IElementCollection curList = e.Value as IElementCollection;
				if(curList == null || curList.Count <= 1)
					continue;
				IElementCollection unusedDuplicates = GetUnUsedDuplicates(curList);
				if(unusedDuplicates == null)
					continue;
				foreach(IElement element in unusedDuplicates)
				{
					if(!result.Contains(element))
						result.Add(element);
				}
			}
		}
		private static IElementCollection CollectUnUsed(IElementCollection allReferences, StringCollection usedNamespaces, Hashtable processedReferences)
		{
			IElementCollection result = new IElementCollection();
			if(allReferences == null || usedNamespaces == null || processedReferences == null)
				return result;
			foreach(IElement reference in allReferences)
			{
				if(reference == null)
					continue;
				String[] qualifiedNames;
				String referenceName = GetNamespaceReferenceName(reference, out qualifiedNames);
				StringCollection parentNamespaces = GetParentNamespaces(reference);
				bool isCaseSensitive = SolriNex.Language != null && SolriNex.Language.IsCaseSensitive;
				// A reference is unused when none of its spellings is in the used set, or when its
				// written name equals a namespace it is already declared inside; the second test
				// uses StringCollection.Contains and so is case-sensitive.
				if(!Contains(usedNamespaces, qualifiedNames, isCaseSensitive) || parentNamespaces.Contains(referenceName))
					result.Add(reference);
				AddReference(processedReferences, reference);
			}
			return result;
		}
		/// <summary>
		/// Hashtable.Add throws on a repeated key; AddReference keeps each group free of repeats,
		/// so each reference is added once. A reference with no scope is left out and later reads
		/// as a null scope.
		/// </summary>
		private static IElementCollection GetUnUsedDuplicates(IElementCollection references)
		{
			Hashtable scopes = new Hashtable();
			foreach (IElement reference in references)
			{
				IElement scope = GetElementScope(reference);
				if (scope != null)
					scopes.Add(reference, scope);
			}
			return GetUnUsedDuplicates(scopes, references);
		}
		/// <summary>
		/// Keeps the reference with the widest scope, reports every reference whose scope lies
		/// inside it, removes both from the list and repeats on what remains. The passed collection
		/// is modified. Example: for two identical references, one at file level whose scope
		/// resolves to the source file and one inside namespace N, the file one is kept and the one
		/// in N is reported.
		/// </summary>
		private static IElementCollection GetUnUsedDuplicates(Hashtable scopes, IElementCollection references)
		{
			if(references == null || references.Count <= 1)
				return null;
			IElement largestScopeReference = GetLargestScopeReference(scopes, references);
			if(largestScopeReference == null)
				return null;
			IElementCollection innerReferences = GetInnerReferences(largestScopeReference, scopes, references);			
			references.Remove(largestScopeReference);
			IElementCollection duplicates = new IElementCollection();
			if(innerReferences != null)
			{
				foreach (IElement reference in innerReferences)
				{
				    duplicates.Add(reference);
				    references.Remove(reference);
				}
			}
			// With one or no references left there is nothing that can duplicate, which ends the
			// recursion.
			if (references.Count <= 1)
				return duplicates;
			IElementCollection nonDuplicates = GetUnUsedDuplicates(scopes, references);
			if(nonDuplicates != null)
			{
				foreach (IElement reference in nonDuplicates) 
				{
				    duplicates.Add(reference);
				}
			}
			return duplicates;
		}
		/// <summary>
		/// Collects the other references whose scope lies inside the widest one; by IsInnerScope's
		/// rule that is all of them when the widest scope is a source file.
		/// </summary>
		private static IElementCollection GetInnerReferences(IElement largestScopeReference, Hashtable scopes, IElementCollection references)
		{
			IElementCollection result = new IElementCollection();
			if(largestScopeReference == null || scopes == null || references == null)
				return result;
			IElement largestScope = scopes[largestScopeReference] as IElement;
			foreach (IElement reference in references)
			{
				if(reference == largestScopeReference)
					continue;
				IElement curScope = scopes[reference] as IElement;
				if(IsInnerScope(largestScope, curScope))
				    result.Add(reference);
			}
			return result;
		}
		/// <summary>
		/// result holds the widest scope seen so far and ind the index of its reference; a scope
		/// that contains the current one replaces it, so the first of several unrelated scopes
		/// wins.
		/// </summary>
		private static IElement GetLargestScopeReference(Hashtable scopes, IElementCollection references)
		{
			IElement result = null;
			int ind = -1;
			int count = references.Count;
			for(int i = 0; i < count; i++)
			{
				IElement curScope = scopes[references[i]] as IElement;
				if(result == null || IsInnerScope(curScope, result))
				{
					result = curScope;
					ind = i;
				}
			}
			if(ind >= 0)
				return references[ind];
			return null;
		}
		/// <summary>
		/// Groups references by their written or alias name; a new name opens a new collection and
		/// a repeated element is not added twice.
		/// </summary>
		private static void AddReference(Hashtable processedReferences, IElement reference)
		{
			String refName = GetNamespaceReferenceName(reference);
			IElementCollection curColl = processedReferences[refName] as IElementCollection;
			if(curColl == null)
			{
				curColl = new IElementCollection();
				processedReferences.Add(refName, curColl);
			}
			if(!curColl.Contains(reference))
				curColl.Add(reference);
		}
		/// <summary>
		/// True when scope2 lies inside scope1; any scope counts as inside a source file, and null
		/// never nests.
		/// </summary>
		private static bool IsInnerScope(IElement scope1, IElement scope2)
		{
			if(scope1 == null || scope2 == null)
				return false;
			if(scope2.IsParentedBy(scope1))
				return true;
			return scope1 is ISourceFile;
		}
		/// <summary>
		/// Consecutive reference siblings share one group and any other node closes it. Each node
		/// list starts without an open group, so references inside a nested namespace form their
		/// own groups.
		/// </summary>
		private static void CollectNamespaceReferencesFromNodes(NodeList nodes, ArrayList groups)
		{
			if(nodes == null || nodes.Count == 0)
				return;
			NamespaceReferenceGroup group = null;
			int count = nodes.Count;
			for(int i = 0; i < count; i++)
				CollectNamespaceReferences(nodes[i] as LanguageElement, groups, ref group);
		}
		private static void CollectNamespaceReferences(LanguageElement scope, ArrayList groups, ref NamespaceReferenceGroup group)
		{
			// Comments are skipped without closing the open group, so a comment between directives
			// does not split a run.
			if(scope == null || scope is Comment || scope is XmlDocComment)
				return;
			if(scope is NamespaceReference)
			{
				if(group == null)
					group = new NamespaceReferenceGroup();
				group.AddReference(scope as NamespaceReference);
			}
			else
			{
				if(group != null)
					groups.Add(group);
				group = null;
			}
			if(NeedsRecuriveReferenceSearching(scope))
			{
				CollectNamespaceReferencesFromNodes(scope.DetailNodes, groups);
				CollectNamespaceReferencesFromNodes(scope.Nodes, groups);
			}
		}
		private static void CollectNamespaceReferencesFromNodes(NodeList nodes, LanguageElementCollection collection, bool recursiveSearch)
		{
			if(nodes == null || nodes.Count == 0)
				return;
			int count = nodes.Count;
			for(int i = 0; i < count; i++)
				CollectNamespaceReferences(nodes[i] as LanguageElement, collection, recursiveSearch);
		}
		/// <summary>
		/// Namespaces are always searched inside; members are searched only for C++, which can
		/// place directives inside them.
		/// </summary>
		private static bool NeedsRecuriveReferenceSearching(IElement scope)
		{
			if(scope is INamespaceElement)
				return true;
			if(SolriNex.Language == null || !SolriNex.Language.IsCPlusPlus)
				return false;
			return MemberFilter.IsMember(scope);
		}
		/// <summary>
		/// With recursiveSearch false only the nodes passed in are checked, which for a file means
		/// its top-level nodes.
		/// </summary>
		private static void CollectNamespaceReferences(LanguageElement scope, LanguageElementCollection collection, bool recursiveSearch)
		{
			if(scope == null)
				return;
			if(scope is NamespaceReference)
				collection.Add(scope);
			if(!recursiveSearch)
				return;
			if(NeedsRecuriveReferenceSearching(scope))
			{
				CollectNamespaceReferencesFromNodes(scope.DetailNodes, collection, recursiveSearch);
				CollectNamespaceReferencesFromNodes(scope.Nodes, collection, recursiveSearch);
			}
		}
		#endregion
		/// <summary>
		/// Gathers every name that could bring a declaration into reach: its parent type or
		/// namespace, an extension method's namespace, its own full name, and for a member of a
		/// module the module's parent as well.
		/// </summary>
		private static List<String> CollectionParentLocations(IElement declaration)
		{
			List<String> result = new List<String>();
			String location = GetParentTypeOrNamespaceLocation(declaration);
			if(!string.IsNullOrEmpty(location))
				result.Add(location);
			location = GetParentNamespaceLocationForExtensionMethod(declaration);
			if(!string.IsNullOrEmpty(location))
				result.Add(location);
			location = GetTypeLocation(declaration);
			if(!string.IsNullOrEmpty(location))
				result.Add(location);
			if(declaration.Parent is IModuleElement)
			{
				location = GetParentTypeOrNamespaceLocation(declaration.Parent);
				if(!string.IsNullOrEmpty(location))
					result.Add(location);
			}
			return result;
		}
		/// <summary>
		/// StringCollection.Contains is case-sensitive, so only exact repeats are dropped.
		/// </summary>
		private static void CollectParentLocations(StringCollection result, IProjectElement curProject, IElement declaration, IProjectElement project)
		{
			List<String> references = CollectionParentLocations(declaration);
			foreach(String ns in references)
			{
				String nsName = AddCurrentNamespaceToLocationIfNeeded(ns, curProject, project);
				if(!string.IsNullOrEmpty(nsName) && !result.Contains(nsName))
					result.Add(nsName);
			}
		}
		/// <summary>
		/// Adds each element the source-model enumerator yields that passes the INamespaceReference
		/// filter.
		/// </summary>
		public static IElementCollection GetNamespaceReferencesFromFile(ISourceFile file)
		{
			IElementCollection collection = new IElementCollection();
			ElementTypeFilter filter = new ElementTypeFilter(typeof(INamespaceReference));
			IEnumerable<IElement> enumerator = SourceModelUtils.GetElementEnumerator(file, filter);
			foreach(IElement element in enumerator)
				collection.Add(element);
			return collection;
		}
		public static LanguageElementCollection GetNamespaceReferencesFromFile(SourceFile file, bool recursiveSearch)
		{
			if(file == null)
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			CollectNamespaceReferencesFromNodes(file.Nodes, result, recursiveSearch);
			return result;
		}
		public static NamespaceReferenceGroup[] GetNamespaceReferenceGroupsFromFile(SourceFile file)
		{
			if(file == null)
				return null;
			ArrayList result = new ArrayList();
			CollectNamespaceReferencesFromNodes(file.Nodes, result);
			return (NamespaceReferenceGroup[])result.ToArray(typeof(NamespaceReferenceGroup));
		}
		public static StringCollection GetOptimalReferences(ISourceFile file,
			IElementCollection presentNamespaceReferences)
		{
			return GetOptimalReferences(null, file, presentNamespaceReferences);
		}
		/// <summary>
		/// The filter and resolver refer to each other, so Resolver must be set before Resolve
		/// runs; cache may be null. Query expressions need System.Linq without naming a
		/// declaration, so it is added whenever the filter saw a query. Aliases the filter reports
		/// are added as they are. Each resolved declaration then adds its parent locations.
		/// </summary>
		public static StringCollection GetOptimalReferences(ScopeResolveResult cache, ISourceFile file,
			IElementCollection presentNamespaceReferences)
		{
			StringCollection namespaces = new StringCollection();
			OptimizeReferencesFilter filter = new OptimizeReferencesFilter(file, presentNamespaceReferences);
			ScopeReferencesResolver resolver = new ScopeReferencesResolver(filter);
			resolver.ResolvedResultCache = cache;
			filter.Resolver = resolver;
			ScopeResolveResult result = resolver.Resolve(file, true);
			if (filter.HasQueries)
				namespaces.Add("System.Linq");
			String[] aliases = filter.UsedAliases;
			if (aliases != null && aliases.Length > 0)
				namespaces.AddRange(aliases);
			IElement[] declarations = result.Declarations;
			if(declarations == null || declarations.Length == 0)
				return namespaces;
			IProjectElement curProject = file.Project;
			for(int i = 0, count = declarations.Length; i < count; i++)
			{
				IElement curDeclaration = declarations[i];
				if(curDeclaration != null)
				{
					IProjectElement project = curDeclaration.Project;
					CollectParentLocations(namespaces, curProject, curDeclaration, project);
				}
			}
			return namespaces;
		}
		public static IElementCollection GetUnusedReferences(ISourceFile file, bool storeSystem)
		{
			return GetUnusedReferences(null, file, storeSystem);
		}
		/// <summary>
		/// Returns null when the file has no namespace references. With storeSystem, "System" is
		/// added to the used names so a reference that resolves to it counts as used.
		/// </summary>
		public static IElementCollection GetUnusedReferences(ScopeResolveResult resolveResult, ISourceFile file, bool storeSystem)
		{
			IElementCollection allReferences = GetNamespaceReferencesFromFile(file);
			if(allReferences == null || allReferences.Count == 0)
				return null;
			StringCollection usedNamespaces = GetOptimalReferences(resolveResult, file, allReferences);
			if(usedNamespaces == null)
				return null;
            if (storeSystem)
                usedNamespaces.Add("System");
			return GetUnusedReferences(allReferences,  usedNamespaces);
		}
	}
	#endregion
}
