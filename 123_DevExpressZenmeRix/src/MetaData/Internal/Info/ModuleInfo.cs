using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// The Module row of a scope. It hands out one TypeInfo a type token, lists the types the
	/// scope's options let through, and the module's global fields and methods, which belong to
	/// the first TypeDef row, &lt;Module&gt;.
	/// </summary>
	internal class ModuleInfo : AssemblyItem, IModuleInfo {
		const uint GlobalTypeToken = (uint)CorTokenType.mdtTypeDef | 1;
		MetaDataModuleRow m_Row;
		Dictionary<uint, TypeInfo> m_Types = new Dictionary<uint, TypeInfo>();
		ITypeInfo[] m_TypeList;

		public ModuleInfo(MetaDataScope scope, uint token, AssemblyInfo assembly)
			: base(scope, token, assembly) {
			m_Row = (MetaDataModuleRow)Scope.FindRowByToken(token);
		}

		/// <summary>
		/// The type of a TypeDef, TypeRef or TypeSpec token, made once and kept.
		/// </summary>
		internal TypeInfo GetType(uint token) {
			TypeInfo type;
			if(!m_Types.TryGetValue(token, out type)) {
				type = TypeInfo.New(Scope, token, this);
				m_Types.Add(token, type);
			}
			return type;
		}
		/// <summary>
		/// A TypeSpec names a type in the context of the type that uses it (its !0 is that type's
		/// first generic parameter), so each use gets its own TypeSpecInfo with that owner.
		/// </summary>
		internal TypeInfo GetType(uint token, ITypeInfo owner) {
			if(MetaDataToken.TypeFromToken(token) != CorTokenType.mdtTypeSpec)
				return GetType(token);
			TypeSpecInfo type = new TypeSpecInfo(Scope, token, this);
			type.Owner = owner;
			return type;
		}
		internal ModuleReferenceInfo GetModuleReference(uint token) {
			return new ModuleReferenceInfo(Scope, token, this);
		}
		internal AssemblyReferenceInfo GetAssemblyReference(uint token) {
			return new AssemblyReferenceInfo(Scope, token, this);
		}
		TypeInfo GlobalType {
			get { return Scope.GetRowCount(TableType.TypeDef) == 0 ? null : GetType(GlobalTypeToken); }
		}

		public override string Name {
			get { return m_Row.Name; }
		}
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append(Name);
		}
		public Guid MVID {
			get { return m_Row.Mvid; }
		}
		/// <summary>
		/// Every TypeDef but &lt;Module&gt;, nested types included, less those the scope hides.
		/// </summary>
		public ITypeInfo[] Types {
			get {
				if(m_TypeList == null) {
					List<ITypeInfo> types = new List<ITypeInfo>();
					MetaDataTable table = Scope.GetTable(TableType.TypeDef);
					for(int id = 2; id <= table.Count; id++) {
						MetaDataTypeDefRow row = (MetaDataTypeDefRow)table.GetRow(id);
						if(Scope.IsVisible(row))
							types.Add(GetType(row.Token));
					}
					m_TypeList = types.ToArray();
				}
				return m_TypeList;
			}
		}
		public IFieldInfo[] GlobalFields {
			get { return GlobalType == null ? MemoryHelper.EmptyFieldArray : GlobalType.Fields; }
		}
		public IMethodInfo[] GlobalMethods {
			get { return GlobalType == null ? MemoryHelper.EmptyMethodArray : GlobalType.Methods; }
		}
		public IAssemblyReferenceInfo[] AssemblyReferences {
			get {
				IAssemblyReferenceInfo[] result = new IAssemblyReferenceInfo[Scope.GetRowCount(TableType.AssemblyRef)];
				for(int i = 0; i < result.Length; i++)
					result[i] = GetAssemblyReference(MetaDataToken.TokenFromRid((uint)i + 1, (uint)CorTokenType.mdtAssemblyRef));
				return result;
			}
		}
		public IModuleReferenceInfo[] ModuleReferences {
			get {
				IModuleReferenceInfo[] result = new IModuleReferenceInfo[Scope.GetRowCount(TableType.ModuleRef)];
				for(int i = 0; i < result.Length; i++)
					result[i] = GetModuleReference(MetaDataToken.TokenFromRid((uint)i + 1, (uint)CorTokenType.mdtModuleRef));
				return result;
			}
		}

		public ITypeInfo GetType(string name) {
			return GetType(name, TypeMatchOptions.None);
		}
		/// <summary>
		/// The first type whose full name (nested types as "Outer+Inner") is the given name.
		/// </summary>
		public ITypeInfo GetType(string name, TypeMatchOptions options) {
			StringComparison comparison = (options & TypeMatchOptions.IgnoreCase) == TypeMatchOptions.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			foreach(ITypeInfo type in GetTypes(options)) {
				if(string.Equals(type.FullName, name, comparison))
					return type;
			}
			return null;
		}
		public ITypeInfo[] GetTypes() {
			return Types;
		}
		public ITypeInfo[] GetTypes(TypeMatchOptions options) {
			if((options & TypeMatchOptions.PublicOnly) != TypeMatchOptions.PublicOnly)
				return Types;
			return Array.FindAll(Types, delegate(ITypeInfo type) { return type.Visibility == Visibility.Public; });
		}

		public IFieldInfo FindField(FieldPredicate predicate) {
			return Array.Find(GlobalFields, delegate(IFieldInfo field) { return predicate(field); });
		}
		public IFieldInfo[] FindAllFields(FieldPredicate predicate) {
			return Array.FindAll(GlobalFields, delegate(IFieldInfo field) { return predicate(field); });
		}
		public IFieldInfo FindLastField(FieldPredicate predicate) {
			return Array.FindLast(GlobalFields, delegate(IFieldInfo field) { return predicate(field); });
		}
		public IMethodInfo FindMethod(MethodPredicate predicate) {
			return Array.Find(GlobalMethods, delegate(IMethodInfo method) { return predicate(method); });
		}
		public IMethodInfo[] FindAllMethods(MethodPredicate predicate) {
			return Array.FindAll(GlobalMethods, delegate(IMethodInfo method) { return predicate(method); });
		}
		public IMethodInfo FindLastMethod(MethodPredicate predicate) {
			return Array.FindLast(GlobalMethods, delegate(IMethodInfo method) { return predicate(method); });
		}
		public ITypeInfo FindType(TypePredicate predicate) {
			return Array.Find(Types, delegate(ITypeInfo type) { return predicate(type); });
		}
		public ITypeInfo[] FindAllTypes(TypePredicate predicate) {
			return Array.FindAll(Types, delegate(ITypeInfo type) { return predicate(type); });
		}
		public ITypeInfo FindLastType(TypePredicate predicate) {
			return Array.FindLast(Types, delegate(ITypeInfo type) { return predicate(type); });
		}
	}
}
