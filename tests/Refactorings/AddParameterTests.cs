using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class AddParameterTests
	{
		// With the caret on a method's name, Add Parameter puts a parameter of the default type and name in the
		// method's parentheses as two text fields; once the user has accepted both, the call gets an argument too.
		[Fact]
		public void TheMethodGetsAParameterAndItsCallAnArgument()
		{
			HostSession.Run("AddParameter.cs", "class A\n{\n\tvoid M()\n\t{\n\t}\n\tvoid Call()\n\t{\n\t\tM();\n\t}\n}\n", AddParameter);
		}
		static void AddParameter()
		{
			HostSession.Document.View.SetCaretPos(2, 6);
			DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
			RefactoringProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Refactoring.Get("Add Parameter");
			Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Refactoring.AvailableRefactorings);
			provider.Execute();
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("FieldAccept");
			WaitForIdle();
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("FieldAccept");
			Assert.Equal("class A\n{\n\tvoid M(object name)\n\t{\n\t}\n\tvoid Call()\n\t{\n\t\tM(null);\n\t}\n}\n", HostSession.Document.Buffer.Text);
		}
		// In Visual Basic the parameter is declared ByVal, As its type, and the call passes Nothing.
		[Fact]
		public void AVisualBasicMethodGetsAParameterAndItsCallAnArgument()
		{
			HostSession.Run("AddParameter.vb", "Public Class A\r\n    Sub M()\r\n    End Sub\r\n    Sub Caller()\r\n        M()\r\n    End Sub\r\nEnd Class\r\n", AddVisualBasicParameter);
		}
		static void AddVisualBasicParameter()
		{
			HostSession.CaretAt("M()");
			RefactoringProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Refactoring.Get("Add Parameter");
			Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Refactoring.AvailableRefactorings);
			provider.Execute();
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("FieldAccept");
			WaitForIdle();
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("FieldAccept");
			Assert.Equal("Public Class A\r\n    Sub M(ByVal name As Object)\r\n    End Sub\r\n    Sub Caller()\r\n        M(Nothing)\r\n    End Sub\r\nEnd Class\r\n", HostSession.Document.Buffer.Text);
		}
		// The user's pause between two keys: the editor's idle time reports where the caret went.
		static void WaitForIdle()
		{
			for (int start = Environment.TickCount; Environment.TickCount - start < 400; )
				Application.DoEvents();
		}
	}
}
