namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// This interface is shared by all document anchors
	/// </summary>
	public interface IDocumentAnchor
	{
		/// <summary>
		/// Offsets in rows and columns from the anchor point.
		/// </summary>
		int	AnchorRowDelta		{get;}
		int	AnchorColumnDelta	{get;}
	}
}
