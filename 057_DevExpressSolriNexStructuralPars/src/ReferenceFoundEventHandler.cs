/*
 * An event handler signature that receives the sender and the found reference element.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
	public delegate void ReferenceFoundEventHandler( object sender, IElement reference );
}
#endregion
