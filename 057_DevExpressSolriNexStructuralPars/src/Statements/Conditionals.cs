/*
 * Models the conditional statements of the parse tree (if, else-if, switch, case, and the clause
 * list and clauses of a VB case) as elements that hold their parts in fields. Every setter sends
 * the part through ElementParts.ReplaceDetail and stores what it returns. Each field is handled in
 * three places that must stay in step: CloneDataFrom copies it with ElementParts.GetClone after
 * the base copy, ReplaceOwnedReference reassigns it with ElementParts.Swap, and Clone builds an
 * empty instance of its own type and fills it through CloneDataFrom. An if holds no reference to
 * its else; it finds it by looking at the next code sibling.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// if (condition) ...: the condition is its detail node; an else or else-if that belongs to it
	/// is the statement that follows it.
	/// </summary>
	[Serializable]
	public class If : IfElse, IIfStatement
	{
		/// <summary>
		/// Written by SetCondition, CloneDataFrom and ReplaceOwnedReference; a new writer should
		/// follow the same ReplaceDetail, GetClone and Swap pattern.
		/// </summary>
		protected Expression _Condition;
		/// <summary>
		/// HasElseStatement ORs this flag with the sibling lookup, so it can report an else when no
		/// Else or ElseIf sibling follows; CloneDataFrom copies it, but no member of this class
		/// sets it.
		/// </summary>
		protected internal bool _HasElseStatement;

		public If()
		{
		}
		public If(Expression condition)
		{
			SetCondition(condition);
		}
		/// <summary>
		/// A null nodes collection is accepted, and then only the condition is set.
		/// </summary>
		public If(Expression condition, LanguageElementCollection nodes)
			: this(condition)
		{
			if (nodes != null)
				AddNodes(nodes);
		}
		public If(Expression condition, LanguageElementCollection nodes, SourceRange range)
			: this(condition, nodes)
		{
			// The range is applied last, after the condition and the nodes.
			SetRange(range);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// The base data is copied first; when source is not an If, the method returns and the
			// clone keeps only that base data.
			base.CloneDataFrom(source, options);
			If statement = source as If;
			if (statement == null)
				return;
			_HasElseStatement = statement._HasElseStatement;
			// GetClone receives the source, the new owner and the part, so the condition is cloned
			// for this element; the as cast leaves null when the result is not an Expression.
			_Condition = ElementParts.GetClone(statement, this, statement._Condition, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// Every field that holds an owned part has to pass through Swap here, or a replaced
			// child would stay referenced from that field.
			_Condition = ElementParts.Swap(_Condition, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// The instance is built as If, so a subclass keeps its type in a clone only by
			// overriding Clone, as ElseIf does.
			If result = new If();
			result.CloneDataFrom(this, options);
			return result;
		}

		public Expression Condition
		{
			get { return _Condition; }
			set { SetCondition(value); }
		}
		/// <summary>
		/// The condition (the same as Condition).
		/// </summary>
		public Expression Expression
		{
			get { return _Condition; }
			set { SetCondition(value); }
		}
		public void SetCondition(Expression condition)
		{
			_Condition = ElementParts.ReplaceDetail(this, _Condition, condition);
		}
		public void SetExpression(Expression condition)
		{
			SetCondition(condition);
		}
		/// <summary>
		/// A C++ condition that declares a variable, if (T x = f()): the variable is a detail node.
		/// </summary>
		public void SetCondition(BaseVariable variable)
		{
			// Unlike the Expression overload, this leaves _Condition as it is and only adds the
			// variable as a detail node; null is ignored, and each call adds another node.
			if (variable != null)
				AddDetailNode(variable);
		}
		/// <summary>
		/// The else or else-if that follows this statement, or null.
		/// </summary>
		public Statement ElseStatement
		{
			get
			{
				// Only the immediately next code sibling is checked. For if (a) x(); else y(); the
				// else is returned, while a following plain if returns null because its
				// ElementType is If.
				IfElse next = NextCodeSibling as IfElse;
				if (next != null && (next.ElementType == LanguageElementType.Else || next.ElementType == LanguageElementType.ElseIf))
					return next;
				return null;
			}
		}
		public bool HasElseStatement
		{
			// True when the flag is set or when an else sibling follows; each read repeats the
			// sibling lookup.
			get { return _HasElseStatement || ElseStatement != null; }
		}
		public override bool AcceptsElse
		{
			get { return true; }
		}
		protected override int ThisMaintenanceComplexity
		{
			get { return 2; }
		}
		protected override int ThisCyclomaticComplexity
		{
			get { return 1; }
		}
		public override string ToString()
		{
			// A null condition prints as "if ()", because string concatenation treats null as
			// empty.
			return "if (" + _Condition + ")";
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.If; }
		}
		/// <summary>
		/// The interface members return the fields directly, so they see the same objects as the
		/// class properties.
		/// </summary>
		IExpression IIfStatement.Condition
		{
			get { return _Condition; }
		}
		IStatement IIfStatement.ElseStatement
		{
			get { return ElseStatement; }
		}
	}

	/// <summary>
	/// else if (condition) ... (VB's ElseIf): an if that follows an if.
	/// </summary>
	[Serializable]
	public class ElseIf : If, IElseIfStatement
	{
		public ElseIf()
		{
		}
		public ElseIf(Expression condition)
			: base(condition)
		{
		}
		/// <summary>
		/// No constructor taking only a condition and nodes exists here; callers pass a range as
		/// well, or use the shorter forms.
		/// </summary>
		public ElseIf(Expression condition, LanguageElementCollection nodes, SourceRange range)
			: base(condition, nodes, range)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Built as ElseIf so the clone keeps its type; the inherited CloneDataFrom copies the
			// condition and the else flag.
			ElseIf result = new ElseIf();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override bool CompletesPrevious
		{
			// An ElseIf reports that it completes the statement before it, unlike If.
			get { return true; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ElseIf; }
		}
	}

	/// <summary>
	/// switch (expression) { cases }: the expression is its detail node, the cases its nodes.
	/// </summary>
	[Serializable]
	public class Switch : ParentingStatement, ISwitchStatement
	{
		protected Expression _Expression;

		public Switch()
		{
		}
		public Switch(Expression expression)
		{
			// Goes through the setter, so the expression passes through ReplaceDetail.
			Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Switch statement = source as Switch;
			// A source that is not a Switch copies only the base data.
			if (statement != null)
				_Expression = ElementParts.GetClone(statement, this, statement._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Switch result = new Switch();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		/// <summary>
		/// The cases among the nodes.
		/// </summary>
		public LanguageElementCollection Cases
		{
			get
			{
				// A new collection is built on each read, so adding to it does not change the
				// switch. Nodes that are not Case are skipped, and the order follows Nodes.
				LanguageElementCollection result = new LanguageElementCollection();
				for (int i = 0; i < NodeCount; i++)
					if (Nodes[i] is Case)
						result.Add((Case)Nodes[i]);
				return result;
			}
		}
		/// <summary>
		/// Switch overrides only the maintenance count; the cyclomatic count comes from its Case
		/// nodes, each giving 1 unless it is default.
		/// </summary>
		protected override int ThisMaintenanceComplexity
		{
			get { return 2; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Switch; }
		}
		IExpression ISwitchStatement.Expression
		{
			get { return _Expression; }
		}
		ICaseStatementCollection ISwitchStatement.CaseStatements
		{
			get
			{
				// Each access builds a fresh collection from Cases, which itself builds another
				// list.
				LiteCaseStatementCollection result = new LiteCaseStatementCollection();
				foreach (Case statement in Cases)
					result.Add(statement);
				return result;
			}
		}
	}

	/// <summary>
	/// A case of a switch: case expression:, default:, or VB's Case with clauses (Case 1 To 5, Is
	/// &gt; 3). The statements of the case are its nodes.
	/// </summary>
	[Serializable]
	public class Case : ParentingStatement, ICaseStatement
	{
		protected Expression _Expression;
		/// <summary>
		/// Set only through the CaseClauses setter, AddCaseClause, cloning or Swap.
		/// </summary>
		CaseClausesList _CaseClauses;
		/// <summary>
		/// A plain flag, not tied to _Expression: setting IsDefault does not clear a value already
		/// present.
		/// </summary>
		bool _IsDefault;

		public Case()
		{
		}
		public Case(Expression expression)
		{
			Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Case statement = source as Case;
			if (statement == null)
				return;
			_IsDefault = statement._IsDefault;
			_Expression = ElementParts.GetClone(statement, this, statement._Expression, options) as Expression;
			// The clause list is itself an owned part, cloned like the expression.
			_CaseClauses = ElementParts.GetClone(statement, this, statement._CaseClauses, options) as CaseClausesList;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
			_CaseClauses = ElementParts.Swap(_CaseClauses, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Case result = new Case();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The value of a C-like case; null for default and for a case with clauses.
		/// </summary>
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		/// <summary>
		/// The clauses of a VB case.
		/// </summary>
		public CaseClausesList CaseClauses
		{
			get { return _CaseClauses; }
			set { _CaseClauses = ElementParts.ReplaceDetail(this, _CaseClauses, value); }
		}
		public void AddCaseClause(CaseClause clause)
		{
			if (clause == null)
				return;
			// The list is created on first use through the CaseClauses setter, so it passes
			// through ReplaceDetail before the first clause is added to it.
			if (_CaseClauses == null)
				CaseClauses = new CaseClausesList();
			// The clause becomes a detail node of the list, not of the case.
			_CaseClauses.AddClause(clause);
		}
		public bool IsDefault
		{
			get { return _IsDefault; }
			set { _IsDefault = value; }
		}
		protected override int ThisCyclomaticComplexity
		{
			// For case 1:, case 2:, default: the cases add 1 + 1 + 0 = 2.
			get { return _IsDefault ? 0 : 1; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Case; }
		}
		IExpression ICaseStatement.Expression
		{
			get { return _Expression; }
		}
		ICaseClausesList ICaseStatement.CaseClauses
		{
			get { return _CaseClauses; }
		}
	}

	/// <summary>
	/// The clauses of a VB case, its detail nodes.
	/// </summary>
	[Serializable]
	public class CaseClausesList : LanguageElement, ICaseClausesList
	{
		public CaseClausesList()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CaseClausesList result = new CaseClausesList();
			result.CloneDataFrom(this, options);
			return result;
		}
		public void AddClause(CaseClause clause)
		{
			// Clauses only go in this way; the list holds no other field.
			AddDetailNode(clause);
		}
		public NodeList Clauses
		{
			// DetailNodes is returned as it is, so every detail node appears here, while the
			// interface view keeps only ICaseClauseStatement nodes.
			get { return DetailNodes; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.CaseClausesList; }
		}
		ICaseClauseCollection ICaseClausesList.Clauses
		{
			get
			{
				LiteCaseClauseCollection result = new LiteCaseClauseCollection();
				// A fresh collection is built on each read, holding only the entries that
				// implement ICaseClauseStatement.
				foreach (object clause in DetailNodes)
					if (clause is ICaseClauseStatement)
						result.Add(clause);
				return result;
			}
		}
	}

	/// <summary>
	/// One clause of a VB case: a value, a range (StartExpression To EndExpression) or a
	/// comparison (Is &gt; StartExpression).
	/// </summary>
	[Serializable]
	public class CaseClause : LanguageElement, ICaseClauseStatement
	{
		Expression _StartExpression;
		/// <summary>
		/// Null for a single-value clause or a comparison clause.
		/// </summary>
		Expression _EndExpression;
		string _ComparisonOperator;
		bool _IsRangeCheckClause;
		/// <summary>
		/// Changed only through IsComparisonClause or by cloning; no constructor sets it.
		/// </summary>
		bool _IsComparisonClause;

		public CaseClause()
		{
		}
		public CaseClause(Expression startExpression)
		{
			StartExpression = startExpression;
		}
		public CaseClause(Expression startExpression, Expression endExpression)
			: this(startExpression)
		{
			EndExpression = endExpression;
			// The range flag is set only here. A null endExpression leaves it false, so
			// CaseClause(x, null) acts like the single-value constructor.
			_IsRangeCheckClause = endExpression != null;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CaseClause clause = source as CaseClause;
			if (clause == null)
				return;
			// The operator string and both flags are copied as values, and the two expressions are
			// cloned as parts.
			_ComparisonOperator = clause._ComparisonOperator;
			_IsRangeCheckClause = clause._IsRangeCheckClause;
			_IsComparisonClause = clause._IsComparisonClause;
			_StartExpression = ElementParts.GetClone(clause, this, clause._StartExpression, options) as Expression;
			_EndExpression = ElementParts.GetClone(clause, this, clause._EndExpression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_StartExpression = ElementParts.Swap(_StartExpression, oldElement, newElement);
			_EndExpression = ElementParts.Swap(_EndExpression, oldElement, newElement);
		}
		/// <summary>
		/// Takes the comparison operator at the head of the tokens ("=", "<>", "<", ">", "<=",
		/// ">=") and returns its text; empty when the tokens do not start with one.
		/// </summary>
		protected string ReadComparisonOperator(ParseData data)
		{
			// Null data or an empty token queue gives an empty string, and nothing is dequeued.
			if (data == null || data.TokenCount == 0)
				return String.Empty;
			switch (data.CurrentToken.Value)
			{
				case "=":
				case "<>":
				case "<":
				case ">":
				case "<=":
				case ">=":
					// The token is dequeued only on a match, so any other token stays current for
					// the caller. For a head token ">=", this returns ">=" and the next token
					// becomes current.
					return data.Dequeue().Value;
			}
			return String.Empty;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CaseClause result = new CaseClause();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression StartExpression
		{
			get { return _StartExpression; }
			set { _StartExpression = ElementParts.ReplaceDetail(this, _StartExpression, value); }
		}
		public Expression EndExpression
		{
			get { return _EndExpression; }
			set { _EndExpression = ElementParts.ReplaceDetail(this, _EndExpression, value); }
		}
		/// <summary>
		/// The operator of a comparison clause (Is &gt; 3 gives "&gt;").
		/// </summary>
		public string ComparisonOperator
		{
			get { return _ComparisonOperator; }
			// A plain string field, not checked against the operators that ReadComparisonOperator
			// accepts.
			set { _ComparisonOperator = value; }
		}
		public bool IsRangeCheckClause
		{
			get { return _IsRangeCheckClause; }
			set { _IsRangeCheckClause = value; }
		}
		public bool IsComparisonClause
		{
			get { return _IsComparisonClause; }
			set { _IsComparisonClause = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.CaseClause; }
		}
		IExpression ICaseClauseStatement.StartExpression
		{
			get { return _StartExpression; }
		}
		IExpression ICaseClauseStatement.EndExpression
		{
			get { return _EndExpression; }
		}
		/// <summary>
		/// Implemented explicitly for IStatement: a clause never reports a delimited block.
		/// </summary>
		bool IStatement.HasDelimitedBlock
		{
			get { return false; }
		}
	}
}
