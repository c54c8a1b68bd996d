using Code_Inversion;
using SolriNex.Tests.Core;
using Xunit;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class CodeInversionTests
	{
		// The code providers of Code_Inversion: Reverse For Loop counts the other way, Use Explicit Typecast turns an
		// "as" into a cast and Use Implicit Typecast a cast into an "as", Convert to Function gives a void method that
		// returns a value its type, Convert to Procedure makes a public function whose calls are all statements void
		// and drops its closing return (also one that returns an operation's value).
		[Fact]
		public void EachProviderInvertsItsCode()
		{
			HostSession.Run("CodeInversion.cs", "class A\n{\n\tpublic int N(object o)\n\t{\n\t\tstring s = o as string;\n\t\tA a = (A)o;\n\t\tfor (int i = 0; i < 10; i++)\n\t\t\tN(i);\n\t\treturn 1;\n\t}\n\tvoid V()\n\t{\n\t\tN(null);\n\t\treturn 2;\n\t}\n\tvoid W(int a)\n\t{\n\t\treturn a + a;\n\t}\n\tvoid X()\n\t{\n\t\tfor (int j = 0; j < 5 + 3; j++)\n\t\t\tX();\n\t}\n}\n", InvertEach);
		}
		static void InvertEach()
		{
			With(delegate
			{
				Apply("Reverse For Loop", "for", 1, "for(inti=9;i>=0;i--){N(i);}");
				Apply("Reverse For Loop", "for (int j", 1, "for(intj=4+3;j>=0;j--)");
				Apply("Use Explicit Typecast", "o as", 0, "strings=(string)o;");
				Apply("Use Implicit Typecast", "(A)o", 1, "Aa=oasA;");
				Apply("Convert to Function", "return 2", 1, "intV(){N(null);return2;}");
				Apply("Convert to Function", "return a", 1, "intW(inta){returna+a;}");
				Apply("Convert to Procedure", "int N", 4, "publicvoidN(objecto){strings=(string)o;Aa=oasA;for(inti=9;i>=0;i--){N(i);}}intV()");
			}, new ReverseForLoopPlugIn(), new SwitchTypeCastingPlugIn(), new ConvertToFunctionPlugIn());
		}
	}
}
