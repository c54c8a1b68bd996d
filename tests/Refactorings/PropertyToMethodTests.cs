using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class PropertyToMethodTests
	{
		// Property to Method(s) (loaded at the start) puts a setter and a getter method of the property's
		// visibility where the picker accepts, and the property goes; an assignment that reads it calls the setter
		// with the getter's value.
		[Fact]
		public void APropertyBecomesASetterAndAGetter()
		{
			HostSession.Run("PropertyToMethod.cs", "class A\n{\n\tint _x;\n\tpublic int X\n\t{\n\t\tget { return _x; }\n\t\tset { _x = value; }\n\t}\n\tvoid Grow()\n\t{\n\t\tX = X + 1;\n\t}\n}\n", Convert);
		}
		static void Convert()
		{
			HostSession.CaretAt("int X", 4);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Property to Method(s)");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.True(Nex.Refactoring.PickerIsActive);
			Nex.Actions.Get("Target Picker Accept").DoExecute();
			Assert.Contains("classA{int_x;publicvoidSetX(intvalue){_x=value;}publicintGetX(){return_x;}voidGrow(){SetX(GetX()+1);}}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
		// On the setter only the setter becomes a method: a compound assignment calls it with the property's value.
		[Fact]
		public void ASetterBecomesAMethod()
		{
			HostSession.Run("PropertyToMethod.cs", "class A\n{\n\tint _x;\n\tpublic int X\n\t{\n\t\tget { return _x; }\n\t\tset { _x = value; }\n\t}\n\tvoid Grow()\n\t{\n\t\tX += 2;\n\t}\n}\n", ConvertSetter);
		}
		static void ConvertSetter()
		{
			HostSession.CaretAt("set {", 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Property to Method(s)");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.True(Nex.Refactoring.PickerIsActive);
			Nex.Actions.Get("Target Picker Accept").DoExecute();
			Assert.Contains("voidGrow(){SetX(X+2);}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
	}
}
