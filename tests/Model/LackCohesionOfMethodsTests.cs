using System.IO;
using DevExpress.SolriNex.StructuralParser;
using MivoVo.Metrics;
using RallaTo;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class LackCohesionOfMethodsTests
  {
    // Of three methods, two share the field a and the third reads b alone: two pairs share no field,
    // one pair does, so the lack of cohesion is 2 - 1.
    [Fact]
    public void CountsThePairsOfMethodsThatShareNoField()
    {
      string path = Path.Combine(Path.GetTempPath(), "LackCohesionOfMethodsTests.cs");
      File.WriteAllText(path, "class C\n{\n  int a;\n  int b;\n  int M1() { return a; }\n  int M2() { return a + 1; }\n  int M3() { return b; }\n}\n");
      ParserBase parser = new CSharp30Parser();
      SourceFile file = parser.GetSourceFile(path);
      parser.ParseFile(file);
      Assert.Equal(1, LackCohesionOfMethods.GetValue((Class)file.Nodes[0]));
    }
  }
}
