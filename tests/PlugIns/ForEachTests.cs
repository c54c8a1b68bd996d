using CR_ForEach;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.PlugIns
{
	public class ForEachTests
	{
		// A template's ForEach text command expands the named template once for each local of the method, with or
		// without a value, implicit or constant, and once for each field of the class, with or without a value.
		[Fact]
		public void EachLocalAndFieldIsIterated()
		{
			HostSession.Run("ForEach.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tfe\n\t\tint a;\n\t\tint b = 1;\n\t\tvar c = 2;\n\t\tconst int d = 3;\n\t}\n\tint f; int g = 2;\n}\n", Iterate);
		}
		static void Iterate()
		{
			using (new ForEachPlugIn())
				TemplateEngineTests.Expand("fe", "\u00abForEach(local in method,x)\u00bb\u00abForEach(field in this,y)\u00bb", "x", "X();", "y", "Y();");
			string line = Nex.Documents.ActiveTextDocument.GetLine(5);
			Assert.Equal(4, line.Split('X').Length - 1);
			Assert.Equal(2, line.Split('Y').Length - 1);
		}
	}
}
