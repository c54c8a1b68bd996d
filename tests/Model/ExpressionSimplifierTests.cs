using DevExpress.SolriNex.StructuralParser;
using Refactor_Engine;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class ExpressionSimplifierTests
  {
    // The rule-based simplifier of the refactoring engine takes (a < b) || (a == b) to a <= b:
    // the parentheses around the relations go first, then the two relations join into one.
    [Fact]
    public void OrOfLessAndEqualBecomesLessOrEqual()
    {
      RelationalOperation less = new RelationalOperation(new ElementReferenceExpression("a"), RelationalOperator.LessThan, new ElementReferenceExpression("b"));
      RelationalOperation equal = new RelationalOperation(new ElementReferenceExpression("a"), RelationalOperator.Equality, new ElementReferenceExpression("b"));
      LogicalOperation condition = new LogicalOperation(new ParenthesizedExpression(less), LogicalOperator.ShortCircuitOr, new ParenthesizedExpression(equal));

      Expression simplified = RuleBasedSimplifier.FromKnownRules(new BaseKnownRules()).Simplify(condition);

      RelationalOperation result = Assert.IsType<RelationalOperation>(simplified);
      Assert.Equal(RelationalOperator.LessOrEqual, result.RelationalOperator);
      Assert.Equal("a", result.LeftSide.Name);
      Assert.Equal("b", result.RightSide.Name);
    }

    // Two equalities joined by || make no one relation, so the or stays (the rule that joins relations
    // recursed on a pair of equalities without end, which Add Contract's guard of a string meets).
    [Fact]
    public void OrOfTwoEqualitiesStaysAnOr()
    {
      RelationalOperation first = new RelationalOperation(new ElementReferenceExpression("a"), RelationalOperator.Equality, new ElementReferenceExpression("b"));
      RelationalOperation second = new RelationalOperation(new ElementReferenceExpression("a"), RelationalOperator.Equality, new ElementReferenceExpression("c"));

      Expression simplified = RuleBasedSimplifier.FromKnownRules(new BaseKnownRules()).Simplify(new LogicalOperation(first, LogicalOperator.ShortCircuitOr, second));

      Assert.IsType<LogicalOperation>(simplified);
    }

    // A condition of six variables under a !, which the truth table leaves as it is, keeps its parentheses: the mixed
    // simplifier decides them by the condition's place in the tree.
    [Fact]
    public void AConditionUnderANotKeepsItsParentheses()
    {
      Expression condition = new ElementReferenceExpression("a");
      foreach (string name in new string[] { "b", "c", "d", "e", "f" })
        condition = new LogicalOperation(condition, LogicalOperator.ShortCircuitAnd, new ElementReferenceExpression(name));
      new LogicalInversion(condition);

      Assert.IsType<ParenthesizedExpression>(new MixedSimplifier().Simplify(condition));
    }
  }
}
