namespace DevExpress.SolriNex.StructuralParser {
	using System;

	/// <summary>
	/// An anonymous method or lambda as a light element: its name, element type, children and
	/// parameters, with no visibility and no declared return type.
	/// </summary>
	[Serializable]
	internal class CommonAnonymousMethod : CommonElement, IAnonymousMethodExpression, IParameterSetter, IWithParameters {
		CommonParameterCollection _Parameters = new CommonParameterCollection();

		public CommonAnonymousMethod(string name, LanguageElementType elementType) : base(name, elementType) {
		}
		public void AddParameter(CommonParameter parameter) {
			if(parameter == null)
				return;
			_Parameters.Add(parameter);
		}
		public IParameterElementCollection Parameters {
			get { return _Parameters; }
		}

		#region IExpression
		public bool Is(string fullTypeName) {
			return Is(new SourceTreeResolver(), fullTypeName);
		}
		public bool Is(ITypeElement type) {
			return type != null && Is(type.FullName);
		}
		public bool Is(System.Type type) {
			return type != null && Is(type.FullName);
		}
		/// <summary>
		/// Asks the delegate type that the method resolves to; false when no resolver is given or
		/// nothing resolves.
		/// </summary>
		public bool Is(ISourceTreeResolver resolver, string fullTypeName) {
			ITypeElement type = Resolve(resolver) as ITypeElement;
			return type != null && type.Is(resolver, fullTypeName);
		}
		bool IExpression.IsStatement {
			get { return false; }
		}
		public IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		#endregion
	}
}
