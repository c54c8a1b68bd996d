namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// A type or method that may be generic. GenericArguments holds the generic parameters of a
	/// definition, or the type arguments of an instance.
	/// </summary>
	public interface IGenericsSupporter {
		bool IsGeneric { get; }
		bool IsGenericDefinition { get; }
		bool HasGenericParameters { get; }
		ITypeInfo[] GenericArguments { get; }
	}
}
