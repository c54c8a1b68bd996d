using System.IO;
using System.Text;
using DevExpress.SolriNex.StructuralParser;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class RangedFileReaderTests
  {
    // The range counts characters, as the parser's positions do, so a file with a byte order
    // mark and characters of more than one byte still gives the text at those positions.
    [Fact]
    public void ReadsTheRangeByCharacterPositions()
    {
      string path = Path.Combine(Path.GetTempPath(), "RangedFileReaderTests.cs");
      string text = "// café über\nclass Ü { }\n";
      File.WriteAllText(path, text, Encoding.UTF8);
      using (RangedFileReader reader = new RangedFileReader(path, text.IndexOf("class"), 7))
        Assert.Equal("class Ü", reader.ReadToEnd());
    }
  }
}
