using System;
using System.Reflection;

namespace SolriNex.TestSessions
{
	/// <summary>
	/// Runs a check of the tests (assembly, type, static method) in this process and tells by its exit code whether it
	/// passed, the failure on the console: for the sessions that Mono cannot end in the tests' own process.
	/// </summary>
	static class SessionHost
	{
		[STAThread]
		static int Main(string[] args)
		{
			try
			{
				Assembly.LoadFrom(args[0]).GetType(args[1]).GetMethod(args[2], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
				return 0;
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException);
				return 1;
			}
		}
	}
}
