namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// This interface is shared by all document anchorable classes
	/// </summary>
	public interface IDocumentAnchorable
	{
		//This method sets the anchor
		void SetAnchor(IDocumentAnchor anchor);
		//This method removes the anchor associated with this IAnchorable
		void RemoveAnchor();
	}
}
