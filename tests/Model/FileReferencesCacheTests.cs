using System.IO;
using DevExpress.SolriNex.StructuralParser;
using RallaTo;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class FileReferencesCacheTests
  {
    const string Source =
      "using System;\n" +
      "namespace Demo\n" +
      "{\n" +
      "  public class Counter\n" +
      "  {\n" +
      "    int _count;\n" +
      "    public int Add(int value)\n" +
      "    {\n" +
      "      _count += value;\n" +
      "      return Math.Max(_count, 0);\n" +
      "    }\n" +
      "  }\n" +
      "}\n";

    // The project keeps, for each file, the names the file references or declares with their lines,
    // so a search for a name opens only the files that use it, at those lines.
    [Fact]
    public void AFileTableListsTheNamesTheFileReferencesAndDeclaresWithTheirLines()
    {
      string path = Path.Combine(Path.GetTempPath(), "FileReferencesCacheTests.cs");
      File.WriteAllText(path, Source);
      ParserBase parser = new CSharp30Parser();
      SourceFile file = parser.GetSourceFile(path);
      parser.ParseFile(file);

      FileReferencesCache table = new FileReferencesCache(null, FileReferencesCache.CollectReferences(file), true);

      Assert.Equal(new[] { 6, 9, 10 }, table.GetLines("_count"));
      Assert.Equal(new[] { 10 }, table.GetLines("Math"));
      Assert.True(table.Contains("value"));
      Assert.Equal(new[] { 7 }, table.GetLines("Add"));
      Assert.Empty(table.GetLines("Missing"));
    }
  }
}
