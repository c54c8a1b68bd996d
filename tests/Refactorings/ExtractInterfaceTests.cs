using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using IdeStandIn;
using Refactor_ExtractInterface;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ExtractInterfaceTests
	{
		// Extract Interface (which the free edition restricts in C#) declares an interface of a Visual Basic class's
		// public members, which the class then implements; Add to Interface, in the C# file beside it, declares a
		// class's public method in the interface the class implements (without an access modifier) and leaves the
		// method as it was.
		[Fact]
		public void AClassesMembersGoIntoAnInterface()
		{
			HostSession.Run("ExtractInterface.vb", "Public Class C\r\n    Public Function Count() As Integer\r\n        Return 0\r\n    End Function\r\nEnd Class\r\n", Extract,
				"Shape.cs", "interface IShape\n{\n\tdouble Area();\n}\nclass Square : IShape\n{\n\tpublic double Area()\n\t{\n\t\treturn 1;\n\t}\n\tpublic double Perimeter()\n\t{\n\t\treturn 4;\n\t}\n}\n");
		}
		static void Extract()
		{
			HostSession.CaretAt("C\r\n");
			RefactoringProviderBase extract = Nex.Refactoring.Get("Extract Interface");
			Assert.Contains(extract, Nex.Refactoring.AvailableRefactorings);
			extract.Execute();
			Assert.Contains("PublicInterfaceICFunctionCount()AsIntegerEndInterfacePublicClassCImplementsICPublicFunctionCount()AsIntegerImplementsIC.CountReturn0EndFunctionEndClass", Code);
			HostSession.Document = (DocumentObject)HostSession.Document.DTE.Documents.Item("Shape.cs");
			HostSession.Document.Activate();
			CodeProviderJobs.With(() => CodeProviderJobs.Apply("Add to Interface", "Perimeter", 0, "interfaceIShape{doublePerimeter();doubleArea();}"), new AddToInterfacePlugIn());
			Assert.Contains("\t}\n\tpublic double Perimeter()\n\t{\n\t\treturn 4;\n\t}\n}", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
		}
		static string Code
		{
			get { return Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""); }
		}
	}
}
