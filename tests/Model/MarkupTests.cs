using DevExpress.SolriNex.StructuralParser;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class MarkupTests
  {
    // A content page as the ASP.NET refactorings build it: the page directive, then a server
    // control holding the extracted markup; a tag with no children and no close tag closes itself.
    [Fact]
    public void AspBuilderWritesDirectivesControlsAndSnippets()
    {
      AspElementBuilder builder = new AspElementBuilder();
      PageDirective page = new PageDirective();
      page.Name = "Page";
      page.AddAttribute("MasterPageFile", "~/Site.master");
      builder.AddNode(null, page);
      ServerControlElement content = new ServerControlElement();
      content.Name = "asp:Content";
      content.AddAttribute("runat", "server");
      builder.AddSnippetCodeElement(content, "<p>Hi</p>");
      builder.AddNode(null, content);
      builder.AddHtmlElement(content, "br", false, false);

      Assert.Equal("<%@ Page MasterPageFile=\"~/Site.master\" %>" + System.Environment.NewLine
        + "<asp:Content runat=\"server\"><p>Hi</p><br /></asp:Content>", builder.GenerateCode());
    }
  }
}
