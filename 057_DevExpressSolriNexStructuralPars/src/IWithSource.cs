/*
 * An element that exposes one expression through its read-only Source property.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #IWithSource
	public interface IWithSource : IElement
	{
		IExpression Source { get; }
	}
#endregion
}
#endregion
