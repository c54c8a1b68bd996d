namespace DevExpress.SolriNex.StructuralParser
{
	public partial class HtmlScriptDefinition
	{
		/// <summary>
		/// The project that holds the page of the script.
		/// </summary>
		public ProjectElement Project
		{
			get { return GetParent(LanguageElementType.ProjectElement) as ProjectElement; }
		}
	}
}
