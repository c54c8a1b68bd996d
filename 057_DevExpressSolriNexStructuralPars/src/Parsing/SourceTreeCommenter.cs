using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Gives the comments a parse read to the elements of a tree: a comment to the element it
	/// follows on the same line, else to the first element after it, among the nodes of the
	/// innermost element holding it (to that element when none follows); a doc comment to the
	/// declaration after it. A comment the parser gave a target already keeps it. Each comment
	/// is bound to the history given, as the elements parsed with it are.
	/// </summary>
	public class SourceTreeCommenter
	{
		readonly DocumentHistorySlice _History;
		bool _UseSorting;

		public SourceTreeCommenter(DocumentHistorySlice history)
		{
			_History = history;
		}

		class StartComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((Comment)x).Range.Start.CompareTo(((Comment)y).Range.Start);
			}
		}

		static void Attach(LanguageElement root, Comment comment)
		{
			LanguageElement container = root;
			LanguageElement previous = null;
			LanguageElement next = null;
			for (bool inner = true; inner; )
			{
				inner = false;
				previous = null;
				next = null;
				for (int i = 0; i < container.NodeCount; i++)
				{
					LanguageElement child = container.Nodes[i] as LanguageElement;
					if (child == null || child is SupportElement || child.Range.IsEmpty)
						continue;
					if (child.Range.Contains(comment.Range))
					{
						container = child;
						inner = true;
						break;
					}
					if (child.Range.Start >= comment.Range.End)
					{
						next = child;
						break;
					}
					previous = child;
				}
			}
			LanguageElement target = next != null ? next : container;
			XmlDocComment docComment = comment as XmlDocComment;
			if (docComment == null && previous != null && previous.Range.End.Line == comment.Range.Start.Line)
				target = previous;
			if (docComment != null && next is CodeElement)
				((CodeElement)next).SetDocComment(docComment);
			else if (target is CodeElement)
				((CodeElement)target).AddCommentNode(comment);
			else
				comment.SetTarget(target);
		}
		public void CommentNode(LanguageElement node, CommentCollection comments)
		{
			if (node == null || comments == null)
				return;
			if (_UseSorting)
				comments.Sort(new StartComparer());
			foreach (Comment comment in comments)
			{
				if (comment.TargetNode == null)
					Attach(node, comment);
				if (_History != null)
					comment.SetHistory(_History, false);
			}
		}
		/// <summary>
		/// True to give the comments out in the order they stand in the text.
		/// </summary>
		public bool UseSorting
		{
			get { return _UseSorting; }
			set { _UseSorting = value; }
		}
	}
}
