/*
 * Tests the C# parser. A file written to disk is parsed into nested nodes, and the test checks
 * names and 1-based line and column ranges for the class, region, method, statements and
 * expressions. Separate expression parsing tells shifts, nested generics, casts, parenthesized
 * operands, lambdas and "as" casts apart. A final test checks that an expression read from text
 * starting mid-document gets ranges offset from that start.
 */
using System.IO;
using DevExpress.SolriNex.StructuralParser;
using RallaTo;
using Xunit;

namespace SolriNex.Tests.Languages
{
  public class CSharpParserTests
  {
    /// <summary>
    /// Line and column numbers in the asserts count from 1 within this text, and a range's end
    /// column is one past its last character.
    /// </summary>
    const string Source =
      "using System;\n" +
      "namespace Demo\n" +
      "{\n" +
      "  #region Types\n" +
      "  /// <summary>Counts.</summary>\n" +
      "  public class Counter : IDisposable\n" +
      "  {\n" +
      "    int _count;\n" +
      "    public int Add(int value)\n" +
      "    {\n" +
      "      if (value > 0 && _count < 10)\n" +
      "        _count += value;\n" +
      "      var odd = from n in new[] { 1, 2 } where n % 2 == 1 select n;\n" +
      "      return Math.Max(_count, 0);\n" +
      "    }\n" +
      "    public void Dispose() { }\n" +
      "  }\n" +
      "  #endregion\n" +
      "}\n";

    // The parser the C# language hands the core reads a file from disk into its file node: the
    // class, its members, their statements and expressions, each at its place in the text.
    [Fact]
    public void ParsesAFileIntoItsClassMethodsStatementsAndExpressionsAtTheirRanges()
    {
      string path = Path.Combine(Path.GetTempPath(), "CSharpParserTests.cs");
      File.WriteAllText(path, Source);
      ParserBase parser = new CSharp30Parser();
      SourceFile file = parser.GetSourceFile(path);
      parser.ParseFile(file);

      Namespace demo = (Namespace)file.Nodes[1];
      Class counter = (Class)demo.Nodes[0];
      Assert.Equal("Counter", counter.Name);
      Assert.Equal(new SourceRange(6, 16, 6, 23), counter.NameRange);
      Assert.Equal(new SourceRange(6, 3, 17, 4), counter.Range);
      Assert.Equal("IDisposable", counter.PrimaryAncestorType.Name);
      Assert.NotNull(counter.DocComment);
      Assert.Equal("Types", file.Regions[0].Name);
      Assert.Equal(new SourceRange(4, 3, 18, 13), file.Regions[0].Range);

      // Nodes[0] is the field, so Add is the second member and Dispose the third.
      Method add = (Method)counter.Nodes[1];
      Assert.Equal("Add", add.Name);
      Assert.Equal(new SourceRange(9, 5, 15, 6), add.Range);
      Assert.Equal("value", ((Param)add.Parameters[0]).Name);

      If condition = (If)add.Nodes[0];
      Assert.Equal(new SourceRange(11, 7, 12, 25), condition.Range);
      LogicalOperation test = (LogicalOperation)condition.Expression;
      // The condition's 24 characters begin after "(" at column 11, so it ends at 35.
      Assert.Equal(new SourceRange(11, 11, 11, 35), test.Range);
      Assert.Equal(new SourceRange(12, 9, 12, 25), ((LanguageElement)condition.Nodes[0]).Range);

      QueryExpression query = (QueryExpression)((InitializedVariable)add.Nodes[1]).Expression;
      // Starts at "from", column 17, after "var odd = ".
      Assert.Equal(new SourceRange(13, 17, 13, 67), query.Range);
      Assert.Equal(3, query.DetailNodeCount);

      Return result = (Return)add.Nodes[2];
      MethodCallExpression call = (MethodCallExpression)result.Expression;
      Assert.Equal("Max", call.Name);
      // The range covers the "Math." qualifier: "Math.Max(_count, 0)" is 19 characters from column
      // 14.
      Assert.Equal(new SourceRange(14, 14, 14, 33), call.Range);
      Assert.Equal(2, call.Arguments.Count);
      Assert.Equal("Dispose", ((Method)counter.Nodes[2]).Name);
    }

    // Two ">" close two type argument lists, but side by side after an operand they shift; a
    // cast, a lambda and an "as" are told apart from a parenthesized expression and a comparison.
    [Fact]
    public void TellsGenericsShiftsCastsAndLambdasApart()
    {
      CSharp30Parser parser = new CSharp30Parser();
      // Needed so the reader's text is parsed as a lone expression rather than as a file.
      parser.ShouldWorkAsExpressionParser = true;
      Expression shift = parser.ParseExpression(new SourceStringReader("a >> b > c"));
      // Parsed as (a >> b) > c, so the relational operation's left side is the shift.
      Assert.Equal(BinaryOperatorType.ShiftRight, ((BinaryOperatorExpression)((RelationalOperation)shift).LeftSide).BinaryOperator);

      TypeReferenceExpression type = parser.ParseTypeReferenceExpression(new SourceStringReader("List<List<int>>"));
      // Both ">" characters close the nested type argument lists rather than forming a shift.
      Assert.Equal("List<List<int>>", type.ToString());

      Assert.IsType<TypeCastExpression>(parser.ParseExpression(new SourceStringReader("(Point)p")));
      // "(a)" followed by a binary minus is kept as a parenthesized operand, not a cast of "-b".
      Assert.IsType<ParenthesizedExpression>(((BinaryOperatorExpression)parser.ParseExpression(new SourceStringReader("(a) - b"))).LeftSide);
      Assert.IsType<LambdaExpression>(parser.ParseExpression(new SourceStringReader("(x, y) => x + y")));
      Assert.IsType<ConditionalTypeCast>(parser.ParseExpression(new SourceStringReader("o as string")));
    }

    // The C# expression parser reads an expression from text placed anywhere in a document.
    [Fact]
    public void ExpressionParserPlacesTheExpressionWhereItsTextStarts()
    {
      CSharp30ExpressionParser expressionParser = new CSharp30ExpressionParser(null);
      Expression sum = expressionParser.Parse(new SourceStringReader("items[0].Length + 1", 3, 5));
      Assert.Equal(new SourceRange(3, 5, 3, 24), sum.Range);
      // The left side of "+" is the qualified reference "items[0].Length", whose qualifier is the
      // indexer "items[0]".
      Assert.IsType<IndexerExpression>(((QualifiedElementReference)((BinaryOperatorExpression)sum).LeftSide).Qualifier);
    }
  }
}
