using System.Collections.Generic;
using System.IO;
using DevExpress.SolriNex.StructuralParser;
using RallaTo;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class SourceFileTests
  {
    // A project lists its types and namespaces through its files: each file gives those it
    // declares at any depth, the nested ones after the type that holds them.
    [Fact]
    public void ListsTheTypesAndNamespacesItDeclaresNestedOnesIncluded()
    {
      string path = Path.Combine(Path.GetTempPath(), "SourceFileTests.cs");
      File.WriteAllText(path,
        "namespace Outer\n{\n  namespace Inner\n  {\n    class A\n    {\n      class B { }\n    }\n  }\n  struct C { }\n}\n");
      ParserBase parser = new CSharp30Parser();
      SourceFile file = parser.GetSourceFile(path);
      parser.ParseFile(file);

      List<string> types = new List<string>();
      foreach (TypeDeclaration type in file.AllTypes)
        types.Add(type.Name);
      List<string> namespaces = new List<string>();
      foreach (Namespace ns in file.AllNamespaces)
        namespaces.Add(ns.Name);

      Assert.Equal(new[] { "A", "B", "C" }, types);
      Assert.Equal(new[] { "Outer", "Inner" }, namespaces);
    }
  }
}
