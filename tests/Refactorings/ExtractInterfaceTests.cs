using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ExtractInterfaceTests
	{
		// Extract Interface (which the free edition restricts in C#) declares an interface of a Visual Basic class's
		// public members, which the class then implements.
		[Fact]
		public void AClassesMembersGoIntoAnInterface()
		{
			HostSession.Run("ExtractInterface.vb", "Public Class C\r\n    Public Function Count() As Integer\r\n        Return 0\r\n    End Function\r\nEnd Class\r\n", Extract);
		}
		static void Extract()
		{
			HostSession.CaretAt("C\r\n");
			RefactoringProviderBase extract = Nex.Refactoring.Get("Extract Interface");
			Assert.Contains(extract, Nex.Refactoring.AvailableRefactorings);
			extract.Execute();
			Assert.Contains("PublicInterfaceICFunctionCount()AsIntegerEndInterfacePublicClassCImplementsICPublicFunctionCount()AsIntegerImplementsIC.CountReturn0EndFunctionEndClass", Code);
		}
		static string Code
		{
			get { return Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""); }
		}
	}
}
