/*
 * Treats a boolean expression from a parsed syntax tree as a logical function of its operand
 * subexpressions, and simplifies it. LogicalFunction groups equal operand occurrences into
 * variables. It evaluates every input combination by temporarily setting test values on those
 * occurrences, and caches the resulting truth table. MacClaskiSimplifier turns the true or false
 * rows into implicants by repeated gluing, picks a minimal set through an implicant matrix, and
 * rebuilds an expression over the first occurrence of each variable. MixedSimplifier runs that
 * step and then the rule-based pass configured by BaseKnownRules, keeping what
 * ExpressionUtils.GetSimplest returns and adding parentheses when the original position needs
 * them.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace Refactor_Engine
{
	public class LogicalFunction
	{
		/// <summary>
		/// Leaves a null expression and no variables, so Evaluate returns false and the truth table
		/// comes out empty.
		/// </summary>
		public LogicalFunction()
		{
			_Expression = null;
			_Variables = new ArrayList();
		}

		/// <summary>
		/// Accepts only logical operations, inversions, boolean literals, and any nesting of
		/// parentheses around these. For example, "(a &amp;&amp; b)" passes through the parenthesis
		/// case, but a top-level "x &gt; 0" or a method call returns false, so FromExpression
		/// rejects it.
		/// </summary>
		private static bool IsLogicalExpression(Expression expression)
		{
			if (expression == null)
				return false;
			switch (expression.ElementType)
			{
				case LanguageElementType.LogicalOperation:
				case LanguageElementType.LogicalInversion:
					return true;
				case LanguageElementType.PrimitiveExpression:
					PrimitiveExpression prExp = expression as PrimitiveExpression;
					return prExp.IsBooleanLiteral;
				case LanguageElementType.ParenthesizedExpression:
					return IsLogicalExpression((expression as ParenthesizedExpression).Expression);
			}
			return false;
		}

		/// <summary>
		/// Only the non-short-circuit And, Or and ExclusiveOr operators count here.
		/// </summary>
		private static bool IsBitOperation(LogicalOperation op)
		{
			return (op != null) && ((op.LogicalOperator == LogicalOperator.And) || (op.LogicalOperator == LogicalOperator.Or) || (op.LogicalOperator == LogicalOperator.ExclusiveOr));
		}

		private static bool IsShortCircuitOperation(LogicalOperation op)
		{
			return (op != null) && ((op.LogicalOperator == LogicalOperator.ShortCircuitAnd) || (op.LogicalOperator == LogicalOperator.ShortCircuitOr));
		}

		/// <summary>
		/// Decides what counts as a leaf operand. Literals, parentheses and inversions are never
		/// leaves, so the collector descends into them. For "a &amp;&amp; (x &gt; 0)", the
		/// short-circuit operation is descended into and both `a` and `x &gt; 0` become variables,
		/// because any other node kind, or any other logical operator, falls through to true.
		/// </summary>
		private static bool IsLogicalVariable(Expression expression)
		{
			if (expression is PrimitiveExpression)
				return false;
			if (expression is ParenthesizedExpression)
				return false;
			if (expression is LogicalInversion)
				return false;
			LogicalOperation logicalOperation = expression as LogicalOperation;
			if (logicalOperation != null)
			{
				// Runs before the general bitwise rule below, so an operation like "flag & true"
				// stays one opaque variable instead of being split into its sides.
				if (IsBitOperation(logicalOperation) && (((logicalOperation.LeftSide is PrimitiveExpression) || (logicalOperation.RightSide is PrimitiveExpression))))
					return true;
				if (IsBitOperation(logicalOperation) || IsShortCircuitOperation(logicalOperation))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Each entry of variables is an ExpressionCollection whose first element is the reference
		/// that AreSameExpressions compares against. A matching occurrence joins its group;
		/// otherwise a new group is appended, so groups follow first-appearance order. For "a
		/// &amp;&amp; b || a", the result is [a, a] and [b].
		/// </summary>
		private static void AddLogicalVariable(ArrayList variables, Expression expression)
		{
			if ((variables == null) || (expression == null))
				return;
			ExpressionCollection curVar = null;

			int count = variables.Count;
			if (count == 0)
			{
				curVar = new ExpressionCollection();
				variables.Add(curVar);
			}
			else
			{
				for (int i = 0; i < variables.Count; i++)
				{
					ExpressionCollection col = variables[i] as ExpressionCollection;
					Expression refExp = col[0];
					if (ExpressionUtils.AreSameExpressions(expression, refExp))
					{
						curVar = col;
						break;
					}
				}
				if (curVar == null)
				{
					curVar = new ExpressionCollection();
					variables.Add(curVar);
				}
			}
			curVar.Add(expression);
		}

		/// <summary>
		/// Nodes that are not expressions become null through the cast and are then ignored by the
		/// null check in CollectLogicalVariables.
		/// </summary>
		private static void CollectLogicalVariablesInNodes(ArrayList variables, NodeList nodes)
		{
			if ((variables == null) || (nodes == null))
				return;
			for (int i = 0; i < nodes.Count; i++)
			{
				CollectLogicalVariables(variables, nodes[i] as Expression);
			}
		}

		/// <summary>
		/// Depth-first, with DetailNodes before Nodes. This traversal order fixes which occurrence
		/// is met first and therefore the index of each variable.
		/// </summary>
		private static void CollectLogicalVariables(ArrayList variables, Expression expression)
		{
			if ((variables == null) || (expression == null))
				return;
			if (IsLogicalVariable(expression))
			{
				AddLogicalVariable(variables, expression);
				return;
			}
			CollectLogicalVariablesInNodes(variables, expression.DetailNodes);
			CollectLogicalVariablesInNodes(variables, expression.Nodes);
		}

		private static ArrayList GetLogicalVariables(Expression expression)
		{
			ArrayList res = new ArrayList();
			if (expression == null)
				return res;
			CollectLogicalVariables(res, expression);
			return res;
		}

		/// <summary>
		/// Maps arguments in reverse: arguments[0] goes to the last variable and arguments[n-1] to
		/// the first. With variables [a, b] and {true, false}, b becomes true and a false. Every
		/// occurrence in a group gets the same value, so repeated subexpressions evaluate
		/// consistently.
		/// </summary>
		private void SetVariables(bool[] arguments)
		{
			if (arguments == null)
				throw new ArgumentNullException("arguments");
			if (Variables == null)
				return;
			if (arguments.Length != Variables.Count)
				throw new ArgumentException(string.Format("{0} arguments expected.", Variables.Count), "arguments");
			for (int i = 0; i < arguments.Length; i++)
			{
				ExpressionCollection col = Variables[arguments.Length - 1 - i] as ExpressionCollection;
				for (int j = 0; j < col.Count; j++)
				{
					col[j].SetTestValue(arguments[i]);
				}
			}
		}

		/// <summary>
		/// Evaluate calls this both before and after evaluating. Clearing first ensures that values
		/// left behind when an earlier evaluation threw cannot leak into this one.
		/// </summary>
		private void ClearVariables()
		{
			if (Variables == null)
				return;
			for (int i = 0; i < Variables.Count; i++)
			{
				ExpressionCollection col = Variables[i] as ExpressionCollection;
				for (int j = 0; j < col.Count; j++)
				{
					col[j].ClearTestValue();
				}
			}
		}

		/// <summary>
		/// Walks every index from 0 to 2^n - 1, evaluates it, and files its n-bit BitGroup under
		/// the true or false subdomain. For "a &amp;&amp; b", 4 indices are checked and exactly one
		/// lands in TrueSubDomain. The cost doubles with each added variable.
		/// </summary>
		private TruthTable BuildTruthTable()
		{
			if (Expression == null)
				return new TruthTable();
			TruthTable tt = new TruthTable();
			long argCount = ArgumentCount;
			long domainLength = DomainLength;
			for (long i = 0; i < domainLength; i++)
			{
				bool b = Evaluate(i);
				BitGroup group = BitGroup.FromLong(i, ArgumentCount);
				if (b)
					tt.TrueSubDomain.Add(group);
				else
					tt.FalseSubDomain.Add(group);
			}
			return tt;
		}

		/// <summary>
		/// Takes the first occurrence of each group, in the same order as Variables. These serve as
		/// the variable expressions when canonical or minimal forms are rebuilt.
		/// </summary>
		private ExpressionCollection GetStartingVariables()
		{
			ExpressionCollection res = new ExpressionCollection();
			ArrayList list = Variables;
			if (list == null)
				return res;
			for (int i = 0; i < list.Count; i++)
			{
				ExpressionCollection col = list[i] as ExpressionCollection;
				Expression exp = col[0];
				res.Add(exp);
			}
			return res;
		}

		private Expression _Expression;
		private ArrayList _Variables;

		/// <summary>
		/// The fields below are caches filled lazily by their properties. Nothing here resets them,
		/// so they reflect the state at first access.
		/// </summary>
		private ExpressionCollection _StartingVariables;
		private TruthTable _TruthTable;
		private BitGroupCollection _CanonicalForm;

		/// <summary>
		/// Returns null when the root is not logical. Variables are collected once, here.
		/// </summary>
		public static LogicalFunction FromExpression(Expression expression)
		{
			if (!IsLogicalExpression(expression))
				return null;
			LogicalFunction res = new LogicalFunction();
			res._Expression = expression;
			res._Variables = GetLogicalVariables(expression);
			return res;
		}

		public static LogicalFunction FromBitString(string bitString)
		{
			return FromBitString(bitString, LogicalFunctionForm.Disjunctive);
		}

		/// <summary>
		/// The bit width of the first parsed group decides how many fresh variables are generated.
		/// The built expression is then analysed exactly like a parsed one. An unparsable or empty
		/// string yields null.
		/// </summary>
		public static LogicalFunction FromBitString(string bitString, LogicalFunctionForm form)
		{
			BitGroupCollection bitGroups = BitGroupCollection.FromString(bitString);
			if ((bitGroups == null) || (bitGroups.Count == 0))
				return null;
			ExpressionCollection variables = ExpressionUtils.BuildLogicalVariables(bitGroups[0].Count);
			Expression expression = ExpressionUtils.BuildFromBits(bitGroups, variables, form);
			return FromExpression(expression);
		}

		public bool Evaluate(bool[] arguments)
		{
			if (Expression == null)
				return false;
			ClearVariables();
			SetVariables(arguments);
			bool res = Expression.EvaluateAsBool();
			ClearVariables();
			return res;
		}

		/// <summary>
		/// Converts a row index into ArgumentCount booleans. BuildTruthTable passes its loop index
		/// through this overload.
		/// </summary>
		public bool Evaluate(long value)
		{
			if (value < 0)
				throw new ArgumentException("Value should be equal to 0 or greater.", "value");
			bool[] arr = DevExpress.SolriNex.Core.Logic.ToArray(value, (int)ArgumentCount);
			return Evaluate(arr);
		}

		/// <summary>
		/// If the string parses to no group, the BitGroup overload returns false.
		/// </summary>
		public bool Evaluate(string bits)
		{
			BitGroup group = BitGroup.FromString(bits);
			return Evaluate(group);
		}

		public bool Evaluate(BitGroup bits)
		{
			if (bits == null)
				return false;
			return Evaluate(bits.ToBoolArray());
		}

		public BitGroupCollection BuildCanonicalFormBits()
		{
			return BuildCanonicalFormBits(LogicalFunctionForm.Disjunctive);
		}

		/// <summary>
		/// The disjunctive form uses the rows where the function is true; any other form uses the
		/// false rows.
		/// </summary>
		public BitGroupCollection BuildCanonicalFormBits(LogicalFunctionForm form)
		{
			if (form == LogicalFunctionForm.Disjunctive)
				return TruthTable.TrueSubDomain.Clone();
			else
				return TruthTable.FalseSubDomain.Clone();
		}

		public Expression BuildCanonicalForm()
		{
			return BuildCanonicalForm(LogicalFunctionForm.Disjunctive);
		}

		/// <summary>
		/// Rebuilds the expression from the selected truth-table rows over StartingVariables, so
		/// the canonical form refers to the original operand expressions.
		/// </summary>
		public Expression BuildCanonicalForm(LogicalFunctionForm form)
		{
			BitGroupCollection bits = BuildCanonicalFormBits(form);
			return ExpressionUtils.BuildFromBits(bits, this.StartingVariables, form);
		}

		/// <summary>
		/// The simplifier uses these two checks to handle single-row functions directly in one
		/// form.
		/// </summary>
		public bool HasOneTrueValue { get { return (TruthTable.TrueDomainLength == 1); } }
		public bool HasOneFalseValue { get { return (TruthTable.FalseDomainLength == 1); } }
		public ExpressionCollection StartingVariables
		{
			get
			{
				if (_StartingVariables == null)
					_StartingVariables = GetStartingVariables();
				return _StartingVariables;
			}
		}
		/// <summary>
		/// Always built in disjunctive form.
		/// </summary>
		public BitGroupCollection CanonicalForm
		{
			get
			{
				if (_CanonicalForm == null)
					_CanonicalForm = BuildCanonicalFormBits();
				return _CanonicalForm;
			}
		}
		public Expression Expression { get { return _Expression; } }
		public ArrayList Variables { get { return _Variables; } }
		public long ArgumentCount { get { return Variables.Count; } }
		/// <summary>
		/// Gives 2^n rows; for example, 3 variables give 8.
		/// </summary>
		public long DomainLength { get { return (long)Math.Pow(2, ArgumentCount); } }
		public TruthTable TruthTable
		{
			get
			{
				if (_TruthTable == null)
					_TruthTable = BuildTruthTable();
				return _TruthTable;
			}
		}
		/// <summary>
		/// Requires every row to be true and none false. With zero variables the domain has one
		/// row.
		/// </summary>
		public bool IsAlwaysTrue { get { return ((TruthTable.TrueDomainLength == DomainLength) && (TruthTable.FalseDomainLength == 0)); } }
		public bool IsAlwaysFalse { get { return ((TruthTable.FalseDomainLength == DomainLength) && (TruthTable.TrueDomainLength == 0)); } }
	}

	/// <summary>
	/// Static lookup of the keys (long)Math.Pow(2, i) for i from 0 to 63; for small i these are 1,
	/// 2, 4, 8 and so on. Contains answers whether a value is one of those keys. The shared object
	/// is only a placeholder value, since only the keys are queried.
	/// </summary>
	public sealed class LongBitTable
	{
		private const int INT_Max = 64;
		private static object _TestObject;
		private static Hashtable _Table;

		static LongBitTable()
		{
			_TestObject = new object();
			_Table = new Hashtable();
			for (int i = 0; i < INT_Max; i++)
			{
				_Table.Add(((long)Math.Pow(2, i)), _TestObject);
			}
		}

		private LongBitTable()
		{
		}

		public static bool Contains(long value)
		{
			return _Table.ContainsKey(value);
		}
	}

	public class MacClaskiSimplifier : IExpressionSimplifier
	{
		/// <summary>
		/// Functions with at least this many variables are returned unchanged, because the truth
		/// table grows as 2^n.
		/// </summary>
		private const int INT_MaxArgCount = 6;

		public MacClaskiSimplifier()
		{
		}
		
		/// <summary>
		/// Handles degenerate cases without the full minimisation. Zero variables give the literal
		/// of its single evaluation; tautologies and contradictions give a literal; one true row
		/// uses the disjunctive form and one false row the conjunctive form. Returns null when none
		/// applies, so the caller tries both forms.
		/// </summary>
		private Expression SimplifyInSpecialCase(LogicalFunction function)
		{
			if (function == null)
				return null;
			if (function.ArgumentCount == 0)
				return ExpressionUtils.PrimitiveExpression(function.Evaluate(new bool[0]));
			if (function.IsAlwaysTrue)
				return ExpressionUtils.PrimitiveExpression(true);
			if (function.IsAlwaysFalse)
				return ExpressionUtils.PrimitiveExpression(false);
			if (function.HasOneTrueValue)
				return this.Simplify(function, LogicalFunctionForm.Disjunctive);
			else if (function.HasOneFalseValue)
				return this.Simplify(function, LogicalFunctionForm.Conjuctive);
			return null;
		}

		/// <summary>
		/// Either alternative may be null if Simplify logged a failure; GetSimplest decides between
		/// them.
		/// </summary>
		private Expression SimplifyInDifferentForms(LogicalFunction function)
		{
			if (function == null)
				return null;
			Expression disjunctiveAlt = this.Simplify(function, LogicalFunctionForm.Disjunctive);
			Expression conjuctiveAlt = this.Simplify(function, LogicalFunctionForm.Conjuctive);
			return ExpressionUtils.GetSimplest(disjunctiveAlt, conjuctiveAlt);
		}

		/// <summary>
		/// The variable limit is checked before anything that would build the truth table.
		/// </summary>
		protected Expression BestGuessSimplify(LogicalFunction function)
		{
			if (function == null)
				return null;
			if (function.ArgumentCount >= INT_MaxArgCount)
				return function.Expression;
			Expression res = SimplifyInSpecialCase(function);
			if (res != null)
				return res;
			return SimplifyInDifferentForms(function);
		}

		public static SimplificationTable GetSimplificationTable(LogicalFunction function)
		{
			return GetSimplificationTable(function, LogicalFunctionForm.Disjunctive);
		}

		/// <summary>
		/// Fills the table with every canonical-form group of the chosen form. A null function
		/// throws here.
		/// </summary>
		public static SimplificationTable GetSimplificationTable(LogicalFunction function, LogicalFunctionForm form)
		{
			SimplificationTable res = new SimplificationTable();
			BitGroupCollection bits = function.BuildCanonicalFormBits(form);
			if (bits == null)
				return null;
			for (int i = 0; i < bits.Count; i++)
			{
				BitGroup group = bits[i];
				res.AddTruthBitGroup(group);
			}
			return res;
		}

		public static BitGroupCollection GetSimpleImplicanrs(LogicalFunction function)
		{
			return GetSimpleImplicanrs(function, LogicalFunctionForm.Disjunctive);
		}

		/// <summary>
		/// Each round collects what GetRemainingBitGroups reports for the current table before
		/// checking whether Glue produced a next level. The last table's groups are therefore
		/// collected too. The loop stops when Glue returns null.
		/// </summary>
		public static BitGroupCollection GetSimpleImplicanrs(LogicalFunction function, LogicalFunctionForm form)
		{
			BitGroupCollection res = new BitGroupCollection();
			SimplificationTable table = GetSimplificationTable(function, form);
			if (table == null)
				return res;
			bool end = false;
			while (!end)
			{
				SimplificationTable gluedTable = table.Glue();
				res.AddRange(table.GetRemainingBitGroups());
				if (gluedTable == null)
					end = true;
				else
					table = gluedTable;
			}

			return res;
		}

		/// <summary>
		/// Any failure, including a null function, is caught, logged and turned into null, which
		/// callers treat as having no result.
		/// </summary>
		public Expression Simplify(LogicalFunction function, LogicalFunctionForm form)
		{
			Expression res = null;
			try
			{
				if (function.ArgumentCount >= INT_MaxArgCount)
					return function.Expression;
				
				BitGroupCollection simpleImplicanrs = GetSimpleImplicanrs(function, form);

				// The matrix is built from the implicants and the canonical-form groups, and is
				// asked for the implicants of the minimal form. These are then turned back into an
				// expression over StartingVariables.
				ImplicativeMatrix matrix = new ImplicativeMatrix(simpleImplicanrs, function.BuildCanonicalFormBits(form));
				BitGroupCollection implicanrCollection = matrix.FindMinimalFormImlicanrs();
				ExpressionCollection variables = function.StartingVariables;
				res = ExpressionUtils.BuildFromBits(implicanrCollection, variables, form);
			}
			catch (Exception exc)
			{
				res = null;
				string msg = string.Format("Expression simplifier has failed!");
				DevExpress.SolriNex.Diagnostics.General.Log.SendException(msg, exc);
			}
			return res;
		}

		/// <summary>
		/// Returns the input itself when it is not a logical expression or when no simplified form
		/// comes back.
		/// </summary>
		public Expression Simplify(Expression expression)
		{
			Expression newExp = expression;
			LogicalFunction function = LogicalFunction.FromExpression(expression);
			if (function != null)
			{
				Expression mcclaski = this.BestGuessSimplify(function);
				if (mcclaski != null)
					newExp = mcclaski;
			}
			return newExp;
		}
	}

	public class MixedSimplifier : IExpressionSimplifier
	{
		public MixedSimplifier()
		{
			_MacClaski = new MacClaskiSimplifier();
			_RuleBased = RuleBasedSimplifier.FromKnownRules(new BaseKnownRules());
		}

		/// <summary>
		/// A reference expression with clean references never gets wrapped in parentheses by
		/// Simplify.
		/// </summary>
		private bool IsSimpleEntity(Expression expression)
		{
			ReferenceExpressionBase refExpr = expression as ReferenceExpressionBase;
			if ((refExpr != null) && QualifiedExpressionHelper.HasCleanReferences(refExpr))
				return true;
			return false;
		}
		
		/// <summary>
		/// Decides from the original expression's position in its tree. There are no parentheses
		/// without a parent expression, for a method-call argument, or when RedundantParensCheck
		/// reports itself available for the expression.
		/// </summary>
		private bool ExpressionNeedsParens(Expression expression)
		{
			if (expression == null)
				return false;
			Expression ancestorExpr = expression.Parent as Expression;
			if (ancestorExpr == null)
				return false;
			MethodCallExpression mce = ancestorExpr as MethodCallExpression;
			if ((mce != null) && (mce.Arguments != null) && mce.Arguments.Contains(expression))
				return false;
			RedundantParensCheck check = new RedundantParensCheck();
			if (check.IsAvailable(expression))
				return false;
			return true;
		}

		private Expression SimplifyCore(Expression expression)
		{
			Expression exp = expression;

			Expression mcclaski = _MacClaski.Simplify(exp);
			exp = ExpressionUtils.GetSimplest(exp, mcclaski);

			LanguageElement parent = expression.Parent;
			// A detached McClaski result is a newly built tree, so it becomes the candidate.
			// Otherwise the candidate is exp. The candidate is attached only when the original had
			// a parent and the candidate has none, so that during the rule-based pass it reports
			// the same Parent as the original.
			Expression parentCandidate = (mcclaski.Parent == null) ? mcclaski : exp;
			bool attached = (parent != null) && (parentCandidate.Parent == null);
			try
			{
				if (attached)
					parentCandidate.SetParent(parent);

				Expression ruleSimp = _RuleBased.Simplify(exp);
				exp = ExpressionUtils.GetSimplest(exp, ruleSimp);
			}
			finally
			{
				// Detaching again leaves the new tree without a parent after the rule pass. Only a
				// candidate this method attached is touched.
				if (attached)
					parentCandidate.SetParent(null);
			}

			return exp;
		}

		/// <summary>
		/// The parenthesis decision looks at the original expression's position, while the entity
		/// check looks at the new result.
		/// </summary>
		public Expression Simplify(Expression expression)
		{
			Expression newExpression = this.SimplifyCore(expression);

			bool needsParens = this.ExpressionNeedsParens(expression);
			bool isEntity = this.IsSimpleEntity(newExpression);
			if (needsParens && !isEntity)
				return new ParenthesizedExpression(newExpression);
			return newExpression;
		}

		private MacClaskiSimplifier _MacClaski;
		private RuleBasedSimplifier _RuleBased;
	}

	public class RuleBasedSimplifier : IExpressionSimplifier
	{
		private BaseKnownRules _Rules;

		public RuleBasedSimplifier(BaseKnownRules rules)
		{
			if (rules == null)
				throw new ArgumentNullException("rules");
			_Rules = rules;
		}

		/// <summary>
		/// Uses the rule set from BaseKnownRules, whose property never returns null.
		/// </summary>
		private Expression ApplyRecursiveRules(Expression expression)
		{
			return RecursiveRules.ApplyRecursively(expression);
		}

		/// <summary>
		/// With no non-recursive rules, the input comes back unchanged.
		/// </summary>
		private Expression ApplyNonRecursiveRules(Expression expression)
		{
			SimplificationRuleCollection rules = NonRecursiveRules;
			if ((rules == null) || (rules.Count == 0))
				return expression;
			return rules.Apply(expression);
		}

		protected SimplificationRuleCollection RecursiveRules
		{
			get
			{
				if (_Rules == null)
					return null;
				return _Rules.RecursiveRules;
			}
		}

		protected SimplificationRuleCollection NonRecursiveRules
		{
			get
			{
				if (_Rules == null)
					return null;
				return _Rules.NonRecursiveRules;
			}
		}

		public static RuleBasedSimplifier FromKnownRules(BaseKnownRules rules)
		{
			return new RuleBasedSimplifier(rules);
		}

		/// <summary>
		/// Runs the recursive rules first, then the non-recursive ones. On an exception it logs and
		/// returns the result of the last step that completed. For example, if only the second step
		/// throws, the recursively simplified expression is returned.
		/// </summary>
		public Expression Simplify(Expression expression)
		{
			if (expression == null)
				return null;
			Expression newExpression = expression;
			try
			{
				newExpression = ApplyRecursiveRules(newExpression);
				newExpression = ApplyNonRecursiveRules(newExpression);
			}
			catch (Exception exc)
			{
				string msg = string.Format("Rule based simplification has failed.");
				DevExpress.SolriNex.Diagnostics.General.Log.SendException(msg, exc);
			}
			return newExpression;
		}
	}

	public class BaseKnownRules
	{
		/// <summary>
		/// Calls virtual factories, so a derived override runs before the derived constructor body
		/// has executed.
		/// </summary>
		public BaseKnownRules()
		{
			_RecursiveRules = CreateRecursiveRules();
			_NonRecursiveRules = CreateNonRecursiveRules();
		}

		/// <summary>
		/// Overrides can replace this set. If an override returns null, RecursiveRules substitutes
		/// an empty collection.
		/// </summary>
		protected virtual SimplificationRuleCollection CreateRecursiveRules()
		{
			SimplificationRuleCollection rules = new SimplificationRuleCollection();
			rules.Add(new RemoveExtraEqualityInOrOperationRule());
			rules.Add(new CombineRelationsInOrOperationRule());
			rules.Add(new RemoveExtraComparisonInLogicalAndRule());
			rules.Add(new RemoveRedundantParensRule());
			rules.Add(new RemoveParensFromRelationRule());
			rules.Add(new LogicalAndRule());
			rules.Add(new LogicalOrRule());
			rules.Add(new ConditionalExpressionRule());
			rules.Add(new RelationExpressionRule());
			return rules;
		}

		/// <summary>
		/// Removing outer parentheses is applied once to the whole result, after the recursive
		/// pass.
		/// </summary>
		protected virtual SimplificationRuleCollection CreateNonRecursiveRules()
		{
			SimplificationRuleCollection rules = new SimplificationRuleCollection();
			rules.Add(new RemoveOuterParensRule());
			return rules;
		}

		public SimplificationRuleCollection RecursiveRules
		{
			get
			{
				if (_RecursiveRules == null)
					_RecursiveRules = new SimplificationRuleCollection();
				return _RecursiveRules;
			}
		}

		public SimplificationRuleCollection NonRecursiveRules
		{
			get
			{
				if (_NonRecursiveRules == null)
					_NonRecursiveRules = new SimplificationRuleCollection();
				return _NonRecursiveRules;
			}
		}

		private SimplificationRuleCollection _RecursiveRules;
		private SimplificationRuleCollection _NonRecursiveRules;
	}
}
