/*
 * Caches, per namespace or type element, the extension methods it declares, grouped by method
 * name. Get fills an element's entry on first request, under a lock. For a namespace, the entry
 * gathers extension methods from its module or static types; for a type, only its own. The result
 * is hashed by name into a HybridObjectStorage, and later requests read from that storage until
 * Clear empties it.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class ExtensionMethodsCache {
		Hashtable _Cache;
	  
		public ExtensionMethodsCache() {
			_Cache = new Hashtable();
		}

		bool Contains(IElement node) {
			return _Cache.ContainsKey(node);
		}
		IElementCollection GetFromCache(IElement node, string name, bool isCaseSensitive) {
			if(!Contains(node))
				return null;
			// An element that is neither a namespace nor a type is cached with a null value, so it
			// is found here but yields null and is never scanned again.
			HybridObjectStorage cachedElementMethods = _Cache[node] as HybridObjectStorage;
			if(cachedElementMethods == null)
				return null;
			return cachedElementMethods.Get(name, !isCaseSensitive) as IElementCollection;
		}
		HybridObjectStorage HashElementsByName(IElementCollection methods) {
			if(methods == null)
				return null;
			// Overloads share one collection: two methods named Where end up as a single two-item
			// collection under the key Where.
			HybridObjectStorage result = new HybridObjectStorage();
			int count = methods.Count;
			for(int i = 0; i < count; i++) {
				IElement method = methods[i];
				string name = method.Name;
				IElementCollection hashedElements = null;
				if(result.Contains(name))
					hashedElements = result.Get(name) as IElementCollection;
				else {
					hashedElements = new IElementCollection();
					result.Add(name, hashedElements);
				}
				hashedElements.Add(method);
			}
			return result;
		}
		bool CanContainExtensionMethods(ITypeElement type) {
			return type != null && (type is IModuleElement || type.IsStatic);
		}
		void GetExtensionMethods(IElementCollection result, ITypeElement type) {
			if(result == null || type == null)
				return;
			if(!CanContainExtensionMethods(type))
				return;
			// The assembly model is asked to complete the type before Members is read, so the scan
			// sees its full member list.
			if(type.AssemblyModel != null)
				type.AssemblyModel.CompleteElementIfNeeded(type);
			IMemberElementCollection members = type.Members;
			int count = members.Count;
			for(int i = 0; i < count; i++) {
				IMethodElement method = members[i] as IMethodElement;
				if(method != null && method.IsExtensionMethod())
					result.Add(method);
			}
		}
		IElementCollection GetExtensionMethodsFromNamespace(INamespaceElement nameSpace) {
			if(nameSpace == null)
				return null;
			IElementCollection result = new IElementCollection();
			ITypeElementCollection types = nameSpace.Types;
			int count = types.Count;
			for(int i = 0; i < count; i++)
				GetExtensionMethods(result, types[i]);
			return result;
		}
		IElementCollection GetExtensionMethodsFromType(ITypeElement type) {
			if(type == null)
				return null;
			IElementCollection result = new IElementCollection();
			GetExtensionMethods(result, type);
			return result;
		}
		IElementCollection GetExtensionMethods(IElement element) {
			if(element == null)
				return null;
			INamespaceElement nameSpace = element as INamespaceElement;
			if(nameSpace != null)
				return GetExtensionMethodsFromNamespace(nameSpace);
			ITypeElement type = element as ITypeElement;
			if(type != null)
				return GetExtensionMethodsFromType(type);
			return null;
		}
		void AddToCache(IElement element) {
			IElementCollection elementMethods = GetExtensionMethods(element);
			HybridObjectStorage hashedElementMethods = HashElementsByName(elementMethods);
			_Cache.Add(element, hashedElementMethods);
		}
		public IElementCollection Get(IElement element, string name, bool isCaseSensitive) {
			if(element == null)
				return null;
			// The lock keeps the check and the Add together; Hashtable.Add throws on a duplicate
			// key, so two threads filling the same element at once would otherwise fail.
			lock(this) {
				if(!Contains(element))
					AddToCache(element);
				return GetFromCache(element, name, isCaseSensitive);
			}
		}
		public void Clear() {
			_Cache.Clear();
		}
	}
}
