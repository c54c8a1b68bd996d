using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class RenamingTests
	{
		// Safe Rename keeps a public method for its callers, obsolete and hidden from the editor's lists, calling
		// the new method that takes its body; a private method is not offered.
		[Fact]
		public void SafeRenameKeepsTheOldMethodCallingTheNewOne()
		{
			HostSession.Run("SafeRename.cs", "class A\n{\n\tpublic void M()\n\t{\n\t}\n\tvoid Call()\n\t{\n\t\tM();\n\t}\n}\n", SafeRename);
		}
		static void SafeRename()
		{
			RefactoringProviderBase provider = Nex.Refactoring.Get("Safe Rename");
			HostSession.CaretAt("void Call", 5);
			Assert.DoesNotContain(provider, Nex.Refactoring.AvailableRefactorings);
			HostSession.CaretAt("void M", 5);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Equal("usingSystem.ComponentModel;classA{[System.Obsolete(\"UseNewMinstead.\")][EditorBrowsable(EditorBrowsableState.Never)]publicvoidM(){NewM();}publicvoidNewM(){}voidCall(){M();}}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
	}
}
