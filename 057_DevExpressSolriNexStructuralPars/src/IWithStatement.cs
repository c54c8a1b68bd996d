/*
 * A statement that exposes one expression through a read-only Expression property.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #IWithStatement
	public interface IWithStatement : IStatement
	{
		IExpression Expression { get; }
	}
#endregion
}
#endregion
