using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A query expression ("from c in customers where ... select c"): its clauses are its detail
	/// nodes, in order. The query translation rules turn it into method calls.
	/// </summary>
	[Serializable]
	public class QueryExpression : Expression, IQueryExpressionBase
	{
		public QueryExpression()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			QueryExpression result = new QueryExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.QueryExpression; }
		}
	}

	/// <summary>
	/// A range variable of a query: the x of "from x in ...", "let x = ...", "into x"; a let's
	/// value is its expression.
	/// </summary>
	[Serializable]
	public class QueryIdent : InitializedVariable, IQueryIdent
	{
		public QueryIdent()
		{
		}
		public QueryIdent(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			QueryIdent result = new QueryIdent();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.QueryIdent; }
		}
	}

	/// <summary>
	/// "x in source" of a from or join clause: the range variable and its source.
	/// </summary>
	[Serializable]
	public class InExpression : Expression, IQueryExpressionBase
	{
		QueryIdent _QueryIdent;
		Expression _Expression;
		InExpressionType _InExpressionType;

		public InExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			InExpression expression = source as InExpression;
			if (expression == null)
				return;
			_InExpressionType = expression._InExpressionType;
			_QueryIdent = ElementParts.GetClone(expression, this, expression._QueryIdent, options) as QueryIdent;
			_Expression = ElementParts.GetClone(expression, this, expression._Expression, options) as Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			InExpression result = new InExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public QueryIdent QueryIdent
		{
			get { return _QueryIdent; }
			set { _QueryIdent = ElementParts.ReplaceDetail(this, _QueryIdent, value); }
		}
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		public InExpressionType InExpressionType
		{
			get { return _InExpressionType; }
			set { _InExpressionType = value; }
		}
		public override string ToString()
		{
			return String.Format("{0} in {1}", _QueryIdent == null ? String.Empty : _QueryIdent.Name, _Expression);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.InExpression; }
		}
	}

	/// <summary>
	/// "from x in source": its in expressions (one in C#; VB's From lists several).
	/// </summary>
	[Serializable]
	public class FromExpression : Expression, IQueryExpressionBase
	{
		public FromExpression()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			FromExpression result = new FromExpression();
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
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.FromExpression; }
		}
	}

	/// <summary>
	/// "let x = value": the range variables it declares.
	/// </summary>
	[Serializable]
	public class LetExpression : Expression, IQueryExpressionBase
	{
		public LetExpression()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			LetExpression result = new LetExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public LanguageElementCollection Declarations
		{
			get
			{
				LanguageElementCollection result = new LanguageElementCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is QueryIdent)
						result.Add(DetailNodes[i]);
				return result;
			}
		}
		public void AddDeclaration(QueryIdent declaration)
		{
			if (declaration != null)
				AddDetailNode(declaration);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.LetExpression; }
		}
	}

	/// <summary>
	/// "where condition".
	/// </summary>
	[Serializable]
	public class WhereExpression : Expression, IQueryExpressionBase
	{
		Expression _WhereClause;

		public WhereExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			WhereExpression expression = source as WhereExpression;
			if (expression != null)
				_WhereClause = ElementParts.GetClone(expression, this, expression._WhereClause, options) as Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			WhereExpression result = new WhereExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression WhereClause
		{
			get { return _WhereClause; }
			set { _WhereClause = ElementParts.ReplaceDetail(this, _WhereClause, value); }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.WhereExpression; }
		}
	}

	/// <summary>
	/// "join x in source on key equals otherKey": the in expression, the keys of the outer side
	/// (join expressions) and of the inner side (equals expressions).
	/// </summary>
	[Serializable]
	public class JoinExpression : Expression, IQueryExpressionBase
	{
		InExpression _InExpression;
		readonly ExpressionCollection _JoinExpressions = new ExpressionCollection();
		readonly ExpressionCollection _EqualsExpressions = new ExpressionCollection();

		public JoinExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			JoinExpression expression = source as JoinExpression;
			if (expression == null)
				return;
			_InExpression = ElementParts.GetClone(expression, this, expression._InExpression, options) as InExpression;
			foreach (Expression key in expression._JoinExpressions)
				_JoinExpressions.Add((Expression)ElementParts.GetClone(expression, this, key, options));
			foreach (Expression key in expression._EqualsExpressions)
				_EqualsExpressions.Add((Expression)ElementParts.GetClone(expression, this, key, options));
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			JoinExpression result = new JoinExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public InExpression InExpression
		{
			get { return _InExpression; }
		}
		public void SetInExpression(InExpression expression)
		{
			_InExpression = ElementParts.ReplaceDetail(this, _InExpression, expression);
		}
		public ExpressionCollection JoinExpressions
		{
			get { return _JoinExpressions; }
		}
		public ExpressionCollection EqualsExpressions
		{
			get { return _EqualsExpressions; }
		}
		public void AddJoinExpression(Expression expression)
		{
			if (expression == null)
				return;
			_JoinExpressions.Add(expression);
			AddDetailNode(expression);
		}
		public void AddEqualsExpression(Expression expression)
		{
			if (expression == null)
				return;
			_EqualsExpressions.Add(expression);
			AddDetailNode(expression);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.JoinExpression; }
		}
	}

	/// <summary>
	/// "join ... into g": a join whose results go into the range variables of its into
	/// elements.
	/// </summary>
	[Serializable]
	public class JoinIntoExpression : JoinExpression, IIntoContainingElement
	{
		readonly LanguageElementCollection _IntoElements = new LanguageElementCollection();

		public JoinIntoExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			JoinIntoExpression expression = source as JoinIntoExpression;
			if (expression == null)
				return;
			foreach (LanguageElement element in expression._IntoElements)
				_IntoElements.Add(ElementParts.GetClone(expression, this, element, options));
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			JoinIntoExpression result = new JoinIntoExpression();
			result.CloneDataFrom(this, options);
			return result;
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
			get { return LanguageElementType.JoinIntoExpression; }
		}
	}

	/// <summary>
	/// "orderby a, b descending": its orderings.
	/// </summary>
	[Serializable]
	public class OrderByExpression : Expression, IQueryExpressionBase
	{
		public OrderByExpression()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			OrderByExpression result = new OrderByExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public ExpressionCollection Orderings
		{
			get
			{
				ExpressionCollection result = new ExpressionCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is OrderingExpression)
						result.Add((OrderingExpression)DetailNodes[i]);
				return result;
			}
		}
		public void AddOrdering(OrderingExpression ordering)
		{
			if (ordering != null)
				AddDetailNode(ordering);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.OrderByExpression; }
		}
	}

	/// <summary>
	/// One key of an orderby and its direction.
	/// </summary>
	[Serializable]
	public class OrderingExpression : Expression, IQueryExpressionBase
	{
		Expression _Ordering;
		OrderingType _Order;

		public OrderingExpression()
		{
		}
		public OrderingExpression(Expression ordering, OrderingType order)
		{
			Ordering = ordering;
			_Order = order;
			if (ordering != null)
				SetRange(ordering.Range);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			OrderingExpression expression = source as OrderingExpression;
			if (expression == null)
				return;
			_Order = expression._Order;
			_Ordering = ElementParts.GetClone(expression, this, expression._Ordering, options) as Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			OrderingExpression result = new OrderingExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression Ordering
		{
			get { return _Ordering; }
			set { _Ordering = ElementParts.ReplaceDetail(this, _Ordering, value); }
		}
		public OrderingType Order
		{
			get { return _Order; }
			set { _Order = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.OrderingExpression; }
		}
	}

	/// <summary>
	/// "select value": the elements the query returns.
	/// </summary>
	[Serializable]
	public class SelectExpression : Expression, IQueryExpressionBase
	{
		public SelectExpression()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			SelectExpression result = new SelectExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public LanguageElementCollection ReturnedElements
		{
			get
			{
				LanguageElementCollection result = new LanguageElementCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					result.Add(DetailNodes[i]);
				return result;
			}
		}
		public void AddReturnedElement(LanguageElement element)
		{
			if (element != null)
				AddDetailNode(element);
		}
		public void AddReturnedExpression(Expression expression)
		{
			AddReturnedElement(expression);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.SelectExpression; }
		}
	}

	/// <summary>
	/// "group element by key" (VB's Group ... By ... Into): the grouped elements, the keys and
	/// the into elements.
	/// </summary>
	[Serializable]
	public class GroupByExpression : Expression, IQueryExpressionBase, IIntoContainingElement
	{
		readonly LanguageElementCollection _GroupList = new LanguageElementCollection();
		readonly LanguageElementCollection _ByList = new LanguageElementCollection();
		readonly LanguageElementCollection _IntoElements = new LanguageElementCollection();

		public GroupByExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			GroupByExpression expression = source as GroupByExpression;
			if (expression == null)
				return;
			foreach (LanguageElement element in expression._GroupList)
				_GroupList.Add(ElementParts.GetClone(expression, this, element, options));
			foreach (LanguageElement element in expression._ByList)
				_ByList.Add(ElementParts.GetClone(expression, this, element, options));
			foreach (LanguageElement element in expression._IntoElements)
				_IntoElements.Add(ElementParts.GetClone(expression, this, element, options));
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			GroupByExpression result = new GroupByExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public LanguageElementCollection GroupList
		{
			get { return _GroupList; }
		}
		public LanguageElementCollection ByList
		{
			get { return _ByList; }
		}
		public LanguageElementCollection IntoElements
		{
			get { return _IntoElements; }
		}
		void AddTo(LanguageElementCollection list, LanguageElement element)
		{
			if (element == null)
				return;
			list.Add(element);
			AddDetailNode(element);
		}
		public void AddGroupElement(LanguageElement element)
		{
			AddTo(_GroupList, element);
		}
		public void AddByElement(LanguageElement element)
		{
			AddTo(_ByList, element);
		}
		public void AddIntoElement(LanguageElement element)
		{
			AddTo(_IntoElements, element);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.GroupByExpression; }
		}
	}

	/// <summary>
	/// "into x" that continues a query after its select or group.
	/// </summary>
	[Serializable]
	public class IntoExpression : Expression, IQueryExpressionBase
	{
		QueryIdent _IntoTarget;

		public IntoExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			IntoExpression expression = source as IntoExpression;
			if (expression != null)
				_IntoTarget = ElementParts.GetClone(expression, this, expression._IntoTarget, options) as QueryIdent;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			IntoExpression result = new IntoExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public QueryIdent IntoTarget
		{
			get { return _IntoTarget; }
			set { _IntoTarget = ElementParts.ReplaceDetail(this, _IntoTarget, value); }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.IntoExpression; }
		}
	}
}
