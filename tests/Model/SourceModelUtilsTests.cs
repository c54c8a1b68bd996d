using DevExpress.SolriNex.StructuralParser;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class SourceModelUtilsTests
  {
    static Statement AddStatement(Method method, int line)
    {
      Statement statement = new Statement();
      statement.SetRange(new SourceRange(line, 5, line, 20));
      method.AddNode(statement);
      return statement;
    }

    // A selection holds the statements wholly inside it; its roots are those whose parent is not
    // inside it too, and their common parent is the method. Statements it only cuts are affected.
    [Fact]
    public void SelectionRootsAndAffectedNodesFollowTheRanges()
    {
      Method method = new Method("void", "Run");
      method.SetRange(new SourceRange(1, 1, 10, 2));
      Statement first = AddStatement(method, 2);
      Statement second = AddStatement(method, 3);
      Statement third = AddStatement(method, 4);

      SourceRange selection = new SourceRange(3, 1, 4, 25);
      LanguageElement[] roots = SourceModelUtils.GetRootNodesInsideRange(method, selection);
      Assert.Equal(new LanguageElement[] { second, third }, roots);
      Assert.Same(method, SourceModelUtils.GetCommonParent(SourceModelUtils.GetSelectedNodes(method, selection)));

      LanguageElement[] affected = SourceModelUtils.GetNodesAffectedByRange(method, new SourceRange(2, 10, 3, 6));
      Assert.Equal(new LanguageElement[] { first, second }, affected);
    }

    // A new name in a method scope steps past its parameters and locals: "count" is a parameter,
    // so it gives "count1"; "total" is a local, so "total1"; a free name stays.
    [Fact]
    public void UniqueNameInAMethodStepsPastParametersAndLocals()
    {
      Method method = new Method("int", "Sum");
      method.AddParameter(new Param("int", "count"));
      method.AddNode(new Variable("int", "total"));

      Assert.Equal("count1", NameCollision.GetUniqueNameInsideScope(method, "count"));
      Assert.Equal("total1", NameCollision.GetUniqueNameInsideScope(method, "total"));
      Assert.Equal("index", NameCollision.GetUniqueNameInsideScope(method, "index"));
    }

    // A type reference loses the namespace qualifier that the file imports, in its type
    // arguments too; a namespace the file does not import stays.
    [Fact]
    public void SimplifiedTypeReferenceDropsImportedNamespaces()
    {
      SourceFile file = new SourceFile("Sample.cs");
      file.AddNode(new NamespaceReference("System.Collections.Generic"));
      TypeReferenceExpression system = new TypeReferenceExpression("System");
      TypeReferenceExpression list = new TypeReferenceExpression("List", SourceRange.Empty,
        new TypeReferenceExpression("Generic", SourceRange.Empty, new TypeReferenceExpression("Collections", SourceRange.Empty, system)));
      list.AddTypeArgument(new TypeReferenceExpression("StringBuilder", SourceRange.Empty,
        new TypeReferenceExpression("Text", SourceRange.Empty, new TypeReferenceExpression("System"))));

      TypeReferenceExpression simple = SourceModelUtils.SimplifyTypeReference(file, list);

      Assert.Null(simple.BaseType);
      Assert.Equal("List", simple.Name);
      Assert.Equal("System.Text.StringBuilder", simple.TypeArguments[0].FullSignature);
      Assert.NotNull(list.BaseType);
    }
  }
}
