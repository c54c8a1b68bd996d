/*
 * Describes one property of a type from its Property row, parsing the row's signature blob on
 * first use and caching the result. Accessors are not stored: GetMethod and SetMethod resolve the
 * row's getter and setter tokens through the parent type on every call. CanRead, CanWrite, Access,
 * Parameters and Visibility are all derived from those two lookups. Clone binds the same row to
 * another parent type.
 */
using System.Text;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// A Property row of its parent type; its accessors are found among the parent's methods.
	/// </summary>
	internal class PropertyInfo : MemberInfo, IPropertyInfo {
		MetaDataPropertyRow m_Row;
		PropertySig m_Signature;
		IParameterInfo[] m_Parameters;

		public PropertyInfo(MetaDataScope scope, MetaDataTableRow row, TypeInfo type)
			: base(scope, row, type) {
			m_Row = (MetaDataPropertyRow)row;
		}

		public PropertySig Signature {
			get {
				if(m_Signature == null) {
					// Each New must be paired with the Release that follows once the signature has
					// been read.
					SignatureParser parser = SignatureParser.New(m_Row.Blob);
					m_Signature = parser.ReadPropertySig(this);
					SignatureParser.Release(parser);
				}
				return m_Signature;
			}
		}
		IPropertySignature IPropertyInfo.Signature {
			get { return Signature; }
		}
		public override string Name {
			get { return m_Row.Name; }
		}
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append(Name);
			builder.Append(" : ");
			((IDisplayableItem)Signature).BuildDisplayText(builder, options);
		}
		internal override MemberInfo Clone(TypeInfo type) {
			return new PropertyInfo(Scope, m_Row, type);
		}

		public ITypeInfo Type {
			get { return Signature.Type; }
		}
		/// <summary>
		/// The index parameters: the getter's parameters, or the setter's without its last (the
		/// value).
		/// </summary>
		public IParameterInfo[] Parameters {
			get {
				if(m_Parameters == null) {
					// The getter is preferred; for an indexer with get_Item(int) and set_Item(int,
					// T), both yield [int], because the setter's last parameter is the assigned
					// value and is copied away.
					if(GetMethod != null)
						m_Parameters = GetMethod.Parameters;
					else if(SetMethod != null && SetMethod.Parameters.Length > 0) {
						m_Parameters = new IParameterInfo[SetMethod.Parameters.Length - 1];
						System.Array.Copy(SetMethod.Parameters, m_Parameters, m_Parameters.Length);
					}
					else
						m_Parameters = new IParameterInfo[0];
				}
				return m_Parameters;
			}
		}
		public PropertyAccess Access {
			get {
				if(CanRead)
					return CanWrite ? PropertyAccess.ReadWrite : PropertyAccess.ReadOnly;
				return CanWrite ? PropertyAccess.WriteOnly : PropertyAccess.None;
			}
		}
		public bool CanRead {
			get { return GetMethod != null; }
		}
		public bool CanWrite {
			get { return SetMethod != null; }
		}
		public IMethodInfo GetMethod {
			// A nil getter or setter token means the accessor is absent, so null is returned
			// without asking the parent type.
			get { return MetaDataToken.IsNilToken(m_Row.Getter) ? null : ParentType.GetMethod(m_Row.Getter); }
		}
		public IMethodInfo SetMethod {
			get { return MetaDataToken.IsNilToken(m_Row.Setter) ? null : ParentType.GetMethod(m_Row.Setter); }
		}
		/// <summary>
		/// An instance property's signature has the HASTHIS flag.
		/// </summary>
		public bool IsStatic {
			get { return !Signature.HasThis; }
		}
		/// <summary>
		/// The more visible of the accessors.
		/// </summary>
		public Visibility Visibility {
			get {
				// Visibility values are compared by their numeric order, so the larger of the two
				// wins; with no accessors the result stays NotReferenceable.
				Visibility result = Visibility.NotReferenceable;
				if(GetMethod != null)
					result = GetMethod.Visibility;
				if(SetMethod != null && SetMethod.Visibility > result)
					result = SetMethod.Visibility;
				return result;
			}
		}
	}
}
