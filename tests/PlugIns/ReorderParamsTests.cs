using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using Refactor_ReorderParams;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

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
	}
}
