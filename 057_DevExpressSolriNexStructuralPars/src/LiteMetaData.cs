/*
 * Indexes the types of one metadata module and turns them into lite code-model elements. Load
 * makes a fresh converter and runs LoadTypes, which fills three name-keyed storages: namespace to
 * its types, type name to a wrapper with the type and its nested types, and parent namespace to
 * its child namespaces. It then builds a namespace element for each indexed namespace and a type
 * element with members for each indexed type name. TypeInfoWrapper gathers nested types while
 * indexing. MetaDataItem packages either a namespace's types and child namespaces or a type's
 * nested types and members for the builders.
 */
using System;
using System.Collections;

using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.SolriNex.StructuralParser {
	internal class MetaDataAssemblyContext {
		HybridObjectStorage _Namespaces;
		HybridObjectStorage _Types;
		HybridObjectStorage _ChildNamespaces;
		IMetaDataScope _Scope;
		LiteMetaDataConverter _Converter;
		bool _LoadInvalidTypes;

		public MetaDataAssemblyContext(IMetaDataScope scope) {
			this._Scope = scope;
			_Namespaces = new HybridObjectStorage();
			_Types = new HybridObjectStorage();
			_ChildNamespaces = new HybridObjectStorage();
		}

		/// <summary>
		/// Indexed by character code; only '$', '&lt;' and '?' are marked, so a name is judged by
		/// its first character alone.
		/// </summary>
		static bool[] BuildInvalidChars() {
			bool[] invalidChars = new bool[256];
			invalidChars['$'] = true;
			invalidChars['<'] = true;
			invalidChars['?'] = true;
			return invalidChars;
		}
		static bool[] _InvalidChars = BuildInvalidChars();

		/// <summary>
		/// Every type is checked by its nested name, but only public types are also checked by full
		/// name; a null type counts as invalid, and setting LoadInvalidTypes accepts everything.
		/// </summary>
		bool IsInvalidType(ITypeInfo type) {
			if(LoadInvalidTypes)
				return false;
			if(type == null || IsInvalidName(type.NestedName))
				return true;
			if(type.Visibility == Visibility.Public && IsInvalidName(type.FullName))
				return true;
			return false;
		}
		static bool IsInvalidName(string name) {
			// Controls the inability of the system to display some objects contained in an assembly
			if(string.IsNullOrEmpty(name))
				return false;
			// Characters past the table, such as code 300, are never invalid; e.g. "<Module>"
			// starts with '<' and is rejected, while "List`1" passes.
			char ch0 = name[0];
			return ch0 < _InvalidChars.Length && _InvalidChars[ch0];
		}

		/// <summary>
		/// Records the name under its parent and walks upward: for A.B.C it adds A.B.C to the
		/// children of A.B, then A.B to the children of A, and stops at A, which has no dot.
		/// </summary>
		private void CollectChildNamespace(string name) {
			if(name == null || name.Length == 0)
				return;
			int index = name.LastIndexOf('.');
			if(index < 0)
				return;
			string parentNamespace = name.Substring(0, index);
			// Each child table maps a full name to itself and works as a set, so a repeated child
			// is skipped.
			Hashtable children = ChildNamespaces[parentNamespace] as Hashtable;
			if(children != null) {
				if(!children.ContainsKey(name))
					children.Add(name, name);
			}
			else {
				children = new Hashtable();
				children.Add(name, name);
				ChildNamespaces.Add(parentNamespace, children);
			}
			CollectChildNamespace(parentNamespace);
		}

		/// <summary>
		/// Returns true when the namespace has a non-nested type or a child namespace; the out
		/// arrays are empty, never null. Nested types are stored in the namespace table too but are
		/// left out here.
		/// </summary>
		private bool GetNamespace(string fullName, bool caseSensitive, out ITypeInfo[] types, out string[] childNamespaces) {
			types = new ITypeInfo[0];
			childNamespaces = new string[0];
			object obj = this.Namespaces.Get(fullName, caseSensitive);
			if(obj != null) {
				Hashtable namespaceTypes = (Hashtable)obj;
				ICollection namespaceEnumerable = namespaceTypes.Values;
				ArrayList resultTypes = new ArrayList();
				IEnumerator enumerator = namespaceEnumerable.GetEnumerator();
				while(enumerator.MoveNext()) {
					ITypeInfo type = enumerator.Current as ITypeInfo;
					if(type != null && !type.IsNested)
						resultTypes.Add(type);
				}
				types = new ITypeInfo[resultTypes.Count];
				resultTypes.CopyTo(types, 0);
			}
			object childObj = ChildNamespaces.Get(fullName, caseSensitive);
			if(childObj != null) {
				ICollection namespaceEnumerable = ((Hashtable)childObj).Values;
				childNamespaces = new string[namespaceEnumerable.Count];
				namespaceEnumerable.CopyTo(childNamespaces, 0);
			}

			return types.Length > 0 || childNamespaces.Length > 0;
		}

		private bool GetTypeInfo(string fullName, bool caseSensitive, out ITypeInfo type, out ITypeInfo[] nestedTypes) {
			type = null;
			nestedTypes = null;
			object obj = Types.Get(fullName, !caseSensitive);
			if(obj != null) {
				type = ((TypeInfoWrapper)obj).Type;
				nestedTypes = ((TypeInfoWrapper)obj).NestedTypes;
			}
			return type != null;
		}

		private bool GetMetaDataItem(string fullName, LanguageElementType elementType, bool caseSensitive, out MetaDataItem item) {
			item = null;
			if(elementType == LanguageElementType.Namespace) {
				ITypeInfo[] types;
				string[] childNamespaces;
				if(GetNamespace(fullName, caseSensitive, out types, out childNamespaces)) {
					item = new MetaDataItem(types, childNamespaces);
					return true;
				}
			}
			else {
				ITypeInfo type;
				ITypeInfo[] nestedTypes;
				if(GetTypeInfo(fullName, caseSensitive, out type, out nestedTypes)) {
					item = new MetaDataItem(type, nestedTypes);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// With no element kind given, the type lookup runs first, so a name indexed both as a type
		/// and as a namespace yields the type.
		/// </summary>
		private bool GetMetaDataItem(string fullName, bool caseSensitive, out MetaDataItem item) {
			item = null;
			ITypeInfo type;
			ITypeInfo[] nestedTypes;
			if(GetTypeInfo(fullName, caseSensitive, out type, out nestedTypes)) {
				item = new MetaDataItem(type, nestedTypes);
				return true;
			}
			ITypeInfo[] types;
			string[] childNamespaces;
			if(GetNamespace(fullName, caseSensitive, out types, out childNamespaces)) {
				item = new MetaDataItem(types, childNamespaces);
				return true;
			}
			return false;
		}
		private INamespaceElement BuildNamespace(IElementCollection collector, string fullName, bool caseSensitive) {
			ITypeInfo[] types;
			string[] childNamespaces;
			if(GetNamespace(fullName, caseSensitive, out types, out childNamespaces)) {
				return LiteModelUtils.RequestMetaDataNamespace(collector, fullName);
			}
			return null;
		}
		private IElement BuildType(IElementCollection collector, string fullName, bool caseSensitive) {
			ITypeInfo type;
			ITypeInfo[] nestedTypes;
			if(!GetTypeInfo(fullName, caseSensitive, out type, out nestedTypes))
				return null;
			if(type == null)
				return null;
			// A type with nested types may already be in the collector, and that element is
			// returned instead of being converted again; types without nested types always go to
			// the converter.
			if(nestedTypes != null && nestedTypes.Length > 0) {
				ITypeElement result = LiteModelUtils.FindElementByFullName(collector, fullName, caseSensitive) as ITypeElement;
				if(result != null)
					return result;
			}
			return Converter.BuildType(collector, type);
		}
		private IElement BuildNewElement(IElementCollection collector, string fullName, bool caseSensitive) {
			if(fullName == null || fullName.Length == 0)
				return null;
			// Type lookup comes first, then namespace; any exception from either becomes a null
			// result.
			try {
				IElement element;
				element = BuildType(collector, fullName, caseSensitive);
				if(element != null)
					return element;
				element = BuildNamespace(collector, fullName, caseSensitive);
				if(element != null)
					return element;
			}
			catch {
			}
			return null;
		}

		/// <summary>
		/// The storages are replaced rather than cleared, so each load starts from empty indexes; a
		/// null scope leaves them empty.
		/// </summary>
		void LoadTypes() {
			_Namespaces = new HybridObjectStorage();
			_Types = new HybridObjectStorage();
			_ChildNamespaces = new HybridObjectStorage();
			if(Scope == null)
				return;
			IModuleInfo module = Scope.Module;
			ITypeInfo[] types = module.Types;
			int typeCount = types.Length;
			for(int i = 0; i < typeCount; i++) {
				ITypeInfo type = types[i];
				if(type == null)
					continue;
				if(IsInvalidType(type))
					continue;
				string fullName = type.FullName;
				// A nested type is keyed by the name from MetaDataUtils.GetFullTypeName and is
				// also added to its parent's wrapper. If the parent hasn't come up yet, its
				// wrapper is created here, so the nested list can grow before the parent is
				// reached.
				if(type.IsNested) {
					fullName = MetaDataUtils.GetFullTypeName(type);
					ITypeInfo parentType = type.ParentType;
					string parentFullName = parentType.FullName;
					if(parentType.IsNested)
						parentFullName = MetaDataUtils.GetFullTypeName(parentType);
					if(parentFullName == null)
						parentFullName = string.Empty;
					object parentInfoWrapper = _Types[parentFullName];
					TypeInfoWrapper infoWrapper = null;
					if(parentInfoWrapper == null) {
						infoWrapper = new TypeInfoWrapper(parentType);
						_Types.Add(parentFullName, infoWrapper);
					}
					else
						infoWrapper = (TypeInfoWrapper)parentInfoWrapper;
					infoWrapper.AddNestedType(type);
				}
				if(fullName == null)
					fullName = string.Empty;
				// The type's own wrapper is added only when missing, so a parent whose wrapper was
				// made early for a nested type keeps the nested types gathered so far.
				object foundWrapper = _Types[fullName];
				if(foundWrapper == null)
					_Types.Add(fullName, new TypeInfoWrapper(type));
				string ns = type.Namespace;
				if(ns == null)
					ns = string.Empty;
				Hashtable namespaceTypes = null;
				// Within a namespace, types are keyed by simple name and the first one wins; a
				// null namespace is keyed as the empty string.
				foundWrapper = _Namespaces[ns];
				if(foundWrapper != null) {
					namespaceTypes = (Hashtable)foundWrapper;
					foundWrapper = namespaceTypes[type.Name];
					if(foundWrapper == null)
						namespaceTypes.Add(type.Name, type);
				}
				else {
					namespaceTypes = new Hashtable();
					namespaceTypes.Add(type.Name, type);
					_Namespaces.Add(ns, namespaceTypes);
				}
				CollectChildNamespace(ns);
			}
		}
		void SetTypes(IElementCollection rootElements, string[] names, bool caseSensitive) {
			if(names == null)
				return;
			int nameCount = names.Length;
			for(int j = 0; j < nameCount; j++) {
				string name = names[j];
				if(string.IsNullOrEmpty(name))
					continue;
				// Each indexed name is built and then filled with members by BuildChildren, which
				// ignores a null or non-lite result.
				IElement anElement = BuildType(rootElements, name, caseSensitive);
				BuildChildren(name, anElement);
			}
		}
		void SetNamespaces(IElementCollection rootElements, string[] names, bool caseSensitive) {
			if(names == null)
				return;
			int nameCount = names.Length;
			for(int j = 0; j < nameCount; j++) {
				string name = names[j];
				if(string.IsNullOrEmpty(name))
					continue;
				BuildNamespace(rootElements, name, caseSensitive);
			}
		}
		void BuildChildren(string fullName, IElement element) {
			LiteElement liteElement = element as LiteElement;
			if(liteElement == null)
				return;
			MetaDataItem item;
			// This lookup is always case-sensitive, and namespace elements get no children along
			// this path.
			if(!GetMetaDataItem(fullName, liteElement.ElementType, true, out item))
				return;
			if(!item.IsNamespace) {
				LiteMetaDataTypeElement parentType = liteElement as LiteMetaDataTypeElement;
				if(parentType == null)
					return;
				Converter.BuildTypeChildren(parentType, item.Members, null);
			}
		}

		public void Load(IElementCollection rootElements) {
			// Each load gets a new converter with its own string storage; namespaces are then
			// built before types, both from case-sensitive name lists.
			_Converter = new LiteMetaDataConverter(new GlobalStringStorage());
			LoadTypes();
			bool caseSensitive = true;
			string[] names = _Namespaces.GetAllNames(caseSensitive);
			SetNamespaces(rootElements, names, caseSensitive);
			names = _Types.GetAllNames(caseSensitive);
			SetTypes(rootElements, names, caseSensitive);
		}
		IMetaDataScope Scope {
			get { return _Scope; }
		}
		LiteMetaDataConverter Converter {
			get { return _Converter; }
		}
		internal bool LoadInvalidTypes {
			get { return _LoadInvalidTypes; }
			set { _LoadInvalidTypes = value; }
		}
		public HybridObjectStorage Namespaces {
			get { return _Namespaces; }
		}
		public HybridObjectStorage Types {
			get { return _Types; }
		}
		public HybridObjectStorage ChildNamespaces {
			get { return _ChildNamespaces; }
		}
	}
	class TypeInfoWrapper {
		public readonly ITypeInfo Type;
		ArrayList _NestedTypes;
		public TypeInfoWrapper(ITypeInfo type) {
			this.Type = type;
		}
		public void AddNestedType(ITypeInfo type) {
			if(_NestedTypes == null)
				_NestedTypes = new ArrayList();
			_NestedTypes.Add(type);
		}
		/// <summary>
		/// Null when no nested type was added; otherwise each read makes a new array, so callers
		/// can't change the wrapper's list through it.
		/// </summary>
		public ITypeInfo[] NestedTypes {
			get {
				if(_NestedTypes == null)
					return null;
				return (ITypeInfo[])_NestedTypes.ToArray(typeof(ITypeInfo));
			}
		}
	}
	class MetaDataItem {
		public readonly bool IsNamespace;
		public readonly ITypeInfo Type;
		public readonly ITypeInfo[] Types;
		public readonly string[] ChildNamespaces;
		public readonly IMemberInfo[] Members;
		public readonly ITypeInfo[] NestedTypes;
		/// <summary>
		/// Direct child count: types plus child namespaces for a namespace, nested types plus
		/// collected members for a type.
		/// </summary>
		public readonly int ChildrenCount;
		public MetaDataItem(ITypeInfo[] types, string[] childNamespaces) {
			this.IsNamespace = true;
			this.Types = types;
			this.ChildNamespaces = childNamespaces;
			if(types != null)
				ChildrenCount += types.Length;
			if(childNamespaces != null)
				ChildrenCount += childNamespaces.Length;
		}
		public MetaDataItem(ITypeInfo type, ITypeInfo[] nestedTypes) {
			this.IsNamespace = false;
			this.Type = type;
			this.NestedTypes = nestedTypes;
			if(nestedTypes != null)
				ChildrenCount += nestedTypes.Length;
			// MembersCollection
			ArrayList members = new ArrayList();
			if(type.Fields != null)
				members.AddRange(type.Fields);
			// Property and event accessor names go into conflictNames so that CollectMethods
			// leaves those methods out; e.g. a property Count with getter get_Count keeps the
			// method get_Count off the list.
			Hashtable conflictNames = new Hashtable();
			CollectProperties(members, type, conflictNames);
			CollectEvents(members, type, conflictNames);
			CollectMethods(members, type, conflictNames);
			ChildrenCount += members.Count;
			this.Members = (IMemberInfo[])members.ToArray(typeof(IMemberInfo));
		}

		/// <summary>
		/// Null properties are skipped; each accessor name is recorded once, because Hashtable.Add
		/// throws on a duplicate key.
		/// </summary>
		void CollectProperties (ArrayList members, ITypeInfo type, Hashtable conflictNames) {
			if (members == null || type == null)
				return;
			IPropertyInfo[] propertyInfos = type.Properties;
			if (propertyInfos == null)
				return;
			int propertyCount = propertyInfos.Length;
			for (int i = 0; i < propertyCount; i++) {
				IPropertyInfo property = propertyInfos[i];
				if (property == null)
					continue;
				members.Add(property);
				if (property.GetMethod != null && !conflictNames.ContainsKey(property.GetMethod.Name))
					conflictNames.Add(property.GetMethod.Name, property.GetMethod.Name);
				if (property.SetMethod != null && !conflictNames.ContainsKey(property.SetMethod.Name))
					conflictNames.Add(property.SetMethod.Name, property.SetMethod.Name);
			}
		}

		void CollectEvents (ArrayList members, ITypeInfo type, Hashtable conflictNames) {
			if (members == null || type == null)
				return;
			int eventCount = type.Events.Length;
			for (int i = 0; i < eventCount; i++) {
				IEventInfo eventInfo = type.Events[i];
				members.Add(eventInfo);
				if (eventInfo.AddMethod != null && !conflictNames.ContainsKey(eventInfo.AddMethod.Name))
					conflictNames.Add(eventInfo.AddMethod.Name, eventInfo.AddMethod.Name);
				if (eventInfo.RemoveMethod != null && !conflictNames.ContainsKey(eventInfo.RemoveMethod.Name))
					conflictNames.Add(eventInfo.RemoveMethod.Name, eventInfo.RemoveMethod.Name);
			}
		}

		/// <summary>
		/// Methods with an empty name or a name taken by an accessor are skipped; the rest follow
		/// the fields, properties and events in their original order.
		/// </summary>
		void CollectMethods (ArrayList members, ITypeInfo type, Hashtable conflictNames) {
			if (members == null || type == null)
				return;
			int methodCount = type.Methods.Length;
			for (int i = 0; i < methodCount; i++) {
				IMethodInfo method = type.Methods[i];
				string methodName = method.Name;
				if (string.IsNullOrEmpty(methodName))
					continue;
				if (!conflictNames.ContainsKey(methodName)) {
					members.Add(method);
				}
			}
		}
	}
}
