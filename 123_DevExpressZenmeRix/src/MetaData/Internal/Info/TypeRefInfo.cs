using System.Text;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// A TypeRef row: its names are its own, everything else is the definition it resolves to in
	/// the referenced assembly, or an UnresolvedTypeInfo when that cannot be opened.
	/// </summary>
	internal class TypeRefInfo : TypeProxyInfo {
		MetaDataTypeRefRow m_Row;
		ITypeInfo m_ResolvedType;

		public TypeRefInfo(MetaDataScope scope, uint token, ModuleInfo module)
			: base(scope, token, module) {
			m_Row = (MetaDataTypeRefRow)Scope.FindRowByToken(token);
		}

		protected override ITypeInfo Target {
			get {
				if(m_ResolvedType == null)
					m_ResolvedType = Resolve();
				return m_ResolvedType;
			}
		}
		/// <summary>
		/// The outermost reference of a nested one names where the type lives: an assembly
		/// reference, a module reference, or this module.
		/// </summary>
		ITypeInfo Resolve() {
			MetaDataTypeRefRow row = m_Row;
			while(MetaDataToken.TypeFromToken(row.ResolutionScope) == CorTokenType.mdtTypeRef)
				row = (MetaDataTypeRefRow)Scope.FindRowByToken(row.ResolutionScope);
			uint resolutionScope = row.ResolutionScope;
			AssemblyReferenceInfo assemblyRef = null;
			MetaDataScope target;
			switch(MetaDataToken.TypeFromToken(resolutionScope)) {
				case CorTokenType.mdtAssemblyRef:
					assemblyRef = Module.GetAssemblyReference(resolutionScope);
					target = assemblyRef.ResolveScope();
					break;
				case CorTokenType.mdtModuleRef:
					target = ((ModuleInfo)Module.GetModuleReference(resolutionScope).Resolve()).Scope;
					break;
				default:
					target = Scope;
					break;
			}
			TypeInfo type = target == null ? null : target.FindType(FullName);
			if(type != null)
				return type;
			return new UnresolvedTypeInfo(assemblyRef, this);
		}

		public override string Name {
			get { return m_Row.Name; }
		}
		public override string Namespace {
			get { return IsNested ? ParentType.Namespace : m_Row.Namespace; }
		}
		public override string FullName {
			get { return Scope.GetTypeFullName(Token); }
		}
		public override bool IsNested {
			get { return MetaDataToken.TypeFromToken(m_Row.ResolutionScope) == CorTokenType.mdtTypeRef; }
		}
		public override ITypeInfo ParentType {
			get { return IsNested ? Module.GetType(m_Row.ResolutionScope) : null; }
		}
		public override string NestedName {
			get { return Name; }
		}
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append((options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames ? FullName : Name);
		}
	}
}
