using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class RemoveParameterTests
	{
		// With the caret on a Visual Basic method's unused parameter, Remove Parameter drops it from the
		// declaration and its argument from the call.
		[Fact]
		public void AnUnusedVisualBasicParameterGoesWithItsArgument()
		{
			HostSession.Run("RemoveParameter.vb", "Public Class A\r\n    Sub M(ByVal unused As Integer)\r\n    End Sub\r\n    Sub Caller()\r\n        M(1)\r\n    End Sub\r\nEnd Class\r\n", Remove);
		}
		static void Remove()
		{
			HostSession.CaretAt("unused", 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Remove Parameter");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Equal("Public Class A\r\n    Sub M()\r\n    End Sub\r\n    Sub Caller()\r\n        M()\r\n    End Sub\r\nEnd Class\r\n", HostSession.Document.Buffer.Text);
		}
	}
}
