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
	}
}
