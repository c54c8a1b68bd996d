using DevExpress.SolriNex.StructuralParser;
using TelraTro.CppParser;
using Xunit;

namespace SolriNex.Tests.Languages
{
  public class CppParserTests
  {
    static string Tree(LanguageElement element, string indent)
    {
      string result = indent + element.ElementType + " " + element.Name + " " + element.Range + "\n";
      foreach (LanguageElement child in element.Nodes)
        result += Tree(child, indent + "  ");
      return result;
    }

    // A .cpp file parses into its class, the methods in and outside it and their statements,
    // each at its range; the preprocessor reads the #define and passes over the branch of the
    // #ifdef that is not taken.
    [Fact]
    public void ParsesClassesMethodsAndStatementsAtTheirRanges()
    {
      string code =
        "class Counter\r\n" +
        "{\r\n" +
        "public:\r\n" +
        "\tint Add(int value)\r\n" +
        "\t{\r\n" +
        "\t\tif (value > 0)\r\n" +
        "\t\t\tcount = value;\r\n" +
        "\t\treturn count;\r\n" +
        "\t}\r\n" +
        "private:\r\n" +
        "\tint count;\r\n" +
        "};\r\n" +
        "#define LIMIT 10\r\n" +
        "#ifdef NOTHING\r\n" +
        "int hidden;\r\n" +
        "#else\r\n" +
        "int Counter::Reset(const char* name, Counter& other)\r\n" +
        "{\r\n" +
        "\tfor (int i = 0; i < LIMIT; i++)\r\n" +
        "\t\tcount += other.Add(i) * 2;\r\n" +
        "\twhile (count > 100) { count--; }\r\n" +
        "\treturn Add(-1);\r\n" +
        "}\r\n" +
        "#endif\r\n";
      LanguageElement file = new ParserCpp().ParseString(code);
      Assert.Equal(
        "SourceFile  (0, 0)-(25, 1)\n" +
        "  Class Counter (1, 1)-(12, 3)\n" +
        "    MemberVisibilitySpecifier public (3, 1)-(3, 8)\n" +
        "    Method Add (4, 2)-(9, 3)\n" +
        "      If  (6, 3)-(7, 18)\n" +
        "        Assignment  (7, 4)-(7, 18)\n" +
        "      Return  (8, 3)-(8, 16)\n" +
        "    MemberVisibilitySpecifier private (10, 1)-(10, 9)\n" +
        "    Declaration count (11, 2)-(11, 12)\n" +
        "  Method Reset (17, 1)-(23, 2)\n" +
        "    For  (19, 2)-(20, 29)\n" +
        "      Assignment  (20, 3)-(20, 29)\n" +
        "    While  (21, 2)-(21, 34)\n" +
        "      Statement count-- (21, 24)-(21, 32)\n" +
        "    Return  (22, 2)-(22, 17)\n",
        Tree(file, ""));
      Method reset = (Method)file.Nodes[1];
      Assert.Equal("Counter", reset.NameQualifier.Name);
      Assert.Equal(2, reset.ParameterCount);
      Assert.Equal("Counter", ((Param)reset.Parameters[1]).MemberTypeReference.Name);
      Assert.Equal("int", reset.MemberTypeReference.Name);
    }
  }
}
