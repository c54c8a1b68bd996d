using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class InitializersTests
	{
		// Convert to Initializer (loaded at the start) folds the assignments that follow a default construction
		// into the construction's object initializer.
		[Fact]
		public void TheFollowingAssignmentsBecomeAnInitializer()
		{
			HostSession.Run("ToInitializer.cs", "class A\n{\n\tpublic int X;\n\tpublic int Y;\n\tvoid M()\n\t{\n\t\tA a = new A();\n\t\ta.X = 1;\n\t\ta.Y = 2;\n\t}\n}\n", Convert);
		}
		static void Convert()
		{
			HostSession.CaretAt("a = new");
			RefactoringProviderBase provider = Nex.Refactoring.Get("Convert to Initializer");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("{Aa=newA(){X=1,Y=2};}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
	}
}
