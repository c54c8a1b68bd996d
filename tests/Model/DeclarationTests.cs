using DevExpress.SolriNex.StructuralParser;
using Xunit;

namespace SolriNex.Tests.Model
{
  public class DeclarationTests
  {
    // A method's signature is its name with the types of its parameters, ref and out and params
    // written before the type; the type's member is found by name.
    [Fact]
    public void MethodSignatureListsTheParameterTypes()
    {
      Class type = new Class("Parser");
      Method method = new Method("bool", "TryParse");
      method.AddParameter(new Param("string", "text"));
      Param result = new Param("int", "result");
      result.Direction = ArgumentDirection.Out;
      method.AddParameter(result);
      Param rest = new Param("object[]", "rest");
      rest.Direction = ArgumentDirection.ParamArray;
      method.AddParameter(rest);
      type.AddNode(method);

      Assert.Equal("TryParse(string, out int, params object[])", method.Signature);
      Assert.Equal(MethodTypeEnum.Function, method.MethodType);
      Assert.Same(method, type.FindMember("TryParse"));
      Assert.Same(type, method.GetParentClass());
    }

    // A declaration allows the visibilities of its place: a member of an interface is public only,
    // so its visibility is fixed; a member of a struct can't be protected; a type in a namespace
    // is public or internal. A written visibility is no longer the default one.
    [Fact]
    public void ValidVisibilitiesFollowThePlaceOfTheDeclaration()
    {
      Namespace space = new Namespace("Shapes");
      Interface shape = new Interface("IShape");
      Struct point = new Struct("Point");
      space.AddNode(shape);
      space.AddNode(point);
      Method area = new Method("double", "Area");
      shape.AddNode(area);
      Variable x = new Variable("int", "X");
      point.AddNode(x);

      Assert.True(area.VisibilityIsFixed);
      Assert.False(x.SupportsVisibility(MemberVisibility.Protected));
      Assert.True(x.SupportsVisibility(MemberVisibility.Internal));
      Assert.False(point.SupportsVisibility(MemberVisibility.Private));
      Assert.True(x.IsField);
      Assert.Equal("Shapes.Point", point.FullName);

      Assert.True(x.IsDefaultVisibility);
      x.SetVisibility(MemberVisibility.Public, new SourceRange(3, 5, 3, 11));
      Assert.False(x.IsDefaultVisibility);
      Assert.Equal(new SourceRange(3, 5, 3, 11), x.VisibilityRange);
    }
  }
}
