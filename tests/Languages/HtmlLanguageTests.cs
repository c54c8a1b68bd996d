using BradaLor;
using DevExpress.SolriNex.StructuralParser;
using DX_CssLanguage;
using Xunit;

namespace SolriNex.Tests.Languages
{
  public class HtmlLanguageTests
  {
    // A page: the Page directive sets the file's language, a void tag holds nothing, a tag
    // closes with its close tag, a server control ends in "/>", a style attribute holds its CSS.
    [Fact]
    public void ParsesAPageIntoItsTagsAndWritesThemBack()
    {
      HtmlLanguageExtension html = new HtmlLanguageExtension();
      SourceFile file = (SourceFile)html.Parser.ParseString(
        "<%@ Page Language=\"C#\" %>\r\n" +
        "<html><body style=\"color: red\">\r\n" +
        "<p>Hi<br></p><asp:Button runat=\"server\" OnClick=\"Go\" /></body></html>");
      Assert.Equal(DotNetLanguageType.CSharp, file.AspPageLanguage);
      Assert.IsType<PageDirective>(file.Nodes[0]);
      HtmlElement body = (HtmlElement)((HtmlElement)file.Nodes[1]).Nodes[0];
      Assert.Equal("red", ((CssPropertyDeclaration)body.GetAttribute("style").Nodes[0]).Values[0].Name);
      HtmlElement paragraph = (HtmlElement)body.Nodes[0];
      Assert.Equal(2, paragraph.NodeCount);
      ServerControlElement button = (ServerControlElement)body.Nodes[1];
      Assert.True(button.IsEmptyTag);
      Assert.Equal("Button", button.TagName);
      Assert.Equal(DotNetLanguageType.None, button.GetAttribute("OnClick").ScriptLanguage);
      Assert.Equal("<p>Hi<br></p>", html.GetCodeGenerator().GenerateCode(paragraph));
      Assert.Equal("HtmlAttributeName", html.GetTokenCategory(html.GetTokenCollection("<p class=\"a\">")[2]));
    }

    // A style sheet: "div .note" is .note descending from div, "a.x" one compound selector.
    [Fact]
    public void ParsesAStyleSheetAndWritesItBack()
    {
      SourceFile file = (SourceFile)new CssParser().ParseString("div .note, a.x:hover { margin: 0 auto; color: rgb(1, 2, 3) }");
      CssStyleRule rule = (CssStyleRule)((CssStyleSheet)file.Nodes[0]).Nodes[0];
      Assert.Equal("div", rule.Selectors[0].Ancestor.Name);
      Assert.Equal("x:hover", rule.Selectors[1].ChildSelector.Name);
      Assert.Equal("div .note, a.x:hover {\r\n\tmargin: 0 auto;\r\n\tcolor: rgb(1, 2, 3);\r\n}\r\n",
        new HtmlLanguageExtension().GetCodeGenerator().GenerateCode(rule));
    }
  }
}
