using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class DecomposeInitializerTests
	{
		// On an object initializer, the plug-in loaded at the start makes a default construction followed by an
		// assignment for each member it initialized.
		[Fact]
		public void TheInitializerBecomesAssignments()
		{
			HostSession.Run("Initializer.cs", "class A\n{\n\tpublic int X;\n\tvoid M()\n\t{\n\t\tA a = new A { X = 1 };\n\t}\n}\n", Decompose);
		}
		static void Decompose()
		{
			HostSession.Document.View.SetCaretPos(5, 12);
			DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
			RefactoringProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Refactoring.Get("Decompose Initializer");
			Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("Aa=newA();a.X=1;}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
		// In Visual Basic the members it initialized are assigned in a With block on the new variable.
		[Fact]
		public void AVisualBasicInitializerBecomesAWithBlock()
		{
			HostSession.Run("Initializer.vb", "Class Pt\n\tPublic X As Integer\n\tPublic Y As Integer\nEnd Class\nClass C\n\tSub M()\n\t\tDim q As Pt = New Pt With {.X = 3, .Y = 4}\n\tEnd Sub\nEnd Class\n", DecomposeInBasic);
		}
		static void DecomposeInBasic()
		{
			HostSession.CaretAt("New Pt", 1);
			RefactoringProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Refactoring.Get("Decompose Initializer");
			Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("\t\tDim q As New Pt()\n\t\tWith q\n\t\t\t.X = 3\n\t\t\t.Y = 4\n\t\tEnd With\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
		}
	}
}
