using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class FilesTests
	{
		// In a file named otherwise than its one type, Rename Type to Match File names the type after the file.
		[Fact]
		public void TheTypeIsNamedAfterItsFile()
		{
			HostSession.Run("Shape.cs", "class A\n{\n}\n", Rename);
		}
		static void Rename()
		{
			HostSession.CaretAt("A\n");
			DevExpress.SolriNex.Core.RefactoringProviderBase provider = Nex.Refactoring.Get("Rename Type to Match File");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Equal("class Shape\n{\n}\n", HostSession.Document.Buffer.Text);
		}
	}
}
