/*
 * Turns bit patterns into parser expression trees and answers small questions about existing
 * expressions. BuildFromBits walks a collection of BitGroup terms and asks BuildLogicalTerm to
 * join the non-pattern bits of each term into literals over the given logical variables. It then
 * joins those terms with the group operator chosen by the function form. Before building, it
 * records for each variable whether its nearest enclosing logical operation short-circuits, and
 * that table decides whether each join uses the short-circuit or the plain operator. The remaining
 * public helpers build, invert, unwrap, compare and inspect expressions.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Engine
{
  public sealed class ExpressionUtils
  {
    private ExpressionUtils() {}

    /// <summary>
    /// Negates a comparison by flipping its operator when that operator has an inverse; when
    /// InvertRelationalOperator reports None, the comparison is wrapped in a new LogicalInversion
    /// node instead.
    /// </summary>
    private static Expression InvertRelationOperation(RelationalOperation expression)
    {
      if (expression == null)
        return null;
      
      RelationalOperator op = RelationalOperation.InvertRelationalOperator(expression.RelationalOperator);
      if (op == RelationalOperator.None)
        return new LogicalInversion(expression);
      
      return expression.Invert();
    }
    
    /// <summary>
    /// In conjunctive form a true bit negates the literal, and in any other form a false bit does.
    /// Relational operations are negated by flipping their operator, and everything else goes
    /// through LogicalInversion.
    /// </summary>
    private static Expression InvertIfNeeded(Expression expression, BitState bit, LogicalFunctionForm form)
    {
      if (expression == null)
        return null;
       
      bool needToInvert = BitUtils.IsFalse(bit);
      if (form == LogicalFunctionForm.Conjuctive)
        needToInvert = BitUtils.IsTrue(bit);
       
      if (needToInvert)
      {
        if (expression is RelationalOperation)
          return InvertRelationOperation(expression as RelationalOperation);
        
        return LogicalInversion(expression); 
      }
      
      return expression;
    }
    
    /// <summary>
    /// Maps And and Or to their short-circuit versions and passes any other operator through
    /// unchanged; GetNonShortCircuitOperator does the reverse mapping.
    /// </summary>
    private static LogicalOperator GetShortCircuitOperator(LogicalOperator op)
    {
      LogicalOperator localOP = op;
      
      switch (localOP)
      {
        case LogicalOperator.And:
          return LogicalOperator.ShortCircuitAnd;
        case LogicalOperator.Or:
          return LogicalOperator.ShortCircuitOr;
      }
      
      return op;
    }
    
    private static LogicalOperator GetNonShortCircuitOperator(LogicalOperator op)
    {
      LogicalOperator localOP = op;
      
      switch (localOP)
      {
        case LogicalOperator.ShortCircuitAnd:
          return LogicalOperator.And;
        case LogicalOperator.ShortCircuitOr:
          return LogicalOperator.Or;
      }
      
      return op;
    }
    
    /// <summary>
    /// Looks the term up in the table from GetShortCircuitTable: a stored true yields the
    /// short-circuit version of op and a stored false the plain one, so ShortCircuitAnd with a
    /// false entry becomes And. A missing entry, a non-bool value or null arguments leave op
    /// unchanged.
    /// </summary>
    private static LogicalOperator GetAdjustedTermOperator(Hashtable shortCircuits, Expression term, LogicalOperator op)
    {
      if (shortCircuits == null || term == null)
        return op;
      
      object objUsesShortCircuit = shortCircuits[term];
      if (objUsesShortCircuit == null)
        return op;
      
      if (objUsesShortCircuit is bool)
      {
        bool usesShortCircuit = (bool)objUsesShortCircuit;
        if (usesShortCircuit)
          return GetShortCircuitOperator(op);
        else
          return GetNonShortCircuitOperator(op);
      }
      
      return op;
    }
    
    private static LogicalOperator GetTermOperator(Hashtable shortCircuits, Expression term, LogicalOperator op)
    {
      if (shortCircuits == null || term == null)
        return op;

      return GetAdjustedTermOperator(shortCircuits, term, op);
    }

    /// <summary>
    /// Finds the variable that BuildLogicalTerm places first, so BuildFromBits can pick the join
    /// operator from its flag. Bit index i pairs with variable term.Count - 1 - i, read from the
    /// highest index down; with variables A, B, C, a pattern bit at index 2 and a non-pattern bit
    /// at index 1 gives B. All-pattern terms give null.
    /// </summary>
    private static Expression GetFirstTermExpression(BitGroup term, ExpressionCollection logicalVariables)
    {
      if (term == null || logicalVariables == null)
        return null;

      Expression result = null;

      for (int index = term.Count - 1; index >= 0; index--)
      {
        if (index > logicalVariables.Count)
          return result;

        BitState bit = term[index];
        if (!BitUtils.IsPattern(bit))
          return logicalVariables[term.Count - 1 - index];
      }

      return null;
    }
    
    /// <summary>
    /// True only when every IExpression in the collection has no Source and resolves, through the
    /// parser's source tree resolver, to nothing or to an IBaseVariable. Non-expression elements
    /// are skipped, so an empty collection gives true; a null collection, an expression without
    /// IWithSource or a missing resolver gives false.
    /// </summary>
    private static bool FreeOfSideEffects(IElementCollection collection)
    {
      if (collection == null)
        return false;
      
      for (int index = 0; index < collection.Count; index++)
      {
        IExpression expression = collection[index] as IExpression;
        if (expression != null)
        {
          IWithSource withSource = expression as IWithSource;
          if (withSource == null)
            return false;

          if (!ParserServices.HasSourceTreeResolver)
            return false;

          if (withSource.Source != null)
            return false;

          ISourceTreeResolver sourceTreeResolver = ParserServices.SourceTreeResolver;
          IElement element = sourceTreeResolver.ResolveFirst(expression, expression.Name);

          if (element != null && !(element is IBaseVariable))
            return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Joins literals inside one term: ShortCircuitAnd for disjunctive form, ShortCircuitOr for
    /// every other form.
    /// </summary>
    public static LogicalOperator GetTermOperator(LogicalFunctionForm form)
    {
      if (form != LogicalFunctionForm.Disjunctive)
        return LogicalOperator.ShortCircuitOr;
      
      // LogicalFunctionForm.Disjunctive
      return LogicalOperator.ShortCircuitAnd;
    }
    
    /// <summary>
    /// Joins whole terms, the dual of GetTermOperator: ShortCircuitAnd for conjunctive form,
    /// ShortCircuitOr otherwise.
    /// </summary>
    public static LogicalOperator GetTermGroupOperator(LogicalFunctionForm form)
    {
      if (form == LogicalFunctionForm.Conjuctive)
        return LogicalOperator.ShortCircuitAnd;
      
      // LogicalFunctionForm.Disjunctive
      return LogicalOperator.ShortCircuitOr;
    }
    
    /// <summary>
    /// Keeps only Expression nodes, in list order; a null list gives an empty collection.
    /// </summary>
    public static ExpressionCollection GetSubExpressions(NodeList nodes)
    {
      ExpressionCollection result = new ExpressionCollection();
      if (nodes == null)
        return result;
      for (int i=0; i<nodes.Count; i++)
        if (nodes[i] is Expression)
          result.Add((Expression)nodes[i]);
      return result;
    }

    public static ExpressionCollection GetSubExpressions(Expression target)
    {
      ExpressionCollection result = new ExpressionCollection();
      if (target == null)
        return result;
      
      result.AddRange(GetSubExpressions(target.DetailNodes));
      result.AddRange(GetSubExpressions(target.Nodes));
      
      return result;
    }

    public static void ReplaceSubExpression(Expression target, Expression oldSubExpression, Expression newSubExpression)
    {
      if (target == null || oldSubExpression == null || newSubExpression == null)
        return;

      // The old node is replaced in the list that holds it, detail nodes or ordinary nodes, as its
      // IsDetailNode flag says.
      if (oldSubExpression.IsDetailNode)
        target.ReplaceDetailNode(oldSubExpression, newSubExpression);
      else
        target.ReplaceNode(oldSubExpression, newSubExpression);

      oldSubExpression.OwnedReferencesTransfered();
    }

    /// <summary>
    /// True when no LogicalOperation encloses the expression or the nearest one is ShortCircuitAnd
    /// or ShortCircuitOr; false under a plain And, Or or any other logical operator. Rebuilt terms
    /// use this flag to choose between plain and short-circuit joins.
    /// </summary>
    private static bool GetShortCircuitFlag(Expression expression)
    {
      if (expression == null)
        return false;

      LanguageElement parent = expression.GetParent(LanguageElementType.LogicalOperation);
      if (parent == null)
        return true;
      
      LogicalOperation op = parent as LogicalOperation;
      if (op == null)
        return true;

      switch (op.LogicalOperator)
      {
        case LogicalOperator.ShortCircuitAnd:
        case LogicalOperator.ShortCircuitOr:
          return true;
      }

      return false;
    }

    /// <summary>
    /// Maps each non-null variable to its short-circuit flag, keeping the first entry when a
    /// variable repeats. A null input gives a null table, which leaves every operator unchanged.
    /// </summary>
    private static Hashtable GetShortCircuitTable(ExpressionCollection logicalVariables)
    {
      if (logicalVariables == null)
        return null;

      Hashtable result = new Hashtable();
      for (int i = 0; i < logicalVariables.Count; i++)
      {
        Expression temp = logicalVariables[i];
        if (temp != null)
        {
          object objT = result[temp];
          if (objT == null)
            result[temp] = GetShortCircuitFlag(temp);
        }
      }
      
      return result;
    }

    public static Expression BuildLogicalTerm(long term, long length, ExpressionCollection logicalVariables)
    {
      return BuildLogicalTerm(term, length, logicalVariables, LogicalFunctionForm.Disjunctive);
    }

    /// <summary>
    /// BitGroup.FromLong expands the integer into a term of the given bit length.
    /// </summary>
    public static Expression BuildLogicalTerm(long term, long length, ExpressionCollection logicalVariables, LogicalFunctionForm form)
    {
      BitGroup realTerm = BitGroup.FromLong(term, length);
      return BuildLogicalTerm(realTerm, logicalVariables, form);
    }

    public static Expression BuildLogicalTerm(BitGroup term, ExpressionCollection logicalVariables)
    {
      return BuildLogicalTerm(term, logicalVariables, LogicalFunctionForm.Disjunctive);
    }

    public static Expression BuildLogicalTerm(BitGroup term, ExpressionCollection logicalVariables, LogicalFunctionForm form)
    {
      return BuildLogicalTerm(term, null, logicalVariables, form);
    }

    /// <summary>
    /// Folds the non-pattern bits from the highest index down, so literals a, b, c give (a op b) op
    /// c. Each literal loses its outer parentheses, is negated as InvertIfNeeded decides, and is
    /// joined by an operator taken from its own short-circuit entry. Disjunctive, variables A, B,
    /// C, bits true, pattern, false at indices 2, 1, 0: A joined to the negated C by &amp;&amp; or
    /// &amp;. All-pattern terms give null.
    /// </summary>
    public static Expression BuildLogicalTerm(BitGroup term, Hashtable shortCircuitsTable, ExpressionCollection logicalVariables, LogicalFunctionForm form)
    {
      if (term == null || logicalVariables == null)
        return null;

      LogicalOperator op = GetTermOperator(form);
      Expression result = null;

      for (int index = term.Count - 1; index >= 0; index--)
      {
        if (index > logicalVariables.Count)
          return result;

        BitState bit = term[index];
        if (!BitUtils.IsPattern(bit))
        {
          Expression temp = logicalVariables[term.Count - 1 - index];
          // The lookup happens before parentheses are stripped because the table keys are the
          // original variable expressions.
          LogicalOperator tempOp = GetTermOperator(shortCircuitsTable, temp, op);
          temp = RemoveOutermostParens(temp);
          temp = InvertIfNeeded(temp, bit, form);
          if (result == null)
            result = temp;
          else
            result = LogicalOperation(result, tempOp, temp);
        }
      }

      return result;
    }

    public static Expression BuildFromBits(BitGroupCollection bits, ExpressionCollection logicalVariables)
    {
      return BuildFromBits(bits, logicalVariables, LogicalFunctionForm.Disjunctive);
    }

    /// <summary>
    /// Joins terms in collection order with the group operator, left-folded; the operator before
    /// each term follows the flag of the term's first variable, and the short-circuit table is
    /// built once for all terms.
    /// </summary>
    public static Expression BuildFromBits(BitGroupCollection bits, ExpressionCollection logicalVariables, LogicalFunctionForm form)
    {
      Expression result = null;
      
      if (bits == null || bits.Count == 0 || logicalVariables == null)
        return null;

      LogicalOperator op = GetTermGroupOperator(form);
      Hashtable shortCircuitsTable = GetShortCircuitTable(logicalVariables);

      for (int index = 0; index < bits.Count; index++)
      {
        BitGroup term = bits[index];

        Expression temp1 = GetFirstTermExpression(term, logicalVariables);
        LogicalOperator tempOp = GetAdjustedTermOperator(shortCircuitsTable, temp1, op);

        Expression temp = BuildLogicalTerm(term, shortCircuitsTable, logicalVariables, form);
        // Only conjunctive terms with two or more literals are parenthesized before joining.
        if (form == LogicalFunctionForm.Conjuctive && term.CountNonPatternBits() > 1)
          temp = Parens(temp);
        if (result == null)
          result = temp;
        else
          result = LogicalOperation(result, tempOp, temp);
      }
      
      // Strips parentheses left around the whole result, as when a single conjunctive term was
      // wrapped.
      return RemoveOutermostParens(result);
    }
    
    /// <summary>
    /// Count 3 gives references X0, X1, X2; zero or a negative count gives an empty collection.
    /// </summary>
    public static ExpressionCollection BuildLogicalVariables(int count)
    {
      ExpressionCollection result = new ExpressionCollection();
      for (int i=0; i<count; i++)
      {
        ElementReferenceExpression expression = new ElementReferenceExpression(String.Format("X{0}", i));
        result.Add(expression);
      }
      return result;
    }
    
    public static Expression LogicalInversion(Expression expression)
    {
      return expression.Invert();
    }
    
    public static Expression LogicalOperation (Expression left, LogicalOperator op, Expression right)
    {
      return new LogicalOperation(left, op, right);
    }
    
    public static Expression Parens(Expression expression)
    {
      return new ParenthesizedExpression(expression);
    }
    
    public static Expression RemoveOutermostParens(Expression expression)
    {
      Expression result = expression;
      while (result is ParenthesizedExpression)
      {
        ParenthesizedExpression paren = (ParenthesizedExpression)result;
        result = paren.Expression;
      }
      
      return result;
    }
    
    /// <summary>
    /// The literal's value is carried by PrimitiveValue and PrimitiveType.
    /// </summary>
    public static Expression PrimitiveExpression(bool value)
    {
      PrimitiveExpression result = new PrimitiveExpression(String.Empty);
      result.PrimitiveValue = value;
      result.PrimitiveType = PrimitiveType.Boolean;
      return result;
    }
    
    public static bool GetLeftBooleanValue(LogicalOperation expression)
    {
      return expression.LeftSide.EvaluateAsBool();
    }
    
    public static bool GetRightBooleanValue(LogicalOperation expression)
    {
      return expression.RightSide.EvaluateAsBool();
    }
    
    /// <summary>
    /// A non-empty name matches when it equals value.ToString() ignoring case, so true, True and
    /// TRUE all match true; otherwise a bool PrimitiveValue is compared. A null primitive, which
    /// callers pass when a side is not a PrimitiveExpression, gives false.
    /// </summary>
    private static bool CheckBooleanLiteral(PrimitiveExpression primitive, bool value)
    {
      if (primitive == null)
        return false;
      string name = primitive.Name;
      if (name != null && name.Length > 0)
      {
        string str1 = name;
        string str2 = value.ToString();
  
        return String.Compare(str1, str2, true) == 0;
      }
      
      return primitive.PrimitiveValue is bool && (bool)primitive.PrimitiveValue == value;
    }
    
    public static bool HasTrueLiteralAtLeftSide(LogicalOperation expression)
    {
      if (expression == null)
        return false;
        
      PrimitiveExpression primitive = expression.LeftSide as PrimitiveExpression;
      return CheckBooleanLiteral(primitive, true);
    }
    
    public static bool HasTrueLiteralAtRightSide(LogicalOperation expression)
    {
      if (expression == null)
        return false;
        
      PrimitiveExpression primitive = expression.RightSide as PrimitiveExpression;
      return CheckBooleanLiteral(primitive, true);
    }
    
    public static bool HasFalseLiteralAtLeftSide(LogicalOperation expression)
    {
      if (expression == null)
        return false;
        
      PrimitiveExpression primitive = expression.LeftSide as PrimitiveExpression;
      return CheckBooleanLiteral(primitive, false);
    }
    
    public static bool HasFalseLiteralAtRightSide(LogicalOperation expression)
    {
      if (expression == null)
        return false;
        
      PrimitiveExpression primitive = expression.RightSide as PrimitiveExpression;
      return CheckBooleanLiteral(primitive, false);
    }
    
    public static bool HasBooleanLiteralAtLeftSide(LogicalOperation expression)
    {
      if (expression == null)
        return false;
        
      return HasTrueLiteralAtLeftSide(expression) || HasFalseLiteralAtLeftSide(expression);
    }
    
    public static bool HasBooleanLiteralAtRightSide(LogicalOperation expression)
    {
      if (expression == null)
        return false;
        
      return HasTrueLiteralAtRightSide(expression) || HasFalseLiteralAtRightSide(expression);
    }
    
    /// <summary>
    /// Two null sides count as identical; a single null side gives false through
    /// AreSameExpressions.
    /// </summary>
    public static bool LeftSideIsIdenticalToRightSide(BinaryOperatorExpression binary)
    {
      Expression left = binary.LeftSide;
      Expression right = binary.RightSide;
      
      if (left == null && right == null)
        return true;
        
      return AreSameExpressions(left, right);
    }
    
    /// <summary>
    /// Lower GetMaintenanceComplexity wins and ties return first; with one null argument the other
    /// is returned.
    /// </summary>
    public static Expression GetSimplest(Expression first, Expression second)
    {
      if (first == null && second == null)
        return null;
        
      if (first == null)
        return second;

      if (second == null)
        return first;
      
      int firstComplexity = first.GetMaintenanceComplexity();
      int secondComplexity = second.GetMaintenanceComplexity();
      
      if (firstComplexity > secondComplexity)
        return second;
        
      return first;    
    }

    /// <summary>
    /// Any null gives false, unlike LeftSideIsIdenticalToRightSide, which treats two nulls as
    /// identical.
    /// </summary>
    public static bool AreSameExpressions(Expression first, Expression second)
    {
      if (first == null || second == null)
        return false;
      
      if (!first.IsIdenticalTo(second))
        return false;

      return true;
    }
  }
}
