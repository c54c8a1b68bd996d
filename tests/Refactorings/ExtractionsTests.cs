using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ExtractionsTests
	{
		// Extract Method (which the free edition restricts in C#) puts the selected Visual Basic statements into a
		// method where the target picker accepts, and calls it with the parameter and local they read.
		[Fact]
		public void StatementsBecomeAMethod()
		{
			HostSession.Run("ExtractMethod.vb", "Public Class A\r\n    Public N As Integer\r\n    Sub M(ByVal a As Integer)\r\n        Dim b As Integer = 2\r\n        N = a\r\n        N += b\r\n    End Sub\r\nEnd Class\r\n", ExtractMethod);
		}
		static void ExtractMethod()
		{
			Run("Extract Method", "N = a\r\n        N += b");
			Nex.Actions.Get("Target Picker Accept").DoExecute();
			Assert.Contains("PublicNAsIntegerPrivateSubSetN(ByValaAsInteger,ByValbAsInteger)N=aN+=bEndSubSubM(ByValaAsInteger)DimbAsInteger=2SetN(a,b)EndSubEndClass", Code);
		}

		// Extract Property declares a read-only property, where the target picker accepts, that gives the selected
		// expression (its type the expression's type's full name), and reads it in the expression's place.
		[Fact]
		public void AnExpressionBecomesAProperty()
		{
			HostSession.Run("ExtractExpression.cs", "class A\n{\n\tint n;\n\tint M()\n\t{\n\t\treturn n * 2 + n * 3;\n\t}\n}\n", ExtractProperty);
		}
		static void ExtractProperty()
		{
			Run("Extract Property", "n * 2");
			Nex.Actions.Get("Target Picker Accept").DoExecute();
			Assert.Contains("intn;privateSystem.Int32MyProperty{get{returnn*2;}}intM(){returnMyProperty+n*3;}", Code);
		}

		// Introduce Local declares a local of the selected expression before its statement and reads it there;
		// Introduce Local (replace all) reads the local for each twin of the expression too.
		[Fact]
		public void AnExpressionBecomesALocal()
		{
			HostSession.Run("IntroduceLocalJob.cs", "class A\n{\n\tint n;\n\tint M()\n\t{\n\t\treturn n * 3;\n\t}\n\tint P()\n\t{\n\t\treturn n + 1 - (n + 1);\n\t}\n}\n", IntroduceLocals);
		}
		static void IntroduceLocals()
		{
			Run("Introduce Local", "n * 3");
			Assert.Contains("intM(){intnewVariable=n*3;returnnewVariable;}", Code);
			Run("Introduce Local (replace all)", "n + 1");
			Assert.Contains("intP(){intnewVariable=n+1;returnnewVariable-newVariable;}", Code);
		}

		// Extract Method to Type puts statements that work on a parameter into a method of the parameter's type,
		// where the target picker accepts, and calls it on the parameter.
		[Fact]
		public void StatementsMoveToTheirObjectsType()
		{
			HostSession.Run("ExtractMethodToType.cs", "class B\n{\n\tpublic int X;\n}\nclass A\n{\n\tvoid M(B b)\n\t{\n\t\tb.X = 1;\n\t\tb.X++;\n\t}\n}\n", ExtractToType);
		}
		static void ExtractToType()
		{
			Run("Extract Method to Type", "b.X = 1;\n\t\tb.X++;");
			Nex.Actions.Get("Target Picker Accept").DoExecute();
			Assert.Contains("classB{publicvoidMExtracted(){X=1;X++;}publicintX;}classA{voidM(Bb){b.MExtracted();}}", Code);
		}
		static void Run(string name, string selection)
		{
			HostSession.SelectAt(selection);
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
