using System.IO;
using DevExpress.SolriNex.StructuralParser;
using RallaTo;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class FullBlockRangeTests
  {
    const string Source =
      "namespace Demo\n" +
      "{\n" +
      "  #region Types\n" +
      "  /// <summary>Counts.</summary>\n" +
      "  [Serializable]\n" +
      "  public class Counter\n" +
      "  {\n" +
      "    #region Add\n" +
      "    public int Add() { return 1; }\n" +
      "    #endregion\n" +
      "    public int Sub() { return 0; }\n" +
      "  }\n" +
      "  #endregion\n" +
      "}\n";

    // A target picker moves over whole blocks: a member's doc comment and attributes go with it,
    // and so does a region that holds it alone, but not one it shares with a sibling.
    [Fact]
    public void TheFullBlockTakesInDocCommentAttributesAndTheRegionsHoldingTheElementAlone()
    {
      string path = Path.Combine(Path.GetTempPath(), "FullBlockRangeTests.cs");
      File.WriteAllText(path, Source);
      ParserBase parser = new CSharp30Parser();
      SourceFile file = parser.GetSourceFile(path);
      parser.ParseFile(file);
      Class counter = (Class)((Namespace)file.Nodes[0]).Nodes[0];
      Method add = (Method)counter.Nodes[0];

      Assert.Equal(counter.Range, counter.GetFullBlockRange(BlockElements.None));
      Assert.Equal(4, counter.GetFullBlockRange(BlockElements.IncludeDocComment | BlockElements.IncludeAttributes).Start.Line);
      Assert.Equal(new SourceRange(3, 3, 13, 13), counter.GetFullBlockRange(BlockElements.All));
      Assert.Equal(8, add.GetFullBlockRange(BlockElements.All).Start.Line);
      Assert.Equal(10, add.GetFullBlockRange(BlockElements.All).End.Line);
      Assert.Equal(11, ((Method)counter.Nodes[1]).GetFullBlockRange(BlockElements.All).Start.Line);
    }
  }
}
