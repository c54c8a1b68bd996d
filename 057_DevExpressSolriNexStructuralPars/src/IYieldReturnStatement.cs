/*
 * A yield statement that carries one expression, exposed read-only as Expression.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #IYieldReturnStatement
	public interface IYieldReturnStatement : IYieldStatement
	{
		IExpression Expression { get; }
	}
#endregion
}
#endregion
