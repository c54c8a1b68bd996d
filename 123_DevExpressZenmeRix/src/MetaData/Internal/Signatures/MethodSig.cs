using System.Text;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	/// <summary>
	/// A method signature: the calling convention byte (HASTHIS 0x20, GENERIC 0x10, the
	/// convention in the low nibble), the generic parameter count when GENERIC, the parameter
	/// count, the return type, then the parameters. A vararg call site's SENTINEL is stepped over.
	/// </summary>
	internal class MethodSig : SignatureElement, IMethodSignature {
		const uint HASTHIS = 0x20;
		const uint GENERIC = 0x10;
		uint m_Flags;
		uint m_GenericParameterCount;
		ParamSig m_ReturnType;
		ParamSig[] m_Parameters;

		public MethodSig(IMetaDataScopeItem owner, SignatureParser parser)
			: base(owner, parser) {
		}
		protected override void Parse(SignatureParser parser) {
			m_Flags = parser.ReadValue();
			if((m_Flags & GENERIC) != 0)
				m_GenericParameterCount = parser.ReadValue();
			uint count = parser.ReadValue();
			m_ReturnType = new ParamSig(Owner, parser);
			m_Parameters = new ParamSig[count];
			for(int i = 0; i < count; i++) {
				if(parser.PeekValue() == SignatureParser.ELEMENT_TYPE_SENTINEL)
					parser.ReadValue();
				m_Parameters[i] = new ParamSig(Owner, parser);
			}
		}
		/// <summary>
		/// "(Int32, String) : Boolean".
		/// </summary>
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append('(');
			for(int i = 0; i < m_Parameters.Length; i++) {
				if(i > 0)
					builder.Append(", ");
				((IDisplayableItem)m_Parameters[i]).BuildDisplayText(builder, options);
			}
			builder.Append(") : ");
			((IDisplayableItem)m_ReturnType).BuildDisplayText(builder, options);
		}
		public CallingConvention CallingConvention {
			get {
				switch(m_Flags & 0x0F) {
					case 0:
						return CallingConvention.Default;
					case 1:
						return CallingConvention.C;
					case 2:
						return CallingConvention.StdCall;
					case 3:
						return CallingConvention.ThisCall;
					case 4:
						return CallingConvention.FastCall;
					case 5:
						return CallingConvention.VarArg;
				}
				return CallingConvention.Invalid;
			}
		}
		public bool HasThis {
			get { return (m_Flags & HASTHIS) != 0; }
		}
		public ParamSig ReturnType {
			get { return m_ReturnType; }
		}
		IReturnTypeSignature IMethodSignature.ReturnType {
			get { return m_ReturnType; }
		}
		public ParamSig[] Parameters {
			get { return m_Parameters; }
		}
		IParameterSignature[] IMethodSignature.Parameters {
			get { return m_Parameters; }
		}
		/// <summary>
		/// A generic method's signature declares its generic parameter count.
		/// </summary>
		public bool IsGeneric {
			get { return (m_Flags & GENERIC) != 0 && m_GenericParameterCount > 0; }
		}
		/// <summary>
		/// Whether the return type or a parameter type still holds an open generic parameter.
		/// </summary>
		public bool HasGenericParameters {
			get {
				if(m_ReturnType.Type.HasGenericParameters)
					return true;
				foreach(ParamSig parameter in m_Parameters) {
					if(parameter.Type.HasGenericParameters)
						return true;
				}
				return false;
			}
		}
	}
}
