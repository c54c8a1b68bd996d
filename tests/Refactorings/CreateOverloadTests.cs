using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using Refactor_CreateOverload;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class CreateOverloadTests
	{
		// With the method's one parameter dropped, as the plug-in does for a method of one parameter, the overload
		// written after the method declares a local of the parameter's default value and calls the method with it.
		[Fact]
		public void TheOverloadPassesTheDroppedParametersDefault()
		{
			HostSession.Run("Overload.cs", "class Q\n{\n}\nclass A\n{\n\tvoid M(Q q)\n\t{\n\t}\n}\n", CreateOverload);
		}
		static void CreateOverload()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			Method method = (Method)((TypeDeclaration)document.FileNode.Nodes[1]).Nodes[0];
			MethodDescription description = new MethodDescription(method, "CSharp");
			description.InvertLastSelectableParameter();
			CreateOverloadRefactoring.SetExpansion(description, false, method.Range.End);
			Assert.EndsWith("classA{voidM(Qq){}privatevoidM(){Qq=null;M(q);}}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}
	}
}
