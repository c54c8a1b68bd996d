using DevExpress.SolriNex.StructuralParser;
using RalsaBex;
using RalsaBex.VB90;
using Xunit;

namespace SolriNex.Tests.Languages
{
  public class VBLanguageTests
  {
    // A member's clause names the interface with its own type parameters, then the member; the
    // type's clause stands on a line of its own.
    [Fact]
    public void WritesImplementsClausesInVisualBasic()
    {
      SourceFile file = (SourceFile)new VB90Parser().ParseString(
        "Public Interface IShape(Of T)\r\n" +
        "    Sub Draw()\r\n" +
        "End Interface\r\n");
      Interface shape = (Interface)file.Nodes[0];
      Member draw = (Member)shape.Nodes[0];
      VB90LanguageExtension language = new VB90LanguageExtension();
      Assert.Equal(" Implements IShape(Of T).Draw", language.GenerateImplementsCode(shape, draw, true));
      Assert.Equal("\r\nImplements IShape(Of T)", language.GenerateImplementsCode(shape, null, true));
    }

    // Each version reserves its own words: "Using" is a name in Visual Basic 7.1; type keywords
    // are standard types, not keywords; 7.1 has no keyword for System.UInt32.
    [Fact]
    public void AnswersForTheVersionOfVisualBasic()
    {
      VB71LanguageExtension vb71 = new VB71LanguageExtension();
      VB80LanguageExtension vb80 = new VB80LanguageExtension();
      Assert.False(vb71.CheckKeyword("Using"));
      Assert.True(vb80.CheckKeyword("using"));
      Assert.False(vb80.CheckKeyword("Integer"));
      Assert.True(vb80.IsStandardType("Integer"));
      Assert.True(vb80.CheckNumber("12"));
      Assert.False(vb80.CheckNumber("x12"));
      Assert.Equal("UInteger", vb80.GetSimpleTypeName("System.UInt32"));
      Assert.Equal("System.UInt32", vb71.GetSimpleTypeName("System.UInt32"));
      Assert.Equal("Keyword", vb71.GetTokenCategory(vb71.GetTokenCollection("Dim")[0]));
    }
  }
}
