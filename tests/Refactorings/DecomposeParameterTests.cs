using System.IO;
using DevExpress.SolriNex.Core;
using Refactor_DecomposeParameters;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class DecomposeParameterTests
	{
		// On a parameter whose fields alone the method reads, the parameter gives way to one parameter for each
		// field read, and the method reads those.
		[Fact]
		public void TheParameterGivesWayToTheFieldsTheMethodReads()
		{
			HostSession.Run("Decompose.cs", "class Q\n{\n}\nclass P\n{\n\tpublic Q X;\n\tpublic Q Y;\n}\nclass A\n{\n\tvoid Use(P p)\n\t{\n\t\tTake(p.X, p.Y);\n\t}\n\tvoid Take(Q a, Q b)\n\t{\n\t}\n}\n", Decompose);
		}
		static void Decompose()
		{
			using (Refactor_DecomposeParametersPlugIn plugIn = new Refactor_DecomposeParametersPlugIn())
			{
				plugIn.InitializePlugIn();
				// The plug-in prepares itself when a text document is activated: the document is left for another and
				// taken back.
				string other = Path.Combine(Path.GetDirectoryName(HostSession.Document.FullName), "Other.cs");
				File.WriteAllText(other, "class B\n{\n}\n");
				HostSession.Document.DTE.Documents.Open(other);
				HostSession.Document.Activate();
				HostSession.Document.View.SetCaretPos(10, 12);
				DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
				RefactoringProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Refactoring.Get("Decompose Parameter");
				Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Contains("\tvoid Use(Q x, Q y)\n\t{\n\t\tTake(x, y);\n\t}\n", HostSession.Document.Buffer.Text);
				plugIn.FinalizePlugIn();
			}
		}
	}
}
