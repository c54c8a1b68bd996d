/*
 * A callback that takes one element of type T and returns nothing.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
	public delegate void MetaDataElementFunc< T >( T element );
}
#endregion
