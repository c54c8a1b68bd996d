/*
 * Runs a test by provider and name, outputting memoryGC and a log; lists tests.
 */
using DevExpress.SolriNex.Core.Testing;

namespace DevExpress.SolriNex.Core
{
	public interface ITestRunnerEngine
	{
		bool StartRunner(string provider, string test, out long memoryGC, out string log);
		TestReportItemCollection GetAllTests();		
	}
}
