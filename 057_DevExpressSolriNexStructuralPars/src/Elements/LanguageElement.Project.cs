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
		/// The element of the project's symbol model that stands for this type or namespace, found
		/// by its full name (it holds the parts in all the files), or null.
		/// </summary>
		public IElement GetFromLiteModel()
		{
			ProjectElement project = Project;
			if (project == null)
				return null;
			return project.FindElementByFullName(((IElement)this).FullName, false, true);
		}
		/// <summary>
		/// The files the element stands in (an element of the source tree stands in its own).
		/// </summary>
		public ISourceFileCollection Files
		{
			get { return ((IElement)this).Files; }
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
