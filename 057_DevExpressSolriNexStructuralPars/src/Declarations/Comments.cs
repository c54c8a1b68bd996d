using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The kind of a comment. The names callers use for the same kind stand for the same value.
	/// </summary>
	public enum CommentType : byte
	{
		None,
		/// <summary>A comment to the end of the line: //, ' or REM.</summary>
		SingleLine,
		Line = SingleLine,
		/// <summary>A delimited comment: /* ... */.</summary>
		MultiLine,
		MultilLine = MultiLine,
		/// <summary>A comment of three slashes, ///.</summary>
		MultipleSlashes,
		/// <summary>An html comment: &lt;!-- ... --&gt;.</summary>
		HTML
	}

	/// <summary>
	/// An element that is not code but belongs to a code element, its target: a comment or an
	/// attribute section. It stands before, inside or after its target.
	/// </summary>
	[Serializable]
	public abstract class SupportElement : LanguageElement
	{
		LanguageElement _TargetNode;
		SupportElementPosition _Position;

		protected SupportElement()
		{
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SupportElement element = source as SupportElement;
			if (element != null)
				_Position = element._Position;
		}

		public void SetTarget(LanguageElement target)
		{
			_TargetNode = target;
			if (Parent == null && target != null)
				SetParent(target);
		}
		/// <summary>
		/// The code element this one belongs to.
		/// </summary>
		public LanguageElement TargetNode
		{
			get { return _TargetNode; }
		}
		public SupportElementPosition Position
		{
			get { return _Position; }
			set { _Position = value; }
		}
	}

	/// <summary>
	/// A comment. Its name holds the comment's text without the comment markers.
	/// </summary>
	[Serializable]
	public class Comment : SupportElement
	{
		CommentType _CommentType;
		int _StartPos;
		int _EndPos;
		int _TextStartOffset;
		bool _IsUnfinished;

		public Comment()
		{
		}
		public Comment(string text, CommentType commentType)
		{
			_Name = text;
			_CommentType = commentType;
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Comment comment = source as Comment;
			if (comment == null)
				return;
			_CommentType = comment._CommentType;
			_StartPos = comment._StartPos;
			_EndPos = comment._EndPos;
			_TextStartOffset = comment._TextStartOffset;
			_IsUnfinished = comment._IsUnfinished;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Comment result = new Comment();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Comment; }
		}
		public void SetCommentType(CommentType commentType)
		{
			_CommentType = commentType;
		}
		/// <summary>
		/// Sets how many characters of the comment's first line are its marker (// or /*).
		/// </summary>
		public void SetTextStartOffset(int offset)
		{
			_TextStartOffset = offset;
		}
		public void SetUnfinished(bool isUnfinished)
		{
			_IsUnfinished = isUnfinished;
		}
		public CommentType CommentType
		{
			get { return _CommentType; }
			set { _CommentType = value; }
		}
		public int TextStartOffset
		{
			get { return _TextStartOffset; }
		}
		/// <summary>
		/// The position of the comment in the text the scanner read.
		/// </summary>
		public int StartPos
		{
			get { return _StartPos; }
			set { _StartPos = value; }
		}
		public int EndPos
		{
			get { return _EndPos; }
			set { _EndPos = value; }
		}
		/// <summary>
		/// True for a delimited comment whose closing delimiter is missing.
		/// </summary>
		public bool IsUnfinished
		{
			get { return _IsUnfinished; }
		}
		public override string ToString()
		{
			return _Name;
		}
	}

	/// <summary>
	/// The comments of an element, in the order they were added.
	/// </summary>
	[Serializable]
	public class CommentCollection : CollectionBase
	{
		public void Add(Comment comment)
		{
			List.Add(comment);
		}
		public void AddRange(CommentCollection comments)
		{
			if (comments == null)
				return;
			foreach (Comment comment in comments)
				Add(comment);
		}
		public void Remove(Comment comment)
		{
			if (List.Contains(comment))
				List.Remove(comment);
		}
		public bool Contains(SupportElement element)
		{
			return List.Contains(element);
		}
		public bool Contains(Comment comment)
		{
			return List.Contains(comment);
		}
		public int IndexOf(Comment comment)
		{
			return List.IndexOf(comment);
		}
		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}
		public CommentCollection DeepClone()
		{
			CommentCollection result = new CommentCollection();
			foreach (Comment comment in List)
				result.Add((Comment)comment.Clone());
			return result;
		}
		public Comment this[int index]
		{
			get { return (Comment)List[index]; }
		}
	}

	/// <summary>
	/// An xml doc comment. Its name holds the comment's text; its nodes are the xml elements the
	/// text holds.
	/// </summary>
	[Serializable]
	public class XmlDocComment : Comment
	{
		public XmlDocComment()
		{
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlDocComment result = new XmlDocComment();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.XmlDocComment; }
		}
		/// <summary>
		/// The lines of the comment's text, each with where its text starts in the file, the
		/// comment marker of each line left out.
		/// </summary>
		public virtual SourceLineCollection SplitDocComment()
		{
			SourceLineCollection result = new SourceLineCollection();
			if (String.IsNullOrEmpty(_Name))
				return result;
			string[] lines = _Name.Replace("\r\n", "\n").Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				int offset = i == 0 ? StartOffset + TextStartOffset : 1;
				result.Add(new SourceLine(StartLine + i, offset, lines[i] + "\r\n"));
			}
			return result;
		}
	}
}
