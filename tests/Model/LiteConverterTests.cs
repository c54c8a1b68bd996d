using System.IO;
using DevExpress.SolriNex.StructuralParser;
using RallaTo;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class LiteConverterTests
  {
    const string Source =
      "namespace Demo\n" +
      "{\n" +
      "  public class Counter\n" +
      "  {\n" +
      "    int _count;\n" +
      "    public int Add(int value, ref string text)\n" +
      "    {\n" +
      "      return _count;\n" +
      "    }\n" +
      "  }\n" +
      "}\n";

    // A parsed file becomes the compact symbols a project keeps for it: the namespace, its
    // class, and the class's field and method, keyed by their signatures, at their places.
    [Fact]
    public void AParsedFileConvertsIntoItsNamespaceClassAndMembers()
    {
      string path = Path.Combine(Path.GetTempPath(), "LiteConverterTests.cs");
      File.WriteAllText(path, Source);
      ParserBase parser = new CSharp30Parser();
      SourceFile file = parser.GetSourceFile(path);
      parser.ParseFile(file);

      IElementCollection symbols = new LiteConverter().ConvertElementList(file.Nodes);

      INamespaceElement demo = Assert.IsAssignableFrom<INamespaceElement>(symbols[0]);
      Assert.Equal("Demo", demo.Name);
      ITypeElement counter = Assert.IsAssignableFrom<ITypeElement>(demo.Types[0]);
      Assert.Equal("Counter", counter.Name);
      IMemberElement count = counter.Members[0];
      Assert.True(((IBaseVariable)count).IsField);
      IMethodElement add = Assert.IsAssignableFrom<IMethodElement>(counter.Members[1]);
      Assert.Equal("Add(int, ref string)", add.Signature);
      Assert.Equal(new TextRange(6, 16, 6, 19), add.FirstNameRange);
    }

    // A query's in clause converts into a node of the in-expression kind, not the from-expression's.
    [Fact]
    public void AnInClauseConvertsIntoAnInExpression()
    {
      IElement lite = (IElement)new LiteConverter().Convert(new InExpression());
      Assert.Equal(LanguageElementType.InExpression, lite.ElementType);
    }

    // A template template parameter's own parameters (added on the lite element) are written to the
    // project cache and read back.
    [Fact]
    public void ANestedTemplateParameterKeepsItsParametersThroughTheCache()
    {
      LiteConverter converter = new LiteConverter();
      IElementCollection list = new IElementCollection();
      list.Add((IElement)converter.Convert(new NestedTemplateParameter("C", null, null)));
      list[0].GetType().GetMethod("AddParameter").Invoke(list[0], new object[] { converter.Convert(new ClassTemplateParameter("U", null)) });
      MemoryStream stream = new MemoryStream();
      ProjectSourceModelCache.Write(new BinaryWriter(stream), list);
      stream.Position = 0;
      INestedTemplateParameter read = (INestedTemplateParameter)ProjectSourceModelCache.Read(stream, null)[0];
      Assert.Equal("U", read.Parameters[0].Name);
    }

    // A Basic import of an XML namespace is written to the project cache and read back with its
    // prefix.
    [Fact]
    public void AnXmlNamespaceImportKeepsItsPrefixThroughTheCache()
    {
      IElementCollection list = new IElementCollection();
      list.Add((IElement)new LiteConverter().Convert(new XmlNamespaceReference("ns", "http://demo")));
      MemoryStream stream = new MemoryStream();
      ProjectSourceModelCache.Write(new BinaryWriter(stream), list);
      stream.Position = 0;
      IXmlNamespaceReference read = Assert.IsAssignableFrom<IXmlNamespaceReference>(Assert.Single(ProjectSourceModelCache.Read(stream, null)));
      Assert.Equal("ns", read.Name);
    }

    // A copied local declaration keeps its name and its flags.
    [Fact]
    public void AClonedLocalKeepsItsNameAndFlags()
    {
      Variable local = new Variable("int", "count");
      local.IsReturnedValue = true;
      IElement lite = (IElement)new LiteConverter().ConvertToStatement(local);
      IVariableDeclarationStatement copy = (IVariableDeclarationStatement)lite.Clone();
      Assert.Equal("count", copy.Name);
      Assert.True(copy.IsReturnedValue);
    }
  }
}
