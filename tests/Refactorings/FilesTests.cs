using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class FilesTests
	{
		// Move Type to File moves the last type of a file to a file of its name; then, in a file named otherwise than
		// its one type, Rename Type to Match File names the type after the file.
		[Fact]
		public void TheTypeIsNamedAfterItsFile()
		{
			HostSession.Run("Shape.cs", "class A\n{\n}\nclass B\n{\n}\n", Rename);
		}
		static void Rename()
		{
			HostSession.CaretAt("B\n");
			DevExpress.SolriNex.Core.RefactoringProviderBase move = Nex.Refactoring.Get("Move Type to File");
			Assert.Contains(move, Nex.Refactoring.AvailableRefactorings);
			move.Execute();
			Assert.Contains("class B", System.IO.File.ReadAllText(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(HostSession.Document.FullName), "B.cs")));
			HostSession.Document.Activate();
			HostSession.CaretAt("A\n");
			DevExpress.SolriNex.Core.RefactoringProviderBase provider = Nex.Refactoring.Get("Rename Type to Match File");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Equal("class Shape\n{\n}", HostSession.Document.Buffer.Text);
		}
	}
}
