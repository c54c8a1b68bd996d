using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_RemoveRedundantElement;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class RemoveRedundantElementTests
	{
		// Each redundant element goes where the content service (FensaRia) finds it redundant: a field's
		// initialization to its type's default value, the this qualifier, the delegate creation around a
		// method's name, an empty destructor, and an empty parameterless constructor that is the type's only one;
		// a local's initialization that an if may overwrite moves into the if's else (Initialize Conditionally).
		[Fact]
		public void RedundantElementsAreRemoved()
		{
			HostSession.Run("Redundant.cs", "class A\n{\n\tpublic A()\n\t{\n\t}\n\t~A()\n\t{\n\t}\n\tint x = 0;\n\tevent System.EventHandler E;\n\tvoid M()\n\t{\n\t\tthis.x = 1;\n\t\tE += new System.EventHandler(H);\n\t}\n\tvoid H(object s, System.EventArgs e) { }\n\tint C(bool b)\n\t{\n\t\tint y = 0;\n\t\tif (b)\n\t\t\ty = 1;\n\t\treturn y;\n\t}\n}\n", RemoveEach);
		}
		static void RemoveEach()
		{
			using (RemoveRedundantAssignmentPlugIn assignment = new RemoveRedundantAssignmentPlugIn())
			using (RemoveRedundantQualifierPlugIn qualifier = new RemoveRedundantQualifierPlugIn())
			using (RemoveRedundantDelegateCreationPlugIn delegateCreation = new RemoveRedundantDelegateCreationPlugIn())
			using (RemoveRedundantConstructorPlugIn constructor = new RemoveRedundantConstructorPlugIn())
			{
				assignment.InitializePlugIn();
				qualifier.InitializePlugIn();
				delegateCreation.InitializePlugIn();
				constructor.InitializePlugIn();
				Remove("x = 0", 0, "Remove Redundant Assignment", "}intx;event");
				Remove("y = 0", 0, "Initialize Conditionally", "inty;if(b){y=1;}else{y=0;}returny;");
				Remove("this.x", 1, "Remove Redundant Qualifier", "{x=1;");
				Remove("new System.EventHandler", 5, "Remove Redundant Delegate Creation", "E+=H;}");
				Remove("~A", 1, "Remove Redundant Destructor", "{publicA(){}intx;");
				Remove("A()", 0, "Remove Redundant Constructor", "classA{intx;");
				constructor.FinalizePlugIn();
				delegateCreation.FinalizePlugIn();
				qualifier.FinalizePlugIn();
				assignment.FinalizePlugIn();
			}
		}
		// Remove Redundant Type Specification writes a lambda's parameters without the types the delegate gives them;
		// Remove Redundant Call drops a String.Format call that has only its format, leaving the format, and a
		// constructor's call of the base constructor without arguments.
		[Fact]
		public void RedundantTypesAndCallsAreRemoved()
		{
			HostSession.Run("RedundantCall.cs", "using System;\nclass A\n{\n\tpublic A() : base()\n\t{\n\t}\n\tstring M()\n\t{\n\t\tFunc<int, int> f = (int x) => x + 1;\n\t\treturn string.Format(\"abc\");\n\t}\n}\n", RemoveTypeAndCall);
		}
		static void RemoveTypeAndCall()
		{
			using (RemoveRedundantTypeSpecificationPlugIn type = new RemoveRedundantTypeSpecificationPlugIn())
			using (RemoveRedundantCallPlugIn call = new RemoveRedundantCallPlugIn())
			{
				type.InitializePlugIn();
				call.InitializePlugIn();
				Remove("int x)", 1, "Remove Redundant Type Specification", "Func<int,int>f=(x)=>x+1;");
				Remove("Format", 1, "Remove Redundant Call", "return\"abc\";");
				Remove("base()", 1, "Remove Redundant Call", "classA{publicA(){}stringM()");
				call.FinalizePlugIn();
				type.FinalizePlugIn();
			}
		}
		static void Remove(string caretAt, int offset, string name, string expected)
		{
			HostSession.CaretAt(caretAt, offset);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains(expected, Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
	}
}
