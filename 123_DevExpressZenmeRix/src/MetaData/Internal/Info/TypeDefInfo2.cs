namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// A TypeDef as metadata with generics has it: the GenericParam rows it owns are its generic
	/// arguments, and a type that owns any is its own generic definition.
	/// </summary>
	internal class TypeDefInfo2 : TypeDefInfo1 {
		ITypeInfo[] m_GenericArguments;

		public TypeDefInfo2(MetaDataScope scope, uint token, ModuleInfo module)
			: base(scope, token, module) {
		}

		public override ITypeInfo[] GenericArguments {
			get {
				if(m_GenericArguments == null)
					m_GenericArguments = Scope.GetGenericParameters(Token, Module);
				return m_GenericArguments;
			}
		}
		public override bool IsGeneric {
			get { return GenericArguments.Length > 0; }
		}
		public override bool IsGenericDefinition {
			get { return IsGeneric; }
		}
		public override bool HasGenericParameters {
			get { return IsGeneric; }
		}
		public override ITypeInfo GenericDefinition {
			get { return IsGeneric ? this : null; }
		}
		public override ITypeInfo GetGenericArgument(int index) {
			ITypeInfo[] arguments = GenericArguments;
			return index >= 0 && index < arguments.Length ? arguments[index] : null;
		}
	}
}
