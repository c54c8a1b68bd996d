using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class PromoteToParameterTests
	{
		// With the caret on a Visual Basic local, Promote to Parameter makes it the method's parameter and
		// passes its initial value from the call.
		[Fact]
		public void AVisualBasicLocalBecomesAParameter()
		{
			HostSession.Run("PromoteToParameter.vb", "Public Class A\r\n    Function M() As Integer\r\n        Dim count As Integer = 5\r\n        Return count\r\n    End Function\r\n    Sub Caller()\r\n        Dim r As Integer = M()\r\n    End Sub\r\nEnd Class\r\n", Promote);
		}
		static void Promote()
		{
			HostSession.CaretAt("count", 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Promote to Parameter");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("FunctionM(ByValcountAsInteger)AsIntegerReturncountEndFunctionSubCaller()DimrAsInteger=M(5)EndSub", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}
	}
}
