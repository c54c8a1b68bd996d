using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An element of code that can carry comments, an xml doc comment and attributes: the base of
	/// statements, members, types, namespaces and directives. Attribute sections and comments are
	/// not nodes of the element; they point at it as their target.
	/// </summary>
	[Serializable]
	public abstract partial class CodeElement : LanguageElement
	{
		CommentCollection _Comments;
		XmlDocComment _DocComment;

		protected CodeElement()
		{
		}
		/// <summary>
		/// Every expression below the element (a member's signature and body), at any depth.
		/// </summary>
		public IEnumerable AllExpressions
		{
			get { return new ElementEnumerable(this, typeof(Expression), true); }
		}

		#region Cloning
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CodeElement element = source as CodeElement;
			if (element == null)
				return;
			if (element._Comments != null)
				foreach (Comment comment in element._Comments)
					AddCommentNode((Comment)comment.Clone(options));
			if (element._DocComment != null)
				SetDocComment((XmlDocComment)element._DocComment.Clone(options));
			CloneAttributesFrom(element, options);
		}
		/// <summary>
		/// The clone of a detail node of source: the node at the same index among this element's
		/// detail nodes, which the base class has cloned already, or a new clone.
		/// </summary>
		protected LanguageElement CloneDetail(LanguageElement source, LanguageElement detail, ElementCloneOptions options)
		{
			if (detail == null)
				return null;
			int index = source.DetailNodes.IndexOf(detail);
			if (index >= 0 && index < DetailNodeCount)
				return DetailNodes[index] as LanguageElement;
			return detail.Clone(options) as LanguageElement;
		}
		#endregion

		#region Comments
		/// <summary>
		/// Comments that belong to this element (before, inside or after it).
		/// </summary>
		public CommentCollection Comments
		{
			get
			{
				if (_Comments == null)
					_Comments = new CommentCollection();
				return _Comments;
			}
		}
		public int CommentCount
		{
			get { return _Comments == null ? 0 : _Comments.Count; }
		}
		public void AddCommentNode(Comment comment)
		{
			if (comment == null)
				return;
			Comments.Add(comment);
			comment.SetTarget(this);
		}
		public void AddComment(Comment comment)
		{
			AddCommentNode(comment);
		}
		public void RemoveCommentNode(Comment comment)
		{
			if (comment != null && _Comments != null)
				_Comments.Remove(comment);
		}
		/// <summary>
		/// The xml doc comment in front of the element, or null.
		/// </summary>
		public XmlDocComment DocComment
		{
			get { return _DocComment; }
		}
		public void SetDocComment(XmlDocComment comment)
		{
			_DocComment = comment;
			if (comment != null)
				comment.SetTarget(this);
		}
		/// <summary>
		/// The comments of the element follow the edits with it.
		/// </summary>
		protected override void MoveToHistory(DocumentHistorySlice history)
		{
			base.MoveToHistory(history);
			if (_Comments != null)
				foreach (Comment comment in _Comments)
					comment.SetHistory(history, false);
			if (_DocComment != null)
				_DocComment.SetHistory(history, false);
		}
		#endregion

		/// <summary>
		/// The name with the names of the enclosing namespaces and types: A.B.C.
		/// </summary>
		protected string GetFullName()
		{
			string name = Name;
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
			{
				if (parent is SourceFile || parent is IProjectElement || parent is ISolutionElement || String.IsNullOrEmpty(parent.Name))
					continue;
				name = parent.Name + "." + name;
			}
			return name;
		}

		/// <summary>
		/// True when the element opens a new nesting level of compiler directives; the directives
		/// that do open one (#if, #elif, #else) add themselves to the context directly.
		/// </summary>
		public virtual bool IsNewContext
		{
			get { return false; }
		}
	}
}
