using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using Refactor_ReorderParams;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.PlugIns
{
	public class ReorderParamsTests
	{
		// Reorder Parameters: the parameter at the caret moves right, and the method's header is
		// written anew in the document in the new order.
		[Fact]
		public void TheActiveParameterMovesRight()
		{
			HostSession.Run("Reorder.cs", "class A\n{\n\tvoid M(int a, string b)\n\t{\n\t}\n}\n", MoveRight);
		}
		static void MoveRight()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			Method method = (Method)((TypeDeclaration)document.FileNode.Nodes[0]).Nodes[0];
			HostSession.Document.View.SetSelection(3, 13, 3, 13);
			ParamReorderRefactoring refactoring = ParamReorderRefactoring.FromMethod(method);
			refactoring.MoveActiveParameter(MoveDirection.Right);
			refactoring.ChangeActiveMethodCode();
			refactoring.ApplyChanges(true);
			Assert.Equal("class A\n{\n\tvoid M(string b, int a)\n\t{\n\t}\n}\n", HostSession.Document.Buffer.Text);
		}
		// Reorder Parameters, as the user runs it on a Visual Basic method (loaded at the start): the parameter at the
		// caret moves right with the picker, and its accept writes the declaration and the calls in the new order.
		[Fact]
		public void AVisualBasicMethodsParametersAreReordered()
		{
			HostSession.Run("Reorder.vb", "Class Shop\n\tSub Sell(item As String, count As Integer)\n\tEnd Sub\n\tSub Run()\n\t\tSell(\"a\", 2)\n\tEnd Sub\nEnd Class\n", Reorder);
		}
		static void Reorder()
		{
			HostSession.CaretAt("item As", 2);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Reorder Parameters");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Nex.Actions.Get("Target Picker Move Right").DoExecute();
			Nex.Actions.Get("Target Picker Accept").DoExecute();
			Assert.Contains("\tSub Sell(count As Integer, item As String)", HostSession.Document.Buffer.Text);
			Assert.Contains("\t\tSell(2, \"a\")\n", HostSession.Document.Buffer.Text);
		}
		// A Visual Basic function keeps its return slot last: while its parameters keep their order, the calls need
		// no change.
		[Fact]
		public void AVisualBasicFunctionInItsOwnOrderNeedsNoCallChanges()
		{
			HostSession.Run("Reorder.vb", "Class Shop\n\tFunction Sell(item As String, count As Integer) As Integer\n\t\tReturn count\n\tEnd Function\nEnd Class\n", OwnOrder);
		}
		static void OwnOrder()
		{
			HostSession.CaretAt("item As", 2);
			ParamReorderRefactoring refactoring = ParamReorderRefactoring.FromCaret();
			Assert.False(refactoring.NeedChangeMethodCalls);
		}
		// The return value of a function whose body brace follows its header with no space moves into the list as an
		// out parameter named after the variable the function returns.
		[Fact]
		public void TheReturnValueKeepsItsVariablesName()
		{
			HostSession.Run("Reorder.cs", "class A\n{\n\tint M(int a, int b){\n\t\tint r = a + b;\n\t\treturn r;\n\t}\n}\n", MoveReturn);
		}
		static void MoveReturn()
		{
			HostSession.CaretAt("int M", 1);
			ParamReorderRefactoring refactoring = ParamReorderRefactoring.FromCaret();
			refactoring.MoveActiveParameter(MoveDirection.Right);
			refactoring.ChangeActiveMethodCode();
			refactoring.ApplyChanges(true);
			Assert.Equal("class A\n{\n\tvoid M(out int r, int a, int b){\n\t\tr = a + b;\n\t\treturn;\n\t}\n}\n", HostSession.Document.Buffer.Text);
		}
	}
}
