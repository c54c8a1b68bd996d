using DevExpress.SolriNex.Core;
using Refactor_ConvertColor;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ConvertColorPlugInTests
	{
		// The color refactorings of a style block: a named color to HEX, a HEX color to rgb(), an rgb() of a known color to its name.
		[Fact]
		public void EachConversionRewritesTheColor()
		{
			HostSession.Run("Colors.aspx", "<html>\n<head>\n<style type=\"text/css\">\ndiv { color: red; }\np { color: #00FF00; }\nh1 { color: rgb(0, 0, 255); }\n</style>\n</head>\n<body></body>\n</html>\n", Convert);
		}
		// An hsl() color is no rgb() call: no conversion is offered on it.
		[Fact]
		public void AnotherFunctionIsNoRgbColor()
		{
			HostSession.Run("Hsl.aspx", "<html>\n<head>\n<style type=\"text/css\">\nh1 { color: hsl(0, 100%, 50%); }\n</style>\n</head>\n<body></body>\n</html>\n", () => CodeProviderJobs.With(() =>
			{
				HostSession.CaretAt("hsl(0", 1);
				Assert.DoesNotContain(Nex.Refactoring.Get("Convert Color to HEX"), Nex.Refactoring.AvailableRefactorings);
			}, new Refactor_ConvertColorPlugIn()));
		}
		static void Apply(string name, string at, int offset)
		{
			HostSession.CaretAt(at, offset);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
		static void Convert()
		{
			CodeProviderJobs.With(() =>
			{
				Apply("Convert Color to HEX", "red", 1);
				Apply("Convert Color to RGB", "#00FF00", 2);
				Apply("Convert Color to Named Color", "rgb(0, 0", 1);
				Assert.Equal("<html>\n<head>\n<style type=\"text/css\">\ndiv { color: #FF0000; }\np { color: rgb(0, 255, 0); }\nh1 { color: Blue; }\n</style>\n</head>\n<body></body>\n</html>\n", HostSession.Document.Buffer.Text);
			}, new Refactor_ConvertColorPlugIn());
		}
	}
}
