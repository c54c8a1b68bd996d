using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A statement. A statement that holds others derives from ParentingStatement; the block
	/// ranges of the base stay empty for the others.
	/// </summary>
	[Serializable]
	public class Statement : DelimiterCapableBlock, IStatement
	{
		Expression _SourceExpression;

		public Statement()
		{
		}
		/// <summary>
		/// The statement of the code of an expression, written as it is.
		/// </summary>
		public Statement(string code)
		{
			Name = code;
			SourceExpression = new SnippetExpression(code);
		}
		/// <summary>
		/// The statement of an expression that stands alone ("i++;", "new Form();"), holding it.
		/// </summary>
		public static Statement FromExpression(Expression expression)
		{
			Statement result = new Statement();
			result.SourceExpression = expression;
			if (expression != null)
			{
				result.Name = expression.ToString();
				result.SetRange(expression.Range);
			}
			return result;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Statement statement = source as Statement;
			if (statement != null)
				_SourceExpression = ElementParts.GetClone(statement, this, statement._SourceExpression, options) as Expression;
		}
		/// <summary>
		/// The expression an expression statement consists of, or null.
		/// </summary>
		public Expression SourceExpression
		{
			get { return _SourceExpression; }
			set { _SourceExpression = ElementParts.ReplaceDetail(this, _SourceExpression, value); }
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Statement result = new Statement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// True for a statement that code can be put into in place of it (an empty statement).
		/// </summary>
		public virtual bool CanContainCode
		{
			get { return false; }
		}
		protected override int ThisMaintenanceComplexity
		{
			get { return 1; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Statement; }
		}
	}

	/// <summary>
	/// A statement that holds other statements: in a block between delimiters, or a single one.
	/// </summary>
	[Serializable]
	public abstract class ParentingStatement : Statement
	{
		protected internal bool _HasBlock;
		SourceRange _ParensRange;

		protected ParentingStatement()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ParentingStatement statement = source as ParentingStatement;
			if (statement == null)
				return;
			_HasBlock = statement._HasBlock;
			_ParensRange = statement._ParensRange;
		}

		/// <summary>
		/// From the opening to the closing parenthesis after the keyword (the condition of an if,
		/// the resources of a using, a catch's exception).
		/// </summary>
		public SourceRange ParensRange
		{
			get { return _ParensRange; }
			set { _ParensRange = value; }
		}
		public void SetParensRange(Token openParen, Token closeParen)
		{
			if (openParen != null && closeParen != null)
				_ParensRange = new SourceRange(openParen.Range.Start, closeParen.Range.End);
		}

		/// <summary>
		/// True when the children stand in a block ({ ... }, or a keyword and its End).
		/// </summary>
		public bool HasBlock
		{
			get { return _HasBlock; }
			set { _HasBlock = value; }
		}
		public override bool HasDelimitedBlock
		{
			get { return _HasBlock || base.HasDelimitedBlock; }
		}
		/// <summary>
		/// True when point lies in the range of one of the child statements.
		/// </summary>
		public bool PointInNodes(SourcePoint point)
		{
			for (int i = 0; i < NodeCount; i++)
			{
				LanguageElement child = Nodes[i] as LanguageElement;
				if (child != null && child.Range.Contains(point))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Sets the range of the statement and of its block.
		/// </summary>
		public void PatchIt(SourceRange range, SourceRange blockRange)
		{
			SetRange(range);
			if (blockRange.IsEmpty)
				return;
			_HasBlock = true;
			SetBlockStart(new SourceRange(blockRange.Start, blockRange.Start));
			SetBlockEnd(new SourceRange(blockRange.End, blockRange.End));
		}
		#region Parsing
		/// <summary>
		/// Reads the rest of the statement's header and then its children.
		/// </summary>
		public override void Parse(ParseData data)
		{
			base.Parse(data);
			HandleChildren(data);
		}
		/// <summary>
		/// Reads the children: a block opened by a brace becomes the parser's context, so that the
		/// statements up to the closing brace go into it; else the statement that follows (on the
		/// same line, or the next one) is the single child.
		/// </summary>
		protected virtual void HandleChildren(ParseData data)
		{
			if (data == null)
				return;
			if (data.TokenCount == 0)
				data.NextTokenQueue();
			Token token = data.CurrentToken;
			if (token == null)
				return;
			if (token.Value == "{")
			{
				data.Dequeue();
				_HasBlock = true;
				SetBlockType(DelimiterBlockType.Curly);
				SetBlockStart(token.Range);
				data.SetContext(this);
				return;
			}
			data.SetContext(this);
			data.HandleQueue();
			data.GotoParent();
			LanguageElement child = LastChild;
			if (child != null)
				SetEnd(child.Range.End);
		}
		#endregion
	}

	/// <summary>
	/// A statement whose child may be one statement without a block.
	/// </summary>
	[Serializable]
	public abstract class ParentToSingleStatement : ParentingStatement
	{
	}

	/// <summary>
	/// A statement whose children may be one statement without a block: if, else and the loops.
	/// </summary>
	[Serializable]
	public abstract class ConditionalParentToSingleStatement : ParentToSingleStatement
	{
		protected ConditionalParentToSingleStatement()
		{
		}
		/// <summary>
		/// True when an else may follow this statement.
		/// </summary>
		public virtual bool AcceptsElse
		{
			get { return false; }
		}
	}

	/// <summary>
	/// A statement that leaves the normal flow: break, continue, return, throw, goto.
	/// </summary>
	[Serializable]
	public abstract class FlowBreak : Statement, IFlowBreakStatement
	{
		protected FlowBreak()
		{
		}
		/// <summary>
		/// The element that runs next when this statement runs.
		/// </summary>
		public virtual LanguageElement FindTarget()
		{
			return GetFlowParent();
		}
		/// <summary>
		/// The element whose flow this statement leaves: by default the method or accessor.
		/// </summary>
		public virtual LanguageElement GetFlowParent()
		{
			return GetParentMethodOrPropertyAccessor();
		}
		/// <summary>
		/// The innermost try or catch block holding this statement.
		/// </summary>
		protected LanguageElement ParentTryBlock
		{
			get { return GetParent(LanguageElementType.Try, LanguageElementType.Catch); }
		}
		/// <summary>
		/// Where a break goes: the statement after the innermost loop or switch, or the loop or
		/// switch itself when nothing follows it.
		/// </summary>
		protected LanguageElement FindBreakTarget()
		{
			LanguageElement loop = GetParent(LanguageElementType.For, LanguageElementType.ForEach, LanguageElementType.While, LanguageElementType.Do, LanguageElementType.Switch);
			if (loop == null)
				return null;
			LanguageElement next = loop.NextCodeSibling;
			return next != null ? next : loop;
		}
		/// <summary>
		/// Where a return goes: the innermost anonymous method or lambda, else the method or
		/// accessor.
		/// </summary>
		protected LanguageElement FindReturnTarget()
		{
			LanguageElement target = GetParent(LanguageElementType.AnonymousMethodExpression, LanguageElementType.LambdaExpression);
			if (target != null)
				return target;
			return GetParentMethodOrPropertyAccessor();
		}
		protected override int ThisMaintenanceComplexity
		{
			get { return 2; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.FlowBreak; }
		}
	}
}
