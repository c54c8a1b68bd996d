using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_IntroduceUsing;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class IntroduceUsingTests
	{
		// Introduce Using Statement disposes a local of a disposable type in a using statement around the
		// statements that follow it; Split Using Statement gives each variable of a using statement's
		// declaration a using statement of its own, nested in the order they were declared; Consolidate Using
		// Statements joins the nested and following using statements of one type back into one.
		[Fact]
		public void AUsingIsIntroducedSplitAndConsolidated()
		{
			HostSession.Run("SplitUsing.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tusing (System.IO.MemoryStream s = new System.IO.MemoryStream(), t = new System.IO.MemoryStream())\n\t\t\ts.Flush();\n\t\tSystem.IO.MemoryStream u = new System.IO.MemoryStream();\n\t\tu.Flush();\n\t}\n}\n", IntroduceAndSplit);
		}
		// A local of a type from a referenced assembly other than mscorlib (System.dll) is known as disposable too.
		[Fact]
		public void ALocalOfASystemTypeIsDisposed()
		{
			HostSession.Run("SystemUsing.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tSystem.Net.Sockets.TcpClient c = new System.Net.Sockets.TcpClient();\n\t\tc.Close();\n\t}\n}\n", IntroduceForSystemType);
		}
		// On a using nested in another, Consolidate Using Statements joins the two, not a using that a statement parts
		// from them.
		[Fact]
		public void AUsingPartedByAStatementStays()
		{
			HostSession.Run("ConsolidateUsing.cs", "class A\n{\n\tvoid X() { }\n\tvoid M()\n\t{\n\t\tusing (System.IO.MemoryStream s = new System.IO.MemoryStream())\n\t\t\ts.Flush();\n\t\tX();\n\t\tusing (System.IO.MemoryStream t = new System.IO.MemoryStream())\n\t\t{\n\t\t\tusing (System.IO.MemoryStream u = new System.IO.MemoryStream())\n\t\t\t\tu.Flush();\n\t\t}\n\t}\n}\n", ConsolidateNested);
		}
		static void ConsolidateNested()
		{
			using (ConsolidateUsingStatementsPlugIn consolidate = new ConsolidateUsingStatementsPlugIn())
			{
				consolidate.InitializePlugIn();
				Run("sing (System.IO.MemoryStream u", "Consolidate Using Statements", "s.Flush();X();using(System.IO.MemoryStreamt=newSystem.IO.MemoryStream(),u=newSystem.IO.MemoryStream()){u.Flush();}}");
				consolidate.FinalizePlugIn();
			}
		}
		static void IntroduceForSystemType()
		{
			using (IntroduceUsingPlugIn introduce = new IntroduceUsingPlugIn())
			{
				introduce.InitializePlugIn();
				Run("c = new", "Introduce Using Statement", "using(System.Net.Sockets.TcpClientc=newSystem.Net.Sockets.TcpClient()){c.Close();}");
				introduce.FinalizePlugIn();
			}
		}
		static void IntroduceAndSplit()
		{
			using (IntroduceUsingPlugIn introduce = new IntroduceUsingPlugIn())
			using (SplitUsingStatementPlugIn split = new SplitUsingStatementPlugIn())
			using (ConsolidateUsingStatementsPlugIn consolidate = new ConsolidateUsingStatementsPlugIn())
			{
				introduce.InitializePlugIn();
				split.InitializePlugIn();
				consolidate.InitializePlugIn();
				Run("u = new", "Introduce Using Statement", "s.Flush();using(System.IO.MemoryStreamu=newSystem.IO.MemoryStream()){u.Flush();}}");
				Run("sing (", "Split Using Statement", "voidM(){using(System.IO.MemoryStreams=newSystem.IO.MemoryStream()){using(System.IO.MemoryStreamt=newSystem.IO.MemoryStream()){s.Flush();}}using");
				Run("sing (", "Consolidate Using Statements", "voidM(){using(System.IO.MemoryStreams=newSystem.IO.MemoryStream(),t=newSystem.IO.MemoryStream(),u=newSystem.IO.MemoryStream()){s.Flush();u.Flush();}}}");
				consolidate.FinalizePlugIn();
				split.FinalizePlugIn();
				introduce.FinalizePlugIn();
			}
		}
		static void Run(string caretAt, string name, string expected)
		{
			HostSession.CaretAt(caretAt);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains(expected, Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
	}
}
