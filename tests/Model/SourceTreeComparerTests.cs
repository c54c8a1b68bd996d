using System.IO;
using DevExpress.SolriNex.StructuralParser;
using RallaTo;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class SourceTreeComparerTests
  {
    static SourceFile Parse(string name, string source)
    {
      string path = Path.Combine(Path.GetTempPath(), name);
      File.WriteAllText(path, source);
      ParserBase parser = new CSharp30Parser();
      SourceFile file = parser.GetSourceFile(path);
      parser.ParseFile(file);
      return file;
    }

    // Two parses of a file compare into what the source tree monitor reports: a method whose body
    // changed (old and new method), a member removed and one added, under the names it reads.
    [Fact]
    public void ReportsAChangedBodyARemovedAndAnAddedMember()
    {
      SourceFile before = Parse("ComparerBefore.cs", "class C\n{\n  void M() { }\n  void Gone() { }\n}\n");
      SourceFile after = Parse("ComparerAfter.cs", "class C\n{\n  void M() { int x = 1; }\n  int added;\n}\n");

      CodeDifferenceCollection differences = new SourceTreeComparer().FindCodeDifferences(before, after);

      Assert.Equal(3, differences.Count);
      Assert.Equal(CodeDifferenceType.BodyChange, differences[0].Difference);
      Assert.Equal("M", differences[0].Element.Name);
      Assert.Equal(1, ((LanguageElement)differences[0].NewElement).NodeCount);
      Assert.Equal(CodeDifferenceType.Removal, differences[1].Difference);
      Assert.Equal("Gone", differences[1].Element.Name);
      Assert.Equal(CodeDifferenceType.Addition, differences[2].Difference);
      Assert.Equal("added", differences[2].Element.Name);
    }
  }
}
