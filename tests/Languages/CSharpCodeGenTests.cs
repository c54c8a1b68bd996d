using System.IO;
using DevExpress.SolriNex.StructuralParser;
using RallaTo;
using Xunit;

namespace SolriNex.Tests.Languages
{
  public class CSharpCodeGenTests
  {
    // A refactoring builds its elements with the ElementBuilder and has the C# generator write
    // them: the class, its method with the parameter, the statements in braces one tab in.
    [Fact]
    public void WritesTheElementsTheBuilderBuildsAsCSharp()
    {
      ElementBuilder builder = new ElementBuilder();
      Class counter = builder.AddClass(null, "Counter");
      counter.Visibility = MemberVisibility.Public;
      Method add = builder.AddMethod(counter, "int", "Add");
      add.Visibility = MemberVisibility.Public;
      builder.AddInParam(add, "int", "value");
      If test = builder.AddIf(add, builder.BuildRelationalOperation("value", RelationalOperator.GreaterThan, new PrimitiveExpression(0)));
      builder.AddAssignment(test, "_count", builder.BuildMethodCallExpression("Math.Max", new ExpressionCollection { builder.BuildElementReference("value"), new PrimitiveExpression(1) }));
      builder.AddReturn(add, builder.BuildElementReference("_count"));

      Assert.Equal(
        "public class Counter\r\n" +
        "{\r\n" +
        "\tpublic int Add(int value)\r\n" +
        "\t{\r\n" +
        "\t\tif (value > 0)\r\n" +
        "\t\t{\r\n" +
        "\t\t\t_count = Math.Max(value, 1);\r\n" +
        "\t\t}\r\n" +
        "\t\treturn _count;\r\n" +
        "\t}\r\n" +
        "}\r\n",
        new CSharpCodeGen().GenerateCode(counter));
    }

    // A refactoring writes back elements it parsed: the generator gives the file's code again,
    // the doc comment, constructor initializer, accessors and expression statements included.
    [Fact]
    public void WritesAParsedFileBack()
    {
      string code =
        "using IO = System.IO;\r\n" +
        "namespace Demo\r\n" +
        "{\r\n" +
        "\t/// <summary>Counts.</summary>\r\n" +
        "\tpublic class Counter : Base\r\n" +
        "\t{\r\n" +
        "\t\tpublic Counter(ref int start) : base(start)\r\n" +
        "\t\t{\r\n" +
        "\t\t\tstart++;\r\n" +
        "\t\t}\r\n" +
        "\t\tpublic int Count\r\n" +
        "\t\t{\r\n" +
        "\t\t\tget\r\n" +
        "\t\t\t{\r\n" +
        "\t\t\t\treturn (1 + 2) * 3;\r\n" +
        "\t\t\t}\r\n" +
        "\t\t}\r\n" +
        "\t}\r\n" +
        "}\r\n";
      string path = Path.Combine(Path.GetTempPath(), "CSharpCodeGenTests.cs");
      File.WriteAllText(path, code);
      ParserBase parser = new CSharp30Parser();
      SourceFile file = parser.GetSourceFile(path);
      parser.ParseFile(file);

      Assert.Equal(code, new CSharpCodeGen().GenerateCode(file));
    }

    // An inversion of a relation that stands without parentheses in the tree (Using to Try/Finally inverts
    // d == null) is written with them: !(d == null), not !d == null.
    [Fact]
    public void WritesAnInvertedRelationInParentheses()
    {
      RelationalOperation isNull = new RelationalOperation(new ElementReferenceExpression("d"), RelationalOperator.Equality, new PrimitiveExpression("null"));

      Assert.Equal("!(d == null)", new CSharpCodeGen().GenerateCode(new LogicalInversion(isNull)));
    }
  }
}
