using System.IO;
using System.Linq;
using CR_CodeIssueUI;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using RallaTo;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.CodeIssues
{
  public class AbstractMemberSearcherTests
  {
    const string Source =
      "namespace Demo\n" +
      "{\n" +
      "  public class Shape\n" +
      "  {\n" +
      "    public abstract int Area();\n" +
      "    public int Sides() { return 0; }\n" +
      "  }\n" +
      "  public abstract class Figure\n" +
      "  {\n" +
      "    public abstract int Area();\n" +
      "  }\n" +
      "}\n";

    // The searcher walks the members of the parsed file it is given and reports the abstract
    // member of the class that is not abstract, as an error on the member's name.
    [Fact]
    public void ReportsTheAbstractMemberOfANonabstractClassAtItsName()
    {
      string path = Path.Combine(Path.GetTempPath(), "AbstractMemberSearcherTests.cs");
      System.IO.File.WriteAllText(path, Source);
      ParserBase parser = new CSharp30Parser();
      SourceFile file = parser.GetSourceFile(path);
      parser.ParseFile(file);

      CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(new ScopeResolveResult(file), file, file);
      new AbstractMemberCannotBeInNonabstractClassSearcher().CheckCodeIssues(ea);

      CodeIssue issue = ea.Issues.Single();
      Assert.Equal(CodeIssueType.Error, issue.Type);
      Assert.Equal("Abstract member cannot be declared in nonabstract class", issue.Message);
      Assert.Equal(new SourceRange(5, 25, 5, 29), issue.Range);
    }

    // In the attribute section checked, of an attribute written with empty parentheses and one written without any,
    // only the first is hinted at.
    [Fact]
    public void HintsRedundantParenthesesOnlyWhereTheyAreWritten()
    {
      string path = Path.Combine(Path.GetTempPath(), "RedundantAttributeParenthesesTests.cs");
      System.IO.File.WriteAllText(path, "[Serializable(), Obsolete]\nclass A { }\n");
      ParserBase parser = new CSharp30Parser();
      SourceFile file = parser.GetSourceFile(path);
      parser.ParseFile(file);

      IElement section = (IElement)((CodeElement)file.Nodes[0]).AttributeSections[0];
      CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(new ScopeResolveResult(file), file, section);
      new RedundantAttributeParenthesesSearcher().CheckCodeIssues(ea);

      Assert.Equal(new SourceRange(1, 2, 1, 14), ea.Issues.Single().Range);
    }
  }
}
