using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class CodeDeclareTests
	{
		// Code_Declare, loaded at the start: Declare Local and Declare Local (implicit) declare an undeclared
		// variable where it is assigned, Declare Field declares it in the type, Declare Class the type that is
		// created, Declare Enum Element the missing element, Declare Field with Initializer a field that the
		// constructor's parameter sets, Create Implementer a class that implements the interface.
		[Fact]
		public void EachProviderDeclaresWhatIsMissing()
		{
			HostSession.Run("CodeDeclare.cs", "class A\n{\n\tpublic A(int x)\n\t{\n\t}\n\tvoid M()\n\t{\n\t\tcount = 5;\n\t\ttotal = 2;\n\t\tthis.Name = \"n\";\n\t\tB b = new B();\n\t\tColor k = Color.Blue;\n\t}\n}\nenum Color\n{\n\tGreen\n}\ninterface IX\n{\n\tvoid Run();\n}\n", DeclareEach);
		}
		static void DeclareEach()
		{
			Apply("Declare Local", "count", 1, "intcount=5;");
			Apply("Declare Local (implicit)", "total", 1, "vartotal=2;");
			Apply("Declare Field", "Name", 1, "classA{privatestringName;");
			Apply("Declare Class", "new B", 5, "publicclassB{publicB(){}}");
			Apply("Declare Enum Element", "Color.Blue", 7, "Green,Blue");
			Apply("Declare Field with Initializer", "int x", 5, "privateintx;publicA(intx){this.x=x;}");
			Apply("Create Implementer", "interface IX", 11, "internalclassIXImplementer:IX{publicIXImplementer(){}publicvoidRun(){thrownewNotImplementedException();}}");
		}

		// The other providers of Code_Declare, in the IDE 10.0 (the auto-implemented property is offered from it on):
		// descendants (with overrides of the virtual members), an ancestor and an explicit implementer of a type; the
		// constructors a descendant lacks; fields and properties that a constructor's parameters set; a constructor and
		// properties, with a backing store or auto-implemented (where the target picker accepts); a struct, an
		// interface, a delegate, an enum and a class with properties for what a method uses undeclared.
		[Fact]
		public void EachTypeAndMemberIsDeclared()
		{
			HostSession.RunIn("10.0", "CodeDeclareMore.cs", "class A\n{\n\tpublic A(int x, string y)\n\t{\n\t}\n\tvoid M()\n\t{\n\t\tSize = 6;\n\t\tthis.Count = 7;\n\t\tA a = new A(1);\n\t\tS s = new S();\n\t\tIThing t = null;\n\t\tD d = delegate { };\n\t\tobject k = Kind.One;\n\t\tW w = new W(1, \"s\");\n\t}\n}\n"
				+ "class Shape\n{\n\tpublic virtual void Draw()\n\t{\n\t}\n}\nclass Plain\n{\n}\nclass Parent\n{\n\tpublic Parent(int a)\n\t{\n\t}\n}\nclass Child : Parent\n{\n}\ninterface IY\n{\n\tvoid Go();\n}\n"
				+ "class B\n{\n\tpublic B(int x, int y)\n\t{\n\t}\n}\nclass C\n{\n\tpublic C(int x, int y)\n\t{\n\t}\n}\n", DeclareMore);
		}
		static void DeclareMore()
		{
			Apply("Create Descendant (with virtual overrides)", "class Shape", 7, "internalclassShapeDescendant:Shape{publicShapeDescendant(){}publicoverridevoidDraw(){base.Draw();}}");
			Apply("Create Ancestor", "class Plain", 7, "internalclassPlainBase{publicPlainBase(){}}classPlain:PlainBase{}");
			Apply("Create Descendant", "class Parent", 7, "internalclassParentDescendant:Parent{publicParentDescendant(inta):base(a){}}");
			Apply("Add Missing Constructors", "class Child", 7, "classChild:Parent{publicChild(inta):base(a){}}");
			Apply("Create Implementer (explicit)", "interface IY", 11, "internalclassIYImplementer:IY{publicIYImplementer(){}voidIY.Go(){thrownewNotImplementedException();}}");
			Apply("Declare Fields with Initializers", "B(int", 0, "classB{privateintx;privateinty;publicB(intx,inty){this.x=x;this.y=y;}}");
			Apply("Declare Properties with Initializers", "C(int", 0, "publicC(intx,inty){X=x;Y=y;}publicintX{get;set;}publicintY{get;set;}");
			Apply("Declare Property with Initializer", "string y", 8, "publicA(intx,stringy){Y=y;}");
			Assert.Contains("publicstringY{get;set;}", Code);
			ApplyAtTarget("Declare Member", "new A(1)", 5, "publicA(intparam1){thrownewNotImplementedException();}");
			ApplyAtTarget("Declare Property (with backing store)", "Size", 1, "intsize;publicintSize{get{returnsize;}set{size=value;}}");
			ApplyAtTarget("Declare Property (auto-implemented)", "Count", 1, "publicintCount{get;set;}");
			Apply("Declare Struct", "new S", 5, "publicstructS{staticS(){}}");
			Apply("Declare Interface", "IThing", 1, "publicinterfaceIThing{}");
			Apply("Declare Delegate", "D d", 0, "publicdelegatevoidD();");
			Apply("Declare Enum", "Kind.One", 1, "publicenumKind{One}");
			Apply("Declare Class with Properties", "new W", 5, "publicclassW{publicW(intparam1,stringparam2){Param1=param1;Param2=param2;}publicintParam1{get;set;}publicstringParam2{get;set;}}");
		}
		static void ApplyAtTarget(string name, string at, int offset, string expected)
		{
			HostSession.CaretAt(at, offset);
			ContentProvider provider = Nex.CodeMod.Get(name);
			Assert.Contains(provider, Nex.CodeMod.AvailableProviders);
			provider.Execute();
			Assert.True(Nex.Refactoring.PickerIsActive);
			Nex.Actions.Get("Target Picker Accept").DoExecute();
			Assert.Contains(expected, Code);
		}
	}
}
