namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// An event read from metadata, with its handler type and accessors.
	/// </summary>
	public interface IEventInfo : IMemberInfo, IAssemblyItem, IModuleItem {
		ITypeInfo Type { get; }
		IMethodInfo AddMethod { get; }
		IMethodInfo RemoveMethod { get; }
		bool IsStatic { get; }
	}
	/// <summary>
	/// Filter used by the type Find methods to select events.
	/// </summary>
	public delegate bool EventPredicate(IEventInfo evt);
}
