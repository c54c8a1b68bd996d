using System.ComponentModel;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// A field read from metadata. Value holds the constant of a const field.
	/// </summary>
	public interface IFieldInfo : IMemberInfo, IAssemblyItem, IModuleItem {
		ITypeInfo Type { get; }
		Visibility Visibility { get; }
		bool IsStatic { get; }
		bool IsConst { get; }
		object Value { get; }
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		IFieldSignature Signature { get; }
	}
	/// <summary>
	/// Filter used by the module and type Find methods to select fields.
	/// </summary>
	public delegate bool FieldPredicate(IFieldInfo field);
}
