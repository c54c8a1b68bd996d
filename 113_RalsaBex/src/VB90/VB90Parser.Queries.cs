/*
 * Parses Visual Basic query expressions into the structural tree. QueryExpression loops over the
 * clauses: QueryClause consumes each clause keyword and builds one node, and every node is added
 * as a detail of a single query node. From, Aggregate and Join clauses read their range variables
 * through InExpression. Select, Let, Group By and Into read name-value lists through QueryIdents,
 * and Join clauses go through JoinClause and JoinKeys. All methods share the parser's cursor, with
 * la the next token and t the last one read, so each node's range runs from the token saved at its
 * start to t.
 */
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.VB90
{
	public partial class VB90Parser
	{
		#region Queries
		/// <summary>
		/// "From ... [Where|Select|Order By|Group By|Join|Let|Distinct|Skip|Take ...]*": each
		/// clause a detail node of the query, in order.
		/// </summary>
		Expression QueryExpression()
		{
			Token start = la;
			QueryExpression query = new QueryExpression();
			while (true)
			{
				// A line end is passed over when the next line starts with a query clause, so a
				// query may go on over several lines. When the token after that keyword is '=',
				// the line is an assignment such as "Skip = 3", and the query ends there instead.
				if (la.Type == Tokens.LineTerminator && Peek(1).Type != Tokens.EOF && IsQueryClauseStart(Peek(1)) && Peek(2).Type != Tokens.EqualsSymbol)
					_Index++;
				// Any token that starts no clause ends the query; if no clause is read at all, the
				// query node gets no details.
				if (!IsQueryClauseStart(la))
					break;
				int clauseStart = _Index;
				Expression clause = QueryClause();
				if (clause != null)
					query.AddDetailNode(clause);
				SkipIfStuck(clauseStart);
			}
			// t is the last token the final clause read, so the range ends there rather than at
			// la.
			query.SetRange(GetRange(start, t));
			return query;
		}
		Expression QueryClause()
		{
			Token start = la;
			// The keyword is consumed before the switch, so every case reads from the token after
			// it and uses start, the keyword, as the first token of its range.
			Get();
			switch (start.Type)
			{
				case Tokens.From:
					{
						FromExpression from = new FromExpression();
						// The first range variable's range begins at the From keyword, and later
						// ones begin at their own first token; for "From a In xs, b In ys" the
						// loop runs twice.
						do
							from.AddInExpression(InExpression(from.InExpressions.Count == 0 ? start : la));
						while (Accept(Tokens.Comma));
						from.SetRange(GetRange(start, t));
						return from;
					}
				case Tokens.Aggregate:
					{
						AggregateExpression aggregate = new AggregateExpression();
						do
							aggregate.AddInExpression(InExpression(aggregate.InExpressions.Count == 0 ? start : la));
						while (Accept(Tokens.Comma));
						// Clauses after the Aggregate's variables are read recursively as its
						// operators until Into or a token that starts no clause; Into then
						// introduces the aggregated results.
						while (IsQueryClauseStart(la) && la.Type != Tokens.Into)
						{
							int clauseStart = _Index;
							Expression clause = QueryClause();
							if (clause != null)
								aggregate.AddQueryOperator(clause);
							SkipIfStuck(clauseStart);
						}
						if (Accept(Tokens.Into))
							foreach (QueryIdent ident in QueryIdents())
								aggregate.AddIntoElement(ident);
						aggregate.SetRange(GetRange(start, t));
						return aggregate;
					}
				case Tokens.Let:
					{
						LetExpression let = new LetExpression();
						foreach (QueryIdent ident in QueryIdents())
							let.AddDeclaration(ident);
						let.SetRange(GetRange(start, t));
						return let;
					}
				case Tokens.Where:
					{
						WhereExpression where = new WhereExpression();
						// A missing condition leaves WhereClause unset, while the node still
						// covers the Where keyword.
						Expression condition = Expression();
						if (condition != null)
							where.WhereClause = condition;
						where.SetRange(GetRange(start, t));
						return where;
					}
				case Tokens.Distinct:
					{
						DistinctExpression distinct = new DistinctExpression();
						// Distinct has no operand, so its range is the keyword's own.
						distinct.SetRange(start.Range);
						return distinct;
					}
				case Tokens.Skip:
				case Tokens.Take:
					{
						// "Skip While x" and "Take While x" consume While first; the four
						// combinations give four node kinds.
						bool isWhile = Accept(Tokens.While);
						Expression value = Expression();
						Expression result;
						if (start.Type == Tokens.Skip)
							result = isWhile ? (Expression)new SkipWhileExpression(value) : new SkipExpression(value);
						else
							result = isWhile ? (Expression)new TakeWhileExpression(value) : new TakeExpression(value);
						result.SetRange(GetRange(start, t));
						return result;
					}
				case Tokens.Join:
					return JoinClause(start);
				case Tokens.Order:
					{
						Expect(Tokens.By);
						OrderByExpression orderBy = new OrderByExpression();
						do
						{
							Token orderingStart = la;
							Expression key = Expression();
							// An ordering without a key ends the list, and the orderings already
							// read are kept.
							if (key == null)
								break;
							// Without Ascending or Descending the ordering stays Default.
							OrderingType order = OrderingType.Default;
							if (Accept(Tokens.Ascending))
								order = OrderingType.Ascending;
							else if (Accept(Tokens.Descending))
								order = OrderingType.Descending;
							OrderingExpression ordering = new OrderingExpression(key, order);
							ordering.SetRange(GetRange(orderingStart, t));
							orderBy.AddOrdering(ordering);
						}
						while (Accept(Tokens.Comma));
						orderBy.SetRange(GetRange(start, t));
						return orderBy;
					}
				case Tokens.Select:
					{
						SelectExpression select = new SelectExpression();
						foreach (QueryIdent ident in QueryIdents())
							select.AddReturnedElement(ident);
						select.SetRange(GetRange(start, t));
						return select;
					}
				case Tokens.Group:
					{
						// Group Join goes through JoinClause with the Group token as start, which
						// makes it a group join that may carry an Into list.
						if (la.Type == Tokens.Join)
						{
							Get();
							return JoinClause(start);
						}
						GroupByExpression group = new GroupByExpression();
						// "Group By k Into g" has no group elements, so element reading is skipped
						// when By comes at once.
						if (la.Type != Tokens.By)
							foreach (QueryIdent ident in QueryIdents())
								group.AddGroupElement(ident);
						if (Accept(Tokens.By))
							foreach (QueryIdent ident in QueryIdents())
								group.AddByElement(ident);
						if (Accept(Tokens.Into))
							foreach (QueryIdent ident in QueryIdents())
								group.AddIntoElement(ident);
						group.SetRange(GetRange(start, t));
						return group;
					}
				case Tokens.Into:
					{
						IntoExpression into = new IntoExpression();
						List<QueryIdent> idents = QueryIdents();
						// Into keeps only the first identifier of its list; any others are read
						// and dropped.
						if (idents.Count > 0)
							into.IntoTarget = idents[0];
						into.SetRange(GetRange(start, t));
						return into;
					}
			}
			// Keywords that no case handles give null, and the callers then add nothing.
			return null;
		}
		/// <summary>
		/// "Join x In s On a Equals b [And c Equals d]" (after Group, a group join with its Into).
		/// </summary>
		Expression JoinClause(Token start)
		{
			// The range variable's range starts at its own first token, not at Join.
			InExpression inExpression = InExpression(la);
			while (la.Type == Tokens.Join)
			{
				// A join nested in this one: read, its keys go with this join's.
				Get();
				// A Join that follows at once is read in full, its In part and its On keys, but
				// JoinKeys gets null, so nothing of it enters the node built here.
				InExpression(la);
				if (Accept(Tokens.On))
					JoinKeys(null);
			}
			// Only a clause that began with Group becomes a JoinIntoExpression, and only that kind
			// reads an Into list.
			JoinExpression join = start.Type == Tokens.Group ? new JoinIntoExpression() : new JoinExpression();
			join.SetInExpression(inExpression);
			if (Accept(Tokens.On))
				JoinKeys(join);
			JoinIntoExpression joinInto = join as JoinIntoExpression;
			if (joinInto != null && Accept(Tokens.Into))
				foreach (QueryIdent ident in QueryIdents())
					joinInto.AddIntoElement(ident);
			join.SetRange(GetRange(start, t));
			return join;
		}
		void JoinKeys(JoinExpression join)
		{
			do
			{
				// Each key is read as a shift expression rather than a full one; the And between
				// key pairs is consumed by the loop condition.
				Expression key = ShiftExpression();
				Expression equalKey = null;
				if (Accept(Tokens.EqualsToken))
					equalKey = ShiftExpression();
				// Each side is added only when it was read and a join was given, so the join keys
				// and equals keys pair up by position only while every pair has both sides.
				if (join != null && key != null)
					join.AddJoinExpression(key);
				if (join != null && equalKey != null)
					join.AddEqualsExpression(equalKey);
			}
			while (Accept(Tokens.And));
		}
		/// <summary>
		/// "x [As T] In source" of a From, Aggregate or Join clause.
		/// </summary>
		InExpression InExpression(Token start)
		{
			InExpression result = new InExpression();
			// Without an identifier, the In and its source are still read, and QueryIdent stays
			// unset.
			if (ExpectIdentifier())
			{
				Token name = t;
				TypeReferenceExpression type = null;
				// A '?' after the name is consumed and not recorded.
				Accept(Tokens.Question);
				if (Accept(Tokens.As))
					type = TypeName();
				result.QueryIdent = NewQueryIdent(type, name);
			}
			Expect(Tokens.In);
			Expression source = Expression();
			if (source != null)
				result.Expression = source;
			result.SetRange(GetRange(start, t));
			return result;
		}
		/// <summary>
		/// "a, n = b, Count()" of Select, Let, Group, Into: a query identifier each, named by its
		/// name or, for a plain reference, by what it references.
		/// </summary>
		List<QueryIdent> QueryIdents()
		{
			List<QueryIdent> result = new List<QueryIdent>();
			do
			{
				Token start = la;
				Token name = null;
				TypeReferenceExpression type = null;
				// A name comes first only in the form "n = value" or "n As T = value", decided by
				// one token of lookahead. Otherwise the whole element is a value and takes its
				// name from it.
				if (IsIdentifier(la) && (Peek(1).Type == Tokens.EqualsSymbol || Peek(1).Type == Tokens.As))
				{
					Get();
					name = t;
					if (Accept(Tokens.As))
						type = TypeName();
					Expect(Tokens.EqualsSymbol);
				}
				// Group is taken as a reference to the group, not as a clause keyword, when a
				// comma or the end of the statement follows it, as in "Into g = Group".
				Expression value = la.Type == Tokens.Group && !IsQueryClauseStart(Peek(1)) && (Peek(1).Type == Tokens.Comma || AtEndOfStatement(1) || IsQueryClauseStart(Peek(1)))
					? GroupReference() : Expression();
				// A missing value ends the list, and the element it would have made is dropped.
				if (value == null)
					break;
				QueryIdent ident = new QueryIdent(name != null ? name.EscapedValue : value.Name);
				// The name's range is the name token if one was given, else the NameRange of a
				// reference value, else the whole value.
				ident.NameRange = name != null ? name.Range : value is ReferenceExpressionBase ? ((ReferenceExpressionBase)value).NameRange : value.Range;
				if (type != null)
					ident.MemberTypeReference = type;
				ident.Expression = value;
				ident.SetRange(GetRange(start, t));
				result.Add(ident);
			}
			while (Accept(Tokens.Comma));
			return result;
		}
		/// <summary>
		/// "Group" standing for the group in "Into g = Group".
		/// </summary>
		Expression GroupReference()
		{
			Get();
			// The node takes the Group token's text and range.
			return new ElementReferenceExpression(t.Value, t.Range);
		}
		static QueryIdent NewQueryIdent(TypeReferenceExpression type, Token name)
		{
			QueryIdent ident = new QueryIdent(name.EscapedValue);
			ident.NameRange = name.Range;
			if (type != null)
				ident.MemberTypeReference = type;
			// An untyped variable's range is its name; a typed one spans from the name to the
			// type.
			ident.SetRange(type == null ? name.Range : GetRange(name, type));
			return ident;
		}
		#endregion
	}
}
