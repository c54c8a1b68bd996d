using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using Refactor_Extractions;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class IntroduceLocalTests
	{
		// Introduce Local (replace all) finds what it replaces in the method: the selected
		// expression and its twins, each once, and no other sum.
		[Fact]
		public void ReplaceAllFindsTheExpressionsTwins()
		{
			HostSession.Run("IntroduceLocal.cs", "class A\n{\n\tint[] s;\n\tint M(int a, int b)\n\t{\n\t\ts[a + b] = a + a;\n\t\treturn (a + b) * s[a + b];\n\t}\n}\n", FindTwins);
		}
		static void FindTwins()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			Method method = (Method)((TypeDeclaration)document.FileNode.Nodes[0]).Nodes[1];
			Expression sum = SourceUtils.GetSelectedExpression(method, new SourceRange(7, 11, 7, 16));
			LanguageElementCollection twins = IntroduceLocal.GetExpressionsToReplace(method, sum, true);
			Assert.Equal(3, twins.Count);
			Assert.Equal(new SourceRange(6, 5, 6, 10), twins[0].Range);
			Assert.Equal(new SourceRange(7, 11, 7, 16), twins[1].Range);
			Assert.Equal(new SourceRange(7, 22, 7, 27), twins[2].Range);
		}

		// Introduce Local declares the local with the type of the expression it takes in: for a call,
		// the type that the called method gives.
		[Fact]
		public void DeclaresTheLocalWithTheTypeOfACall()
		{
			HostSession.Run("IntroduceLocalType.cs", "class B\n{\n}\nclass A\n{\n\tB N() { return null; }\n\tvoid M()\n\t{\n\t\tSystem.Console.WriteLine(N());\n\t}\n}\n", DeclareTypes);
		}
		static void DeclareTypes()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			Method method = (Method)((TypeDeclaration)document.FileNode.Nodes[1]).Nodes[1];
			Assert.StartsWith("B ", Declaration(document, SourceUtils.GetSelectedExpression(method, new SourceRange(9, 28, 9, 31))));
		}
		// A literal's type is the framework's, from mscorlib as the project references it: the local is an int.
		[Fact]
		public void DeclaresALiteralsBuiltInType()
		{
			HostSession.Run("IntroduceLocalLiteral.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tSystem.Console.WriteLine(5);\n\t}\n}\n", DeclareLiteral);
		}
		static void DeclareLiteral()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			Method method = (Method)((TypeDeclaration)document.FileNode.Nodes[0]).Nodes[0];
			Assert.StartsWith("int ", Declaration(document, SourceUtils.GetSelectedExpression(method, new SourceRange(5, 28, 5, 29))));
		}
		// At the top of the current block, an expression that reads a local is declared after that local, at the
		// statement that reads it, not above the method's first statement.
		[Fact]
		public void TopOfBlockKeepsTheLocalAfterTheLocalItReads()
		{
			HostSession.Run("IntroduceLocalTop.cs", "class A\n{\n\tint M(int p)\n\t{\n\t\tSystem.Console.WriteLine(p);\n\t\tint t = p + 1;\n\t\treturn t * 2;\n\t}\n}\n", DeclareAtTop);
		}
		static void DeclareAtTop()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			Method method = (Method)((TypeDeclaration)document.FileNode.Nodes[0]).Nodes[0];
			IntroduceLocalOptions options = IntroduceLocalOptions.Default;
			options.VariablePosition = VariablePosition.TopOfCurrentBlock;
			LanguageElement scope;
			LanguageElementCollection twins;
			CodeInsertionPoint point;
			string name, code;
			new IntroduceLocal(options).GetRefactoringInfo(SourceUtils.GetSelectedExpression(method, new SourceRange(7, 10, 7, 15)), document, false, out scope, out twins, out point, out name, out code);
			Assert.Equal(7, point.Point.Line);
		}
		static string Declaration(TextDocument document, Expression target)
		{
			LanguageElement scope;
			LanguageElementCollection twins;
			CodeInsertionPoint point;
			string name, code;
			new IntroduceLocal(IntroduceLocalOptions.Default).GetRefactoringInfo(target, document, false, out scope, out twins, out point, out name, out code);
			return code;
		}
	}
}
