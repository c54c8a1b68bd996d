using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class DelegatesTests
	{
		// Compress to Lambda Expression makes an anonymous method a lambda (a lone return its body); Expand Lambda
		// Expression makes the lambda an anonymous method again, its parameter typed from the delegate.
		[Fact]
		public void AnAnonymousMethodBecomesALambdaAndBack()
		{
			HostSession.Run("Delegates.cs", "using System;\nclass A\n{\n\tvoid M()\n\t{\n\t\tFunc<int, int> f = delegate(int x) { return x + 1; };\n\t}\n}\n", Convert);
		}
		static void Convert()
		{
			Run("Compress to Lambda Expression", "delegate(", 2);
			Assert.Contains("Func<int,int>f=(x)=>x+1;", Code);
			Run("Expand Lambda Expression", "=>", 0);
			Assert.Contains("Func<int,int>f=delegate(intx){returnx+1;};", Code);
		}
		// A lambda passed as an expression tree is not expanded, whatever the type of the local that takes the call's result.
		[Fact]
		public void AnExpressionTreeArgumentIsNotExpanded()
		{
			HostSession.Run("DelegatesTree.cs", "using System;\nusing System.Linq.Expressions;\nclass A\n{\n\tstatic int Take(Expression<Func<int>> e) { return 0; }\n\tvoid M()\n\t{\n\t\tint n = Take(() => 2);\n\t}\n}\n", () =>
			{
				HostSession.CaretAt("() => 2");
				Assert.DoesNotContain(Nex.Refactoring.Get("Expand Lambda Expression"), Nex.Refactoring.AvailableRefactorings);
			});
		}
		static void Run(string name, string at, int offset)
		{
			HostSession.CaretAt(at, offset);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
		static string Code
		{
			get { return Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""); }
		}
	}
}
