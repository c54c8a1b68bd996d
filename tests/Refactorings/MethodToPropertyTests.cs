using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class MethodToPropertyTests
	{
		// Method to Property turns a method without parameters that returns a value into a read-only property
		// named without its Get, and its calls into reads of the property.
		[Fact]
		public void AGetterMethodBecomesAProperty()
		{
			HostSession.Run("MethodToProperty.cs", "class A\n{\n\tint GetX()\n\t{\n\t\treturn 1;\n\t}\n\tint Call()\n\t{\n\t\treturn GetX();\n\t}\n}\n", Convert);
		}
		static void Convert()
		{
			HostSession.CaretAt("GetX", 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Method to Property");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Equal("classA{privateintX{get{return1;}}intCall(){returnX;}}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
	}
}
