using SolriNex.Tests.Core;
using Xunit;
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
	}
}
