/*
 * Keeps Visual Studio documents as this element's child nodes. AddFile skips documents already
 * present, and lookup compares by reference.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	#region class MiscFiles
	public class MiscFiles: LanguageElement
	{
		/// <summary>
		/// Returns -1 when absent. The index counts all child nodes, including non-document ones,
		/// so it can be passed directly to Nodes.RemoveAt.
		/// </summary>
		public int GetFileIndex(VisualStudioDocument visualStudioDocument)
		{
			for(int i = 0; i < Nodes.Count; i++)
			{
				if(Nodes[i] is VisualStudioDocument)
				{
					VisualStudioDocument doc = (VisualStudioDocument)Nodes[i];
					if(doc == visualStudioDocument)
						return i;
				}
			}
			return - 1;
		}
		public void AddFile(VisualStudioDocument visualStudioDocument)
		{
			if(visualStudioDocument == null)
				return;
			if(GetFileIndex(visualStudioDocument) == - 1)
				AddNode(visualStudioDocument);
		}
		public void RemoveFile(VisualStudioDocument visualStudioDocument)
		{
			if(visualStudioDocument == null)
				return;
			if(Nodes == NodeList.Empty)
				return;
			int index = GetFileIndex(visualStudioDocument);
			if(index >= 0)
				Nodes.RemoveAt(index);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MiscFiles; }
		}
	}
	#endregion
}
