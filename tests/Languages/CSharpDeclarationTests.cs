using DevExpress.SolriNex.StructuralParser;
using RallaTo;
using Xunit;

namespace SolriNex.Tests.Languages
{
  public class CSharpDeclarationTests
  {
    static ParseData DataFor(string text)
    {
      TokenQueueBase queue = new TokenQueueBase();
      CSharpTokenReader reader = new CSharpTokenReader(text, 1, 1);
      for (; !reader.Eof; reader.MoveForward())
        queue.Enqueue(reader.CurrentToken);
      return new ParseData(new CSharp30Parser(), queue, reader);
    }

    // A C# parameter element reads itself from its tokens: its attribute section, its ref
    // modifier, its type and its name with the name's range, and eats the comma after it.
    [Fact]
    public void ParamReadsAttributesModifierTypeAndName()
    {
      ParseData data = DataFor("[In] ref System.Int32[] count, int next");
      RallaTo.CSharp.Param param = new RallaTo.CSharp.Param();
      param.Parse(data);

      Assert.Equal(1, param.AttributeSectionsCount);
      Assert.Equal(ArgumentDirection.InOut, param.Direction);
      Assert.Equal("System.Int32[]", param.ParamType);
      Assert.Equal("count", param.Name);
      Assert.Equal(new SourceRange(1, 25, 1, 30), param.NameRange);
      Assert.Equal("int", data.CurrentToken.Value);
    }

    // A C# class reads its head from its tokens through the C# element parser: modifiers, type
    // parameters, and the first listed type as its ancestor, the rest as interfaces.
    [Fact]
    public void ClassReadsModifiersTypeParametersAndAncestors()
    {
      ParseData data = DataFor("public abstract class Store<T> : Base, IList<T> {");
      RallaTo.CSharp.Class type = new RallaTo.CSharp.Class();
      type.Parse(data);

      Assert.Equal(MemberVisibility.Public, type.Visibility);
      Assert.True(type.IsAbstract);
      Assert.Equal("Store", type.Name);
      Assert.Equal("T", type.GenericModifier.TypeParameters[0].Name);
      Assert.Equal("Base", type.AncestorName);
      Assert.Equal("IList<T>", type.Implements[0]);
      Assert.Equal(new SourceRange(1, 49, 1, 50), type.BlockStart);
    }
  }
}
