using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A document of a project. Its parent is the project it belongs to, also while it is not
	/// one of the project's open nodes.
	/// </summary>
	[Serializable]
	public class VisualStudioDocument : PathElement
	{
		public VisualStudioDocument()
		{
		}
		public VisualStudioDocument(string filePath)
			: base(filePath)
		{
			_Name = FilePath;
		}

		public void AssignProject(IProjectElement project)
		{
			SetParent(project as LanguageElement);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.VisualStudioDocument; }
		}
	}
}
