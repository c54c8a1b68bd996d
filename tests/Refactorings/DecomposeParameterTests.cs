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
		// field read, and the method reads those; a call passes those fields of its argument. The plug-in prepares
		// itself when its text document is activated: the editor takes the focus as the user clicks into it, after
		// the plug-in is created.
		[Fact]
		public void TheParameterGivesWayToTheFieldsTheMethodReads()
		{
			HostSession.Run("Decompose.cs", "class Box\n{\n\tpublic int W;\n\tpublic int H;\n}\nclass Shapes\n{\n\tint Area(Box box)\n\t{\n\t\treturn box.W * box.H;\n\t}\n\tint Use(Box b)\n\t{\n\t\treturn Area(b);\n\t}\n}\n", Decompose);
		}
		static void Decompose()
		{
			using (Refactor_DecomposeParametersPlugIn plugIn = new Refactor_DecomposeParametersPlugIn())
			{
				HostSession.CaretAt("Box box", 5);
				RefactoringProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Refactoring.Get("Decompose Parameter");
				Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Contains("\tint Area(int w, int h)\n\t{\n\t\treturn w * h;\n\t}\n", HostSession.Document.Buffer.Text);
				Assert.Contains("return Area(b.W, b.H);", HostSession.Document.Buffer.Text);
				plugIn.FinalizePlugIn();
			}
		}
	}
}
