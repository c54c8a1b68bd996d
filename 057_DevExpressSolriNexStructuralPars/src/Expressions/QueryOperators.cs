using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// VB's "Distinct" query clause.
	/// </summary>
	[Serializable]
	public class DistinctExpression : Expression, IQueryExpressionBase
	{
		public DistinctExpression()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			DistinctExpression result = new DistinctExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Distinct; }
		}
	}

	/// <summary>
	/// VB's "Skip count" query clause: its expression is the count.
	/// </summary>
	[Serializable]
	public class SkipExpression : Expression, IQueryExpressionBase
	{
		Expression _Expression;

		public SkipExpression()
		{
		}
		public SkipExpression(Expression expression)
		{
			Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SkipExpression expression = source as SkipExpression;
			if (expression != null)
				_Expression = ElementParts.GetClone(expression, this, expression._Expression, options) as Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			SkipExpression result = new SkipExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.SkipExpression; }
		}
	}

	/// <summary>
	/// VB's "Skip While condition": its expression is the condition.
	/// </summary>
	[Serializable]
	public class SkipWhileExpression : SkipExpression
	{
		public SkipWhileExpression()
		{
		}
		public SkipWhileExpression(Expression condition)
			: base(condition)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			SkipWhileExpression result = new SkipWhileExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.SkipWhileExpression; }
		}
	}

	/// <summary>
	/// VB's "Take count" query clause: its expression is the count.
	/// </summary>
	[Serializable]
	public class TakeExpression : Expression, IQueryExpressionBase
	{
		Expression _Expression;

		public TakeExpression()
		{
		}
		public TakeExpression(Expression expression)
		{
			Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TakeExpression expression = source as TakeExpression;
			if (expression != null)
				_Expression = ElementParts.GetClone(expression, this, expression._Expression, options) as Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TakeExpression result = new TakeExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TakeExpression; }
		}
	}

	/// <summary>
	/// VB's "Take While condition": its expression is the condition.
	/// </summary>
	[Serializable]
	public class TakeWhileExpression : TakeExpression
	{
		public TakeWhileExpression()
		{
		}
		public TakeWhileExpression(Expression condition)
			: base(condition)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TakeWhileExpression result = new TakeWhileExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TakeWhileExpression; }
		}
	}

	/// <summary>
	/// VB's "Aggregate x In source [clauses] Into Sum(x), n = Count()": its in expressions, the
	/// clauses between (query operators) and the into elements, all detail nodes in order.
	/// </summary>
	[Serializable]
	public class AggregateExpression : Expression, IQueryExpressionBase, IIntoContainingElement
	{
		readonly LanguageElementCollection _QueryOperators = new LanguageElementCollection();
		readonly LanguageElementCollection _IntoElements = new LanguageElementCollection();

		public AggregateExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			AggregateExpression expression = source as AggregateExpression;
			if (expression == null)
				return;
			foreach (LanguageElement element in expression._QueryOperators)
				_QueryOperators.Add(ElementParts.GetClone(expression, this, element, options));
			foreach (LanguageElement element in expression._IntoElements)
				_IntoElements.Add(ElementParts.GetClone(expression, this, element, options));
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AggregateExpression result = new AggregateExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public ExpressionCollection InExpressions
		{
			get
			{
				ExpressionCollection result = new ExpressionCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is InExpression)
						result.Add((InExpression)DetailNodes[i]);
				return result;
			}
		}
		public void AddInExpression(InExpression expression)
		{
			if (expression != null)
				AddDetailNode(expression);
		}
		public LanguageElementCollection QueryOperators
		{
			get { return _QueryOperators; }
		}
		public void AddQueryOperator(LanguageElement element)
		{
			if (element == null)
				return;
			_QueryOperators.Add(element);
			AddDetailNode(element);
		}
		public LanguageElementCollection IntoElements
		{
			get { return _IntoElements; }
		}
		public void AddIntoElement(LanguageElement element)
		{
			if (element == null)
				return;
			_IntoElements.Add(element);
			AddDetailNode(element);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AggregateExpression; }
		}
	}
}
