/*
 * Represents the query expressions of C# and VB as tree nodes: the query itself, each clause kind
 * and the range variable. Every clause derives from QueryExpressionBase and keeps its children in
 * single fields or lists. Each node follows one pattern. Clone creates an empty instance and calls
 * CloneDataFrom, which copies the base data and then clones each owned part through ElementParts
 * or ExpressionCollection. ReplaceOwnedReference lets the base swap first and then swaps inside
 * the node's own fields. Lists are created on first read, and the interface views of plain lists
 * return fresh collections built by ToElements.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A clause of a query expression (from, let, where, select, ...).
	/// </summary>
	[Serializable]
	public abstract class QueryExpressionBase : Expression, IQueryExpressionBase
	{
		protected QueryExpressionBase()
		{
		}
		/// <summary>
		/// The elements of a list of parts as an element collection of the interfaces.
		/// </summary>
		internal static IElementCollection ToElements(ICollection parts)
		{
			// A new collection is built on every call, so callers get a snapshot, and adding to it
			// leaves the node's list unchanged; a null list yields an empty one, and items that
			// are not IElement are skipped.
			IElementCollection result = new IElementCollection();
			if (parts != null)
				foreach (object part in parts)
					if (part is IElement)
						result.Add((IElement)part);
			return result;
		}
		internal static LanguageElementCollection CloneList(LanguageElement source, LanguageElement clone, LanguageElementCollection parts, ElementCloneOptions options)
		{
			// A list that was never created stays null in the copy, so cloning allocates no empty
			// lists.
			if (parts == null)
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			// Each part is cloned in order through ElementParts.GetClone, which is handed the
			// source owner and the new owner along with the part.
			foreach (LanguageElement part in parts)
				result.Add(ElementParts.GetClone(source, clone, part, options));
			return result;
		}
		/// <summary>
		/// Adds part to the list, and to the detail nodes unless it is one already.
		/// </summary>
		protected void AddPart(ref LanguageElementCollection parts, LanguageElement part)
		{
			// A null part is ignored and never creates the list.
			if (part == null)
				return;
			// The list arrives by ref, so creating it here also sets the caller's field.
			if (parts == null)
				parts = new LanguageElementCollection();
			parts.Add(part);
			if (!DetailNodes.Contains(part))
				AddDetailNode(part);
		}
	}

	/// <summary>
	/// from x in source ... select ...: its clauses are its detail nodes, in order.
	/// </summary>
	[Serializable]
	public partial class QueryExpression : QueryExpressionBase
	{
		/// <summary>
		/// A plain flag: nothing in this class acts on it; it is only set, read and copied by
		/// CloneDataFrom.
		/// </summary>
		bool _IsTranslation;

		public QueryExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			QueryExpression query = source as QueryExpression;
			// Only the flag is copied here; everything else the copy gets comes from the base call
			// before it.
			if (query != null)
				_IsTranslation = query._IsTranslation;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			QueryExpression result = new QueryExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			// Without a resolver there is nothing to ask, so null is returned; otherwise the
			// resolver handles this query.
			return resolver == null ? null : resolver.Resolve(this);
		}
		/// <summary>
		/// True for a query that is the result of translating another one.
		/// </summary>
		public bool IsTranslation
		{
			get { return _IsTranslation; }
			set { _IsTranslation = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.QueryExpression; }
		}
	}

	/// <summary>
	/// from x in source, y in source2: its declarations (in expressions) are detail nodes.
	/// </summary>
	[Serializable]
	public class FromExpression : QueryExpressionBase, IFromExpression
	{
		/// <summary>
		/// Left null until InExpressions is read or a clone source had a list, so an empty from
		/// clause carries none.
		/// </summary>
		ExpressionCollection _InExpressions;

		public FromExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			FromExpression expression = source as FromExpression;
			// The in-expressions are cloned after the base copy through
			// ExpressionCollection.CloneParts, which is handed the source node and this clone
			// together with the list.
			if (expression != null)
				_InExpressions = ExpressionCollection.CloneParts(expression, this, expression._InExpressions, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// The base swap runs first, then the same swap is applied inside the in-expressions;
			// its result is not kept, because the field keeps the same list object.
			ElementParts.Swap(_InExpressions, oldElement, newElement);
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
				// The collection is created on first read with this node passed as owner, so
				// merely reading the property of an empty clause allocates it.
				if (_InExpressions == null)
					_InExpressions = new ExpressionCollection(this);
				return _InExpressions;
			}
		}
		public void AddInExpression(InExpression expression)
		{
			// A null expression is ignored; unlike the lists filled through AddPart, nothing here
			// adds a detail node, and the expression only goes into the collection.
			if (expression != null)
				InExpressions.Add(expression);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.FromExpression; }
		}
		IExpressionCollection IFromExpression.InExpressions
		{
			// Reads through the property, so this view creates the collection if needed and hands
			// back the live one, not a snapshot.
			get { return InExpressions; }
		}
	}

	/// <summary>
	/// VB's Aggregate x In source ... Into ...: a from clause with the query operators and the
	/// into targets.
	/// </summary>
	[Serializable]
	public class AggregateExpression : FromExpression, IAggregateExpression, IIntoContainingElement
	{
		/// <summary>
		/// The query operators between the source and Into; they are built, cloned and swapped like
		/// the inherited in-expressions.
		/// </summary>
		ExpressionCollection _QueryOperators;
		/// <summary>
		/// A plain list created without an owner; only AddIntoElement also records its items as
		/// detail nodes.
		/// </summary>
		LanguageElementCollection _IntoElements;

		public AggregateExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// The base copy clones the inherited in-expressions first, so the copy ends up with
			// source, operators and into targets.
			base.CloneDataFrom(source, options);
			AggregateExpression expression = source as AggregateExpression;
			if (expression == null)
				return;
			_QueryOperators = ExpressionCollection.CloneParts(expression, this, expression._QueryOperators, options);
			_IntoElements = CloneList(expression, this, expression._IntoElements, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// Both own lists are swapped after the inherited in-expressions, and the results are
			// discarded because the lists stay the same objects.
			ElementParts.Swap(_QueryOperators, oldElement, newElement);
			ElementParts.Swap(_IntoElements, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AggregateExpression result = new AggregateExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The clauses between the source and Into (Where, Order By, ...).
		/// </summary>
		public ExpressionCollection QueryOperators
		{
			get
			{
				if (_QueryOperators == null)
					_QueryOperators = new ExpressionCollection(this);
				return _QueryOperators;
			}
		}
		public void AddQueryOperator(Expression expression)
		{
			// A null operator is ignored, as in AddInExpression.
			if (expression != null)
				QueryOperators.Add(expression);
		}
		/// <summary>
		/// The results named after Into.
		/// </summary>
		public LanguageElementCollection IntoElements
		{
			get
			{
				// Created on first read as a plain list; adding to it directly skips the
				// detail-node step that AddIntoElement takes.
				if (_IntoElements == null)
					_IntoElements = new LanguageElementCollection();
				return _IntoElements;
			}
		}
		public void AddIntoElement(LanguageElement element)
		{
			// AddPart creates the list when needed and makes the element a detail node, unlike the
			// operators and in-expressions, which only go into their collections.
			AddPart(ref _IntoElements, element);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AggregateExpression; }
		}
		IExpressionCollection IAggregateExpression.QueryOperators
		{
			get { return QueryOperators; }
		}
		IElementCollection IAggregateExpression.IntoElements
		{
			// Reads the field, not the property, so this view never allocates the list and returns
			// an empty snapshot when nothing was added.
			get { return ToElements(_IntoElements); }
		}
	}

	/// <summary>
	/// x in source, one declaration of a from clause (VB's x = value declares one of a let
	/// kind).
	/// </summary>
	[Serializable]
	public class InExpression : QueryExpressionBase, IInExpression
	{
		QueryIdent _QueryIdent;
		Expression _Expression;
		/// <summary>
		/// Set only through InExpressionType and copied by CloneDataFrom; nothing in this class
		/// reads it.
		/// </summary>
		InExpressionType _InExpressionType;

		public InExpression()
		{
		}
		public InExpression(QueryIdent queryIdent, Expression expression)
		{
			// Both values go through their setters, so the constructor registers them with
			// ElementParts.ReplaceDetail just like later assignments.
			QueryIdent = queryIdent;
			Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			InExpression expression = source as InExpression;
			if (expression == null)
				return;
			// The kind is copied by value, while the ident and source are cloned for the new node;
			// the as casts store null for a clone that is not of the expected type.
			_InExpressionType = expression._InExpressionType;
			_QueryIdent = ElementParts.GetClone(expression, this, expression._QueryIdent, options) as QueryIdent;
			_Expression = ElementParts.GetClone(expression, this, expression._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// The single fields store the value each swap returns, unlike the list swaps of other
			// clauses, whose results are dropped.
			_QueryIdent = ElementParts.Swap(_QueryIdent, oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			InExpression result = new InExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The range variable declared.
		/// </summary>
		public QueryIdent QueryIdent
		{
			get { return _QueryIdent; }
			// Every assignment goes through ElementParts.ReplaceDetail with this node and the old
			// and new ident, and the field holds what it returns.
			set { _QueryIdent = ElementParts.ReplaceDetail(this, _QueryIdent, value); }
		}
		/// <summary>
		/// The source the variable ranges over.
		/// </summary>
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
			// For ident c over customers this gives "c in customers"; a missing ident gives an
			// empty name and a null source gives an empty string, so the text is never null.
			return String.Format("{0} in {1}", _QueryIdent == null ? String.Empty : _QueryIdent.Name, _Expression);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.InExpression; }
		}
		IQueryIdent IInExpression.QueryIdent
		{
			get { return _QueryIdent; }
		}
		IExpression IInExpression.Expression
		{
			get { return _Expression; }
		}
	}

	/// <summary>
	/// let x = value: the range variables declared are detail nodes.
	/// </summary>
	[Serializable]
	public class LetExpression : QueryExpressionBase, ILetExpression
	{
		/// <summary>
		/// Filled by AddDeclaration with QueryIdent entries, though the list type admits any
		/// language element.
		/// </summary>
		LanguageElementCollection _Declarations;

		public LetExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LetExpression expression = source as LetExpression;
			// A source without declarations leaves the field null.
			if (expression != null)
				_Declarations = CloneList(expression, this, expression._Declarations, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			ElementParts.Swap(_Declarations, oldElement, newElement);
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
				if (_Declarations == null)
					_Declarations = new LanguageElementCollection();
				return _Declarations;
			}
		}
		public void AddDeclaration(QueryIdent declaration)
		{
			// Each declaration is listed and also becomes a detail node, in one call.
			AddPart(ref _Declarations, declaration);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.LetExpression; }
		}
		IElementCollection ILetExpression.Declarations
		{
			// A snapshot view; reading it never creates the list.
			get { return ToElements(_Declarations); }
		}
	}

	/// <summary>
	/// A clause over one expression: where condition, skip count, take while condition, ...
	/// </summary>
	[Serializable]
	public abstract class QueryClauseExpression : QueryExpressionBase
	{
		/// <summary>
		/// The single operand of every one-expression clause; WhereClause and Ordering are other
		/// names for it.
		/// </summary>
		Expression _Expression;

		protected QueryClauseExpression()
		{
		}
		protected QueryClauseExpression(Expression expression)
		{
			// Assigned through the setter, so the constructor's expression goes through
			// ReplaceDetail like any later one.
			Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			QueryClauseExpression expression = source as QueryClauseExpression;
			// The operand is cloned for the new node, not shared with the source.
			if (expression != null)
				_Expression = ElementParts.GetClone(expression, this, expression._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public Expression Expression
		{
			get { return _Expression; }
			// Every alias in the subclasses lands here, so setting WhereClause or Ordering makes
			// the same ElementParts.ReplaceDetail call.
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
	}

	/// <summary>
	/// A where clause. Its condition is the operand kept by QueryClauseExpression, so WhereClause
	/// and Expression always hold the same value.
	/// </summary>
	[Serializable]
	public class WhereExpression : QueryClauseExpression, IWhereExpression
	{
		public WhereExpression()
		{
		}
		public WhereExpression(Expression whereClause)
			: base(whereClause)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			WhereExpression result = new WhereExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The condition.
		/// </summary>
		public Expression WhereClause
		{
			get { return Expression; }
			set { Expression = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.WhereExpression; }
		}
		IExpression IWhereExpression.WhereClause
		{
			get { return Expression; }
		}
	}

	/// <summary>
	/// Skip count (VB).
	/// </summary>
	[Serializable]
	public class SkipExpression : QueryClauseExpression
	{
		public SkipExpression()
		{
		}
		public SkipExpression(Expression expression)
			: base(expression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			SkipExpression result = new SkipExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			// SkipWhileExpression derives from this class and overrides this again, so
			// ElementType, not a type test, tells Skip from Skip While.
			get { return LanguageElementType.SkipExpression; }
		}
	}

	/// <summary>
	/// Skip While condition (VB).
	/// </summary>
	[Serializable]
	public class SkipWhileExpression : SkipExpression
	{
		public SkipWhileExpression()
		{
		}
		public SkipWhileExpression(Expression expression)
			: base(expression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Without this override, the inherited Clone would create a SkipExpression, and the
			// copy would lose its While kind.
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
	/// Take count (VB).
	/// </summary>
	[Serializable]
	public class TakeExpression : QueryClauseExpression
	{
		public TakeExpression()
		{
		}
		public TakeExpression(Expression expression)
			: base(expression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TakeExpression result = new TakeExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			// TakeWhileExpression derives from this class, so a type test for TakeExpression also
			// matches Take While clauses.
			get { return LanguageElementType.TakeExpression; }
		}
	}

	/// <summary>
	/// Take While condition (VB).
	/// </summary>
	[Serializable]
	public class TakeWhileExpression : TakeExpression
	{
		public TakeWhileExpression()
		{
		}
		public TakeWhileExpression(Expression expression)
			: base(expression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Creates the derived type, so the copy keeps its Take While kind.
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
	/// Distinct (VB).
	/// </summary>
	[Serializable]
	public class DistinctExpression : QueryExpressionBase
	{
		public DistinctExpression()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Distinct has no data of its own, so the copy carries only what the base
			// CloneDataFrom copies.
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
	/// select e (VB's Select a, b): what the query returns, as detail nodes.
	/// </summary>
	[Serializable]
	public class SelectExpression : QueryExpressionBase, ISelectExpression
	{
		/// <summary>
		/// Filled by both AddReturnedElement and AddReturnedExpression, which take the same AddPart
		/// path and differ only in parameter type.
		/// </summary>
		LanguageElementCollection _ReturnedElements;

		public SelectExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SelectExpression expression = source as SelectExpression;
			// The returned elements are cloned in their order; a source with none leaves the list
			// null.
			if (expression != null)
				_ReturnedElements = CloneList(expression, this, expression._ReturnedElements, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			ElementParts.Swap(_ReturnedElements, oldElement, newElement);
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
				if (_ReturnedElements == null)
					_ReturnedElements = new LanguageElementCollection();
				return _ReturnedElements;
			}
		}
		public void AddReturnedElement(LanguageElement element)
		{
			AddPart(ref _ReturnedElements, element);
		}
		public void AddReturnedExpression(Expression expression)
		{
			AddPart(ref _ReturnedElements, expression);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.SelectExpression; }
		}
		IElementCollection ISelectExpression.ReturnedElements
		{
			// A snapshot through ToElements; it is empty, not null, when nothing was returned.
			get { return ToElements(_ReturnedElements); }
		}
	}

	/// <summary>
	/// orderby a ascending, b descending: its orderings are detail nodes.
	/// </summary>
	[Serializable]
	public class OrderByExpression : QueryExpressionBase, IOrderByExpression
	{
		/// <summary>
		/// The keys of the ordering, filled by AddOrdering and created on first read with this node
		/// as owner.
		/// </summary>
		ExpressionCollection _Orderings;

		public OrderByExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			OrderByExpression expression = source as OrderByExpression;
			if (expression != null)
				_Orderings = ExpressionCollection.CloneParts(expression, this, expression._Orderings, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			ElementParts.Swap(_Orderings, oldElement, newElement);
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
				if (_Orderings == null)
					_Orderings = new ExpressionCollection(this);
				return _Orderings;
			}
		}
		public void AddOrdering(OrderingExpression ordering)
		{
			// Null orderings are ignored; the first real one creates the collection.
			if (ordering != null)
				Orderings.Add(ordering);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.OrderByExpression; }
		}
		IExpressionCollection IOrderByExpression.Orderings
		{
			// The live collection through the property, created if needed.
			get { return Orderings; }
		}
	}

	/// <summary>
	/// One key of an orderby and its direction.
	/// </summary>
	[Serializable]
	public class OrderingExpression : QueryClauseExpression, IOrderingExpression
	{
		/// <summary>
		/// The direction of this key; it stays at the enum's default until the constructor, the
		/// setter or a clone sets it.
		/// </summary>
		OrderingType _Order;

		public OrderingExpression()
		{
		}
		public OrderingExpression(Expression ordering, OrderingType order)
			: base(ordering)
		{
			// Only the key goes through the base constructor and its setter; the direction is
			// stored directly.
			_Order = order;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			OrderingExpression expression = source as OrderingExpression;
			// The base copy has already cloned the key, so only the direction is copied here, by
			// value.
			if (expression != null)
				_Order = expression._Order;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			OrderingExpression result = new OrderingExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The key.
		/// </summary>
		public Expression Ordering
		{
			get { return Expression; }
			set { Expression = value; }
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
		IExpression IOrderingExpression.Ordering
		{
			get { return Expression; }
		}
	}

	/// <summary>
	/// group e by key into g (VB's Group a By b Into c).
	/// </summary>
	[Serializable]
	public class GroupByExpression : QueryExpressionBase, IIntoContainingElement
	{
		/// <summary>
		/// Three independent lists, filled by AddGroupElement, AddByElement and AddIntoElement,
		/// each of which also makes its item a detail node.
		/// </summary>
		LanguageElementCollection _GroupList;
		LanguageElementCollection _ByList;
		LanguageElementCollection _IntoElements;

		public GroupByExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			GroupByExpression expression = source as GroupByExpression;
			if (expression == null)
				return;
			// Each list is cloned on its own, so a list that was never filled stays null in the
			// copy.
			_GroupList = CloneList(expression, this, expression._GroupList, options);
			_ByList = CloneList(expression, this, expression._ByList, options);
			_IntoElements = CloneList(expression, this, expression._IntoElements, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			ElementParts.Swap(_GroupList, oldElement, newElement);
			ElementParts.Swap(_ByList, oldElement, newElement);
			ElementParts.Swap(_IntoElements, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			GroupByExpression result = new GroupByExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// What is grouped.
		/// </summary>
		public LanguageElementCollection GroupList
		{
			// Reading the property allocates the list, while CloneList and the Add methods only
			// create it when there is something to hold.
			get { return _GroupList == null ? (_GroupList = new LanguageElementCollection()) : _GroupList; }
		}
		/// <summary>
		/// The keys of the groups.
		/// </summary>
		public LanguageElementCollection ByList
		{
			get { return _ByList == null ? (_ByList = new LanguageElementCollection()) : _ByList; }
		}
		public LanguageElementCollection IntoElements
		{
			get { return _IntoElements == null ? (_IntoElements = new LanguageElementCollection()) : _IntoElements; }
		}
		public void AddGroupElement(LanguageElement element)
		{
			AddPart(ref _GroupList, element);
		}
		public void AddByElement(LanguageElement element)
		{
			AddPart(ref _ByList, element);
		}
		public void AddIntoElement(LanguageElement element)
		{
			AddPart(ref _IntoElements, element);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.GroupByExpression; }
		}
	}

	/// <summary>
	/// join x in source on a equals b: the declaration, the joined expressions and the equalities
	/// are detail nodes.
	/// </summary>
	[Serializable]
	public abstract class JoinExpressionBase : QueryExpressionBase, IJoinExpression
	{
		/// <summary>
		/// The single declaration of the joined range variable; the two lists below hold the joined
		/// expressions and the key equalities.
		/// </summary>
		InExpression _InExpression;
		ExpressionCollection _JoinExpressions;
		ExpressionCollection _EqualsExpressions;

		protected JoinExpressionBase()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			JoinExpressionBase expression = source as JoinExpressionBase;
			if (expression == null)
				return;
			// The declaration is cloned as one part, and the two lists after it go through
			// ExpressionCollection.CloneParts.
			_InExpression = ElementParts.GetClone(expression, this, expression._InExpression, options) as InExpression;
			_JoinExpressions = ExpressionCollection.CloneParts(expression, this, expression._JoinExpressions, options);
			_EqualsExpressions = ExpressionCollection.CloneParts(expression, this, expression._EqualsExpressions, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// The declaration takes the swap's result, then both lists are swapped in place.
			_InExpression = ElementParts.Swap(_InExpression, oldElement, newElement);
			ElementParts.Swap(_JoinExpressions, oldElement, newElement);
			ElementParts.Swap(_EqualsExpressions, oldElement, newElement);
		}
		public InExpression InExpression
		{
			get { return _InExpression; }
			set { _InExpression = ElementParts.ReplaceDetail(this, _InExpression, value); }
		}
		public void SetInExpression(InExpression expression)
		{
			// Same as assigning InExpression, so it also goes through ReplaceDetail.
			InExpression = expression;
		}
		public void AddJoinExpression(Expression expression)
		{
			// A null expression is ignored; the first real one creates the collection.
			if (expression != null)
				JoinExpressions.Add(expression);
		}
		public void AddEqualsExpression(Expression expression)
		{
			if (expression != null)
				EqualsExpressions.Add(expression);
		}
		/// <summary>
		/// The nested joins (VB).
		/// </summary>
		public ExpressionCollection JoinExpressions
		{
			// Created on first read with this node as owner, like the equalities below.
			get { return _JoinExpressions == null ? (_JoinExpressions = new ExpressionCollection(this)) : _JoinExpressions; }
		}
		/// <summary>
		/// The key equalities after on.
		/// </summary>
		public ExpressionCollection EqualsExpressions
		{
			get { return _EqualsExpressions == null ? (_EqualsExpressions = new ExpressionCollection(this)) : _EqualsExpressions; }
		}
		IInExpression IJoinExpression.InExpression
		{
			// Returns the field, which is null when no declaration was set, while the two list
			// views always return a collection.
			get { return _InExpression; }
		}
		IExpressionCollection IJoinExpression.JoinExpressions
		{
			get { return JoinExpressions; }
		}
		IExpressionCollection IJoinExpression.EqualsExpressions
		{
			get { return EqualsExpressions; }
		}
	}

	/// <summary>
	/// A plain join. All its data and cloning come from JoinExpressionBase, and this class adds
	/// only its Clone and element kind; JoinIntoExpression derives from it, so a type test for
	/// JoinExpression matches both.
	/// </summary>
	[Serializable]
	public class JoinExpression : JoinExpressionBase
	{
		public JoinExpression()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			JoinExpression result = new JoinExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.JoinExpression; }
		}
	}

	/// <summary>
	/// join ... into g (VB's Group Join ... Into).
	/// </summary>
	[Serializable]
	public class JoinIntoExpression : JoinExpression, IJoinIntoExpression, IIntoContainingElement
	{
		/// <summary>
		/// The into targets of a group join, kept apart from the base's declaration, joins and
		/// equalities.
		/// </summary>
		LanguageElementCollection _IntoElements;

		public JoinIntoExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			JoinIntoExpression expression = source as JoinIntoExpression;
			// The base copy has handled the declaration, joined expressions and equalities; only
			// the into list is cloned here.
			if (expression != null)
				_IntoElements = CloneList(expression, this, expression._IntoElements, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			ElementParts.Swap(_IntoElements, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// The inherited Clone would build a JoinExpression, whose CloneDataFrom never copies
			// the into list, so this override is what keeps it.
			JoinIntoExpression result = new JoinIntoExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public LanguageElementCollection IntoElements
		{
			get { return _IntoElements == null ? (_IntoElements = new LanguageElementCollection()) : _IntoElements; }
		}
		public void AddIntoElement(LanguageElement element)
		{
			// Goes through AddPart, so the target becomes a detail node, unlike items added to
			// IntoElements directly.
			AddPart(ref _IntoElements, element);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.JoinIntoExpression; }
		}
		IElementCollection IJoinIntoExpression.IntoElements
		{
			// A snapshot that never allocates the list.
			get { return ToElements(_IntoElements); }
		}
	}

	/// <summary>
	/// into x: the continuation of a query in a new range variable.
	/// </summary>
	[Serializable]
	public class IntoExpression : QueryExpressionBase, IIntoExpression
	{
		/// <summary>
		/// The range variable the query continues in, set through ReplaceDetail like the other
		/// single parts.
		/// </summary>
		QueryIdent _IntoTarget;

		public IntoExpression()
		{
		}
		public IntoExpression(QueryIdent intoTarget)
		{
			// Assigned through the setter, so the target is registered by ReplaceDetail.
			IntoTarget = intoTarget;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			IntoExpression expression = source as IntoExpression;
			// Cloned for the copy; a clone that is not a QueryIdent leaves the target null.
			if (expression != null)
				_IntoTarget = ElementParts.GetClone(expression, this, expression._IntoTarget, options) as QueryIdent;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_IntoTarget = ElementParts.Swap(_IntoTarget, oldElement, newElement);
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
		IQueryIdent IIntoExpression.IntoTarget
		{
			get { return _IntoTarget; }
		}
	}

	/// <summary>
	/// A range variable of a query: its name, its type when one is given and its value.
	/// </summary>
	[Serializable]
	public class QueryIdent : InitializedVariable, IQueryIdent
	{
		public QueryIdent()
		{
		}
		/// <summary>
		/// The name goes to the InitializedVariable constructor; this class adds no fields of its
		/// own.
		/// </summary>
		public QueryIdent(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Creating a QueryIdent here keeps the copy's type, and with it its ElementType.
			QueryIdent result = new QueryIdent();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.QueryIdent; }
		}
	}
}
