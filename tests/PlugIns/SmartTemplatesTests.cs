using CR_SmartTemplates;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class SmartTemplatesTests
	{
		// A template that runs the SmartReturn text command, in a method that returns an int, returns the int
		// field in scope.
		[Fact]
		public void SmartReturnReturnsTheFieldOfTheMethodsType()
		{
			HostSession.Run("SmartReturn.cs", "class A\n{\n\tint M()\n\t{\n\t\trt\n\t}\n\tint count;\n}\n", Expand);
		}
		static void Expand()
		{
			using (new SmartTemplatesPlugIn())
				TemplateEngineTests.Expand("rt", "\u00abSmartReturn\u00bb");
			Assert.Contains("\t{\n\t\treturn count;\n\t}", HostSession.Document.Buffer.Text);
		}
	}
}
