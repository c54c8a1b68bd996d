using DevExpress.SolriNex.Core;
using Refactor_MakeIdUnique;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class MakeIdUniquePlugInTests
	{
		// Make ID Unique, on a tag whose ID another tag of the page has, gives it a new ID of its own.
		[Fact]
		public void TheTagGetsAnIdOfItsOwn()
		{
			HostSession.Run("Unique.aspx", "<html>\n<body>\n<div id=\"main\">A</div>\n<span id=\"main\">B</span>\n</body>\n</html>\n", MakeUnique);
		}
		static void MakeUnique()
		{
			CodeProviderJobs.With(() =>
			{
				HostSession.CaretAt("<span", 2);
				RefactoringProviderBase provider = Nex.Refactoring.Get("Make ID Unique");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Equal("<html>\n<body>\n<div id=\"main\">A</div>\n<span ID=\"span1\">B</span>\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
			}, new MakeIdUniquePlugIn());
		}
	}
}
