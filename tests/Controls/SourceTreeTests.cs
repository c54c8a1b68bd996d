using BradaLor;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using Xunit;

namespace SolriNex.Tests.Controls
{
    public class SourceTreeTests
    {
        // The Expression Lab's tree: a node an element, a tag's attributes (its detail nodes) only while
        // ShowDetailNodes is set; reloading an element after a parse shows what it holds now.
        [Fact]
        public void SourceTreeShowsTheElementTree() {
            SourceFile file = (SourceFile)new HtmlParser().ParseString("<p class=\"a\"><b>x</b></p>");
            LanguageElement paragraph = (LanguageElement)file.Nodes[0];
            using(SourceTree tree = new SourceTree()) {
                tree.LoadElement(file, false);
                TreeListNode node = tree.Nodes[0].Nodes[0];
                Assert.Same(paragraph, tree.GetElement(node));
                Assert.Equal(2, node.Nodes.Count);
                tree.ShowDetailNodes = false;
                Assert.Equal(1, tree.Nodes[0].Nodes[0].Nodes.Count);
                paragraph.AddNode(new HtmlText());
                tree.ReloadElement(paragraph, false);
                Assert.Equal(2, tree.Nodes[0].Nodes[0].Nodes.Count);
            }
        }
    }
}
