namespace DevExpress.SolriNex.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>
		/// The project the element belongs to: the nearest ProjectElement parent, or null.
		/// </summary>
		public virtual ProjectElement Project
		{
			get
			{
				return GetParent(LanguageElementType.ProjectElement) as ProjectElement;
			}
		}
		/// <summary>
		/// The solution that holds the element's project, or null.
		/// </summary>
		public virtual SolutionElement Solution
		{
			get
			{
				ProjectElement project = Project;
				return project == null ? null : project.Parent as SolutionElement;
			}
		}
	}
}
