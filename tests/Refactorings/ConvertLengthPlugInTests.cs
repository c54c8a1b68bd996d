/*
 * Opens an ASPX page whose style block has one length in centimetres and one in pixels, and runs
 * the two conversion refactorings of ConvertLengthPlugIn on them in turn. Apply places the caret,
 * gets the refactoring by name, requires it to be available and executes it. The buffer is
 * compared only after both conversions.
 */
using DevExpress.SolriNex.Core;
using Refactor_ConvertToPixels;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ConvertLengthPlugInTests
	{
		// Convert Length to Pixels and to Points rewrite a length of a style block in the other unit.
		[Fact]
		public void LengthsTurnToPixelsAndPoints()
		{
			HostSession.Run("Lengths.aspx", "<html>\n<head>\n<style type=\"text/css\">\ndiv { width: 1cm; }\np { width: 12px; }\n</style>\n</head>\n<body></body>\n</html>\n", Convert);
		}
		static void Apply(string name, string at, int offset)
		{
			// Offset 1 puts the caret inside the length's text.
			HostSession.CaretAt(at, offset);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
		static void Convert()
		{
			CodeProviderJobs.With(() =>
			{
				Apply("Convert Length to Pixels", "1cm", 1);
				Apply("Convert Length to Points", "12px", 1);
				// The expected values are 38px for 1cm and 10pt for 12px, and the other text stays
				// as it was.
				Assert.Equal("<html>\n<head>\n<style type=\"text/css\">\ndiv { width: 38px; }\np { width: 10pt; }\n</style>\n</head>\n<body></body>\n</html>\n", HostSession.Document.Buffer.Text);
			}, new ConvertLengthPlugIn());
		}
	}
}
