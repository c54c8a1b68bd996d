using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class CreateMethodContractTests
	{
		// Add Contract lists the contracts available at the start of a method's body, and the one picked writes its
		// checks of the parameters there: Assertion a Debug.Assert, Throw Exceptions an if that throws, Exit Method an
		// if that returns (in a function, the result variable starts at its type's default), Out Parameters an initial
		// value for an out parameter.
		[Fact]
		public void EachContractChecksTheParameters()
		{
			HostSession.Run("CreateMethodContract.cs", "class A\n{\n\tvoid P(object p)\n\t{\n\t\t\n\t}\n\tvoid Q(object q)\n\t{\n\t\t\n\t}\n\tvoid R(object r)\n\t{\n\t\t\n\t}\n\tvoid S(out int s)\n\t{\n\t\t\n\t}\n\tint T(string t)\n\t{\n\t\t\n\t\treturn t.Length;\n\t}\n}\n", AddEach);
		}
		static void AddEach()
		{
			Add("(object p)", "Assertion", "voidP(objectp){Debug.Assert(p!=null,\"pisnull.\");}");
			Add("(object q)", "Throw Exceptions", "voidQ(objectq){if((q==null)){thrownewArgumentNullException(\"q\",\"qisnull.\");}}");
			Add("(object r)", "Exit Method", "voidR(objectr){if((r==null)){return;}}");
			Add("(out int s)", "Out Parameters", "voidS(outints){s=0;}");
			Add("(string t)", "Exit Method", "intT(stringt){intresult=0;");
		}
		static void Add(string method, string contract, string expected)
		{
			HostSession.CaretAt(method, method.Length + 6);
			ContentProvider provider = Nex.CodeMod.Get("Add Contract");
			Assert.Contains(provider, Nex.CodeMod.AvailableProviders);
			((ISmartTagItem)provider.GetSubMenuItem(contract)).Execute();
			Assert.Contains(expected, Code);
		}
	}
}
