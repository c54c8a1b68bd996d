using System.IO;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using RallaTo;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class SourceTreeResolverTests
  {
    const string Source =
      "namespace Demo\n" +
      "{\n" +
      "  public class Counter\n" +
      "  {\n" +
      "    int _count;\n" +
      "    public Counter Add(int value)\n" +
      "    {\n" +
      "      _count = value;\n" +
      "      return this;\n" +
      "    }\n" +
      "  }\n" +
      "}\n";

    // With the core's services up, a reference in a parsed file finds its declaration through the
    // resolver the core registers: a field's name its field, a type's name its class.
    [Fact]
    public void AReferenceFindsItsDeclaration()
    {
      DevExpress.SolriNex.Core.ServiceManager services = new DevExpress.SolriNex.Core.ServiceManager();
      DevExpress.SolriNex.Core.SolriNex.SetupServiceManager(services);
      services.InitializeAll(DevExpress.SolriNex.Core.InitializeCause.Startup);
      string path = Path.Combine(Path.GetTempPath(), "SourceTreeResolverTests.cs");
      File.WriteAllText(path, Source);
      ParserBase parser = new CSharp30Parser();
      SourceFile file = parser.GetSourceFile(path);
      parser.ParseFile(file);

      Class counter = (Class)((Namespace)file.Nodes[0]).Nodes[0];
      Variable field = (Variable)counter.Nodes[0];
      Method add = (Method)counter.Nodes[1];
      ElementReferenceExpression reference = (ElementReferenceExpression)((Assignment)add.Nodes[0]).LeftSide;
      Assert.Same(field, reference.GetDeclaration());
      Assert.Same(counter, new SourceTreeResolver().ResolveType(add.MemberTypeReference));
    }

    // Two types that convert into each other: a type converts implicitly through the other's
    // operator, and one with no operator to either does not (and the check ends).
    [Fact]
    public void ImplicitOperatorsThatConvertBothWaysEndTheConversionCheck()
    {
      DevExpress.SolriNex.Core.ServiceManager services = new DevExpress.SolriNex.Core.ServiceManager();
      DevExpress.SolriNex.Core.SolriNex.SetupServiceManager(services);
      services.InitializeAll(DevExpress.SolriNex.Core.InitializeCause.Startup);
      string path = Path.Combine(Path.GetTempPath(), "SourceTreeResolverTests.Operators.cs");
      File.WriteAllText(path,
        "struct Celsius { public static implicit operator Celsius(Fahrenheit f) { return new Celsius(); } }\n" +
        "struct Fahrenheit { public static implicit operator Fahrenheit(Celsius c) { return new Fahrenheit(); } }\n" +
        "class Reading { }\n");
      ParserBase parser = new CSharp30Parser();
      SourceFile file = parser.GetSourceFile(path);
      parser.ParseFile(file);

      SourceTreeResolver resolver = new SourceTreeResolver();
      Assert.True(TypeComparer.HasImplicitConversion(resolver, (IElement)file.Nodes[1], (IElement)file.Nodes[0]));
      Assert.False(TypeComparer.HasImplicitConversion(resolver, (IElement)file.Nodes[2], (IElement)file.Nodes[0]));
    }
  }
}
