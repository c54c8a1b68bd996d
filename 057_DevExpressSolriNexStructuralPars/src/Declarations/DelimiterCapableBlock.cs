using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// How the block of an element is delimited. The names that callers use for the same kind of
	/// block stand for the same value.
	/// </summary>
	public enum DelimiterBlockType : byte
	{
		/// <summary>No delimiters: the block is a single statement, or there is no block.</summary>
		None,
		/// <summary>Braces: { ... }.</summary>
		Curly,
		Brace = Curly,
		Braces = Curly,
		Explicit = Curly,
		Delimited = Curly,
		/// <summary>Parentheses: ( ... ).</summary>
		ParentheticalRound,
		/// <summary>A keyword opens the block and "End ..." closes it.</summary>
		StartWithEnd,
		Implicit = StartWithEnd,
		LanguageBlock = StartWithEnd
	}

	/// <summary>
	/// A code element that can hold a block of child code between delimiters: the ranges of the
	/// opening and closing delimiters and the kind of delimiting.
	/// </summary>
	[Serializable]
	public abstract class DelimiterCapableBlock : CodeElement, IHasBlock
	{
		SourceRange _BlockStart;
		SourceRange _BlockEnd;
		DelimiterBlockType _BlockType;

		protected DelimiterCapableBlock()
		{
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			DelimiterCapableBlock block = source as DelimiterCapableBlock;
			if (block == null)
				return;
			_BlockStart = block.BlockStart;
			_BlockEnd = block.BlockEnd;
			_BlockType = block._BlockType;
		}

		/// <summary>
		/// Reads the end of the block from the statement that closes it, as the language writes
		/// it (the parser's element parser).
		/// </summary>
		public virtual void ReadBlockEnd(ParseData data)
		{
			if (data == null || data.TokenCount == 0)
				return;
			if (data.Parser != null && data.Parser.ElementParser != null)
				data.Parser.ElementParser.ReadBlockEnd(data, this);
			else
				SetBlockEnd(data.CurrentToken.Range);
		}
		public void SetBlockStart(SourceRange range)
		{
			RebaseHistory();
			_BlockStart = range;
		}
		public void SetBlockEnd(SourceRange range)
		{
			RebaseHistory();
			_BlockEnd = range;
		}
		protected override void MoveToHistory(DocumentHistorySlice history)
		{
			_BlockStart = FollowHistory(_BlockStart);
			_BlockEnd = FollowHistory(_BlockEnd);
			base.MoveToHistory(history);
		}
		public void SetBlockType(DelimiterBlockType blockType)
		{
			_BlockType = blockType;
		}

		/// <summary>
		/// The range of the opening delimiter.
		/// </summary>
		public SourceRange BlockStart
		{
			get { return FollowHistory(_BlockStart); }
		}
		/// <summary>
		/// The range of the closing delimiter.
		/// </summary>
		public SourceRange BlockEnd
		{
			get { return FollowHistory(_BlockEnd); }
		}
		public DelimiterBlockType BlockType
		{
			get { return _BlockType; }
		}
		/// <summary>
		/// True when the element's block is delimited (braces, parentheses or an end keyword).
		/// </summary>
		public virtual bool HasDelimitedBlock
		{
			get { return _BlockType != DelimiterBlockType.None || !_BlockStart.IsEmpty; }
		}
		/// <summary>
		/// From the start of the opening delimiter to the end of the closing one.
		/// </summary>
		public SourceRange BlockRange
		{
			get
			{
				if (_BlockStart.IsEmpty || _BlockEnd.IsEmpty)
					return SourceRange.Empty;
				return new SourceRange(BlockStart.Start, BlockEnd.End);
			}
		}
		/// <summary>
		/// The code between the delimiters; without delimiters, the range of the child nodes.
		/// </summary>
		public SourceRange BlockCodeRange
		{
			get
			{
				if (!_BlockStart.IsEmpty && !_BlockEnd.IsEmpty)
					return new SourceRange(BlockStart.End, BlockEnd.Start);
				if (NodeCount == 0)
					return SourceRange.Empty;
				LanguageElement first = Nodes[0] as LanguageElement;
				LanguageElement last = Nodes[NodeCount - 1] as LanguageElement;
				if (first == null || last == null)
					return SourceRange.Empty;
				return new SourceRange(first.Range.Start, last.Range.End);
			}
		}
	}
}
