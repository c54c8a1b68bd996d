/*
 * Places the caret on a call of IsNothing in VB code and runs Convert to Is Nothing with its
 * plug-in through CodeProviderJobs.With. The test compares the whole buffer afterwards.
 */
using DevExpress.SolriNex.Core;
using Refactor_VBSpecific;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class VBSpecificTests
	{
		// Convert to Is Nothing turns a call of IsNothing into the Is Nothing comparison of its argument.
		[Fact]
		public void IsNothingCallBecomesIsNothing()
		{
			HostSession.Run("IsNothing.vb", "Class A\n\tFunction M(ByVal o As Object) As Boolean\n\t\tReturn IsNothing(o)\n\tEnd Function\nEnd Class\n", Convert);
		}
		static void Convert()
		{
			With(delegate
			{
				HostSession.CaretAt("IsNothing(", 1);
				RefactoringProviderBase provider = Nex.Refactoring.Get("Convert to Is Nothing");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				// Only the return expression changes, from IsNothing(o) to o Is Nothing.
				Assert.Equal("Class A\n\tFunction M(ByVal o As Object) As Boolean\n\t\tReturn o Is Nothing\n\tEnd Function\nEnd Class\n", HostSession.Document.Buffer.Text);
			}, new ConvertIsNothingCallPlugIn());
		}
	}
}
