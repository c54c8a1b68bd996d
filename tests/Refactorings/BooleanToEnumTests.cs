using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_BooleanToEnum;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class BooleanToEnumTests
	{
		// 134 (its product's plug-ins load with a licence only): Boolean to Enum on a bool parameter declares an enum
		// of Success and Failure named after the method, types the parameter with it, and turns the parameter's uses
		// and the calls' arguments into its members.
		[Fact]
		public void ABoolParameterBecomesAnEnum()
		{
			HostSession.Run("BooleanToEnum.cs", "class A\n{\n\tvoid M(bool flag)\n\t{\n\t\tif (flag)\n\t\t\treturn;\n\t}\n\tvoid N()\n\t{\n\t\tM(true);\n\t}\n}\n", Run);
		}
		static void Run()
		{
			using (BooleanToEnumPlugIn plugIn = new BooleanToEnumPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.CaretAt("bool flag", 1);
				RefactoringProviderBase provider = Nex.Refactoring.Get("Boolean to Enum");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				string code = Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", "");
				Assert.Contains("voidM(MParamflag){if(flag==MParam.Success)return;}voidN(){M(MParam.Success);}", code);
				Assert.Contains("}internalenumMParam{Success,Failure,}", code);
				plugIn.FinalizePlugIn();
			}
		}
	}
}
