using System.Collections.Generic;
using System.Text;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// A MethodDef row of its parent type. Parameter types come from the signature blob, their
	/// names and flags from the Param rows; the properties and events it serves come from the
	/// MethodSemantics rows that name it.
	/// </summary>
	internal class MethodInfo : MemberInfo, IMethodInfo {
		const string STR_ExtensionAttribute = "System.Runtime.CompilerServices.ExtensionAttribute";
		const uint msSetter = 0x0001;
		const uint msGetter = 0x0002;
		const uint msAddOn = 0x0008;
		const uint msRemoveOn = 0x0010;
		const uint msFire = 0x0020;
		MetaDataMethodDefRow m_Row;
		MethodSig m_Signature;
		IParameterInfo[] m_Parameters;
		ITypeInfo[] m_GenericArguments;

		public MethodInfo(MetaDataScope scope, MetaDataTableRow row, TypeInfo type)
			: base(scope, row, type) {
			m_Row = (MetaDataMethodDefRow)row;
		}

		public MethodSig Signature {
			get {
				if(m_Signature == null) {
					SignatureParser parser = SignatureParser.New(m_Row.Blob);
					m_Signature = parser.ReadMethodSig(this);
					SignatureParser.Release(parser);
				}
				return m_Signature;
			}
		}
		IMethodSignature IMethodInfo.Signature {
			get { return Signature; }
		}
		public override string Name {
			get { return m_Row.Name; }
		}
		/// <summary>
		/// Name, generic parameters and parameter types, then the return type: "Find&lt;T&gt;(T,
		/// Int32) : Boolean".
		/// </summary>
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append(Name);
			if(IsGeneric) {
				builder.Append('<');
				for(int i = 0; i < GenericArguments.Length; i++) {
					if(i > 0)
						builder.Append(',');
					builder.Append(GenericArguments[i].Name);
				}
				builder.Append('>');
			}
			((IDisplayableItem)Signature).BuildDisplayText(builder, options);
		}
		internal override MemberInfo Clone(TypeInfo type) {
			return new MethodInfo(Scope, m_Row, type);
		}

		public Visibility Visibility {
			get { return CorFieldAttr.GetVisibility(m_Row.Flags); }
		}
		public ITypeInfo ReturnType {
			get { return Signature.ReturnType.Type; }
		}
		/// <summary>
		/// One parameter a signature parameter; the Param row of the same sequence, when there is
		/// one, gives its name and flags.
		/// </summary>
		public IParameterInfo[] Parameters {
			get {
				if(m_Parameters == null) {
					ParamSig[] signatures = Signature.Parameters;
					MetaDataParamRow[] rows = new MetaDataParamRow[signatures.Length];
					int first, last;
					Scope.GetRange(TableType.MethodDef, m_Row.ID, TableType.Param, out first, out last);
					for(int id = first; id <= last; id++) {
						MetaDataParamRow row = (MetaDataParamRow)Scope.GetTable(TableType.Param).GetRow(id);
						if(row.Sequence >= 1 && row.Sequence <= rows.Length)
							rows[row.Sequence - 1] = row;
					}
					m_Parameters = new IParameterInfo[signatures.Length];
					for(int i = 0; i < signatures.Length; i++)
						m_Parameters[i] = new ParameterInfo(Scope, rows[i], this, signatures[i]);
				}
				return m_Parameters;
			}
		}
		public bool IsStatic {
			get { return CorMethodAttr.IsMdStatic(m_Row.Flags); }
		}
		public bool IsFinal {
			get { return CorMethodAttr.IsMdFinal(m_Row.Flags); }
		}
		public bool IsVirtual {
			get { return CorMethodAttr.IsMdVirtual(m_Row.Flags); }
		}
		public bool IsNewSlot {
			get { return CorMethodAttr.IsMdNewSlot(m_Row.Flags); }
		}
		public bool IsHideBySig {
			get { return CorMethodAttr.IsMdHideBySig(m_Row.Flags); }
		}
		public bool IsAbstract {
			get { return CorMethodAttr.IsMdAbstract(m_Row.Flags); }
		}
		public bool IsConstructor {
			get { return CorMethodAttr.IsMdRTSpecialName(m_Row.Flags) && Name == ".ctor"; }
		}
		public bool IsTypeInitializer {
			get { return CorMethodAttr.IsMdRTSpecialName(m_Row.Flags) && Name == ".cctor"; }
		}
		/// <summary>
		/// A static method marked with ExtensionAttribute; it extends its first parameter's type.
		/// </summary>
		public bool IsExtensionMethod {
			get { return IsStatic && Parameters.Length > 0 && IsDefined(STR_ExtensionAttribute, false); }
		}
		public ITypeInfo ExtensionType {
			get { return IsExtensionMethod ? Parameters[0].Type : null; }
		}
		public int CodeRVA {
			get { return (int)m_Row.Rva; }
		}

		/// <summary>
		/// The tokens of the events or properties whose MethodSemantics rows name this method with
		/// one of the given roles.
		/// </summary>
		List<uint> GetAssociations(uint semantics) {
			List<uint> result = new List<uint>();
			MethodSemanticsContainer container = Scope.GetMethodSemantics(m_Row.ID);
			if(container == null)
				return result;
			List<uint> flags, associations;
			container.GetMethodSemanticsValues(out flags, out associations);
			for(int i = 0; i < flags.Count; i++) {
				if((flags[i] & semantics) != 0)
					result.Add(associations[i]);
			}
			return result;
		}
		public IPropertyInfo[] Properties {
			get {
				List<IPropertyInfo> result = new List<IPropertyInfo>();
				foreach(uint token in GetAssociations(msGetter | msSetter)) {
					PropertyInfo property = ParentType.GetProperty(token);
					if(property != null)
						result.Add(property);
				}
				return result.ToArray();
			}
		}
		public bool IsPropertyGetter {
			get { return GetAssociations(msGetter).Count > 0; }
		}
		public bool IsPropertySetter {
			get { return GetAssociations(msSetter).Count > 0; }
		}
		public IEventInfo[] Events {
			get {
				List<IEventInfo> result = new List<IEventInfo>();
				foreach(uint token in GetAssociations(msAddOn | msRemoveOn | msFire)) {
					EventInfo evt = ParentType.GetEvent(token);
					if(evt != null)
						result.Add(evt);
				}
				return result.ToArray();
			}
		}
		public bool IsEventAddOn {
			get { return GetAssociations(msAddOn).Count > 0; }
		}
		public bool IsEventRemoveOn {
			get { return GetAssociations(msRemoveOn).Count > 0; }
		}
		public bool IsEventFire {
			get { return GetAssociations(msFire).Count > 0; }
		}

		/// <summary>
		/// The attributes on this method's own row; a method does not take its overridden base
		/// method's, so inherited changes nothing.
		/// </summary>
		public ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			return Scope.GetCustomAttributes(Token);
		}
		public bool IsDefined(string attribute, bool inherited) {
			return Scope.IsDefined(Token, attribute);
		}

		/// <summary>
		/// The GenericParam rows this method owns; a method that owns any is its own definition.
		/// </summary>
		public ITypeInfo[] GenericArguments {
			get {
				if(m_GenericArguments == null)
					m_GenericArguments = Scope.GetGenericParameters(Token, Module);
				return m_GenericArguments;
			}
		}
		public bool IsGeneric {
			get { return GenericArguments.Length > 0; }
		}
		public bool IsGenericDefinition {
			get { return IsGeneric; }
		}
		public bool HasGenericParameters {
			get { return IsGeneric; }
		}
	}
}
