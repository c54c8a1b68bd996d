/*
 * An internal lookup that returns a generic argument's type by its index.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal {
	internal interface IGenericResolver {
		ITypeInfo GetGenericArgument(int index);
	}
}
