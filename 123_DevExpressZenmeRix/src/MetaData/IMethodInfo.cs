/*
 * Describes one method read from metadata: its flags, return type, parameters, the properties and
 * events it is an accessor for, and its raw signature. MethodPredicate, declared here, is the test
 * that the module-level and type-level method searches take.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData {
	public interface IMethodInfo : IMemberInfo, IMetaDataInfo, IAssemblyItem, IModuleItem, IAttributeSupporter, IGenericsSupporter {

		Visibility Visibility { get; }

		ITypeInfo ReturnType { get; }

		IParameterInfo[] Parameters { get; }

		bool IsStatic { get; }

		bool IsFinal { get; }

		bool IsVirtual { get; }

		bool IsNewSlot { get; }

		bool IsHideBySig { get; }

		bool IsAbstract { get; }

		bool IsConstructor { get; }

		bool IsTypeInitializer { get; }

		bool IsExtensionMethod { get; }
		ITypeInfo ExtensionType { get; }
		IPropertyInfo[] Properties { get; }
		bool IsPropertyGetter { get; }
		bool IsPropertySetter { get; }

		IEventInfo[] Events { get; }
		bool IsEventAddOn { get; }
		bool IsEventRemoveOn { get; }
		bool IsEventFire { get; }

		/// <summary>
		/// Raw signature form, shown in IntelliSense only when advanced members are shown.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		IMethodSignature Signature { get; }

		/// <summary>
		/// Hidden from IntelliSense but still callable from code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		int CodeRVA { get; }
	}
	public delegate bool MethodPredicate(IMethodInfo method);

}
