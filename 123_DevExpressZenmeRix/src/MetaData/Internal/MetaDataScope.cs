using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DevExpress.SolriNex.Common.Collections;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Info;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal {
	/// <summary>
	/// One opened assembly (or module): its parsed metadata, a table object for every table, and
	/// the lookups across tables that the infos need (member lists, accessors, attributes, generic
	/// parameters, constants, type names). The lookup maps are built on first use.
	/// </summary>
	internal class MetaDataScope : IMetaDataScope {
		const string STR_InternalsVisibleToAttribute = "System.Runtime.CompilerServices.InternalsVisibleToAttribute";
		const string STR_XmlnsDefinitionAttribute = "System.Windows.Markup.XmlnsDefinitionAttribute";
		const string STR_AssemblyName = "AssemblyName";
		const uint msSetter = 0x0001;
		const uint msGetter = 0x0002;
		const uint msAddOn = 0x0008;
		const uint msRemoveOn = 0x0010;
		const uint msFire = 0x0020;

		string m_Location;
		ScopeOptions m_Options;
		DateTime m_LastWriteTime;
		AssemblyParser.MetaData m_MetaData;
		MetaDataTable[] m_Tables;
		Info.AssemblyInfo m_Assembly;
		ModuleInfo m_Module;
		bool m_IsAssemblyReferencesLoaded;
		Dictionary<string, uint> m_TypeTokens;
		Dictionary<int, uint> m_EnclosingTypes;
		Dictionary<int, List<uint>> m_Interfaces;
		Dictionary<uint, List<uint>> m_CustomAttributes;
		Dictionary<uint, List<uint>> m_GenericParameters;
		Dictionary<uint, int> m_Constants;
		Dictionary<int, MethodSemanticsContainer> m_MethodSemantics;
		Dictionary<int, EventContainer> m_EventAccessors;
		Dictionary<int, PropertyContainer> m_PropertyAccessors;

		/// <summary>
		/// The location is the file the image was read from, or null for an image that came
		/// from memory.
		/// </summary>
		public MetaDataScope(byte[] image, string location, ScopeOptions options) {
			m_Location = location;
			m_Options = options;
			Load(image);
			if((options & ScopeOptions.LoadAssemblyReferences) == ScopeOptions.LoadAssemblyReferences)
				IsAssemblyReferencesLoaded = true;
		}

		void Load(byte[] image) {
			m_MetaData = AssemblyParser.MetaData.FromBytes(image);
			m_Tables = new MetaDataTable[(int)TableType.GenericParamConstraint + 1];
			for(int i = 0; i < m_Tables.Length; i++)
				m_Tables[i] = new MetaDataTable(this, i, m_MetaData.TableStream.GetRowsCount((TableType)i));
			m_TypeTokens = null;
			m_EnclosingTypes = null;
			m_Interfaces = null;
			m_CustomAttributes = null;
			m_GenericParameters = null;
			m_Constants = null;
			m_MethodSemantics = null;
			m_EventAccessors = null;
			m_PropertyAccessors = null;
			m_Assembly = GetRowCount(TableType.Assembly) == 0 ? null : new Info.AssemblyInfo(this, (uint)CorTokenType.mdtAssembly | 1);
			m_Module = new ModuleInfo(this, (uint)CorTokenType.mdtModule | 1, m_Assembly);
			if(m_Location != null && File.Exists(m_Location))
				m_LastWriteTime = File.GetLastWriteTimeUtc(m_Location);
		}

		#region Heaps and rows
		internal string GetString(uint index) {
			return m_MetaData.GetStringsHeapRow(index);
		}
		internal byte[] GetBlob(uint index) {
			return m_MetaData.GetBlobHeapRow(index);
		}
		internal Guid GetGuid(uint index) {
			return index == 0 ? Guid.Empty : m_MetaData.GetGuidHeapRow(index);
		}
		internal BaseTableScheme GetScheme(TableType type, int id) {
			return m_MetaData.TableStream.Tables.GetRow(type, id - 1);
		}
		internal MetaDataTable GetTable(TableType type) {
			return m_Tables[(int)type];
		}
		internal int GetRowCount(TableType type) {
			return m_Tables[(int)type].Count;
		}
		internal MetaDataTableRow FindRowByToken(uint token) {
			int table = (int)(token >> 24);
			if(table >= m_Tables.Length)
				return null;
			return m_Tables[table].GetRow((int)MetaDataToken.RidFromToken(token));
		}
		#endregion

		#region Ranges
		static int GetListStart(BaseTableScheme owner, TableType list) {
			switch(list) {
				case TableType.Field:
					return (int)((TypeDefScheme)owner).FieldList;
				case TableType.MethodDef:
					return (int)((TypeDefScheme)owner).MethodList;
			}
			return (int)((MethodDefScheme)owner).ParamList;
		}
		/// <summary>
		/// The rows of a list table (fields or methods of a TypeDef, params of a MethodDef) that an
		/// owner row holds: from its list start up to where the next owner row's list starts. An
		/// empty run gives last &lt; first.
		/// </summary>
		internal void GetRange(TableType owner, int ownerId, TableType list, out int first, out int last) {
			int listCount = GetRowCount(list);
			first = GetListStart(GetScheme(owner, ownerId), list);
			last = ownerId < GetRowCount(owner) ? GetListStart(GetScheme(owner, ownerId + 1), list) - 1 : listCount;
			if(last > listCount)
				last = listCount;
		}
		/// <summary>
		/// The TypeDef whose field or method list holds the row: the last TypeDef whose list starts
		/// at or before it (types with empty lists share the next type's start).
		/// </summary>
		internal uint GetDeclaringType(TableType list, int id) {
			int low = 1;
			int high = GetRowCount(TableType.TypeDef);
			int found = 0;
			while(low <= high) {
				int middle = (low + high) / 2;
				if(GetListStart(GetScheme(TableType.TypeDef, middle), list) <= id) {
					found = middle;
					low = middle + 1;
				}
				else
					high = middle - 1;
			}
			return MetaDataToken.TokenFromRid((uint)found, (uint)CorTokenType.mdtTypeDef);
		}
		/// <summary>
		/// The events or properties of a TypeDef: the run that its EventMap or PropertyMap row
		/// starts, up to the next map row's start.
		/// </summary>
		internal void GetMappedRange(TableType map, int typeId, TableType list, out int first, out int last) {
			first = 1;
			last = 0;
			int count = GetRowCount(map);
			for(int id = 1; id <= count; id++) {
				IMappingScheme row = (IMappingScheme)GetScheme(map, id);
				if(row.Parent != typeId)
					continue;
				first = (int)row.Start;
				last = id < count ? (int)((IMappingScheme)GetScheme(map, id + 1)).Start - 1 : GetRowCount(list);
				return;
			}
		}
		#endregion

		#region Types
		static string JoinName(string ns, string name) {
			return string.IsNullOrEmpty(ns) ? name : ns + "." + name;
		}
		/// <summary>
		/// The full name of a TypeDef or TypeRef, with "Outer+Inner" for nested types; null for
		/// other tokens.
		/// </summary>
		internal string GetTypeFullName(uint token) {
			MetaDataTableRow row = FindRowByToken(token);
			MetaDataTypeDefRow typeDef = row as MetaDataTypeDefRow;
			if(typeDef != null) {
				uint enclosing = CorTypeAttr.IsTdNested(typeDef.Flags) ? GetEnclosingType(typeDef.ID) : 0;
				if(!MetaDataToken.IsNilToken(enclosing))
					return GetTypeFullName(enclosing) + "+" + typeDef.Name;
				return JoinName(typeDef.Namespace, typeDef.Name);
			}
			MetaDataTypeRefRow typeRef = row as MetaDataTypeRefRow;
			if(typeRef != null) {
				if(MetaDataToken.TypeFromToken(typeRef.ResolutionScope) == CorTokenType.mdtTypeRef)
					return GetTypeFullName(typeRef.ResolutionScope) + "+" + typeRef.Name;
				return JoinName(typeRef.Namespace, typeRef.Name);
			}
			return null;
		}
		/// <summary>
		/// The TypeDef token of the type that the NestedClass table says encloses the given one;
		/// nil when none does.
		/// </summary>
		internal uint GetEnclosingType(int typeId) {
			if(m_EnclosingTypes == null) {
				m_EnclosingTypes = new Dictionary<int, uint>();
				for(int id = 1; id <= GetRowCount(TableType.NestedClass); id++) {
					NestedClassScheme row = (NestedClassScheme)GetScheme(TableType.NestedClass, id);
					m_EnclosingTypes[(int)row.NestedClass] = MetaDataToken.TokenFromRid(row.EnclosingClass, (uint)CorTokenType.mdtTypeDef);
				}
			}
			uint result;
			return m_EnclosingTypes.TryGetValue(typeId, out result) ? result : 0;
		}
		internal List<uint> GetInterfaces(int typeId) {
			if(m_Interfaces == null) {
				m_Interfaces = new Dictionary<int, List<uint>>();
				for(int id = 1; id <= GetRowCount(TableType.InterfaceImpl); id++) {
					InterfaceImplScheme row = (InterfaceImplScheme)GetScheme(TableType.InterfaceImpl, id);
					GetList(m_Interfaces, (int)row.Class).Add(MetaDataToken.FromCodedIndex(row.Interface, MetaDataToken.TypeDefOrRef));
				}
			}
			return GetList(m_Interfaces, typeId);
		}
		static List<uint> GetList<TKey>(Dictionary<TKey, List<uint>> map, TKey key) {
			List<uint> list;
			if(!map.TryGetValue(key, out list)) {
				list = new List<uint>();
				map.Add(key, list);
			}
			return list;
		}
		/// <summary>
		/// The type defined here under the full name ("Outer+Inner" for nested types), or, for a
		/// type this assembly exports, the type in the assembly or file it forwards to.
		/// </summary>
		internal TypeInfo FindType(string fullName) {
			if(m_TypeTokens == null) {
				m_TypeTokens = new Dictionary<string, uint>();
				for(int id = 1; id <= GetRowCount(TableType.TypeDef); id++) {
					uint token = MetaDataToken.TokenFromRid((uint)id, (uint)CorTokenType.mdtTypeDef);
					string name = GetTypeFullName(token);
					if(!m_TypeTokens.ContainsKey(name))
						m_TypeTokens.Add(name, token);
				}
			}
			uint found;
			if(m_TypeTokens.TryGetValue(fullName, out found))
				return m_Module.GetType(found);
			for(int id = 1; id <= GetRowCount(TableType.ExportedType); id++) {
				MetaDataExportedTypeRow row = (MetaDataExportedTypeRow)GetTable(TableType.ExportedType).GetRow(id);
				if(row.GetFullName() != fullName)
					continue;
				uint implementation = row.GetFile();
				MetaDataScope target = null;
				if(MetaDataToken.TypeFromToken(implementation) == CorTokenType.mdtAssemblyRef)
					target = m_Module.GetAssemblyReference(implementation).ResolveScope();
				else if(MetaDataToken.TypeFromToken(implementation) == CorTokenType.mdtFile)
					target = (MetaDataScope)ScopeManager.FromFile(Path.Combine(Path.GetDirectoryName(m_Location), ((MetaDataFileRow)FindRowByToken(implementation)).Name));
				return target == null || target == this ? null : target.FindType(fullName);
			}
			return null;
		}
		/// <summary>
		/// Looks a type up by full name in the named assembly, this one or one found beside it or
		/// among the framework's assemblies.
		/// </summary>
		internal TypeInfo SearchForType(string typeName, string assemblyName) {
			MetaDataScope scope = ResolveAssembly(assemblyName);
			return scope == null ? null : scope.FindType(typeName);
		}
		internal MetaDataScope ResolveAssembly(string assemblyName) {
			if(m_Assembly != null && string.Equals(m_Assembly.Name, assemblyName, StringComparison.OrdinalIgnoreCase))
				return this;
			return ScopeManager.FindAssembly(assemblyName, m_Location);
		}
		/// <summary>
		/// The GenericParam rows a TypeDef or MethodDef owns, in their order.
		/// </summary>
		internal ITypeInfo[] GetGenericParameters(uint owner, ModuleInfo module) {
			if(m_GenericParameters == null) {
				m_GenericParameters = new Dictionary<uint, List<uint>>();
				for(int id = 1; id <= GetRowCount(TableType.GenericParam); id++) {
					MetaDataGenericParamRow row = (MetaDataGenericParamRow)GetTable(TableType.GenericParam).GetRow(id);
					List<uint> list = GetList(m_GenericParameters, row.Owner);
					list.Insert(Math.Min((int)row.Index, list.Count), row.Token);
				}
			}
			List<uint> tokens = GetList(m_GenericParameters, owner);
			ITypeInfo[] result = new ITypeInfo[tokens.Count];
			for(int i = 0; i < result.Length; i++)
				result[i] = new GenericParamInfo(this, tokens[i], module);
			return result;
		}
		#endregion

		#region Members
		/// <summary>
		/// Whether a scope with these options loads an item: all of them with private elements,
		/// all but private ones with internal elements, else what other assemblies can see.
		/// </summary>
		internal bool IsVisible(IVisibilityRow row) {
			if((m_Options & ScopeOptions.LoadPrivateElements) == ScopeOptions.LoadPrivateElements)
				return true;
			if((m_Options & ScopeOptions.LoadInternalElements) == ScopeOptions.LoadInternalElements)
				return row.LoadWithoutPrivateData();
			return row.LoadWithoutInternalData();
		}
		/// <summary>
		/// True for a MethodDef row id that the scope's options hide; 0, no method, is not hidden.
		/// </summary>
		internal bool IsInvisibleMember(uint methodId) {
			if(methodId == 0)
				return false;
			IVisibilityRow row = GetTable(TableType.MethodDef).GetRow((int)methodId) as IVisibilityRow;
			return row != null && !IsVisible(row);
		}
		void LoadSemantics() {
			m_MethodSemantics = new Dictionary<int, MethodSemanticsContainer>();
			m_EventAccessors = new Dictionary<int, EventContainer>();
			m_PropertyAccessors = new Dictionary<int, PropertyContainer>();
			for(int id = 1; id <= GetRowCount(TableType.MethodSemantics); id++) {
				MethodSemanticsScheme row = (MethodSemanticsScheme)GetScheme(TableType.MethodSemantics, id);
				uint association = MetaDataToken.FromCodedIndex(row.Association, MetaDataToken.HasSemantics);
				int associationId = (int)MetaDataToken.RidFromToken(association);
				MethodSemanticsContainer semantics;
				if(!m_MethodSemantics.TryGetValue((int)row.Method, out semantics)) {
					semantics = new MethodSemanticsContainer();
					m_MethodSemantics.Add((int)row.Method, semantics);
				}
				semantics.AddSemantics(row.Semantics);
				semantics.AddEventsOrProperties(association);
				if(MetaDataToken.TypeFromToken(association) == CorTokenType.mdtEvent) {
					EventContainer accessors = GetEventAccessors(associationId);
					if((row.Semantics & msAddOn) != 0)
						accessors.AddMethod = row.Method;
					if((row.Semantics & msRemoveOn) != 0)
						accessors.RemoveMethod = row.Method;
					if((row.Semantics & msFire) != 0)
						accessors.RaiseMethod = row.Method;
				}
				else {
					PropertyContainer accessors = GetPropertyAccessors(associationId);
					if((row.Semantics & msGetter) != 0)
						accessors.Getter = row.Method;
					if((row.Semantics & msSetter) != 0)
						accessors.Setter = row.Method;
				}
			}
		}
		/// <summary>
		/// The semantics of a MethodDef row (the properties and events it is an accessor of), or
		/// null when it serves none.
		/// </summary>
		internal MethodSemanticsContainer GetMethodSemantics(int methodId) {
			if(m_MethodSemantics == null)
				LoadSemantics();
			MethodSemanticsContainer result;
			return m_MethodSemantics.TryGetValue(methodId, out result) ? result : null;
		}
		internal EventContainer GetEventAccessors(int eventId) {
			if(m_EventAccessors == null)
				LoadSemantics();
			EventContainer result;
			if(!m_EventAccessors.TryGetValue(eventId, out result)) {
				result = new EventContainer();
				m_EventAccessors.Add(eventId, result);
			}
			return result;
		}
		internal PropertyContainer GetPropertyAccessors(int propertyId) {
			if(m_PropertyAccessors == null)
				LoadSemantics();
			PropertyContainer result;
			if(!m_PropertyAccessors.TryGetValue(propertyId, out result)) {
				result = new PropertyContainer();
				m_PropertyAccessors.Add(propertyId, result);
			}
			return result;
		}
		/// <summary>
		/// The value of the Constant row whose parent is the Field row, or null when there is none
		/// (or the constant is a null reference).
		/// </summary>
		internal object GetConstFieldValue(int fieldId) {
			if(m_Constants == null) {
				m_Constants = new Dictionary<uint, int>();
				for(int id = 1; id <= GetRowCount(TableType.Constant); id++) {
					ConstantScheme row = (ConstantScheme)GetScheme(TableType.Constant, id);
					m_Constants[MetaDataToken.FromCodedIndex(row.Parent, MetaDataToken.HasConstant)] = id;
				}
			}
			int constantId;
			if(!m_Constants.TryGetValue(MetaDataToken.TokenFromRid((uint)fieldId, (uint)CorTokenType.mdtFieldDef), out constantId))
				return null;
			ConstantScheme constant = (ConstantScheme)GetScheme(TableType.Constant, constantId);
			return DecodeConstant(constant.Type, GetBlob(constant.Value));
		}
		static object DecodeConstant(uint elementType, byte[] value) {
			switch(elementType) {
				case SignatureParser.ELEMENT_TYPE_BOOLEAN:
					return value[0] != 0;
				case SignatureParser.ELEMENT_TYPE_CHAR:
					return (char)BitConverter.ToUInt16(value, 0);
				case SignatureParser.ELEMENT_TYPE_I1:
					return (sbyte)value[0];
				case SignatureParser.ELEMENT_TYPE_U1:
					return value[0];
				case SignatureParser.ELEMENT_TYPE_I2:
					return BitConverter.ToInt16(value, 0);
				case SignatureParser.ELEMENT_TYPE_U2:
					return BitConverter.ToUInt16(value, 0);
				case SignatureParser.ELEMENT_TYPE_I4:
					return BitConverter.ToInt32(value, 0);
				case SignatureParser.ELEMENT_TYPE_U4:
					return BitConverter.ToUInt32(value, 0);
				case SignatureParser.ELEMENT_TYPE_I8:
					return BitConverter.ToInt64(value, 0);
				case SignatureParser.ELEMENT_TYPE_U8:
					return BitConverter.ToUInt64(value, 0);
				case SignatureParser.ELEMENT_TYPE_R4:
					return BitConverter.ToSingle(value, 0);
				case SignatureParser.ELEMENT_TYPE_R8:
					return BitConverter.ToDouble(value, 0);
				case SignatureParser.ELEMENT_TYPE_STRING:
					// UTF-16; an empty string's blob comes back as one zero byte.
					return Encoding.Unicode.GetString(value, 0, value.Length & ~1);
			}
			return null;
		}
		#endregion

		#region Custom attributes
		List<uint> GetCustomAttributeTokens(uint parent) {
			if(m_CustomAttributes == null) {
				m_CustomAttributes = new Dictionary<uint, List<uint>>();
				for(int id = 1; id <= GetRowCount(TableType.CustomAttribute); id++) {
					MetaDataCustomAttributeRow row = (MetaDataCustomAttributeRow)GetTable(TableType.CustomAttribute).GetRow(id);
					GetList(m_CustomAttributes, row.Parent).Add(row.Token);
				}
			}
			return GetList(m_CustomAttributes, parent);
		}
		internal ICustomAttributeInfo[] GetCustomAttributes(uint parent) {
			List<uint> tokens = GetCustomAttributeTokens(parent);
			ICustomAttributeInfo[] result = new ICustomAttributeInfo[tokens.Count];
			for(int i = 0; i < result.Length; i++)
				result[i] = new CustomAttributeInfo(this, tokens[i]);
			return result;
		}
		/// <summary>
		/// Whether an attribute of the given full type name is applied to the item.
		/// </summary>
		internal bool IsDefined(uint parent, string attribute) {
			foreach(uint token in GetCustomAttributeTokens(parent)) {
				if(((MetaDataCustomAttributeRow)FindRowByToken(token)).FullName == attribute)
					return true;
			}
			return false;
		}
		/// <summary>
		/// The string arguments of the assembly's attributes of one type: its constructor's
		/// fixedCount string arguments, then the value of the named string argument, if given.
		/// </summary>
		List<string[]> GetAssemblyAttributeStrings(string attribute, int fixedCount, string namedArgument) {
			List<string[]> result = new List<string[]>();
			foreach(uint token in GetCustomAttributeTokens((uint)CorTokenType.mdtAssembly | 1)) {
				MetaDataCustomAttributeRow row = (MetaDataCustomAttributeRow)FindRowByToken(token);
				if(row.FullName == attribute)
					result.Add(ReadStringArguments(row.Blob, fixedCount, namedArgument));
			}
			return result;
		}
		/// <summary>
		/// Reads an attribute blob whose arguments are strings: the prolog 0x0001, fixedCount
		/// SerStrings, a 2-byte count of named arguments, and each named argument as FIELD (0x53)
		/// or PROPERTY (0x54), its type, its name and its value. A SerString is a compressed length
		/// and UTF-8 bytes; 0xFF is null. Named arguments are read only when one is asked for.
		/// </summary>
		static string[] ReadStringArguments(byte[] blob, int fixedCount, string namedArgument) {
			string[] result = new string[fixedCount + 1];
			int position = 2;
			for(int i = 0; i < fixedCount; i++)
				result[i] = ReadSerString(blob, ref position);
			if(namedArgument == null || position + 1 >= blob.Length)
				return result;
			int namedCount = BitConverter.ToUInt16(blob, position);
			position += 2;
			for(int i = 0; i < namedCount; i++) {
				// Only string arguments (type 0x0E) can be stepped over here.
				if(blob[position + 1] != SignatureParser.ELEMENT_TYPE_STRING)
					break;
				position += 2;
				string name = ReadSerString(blob, ref position);
				string value = ReadSerString(blob, ref position);
				if(name == namedArgument)
					result[fixedCount] = value;
			}
			return result;
		}
		static string ReadSerString(byte[] blob, ref int position) {
			if(blob[position] == 0xFF) {
				position++;
				return null;
			}
			SignatureParser parser = SignatureParser.New(blob);
			parser.Position = position;
			int length = (int)parser.ReadValue();
			position = parser.Position;
			SignatureParser.Release(parser);
			string result = Encoding.UTF8.GetString(blob, position, length);
			position += length;
			return result;
		}
		/// <summary>
		/// The assemblies that InternalsVisibleToAttribute names, by simple name.
		/// </summary>
		public string[] FriendAssemblyNames {
			get {
				List<string> result = new List<string>();
				foreach(string[] arguments in GetAssemblyAttributeStrings(STR_InternalsVisibleToAttribute, 1, null)) {
					if(arguments[0] != null)
						result.Add(arguments[0].Split(',')[0].Trim());
				}
				return result.ToArray();
			}
		}
		/// <summary>
		/// The XML namespaces that the assembly's XmlnsDefinitionAttributes map to its CLR
		/// namespaces.
		/// </summary>
		public XmlNamespaces XmlNamespaces {
			get {
				XmlNamespaces result = new XmlNamespaces();
				foreach(string[] arguments in GetAssemblyAttributeStrings(STR_XmlnsDefinitionAttribute, 2, STR_AssemblyName))
					result.Add(arguments[0], arguments[1], arguments[2]);
				return result;
			}
		}
		#endregion

		#region IMetaDataScope
		public ModuleInfo Module {
			get { return m_Module; }
		}
		IModuleInfo IMetaDataScope.Module {
			get { return m_Module; }
		}
		/// <summary>
		/// Null for a module that is not an assembly's manifest module.
		/// </summary>
		public Info.AssemblyInfo Assembly {
			get { return m_Assembly; }
		}
		IAssemblyInfo IMetaDataScope.Assembly {
			get { return m_Assembly; }
		}
		public string Location {
			get { return m_Location; }
		}
		internal ScopeOptions Options {
			get { return m_Options; }
		}
		public IMetaDataTable GetTable(MetaDataTableType type) {
			return m_Tables[(int)type];
		}
		public IMetaDataTable[] Tables {
			get { return (IMetaDataTable[])m_Tables.Clone(); }
		}
		/// <summary>
		/// Builds every row of every table.
		/// </summary>
		public void ForceLoad() {
			foreach(MetaDataTable table in m_Tables) {
				for(int id = 1; id <= table.Count; id++)
					table.GetRow(id);
			}
		}
		/// <summary>
		/// Reads the file again; every table, row and info is built anew.
		/// </summary>
		public void Reload() {
			if(m_Location == null)
				throw new InvalidOperationException("A scope read from memory has no file to reload.");
			Load(File.ReadAllBytes(m_Location));
		}
		public bool ReloadIfModified() {
			if(m_Location == null || !File.Exists(m_Location) || File.GetLastWriteTimeUtc(m_Location) == m_LastWriteTime)
				return false;
			Reload();
			return true;
		}
		public void Close() {
			Close(false);
		}
		/// <summary>
		/// Takes the scope out of ScopeManager's list, so the next open reads the file again. With
		/// release, the parsed metadata is dropped too, and the items read from it stop working.
		/// </summary>
		public void Close(bool release) {
			ScopeManager.Remove(this);
			if(!release || m_MetaData == null)
				return;
			m_MetaData.CleanUp();
			m_MetaData = null;
		}
		/// <summary>
		/// Setting it opens every referenced assembly at once rather than when a type needs it.
		/// </summary>
		public bool IsAssemblyReferencesLoaded {
			get { return m_IsAssemblyReferencesLoaded; }
			set {
				if(value && !m_IsAssemblyReferencesLoaded) {
					foreach(IAssemblyReferenceInfo reference in m_Module.AssemblyReferences)
						((AssemblyReferenceInfo)reference).ResolveScope();
				}
				m_IsAssemblyReferencesLoaded = value;
			}
		}
		#endregion
	}
}
