using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_MakeExtensionMethod;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class MakeExtensionMethodTests
	{
		// Make Extension moves a static method into a static class of extensions, where the picker accepts,
		// its first parameter marked this; a call qualified by the class calls it on its first argument.
		[Fact]
		public void AStaticMethodBecomesAnExtensionMethod()
		{
			HostSession.Run("MakeExtension.cs", "static class U\n{\n\tpublic static int Twice(int x)\n\t{\n\t\treturn 2 * x;\n\t}\n}\nclass C\n{\n\tint M()\n\t{\n\t\treturn U.Twice(3);\n\t}\n}\n", MakeExtension);
		}
		static void MakeExtension()
		{
			using (MakeExtensionMethodPlugIn plugIn = new MakeExtensionMethodPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.CaretAt("Twice", 1);
				RefactoringProviderBase provider = Nex.Refactoring.Get("Make Extension");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.True(Nex.Refactoring.PickerIsActive);
				Nex.Actions.Get("Target Picker Accept").DoExecute();
				Assert.Contains("publicstaticclassExtensions{publicstaticintTwice(thisintx){return2*x;}}staticclassU{}classC{intM(){return3.Twice();}}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
				plugIn.FinalizePlugIn();
			}
		}
	}
}
