using DevExpress.SolriNex.StructuralParser;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class ElementModelTests
  {
    // A range holds the points from its start to its end, both included, by line and then column;
    // an element holds what its range holds.
    [Fact]
    public void RangesContainAndIntersectByLineAndColumn()
    {
      SourceRange range = new SourceRange(2, 5, 4, 10);
      Assert.True(range.Contains(new SourcePoint(3, 1)));
      Assert.True(range.Contains(new SourcePoint(4, 10)));
      Assert.False(range.Contains(new SourcePoint(2, 4)));
      Assert.False(range.Contains(new SourcePoint(4, 11)));
      Assert.True(range.Contains(new SourceRange(2, 5, 3, 7)));
      Assert.False(range.Contains(new SourceRange(3, 1, 5, 1)));
      Assert.True(range.Intersects(new SourceRange(4, 10, 6, 1)));
      Assert.False(range.Intersects(new SourceRange(4, 11, 6, 1)));

      ClassTypeParameterConstraint constraint = new ClassTypeParameterConstraint("class", range);
      Assert.True(constraint.Contains(new SourcePoint(2, 5)));
      Assert.False(constraint.Contains(new SourcePoint(1, 80)));
    }

    // A clone is a new element of the same type with the same name and range, and copies of the
    // detail nodes and (unless the options say no) the nodes, parented to the clone.
    [Fact]
    public void CloneCopiesWhatTheOptionsSay()
    {
      ClassTypeParameterConstraint original = new ClassTypeParameterConstraint("class", new SourceRange(1, 10, 1, 15));
      StructTypeParameterConstraint detail = new StructTypeParameterConstraint("struct", new SourceRange(1, 1, 1, 7));
      NewTypeParameterConstraint node = new NewTypeParameterConstraint("new()", new SourceRange(2, 1, 2, 6));
      original.AddDetailNode(detail);
      original.AddNode(node);

      ClassTypeParameterConstraint clone = (ClassTypeParameterConstraint)original.Clone();
      Assert.NotSame(original, clone);
      Assert.Equal("class", clone.Name);
      Assert.Equal(original.Range, clone.Range);
      Assert.Equal(1, clone.DetailNodeCount);
      Assert.Equal(1, clone.NodeCount);
      LanguageElement clonedDetail = (LanguageElement)clone.DetailNodes[0];
      Assert.IsType<StructTypeParameterConstraint>(clonedDetail);
      Assert.NotSame(detail, clonedDetail);
      Assert.Same(clone, clonedDetail.Parent);
      Assert.Same(original, detail.Parent);

      ElementCloneOptions options = new ElementCloneOptions();
      options.CloneNodes = false;
      LanguageElement shell = (LanguageElement)original.Clone(options);
      Assert.Equal(1, shell.DetailNodeCount);
      Assert.Equal(0, shell.NodeCount);
    }

    // Nodes and detail nodes know their parent, their siblings and their file; the deepest element
    // at a point is found from the file down, and a removed node leaves the tree.
    [Fact]
    public void ParentsAndChildrenNavigate()
    {
      SourceFile file = new SourceFile(@"C:\Project\Code.cs");
      ClassTypeParameterConstraint first = new ClassTypeParameterConstraint("class", new SourceRange(1, 1, 3, 1));
      StructTypeParameterConstraint second = new StructTypeParameterConstraint("struct", new SourceRange(4, 1, 4, 7));
      NewTypeParameterConstraint detail = new NewTypeParameterConstraint("new()", new SourceRange(2, 3, 2, 8));
      file.AddNode(first);
      file.AddNode(second);
      first.AddDetailNode(detail);

      Assert.Same(file, first.Parent);
      Assert.Same(second, first.NextSibling);
      Assert.Same(first, second.PreviousSibling);
      Assert.True(detail.IsDetailNode);
      Assert.False(first.IsDetailNode);
      Assert.True(first.HasInDetails(detail));
      Assert.True(detail.IsParentedBy(file));
      Assert.Same(file, detail.FileNode);
      Assert.Same(file, detail.GetParent(LanguageElementType.SourceFile));
      Assert.Equal(2, detail.LevelsDeep);
      Assert.Same(detail, file.GetNodeAt(new SourcePoint(2, 4)));
      Assert.Same(first, file.GetNodeAt(new SourcePoint(3, 1)));
      Assert.Same(detail, first.FindChildByName("new()"));

      file.RemoveNode(first);
      Assert.Null(first.Parent);
      Assert.Equal(0, second.Index);
      Assert.Same(second, file.FirstChild);
    }
  }
}
