/*
 * Extends IMarker with an anchor position and anchor and selection flags.
 */
namespace DevExpress.SolriNex.Core
{
	public interface ISelectionMarker : IMarker
	{
		int AnchorColumn { get; }
		int AnchorLine { get; }
		int AnchorOffset { get; }
		bool HasAnchor { get; }
		bool HasSelection { get; }
	}
}
