namespace DevExpress.SolriNex.StructuralParser
{
	public partial interface IDocument
	{
		/// <summary>
		/// The project the document belongs to, or null.
		/// </summary>
		ProjectElement GetProjectElement();
	}
}
