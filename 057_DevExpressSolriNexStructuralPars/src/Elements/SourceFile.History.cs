namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What an incremental parse of the file reads and keeps beside the element tree: its
	/// comments, and its regions, which stand in a tree of their own.
	/// </summary>
	public partial class SourceFile
	{
		/// <summary>
		/// Binds the region tree to history, as SetHistory binds the element tree.
		/// </summary>
		public void SetHistoryForRegions(DocumentHistorySlice history)
		{
			RegionRootNode.SetHistory(history, true);
		}
		/// <summary>
		/// Drops the regions whose directives lay in deleted text (their ranges are corrupted
		/// now), with the regions nested in them, among those the deletion touched.
		/// </summary>
		public void RemoveCorruptedRegions(SourceRange deletion)
		{
			foreach (RegionDirective region in Regions)
			{
				SourceRange range = region.Range;
				bool corrupted = range.Start.Line < 1 || range.Start.Offset < 1 || range.End.Line < 1 || range.End.Offset < 1;
				if (corrupted && region.Parent != null)
					region.Parent.RemoveNode(region);
			}
		}
		CommentCollection GetComments(bool docComments)
		{
			CommentCollection result = new CommentCollection();
			foreach (LanguageElement element in this)
			{
				CodeElement code = element as CodeElement;
				if (code != null && docComments && code.DocComment != null && !result.Contains(code.DocComment))
					result.Add(code.DocComment);
				if (code != null && !docComments)
					foreach (Comment comment in code.Comments)
						if (!(comment is XmlDocComment) && !result.Contains(comment))
							result.Add(comment);
				Comment node = element as Comment;
				if (node != null && (node is XmlDocComment) == docComments && !result.Contains(node))
					result.Add(node);
			}
			return result;
		}
		/// <summary>
		/// The comments of the file, doc comments aside.
		/// </summary>
		public CommentCollection AllComments
		{
			get { return GetComments(false); }
		}
		public CommentCollection AllXmlDocComments
		{
			get { return GetComments(true); }
		}
	}
}
