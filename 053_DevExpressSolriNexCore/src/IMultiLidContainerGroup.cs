/*
 * Exposes a group's containers as an array and closes the group.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IMultiLidContainerGroup
	{
		void Close();
		IMultiDocumentLinkedIdentifierContainter[] Containers { get; }
	}
}
