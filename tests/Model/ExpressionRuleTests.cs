using DevExpress.SolriNex.StructuralParser;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class ExpressionRuleTests
  {
    // Inverting a < b && !done gives a >= b || done: the comparison gets the opposite operator,
    // the and becomes an or (De Morgan) and the not is dropped; the original stays as it was.
    [Fact]
    public void InvertingFlipsComparisonsAndAppliesDeMorgan()
    {
      RelationalOperation less = new RelationalOperation(new ElementReferenceExpression("a"), RelationalOperator.LessThan, new ElementReferenceExpression("b"));
      LogicalOperation condition = new LogicalOperation(less, LogicalOperator.ShortCircuitAnd, new LogicalInversion(new ElementReferenceExpression("done")));

      LogicalOperation inverted = Assert.IsType<LogicalOperation>(condition.Invert());

      Assert.Equal(LogicalOperator.ShortCircuitOr, inverted.LogicalOperator);
      RelationalOperation comparison = Assert.IsType<RelationalOperation>(inverted.LeftSide);
      Assert.Equal(RelationalOperator.GreaterOrEqual, comparison.RelationalOperator);
      Assert.Equal("a", comparison.LeftSide.Name);
      Assert.Same(comparison, comparison.LeftSide.Parent);
      Assert.Equal("done", Assert.IsType<ElementReferenceExpression>(inverted.RightSide).Name);
      Assert.Equal(RelationalOperator.LessThan, less.RelationalOperator);
      Assert.Same(condition, less.Parent);
    }

    // A clone of an if holds its own copy of the condition, found among its detail nodes, and of
    // the body.
    [Fact]
    public void CloneOfIfKeepsItsConditionAmongItsParts()
    {
      If statement = new If(new PrimitiveExpression("true"));
      statement.AddNode(new Return(new PrimitiveExpression("1")));
      If clone = (If)statement.Clone();

      Assert.NotSame(statement.Condition, clone.Condition);
      Assert.Same(clone.DetailNodes[0], clone.Condition);
      Assert.True(clone.Condition.EvaluateAsBool());
      Assert.Equal(1, ((PrimitiveExpression)((Return)clone.Nodes[0]).Expression).PrimitiveValue);
      Assert.False(clone.HasElseStatement);
    }
  
    // Replacing an operand among the detail nodes (as the simplifier does) replaces it in the
    // operation too.
    [Fact]
    public void ReplacingADetailNodeReplacesTheOperand()
    {
      ElementReferenceExpression left = new ElementReferenceExpression("a");
      BinaryOperatorExpression sum = new BinaryOperatorExpression(left, BinaryOperatorType.Add, new PrimitiveExpression("1"));
      ParenthesizedExpression replacement = new ParenthesizedExpression(new ElementReferenceExpression("b"));

      sum.ReplaceDetailNode(left, replacement);

      Assert.Same(replacement, sum.LeftSide);
      Assert.Same(sum, replacement.Parent);
      Assert.Null(left.Parent);
    }
  }
}
