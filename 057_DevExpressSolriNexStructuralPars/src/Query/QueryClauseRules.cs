namespace DevExpress.SolriNex.StructuralParser.Query
{
	/// <summary>
	/// A rule for the clause that follows the first from clause of a query ("from x in e
	/// clause ..."): the clause becomes a method call on e, which is the query's result when
	/// nothing follows, or else the source of the from clause the remaining clauses run on.
	/// </summary>
	public abstract class QueryClauseRule : QueryTranslationRule
	{
		protected QueryClauseRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		/// <summary>
		/// The clause after the first from clause when it is a T.
		/// </summary>
		protected T GetClause<T>(LanguageElement element, out QueryExpression query, out InExpression inExpr) where T : LanguageElement
		{
			query = element as QueryExpression;
			inExpr = null;
			if (query == null || query.DetailNodeCount < 2)
				return null;
			FromExpression fromExpr = query.DetailNodes[0] as FromExpression;
			if (!FromExpressionIsValid(fromExpr))
				return null;
			inExpr = fromExpr.InExpressions[0] as InExpression;
			if (inExpr == null || inExpr.QueryIdent == null)
				return null;
			return query.DetailNodes[1] as T;
		}
		/// <summary>
		/// True when the clause after the given one is the query's last, a select clause.
		/// </summary>
		protected static SelectExpression GetFinalSelect(QueryExpression query)
		{
			if (query.DetailNodeCount != 3)
				return null;
			return query.DetailNodes[2] as SelectExpression;
		}
		protected LambdaExpression CreateIteratorLambda(InExpression inExpr, Expression body)
		{
			QueryIdent ident = inExpr.QueryIdent;
			return CreateLambdaExpression(ident.MemberTypeReference, ident.Name, ident.NameRange, body);
		}
		/// <summary>
		/// (x1, x2) => body, or (x1, x2) => new { x1, x2 } when no body is given.
		/// </summary>
		protected LambdaExpression CreatePairLambda(QueryIdent first, QueryIdent second, LanguageElementCollection body)
		{
			TypeReferenceExpression[] types = { first.MemberTypeReference, second.MemberTypeReference };
			string[] names = { first.Name, second.Name };
			SourceRange[] ranges = { first.NameRange, second.NameRange };
			return CreateLambdaExpression(types, names, ranges, body);
		}
		/// <summary>
		/// Removes the clauses consumed; the call is the result when only the from clause is
		/// left, else it becomes that clause's source, ranging over a variable that holds the
		/// given declarations (a transparent identifier when they are several).
		/// </summary>
		protected LanguageElement Continue(QueryExpression query, InExpression inExpr, Expression call, LanguageElementCollection declarations, params LanguageElement[] consumed)
		{
			for (int i = 0; i < consumed.Length; i++)
				if (consumed[i] != null)
					query.RemoveDetailNode(consumed[i]);
			if (query.DetailNodeCount <= 1)
				return call;
			if (declarations != null)
			{
				TypeReferenceExpression type;
				SourceRange nameRange;
				string name = Translator.IteratorBinder.RegisterIterator(declarations, out type, out nameRange);
				QueryIdent ident = new QueryIdent(name);
				ident.NameRange = nameRange;
				if (type != null)
					ident.MemberTypeReference = type.Clone() as TypeReferenceExpression;
				inExpr.QueryIdent = ident;
			}
			inExpr.Expression = call;
			return query;
		}
		protected static LanguageElementCollection Declarations(params LanguageElement[] elements)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			for (int i = 0; i < elements.Length; i++)
				if (elements[i] != null)
					result.Add(elements[i]);
			return result;
		}
	}

	/// <summary>
	/// from x in e select v → e.Select(x => v); select x of a translated query (C#) is e itself.
	/// A VB select in the middle of a query continues over the names it selects.
	/// </summary>
	public class SelectRule : QueryClauseRule
	{
		public SelectRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		bool SelectsIterator(SelectExpression selectExpr, InExpression inExpr)
		{
			LanguageElementCollection returned = selectExpr.ReturnedElements;
			return !NeedInterpretSelector(returned) && returned[0].Name == inExpr.QueryIdent.Name;
		}
		public override bool Supports(LanguageElement element)
		{
			QueryExpression query;
			InExpression inExpr;
			return GetClause<SelectExpression>(element, out query, out inExpr) != null;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query;
			InExpression inExpr;
			SelectExpression selectExpr = GetClause<SelectExpression>(element, out query, out inExpr);
			if (selectExpr == null)
				return element;
			bool isLast = query.DetailNodeCount == 2;
			if (isLast && Translator.SimplifySelectExpressions && SelectsIterator(selectExpr, inExpr))
				return inExpr.Expression.Clone() as Expression;
			MethodCallExpression call = CreateExtensionMethodCallExpression(inExpr.Expression, "Select", SourceRange.Empty);
			call.AddArgument(CreateIteratorLambda(inExpr, FormAnonymousTypeIfNeeded(selectExpr)));
			return Continue(query, inExpr, call, selectExpr.ReturnedElements, selectExpr);
		}
	}

	/// <summary>
	/// from x1 in e1 from x2 in e2 select v → e1.SelectMany(x1 => e2, (x1, x2) => v); with other
	/// clauses after it, from t in e1.SelectMany(x1 => e2, (x1, x2) => new { x1, x2 }) ...
	/// </summary>
	public class FromRule : QueryClauseRule
	{
		public FromRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		public override bool Supports(LanguageElement element)
		{
			QueryExpression query;
			InExpression inExpr;
			return FromExpressionIsValid(GetClause<FromExpression>(element, out query, out inExpr));
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query;
			InExpression inExpr;
			FromExpression secondFrom = GetClause<FromExpression>(element, out query, out inExpr);
			if (!FromExpressionIsValid(secondFrom))
				return element;
			InExpression secondIn = secondFrom.InExpressions[0] as InExpression;
			MethodCallExpression call = CreateExtensionMethodCallExpression(inExpr.Expression, "SelectMany", SourceRange.Empty);
			call.AddArgument(CreateIteratorLambda(inExpr, secondIn.Expression));
			SelectExpression finalSelect = GetFinalSelect(query);
			if (finalSelect != null)
			{
				call.AddArgument(CreatePairLambda(inExpr.QueryIdent, secondIn.QueryIdent, finalSelect.ReturnedElements));
				return call;
			}
			call.AddArgument(CreatePairLambda(inExpr.QueryIdent, secondIn.QueryIdent, null));
			return Continue(query, inExpr, call, Declarations(inExpr, secondIn), secondFrom);
		}
	}

	/// <summary>
	/// from x in e let y = f ... → from t in e.Select(x => new { x, y = f }) ...
	/// </summary>
	public class LetRule : QueryClauseRule
	{
		public LetRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		public override bool Supports(LanguageElement element)
		{
			QueryExpression query;
			InExpression inExpr;
			LetExpression letExpr = GetClause<LetExpression>(element, out query, out inExpr);
			return letExpr != null && letExpr.Declarations.Count > 0;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query;
			InExpression inExpr;
			LetExpression letExpr = GetClause<LetExpression>(element, out query, out inExpr);
			if (letExpr == null || letExpr.Declarations.Count == 0)
				return element;
			QueryIdent declaration = letExpr.Declarations[0] as QueryIdent;
			MethodCallExpression call = CreateExtensionMethodCallExpression(inExpr.Expression, "Select", SourceRange.Empty);
			call.AddArgument(CreateIteratorLambda(inExpr, FormAnonymousTypeIfNeeded(new object[] { inExpr, declaration })));
			return Continue(query, inExpr, call, Declarations(inExpr, declaration), letExpr);
		}
	}

	/// <summary>
	/// from x1 in e1 join x2 in e2 on k1 equals k2 select v → e1.Join(e2, x1 => k1, x2 => k2,
	/// (x1, x2) => v); join ... into g is a GroupJoin whose result pairs x1 with g. With other
	/// clauses after it, the pair is a new { x1, x2 } the rest of the query ranges over.
	/// </summary>
	public class JoinRule : QueryClauseRule
	{
		public JoinRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		public override bool Supports(LanguageElement element)
		{
			QueryExpression query;
			InExpression inExpr;
			JoinExpressionBase join = GetClause<JoinExpressionBase>(element, out query, out inExpr);
			return join != null && join.InExpression != null && join.InExpression.QueryIdent != null;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query;
			InExpression inExpr;
			JoinExpressionBase join = GetClause<JoinExpressionBase>(element, out query, out inExpr);
			if (join == null || join.InExpression == null || join.InExpression.QueryIdent == null)
				return element;
			InExpression joinedIn = join.InExpression;
			JoinIntoExpression joinInto = join as JoinIntoExpression;
			QueryIdent resultIdent = joinedIn.QueryIdent;
			if (joinInto != null && joinInto.IntoElements.Count > 0 && joinInto.IntoElements[0] is QueryIdent)
				resultIdent = (QueryIdent)joinInto.IntoElements[0];
			MethodCallExpression call = CreateExtensionMethodCallExpression(inExpr.Expression, joinInto != null ? "GroupJoin" : "Join", SourceRange.Empty);
			call.AddArgument(joinedIn.Expression.Clone() as Expression);
			call.AddArgument(CreateIteratorLambda(inExpr, FormAnonymousTypeIfNeeded(join.JoinExpressions.ToArray())));
			call.AddArgument(CreateIteratorLambda(joinedIn, FormAnonymousTypeIfNeeded(join.EqualsExpressions.ToArray())));
			SelectExpression finalSelect = GetFinalSelect(query);
			if (finalSelect != null)
			{
				call.AddArgument(CreatePairLambda(inExpr.QueryIdent, resultIdent, finalSelect.ReturnedElements));
				return call;
			}
			call.AddArgument(CreatePairLambda(inExpr.QueryIdent, resultIdent, null));
			return Continue(query, inExpr, call, Declarations(inExpr, resultIdent), join);
		}
	}

	/// <summary>
	/// from x in e orderby k1, k2 descending ... → from x in e.OrderBy(x => k1).ThenByDescending(x
	/// => k2) ...
	/// </summary>
	public class OrderByRule : QueryClauseRule
	{
		public OrderByRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		public override bool Supports(LanguageElement element)
		{
			QueryExpression query;
			InExpression inExpr;
			OrderByExpression orderBy = GetClause<OrderByExpression>(element, out query, out inExpr);
			return orderBy != null && orderBy.Orderings.Count > 0;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query;
			InExpression inExpr;
			OrderByExpression orderBy = GetClause<OrderByExpression>(element, out query, out inExpr);
			if (orderBy == null || orderBy.Orderings.Count == 0)
				return element;
			Expression source = inExpr.Expression;
			for (int i = 0; i < orderBy.Orderings.Count; i++)
			{
				OrderingExpression ordering = orderBy.Orderings[i] as OrderingExpression;
				if (ordering == null || ordering.Ordering == null)
					continue;
				string name = (i == 0 ? "OrderBy" : "ThenBy") + (ordering.Order == OrderingType.Descending ? "Descending" : string.Empty);
				MethodCallExpression call = CreateExtensionMethodCallExpression(source, name, SourceRange.Empty);
				call.AddArgument(CreateIteratorLambda(inExpr, ordering.Ordering.Clone() as Expression));
				source = call;
			}
			return Continue(query, inExpr, source, null, orderBy);
		}
	}

	/// <summary>
	/// from x in e group v by k → e.GroupBy(x => k, x => v); group x by k (x the range variable)
	/// → e.GroupBy(x => k).
	/// </summary>
	public class GroupByRule : QueryClauseRule
	{
		public GroupByRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		public override bool Supports(LanguageElement element)
		{
			QueryExpression query;
			InExpression inExpr;
			GroupByExpression groupBy = GetClause<GroupByExpression>(element, out query, out inExpr);
			return groupBy != null && groupBy.ByList.Count > 0;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query;
			InExpression inExpr;
			GroupByExpression groupBy = GetClause<GroupByExpression>(element, out query, out inExpr);
			if (groupBy == null || groupBy.ByList.Count == 0)
				return element;
			MethodCallExpression call = CreateExtensionMethodCallExpression(inExpr.Expression, "GroupBy", SourceRange.Empty);
			call.AddArgument(CreateIteratorLambda(inExpr, FormAnonymousTypeIfNeeded(groupBy.ByList)));
			LanguageElementCollection grouped = groupBy.GroupList;
			bool groupsIterator = grouped.Count == 0 || (!NeedInterpretSelector(grouped) && grouped[0].Name == inExpr.QueryIdent.Name);
			if (!groupsIterator)
				call.AddArgument(CreateIteratorLambda(inExpr, FormAnonymousTypeIfNeeded(grouped)));
			return Continue(query, inExpr, call, groupBy.ByList, groupBy);
		}
	}
}
