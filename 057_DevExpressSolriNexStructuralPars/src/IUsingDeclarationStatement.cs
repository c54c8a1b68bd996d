/*
 * Statement whose one declared member is a namespace reference.
 */
using DevExpress.SolriNex.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface IUsingDeclarationStatement : IStatement, IElement
	{
		INamespaceReference NamespaceReference { get; }
	}
}
