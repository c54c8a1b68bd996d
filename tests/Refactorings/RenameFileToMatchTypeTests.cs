using System.IO;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class RenameFileToMatchTypeTests
	{
		// With the caret on the only type of a file named otherwise, Rename File to Match Type renames the file on disk
		// and in the project after the type, and the open document follows it.
		[Fact]
		public void TheFileTakesTheTypesName()
		{
			HostSession.Run("Misnamed.cs", "class Customer\n{\n}\n", Rename);
		}
		static void Rename()
		{
			string oldPath = HostSession.Document.FullName;
			string newPath = Path.Combine(Path.GetDirectoryName(oldPath), "Customer.cs");
			File.Delete(newPath);
			HostSession.CaretAt("Customer", 2);
			RefactoringProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Refactoring.Get("Rename File to Match Type");
			Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.True(File.Exists(newPath) && !File.Exists(oldPath));
			Assert.Equal(newPath, HostSession.Document.FullName);
			Assert.Equal(newPath, DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument.FullName);
		}
	}
}
