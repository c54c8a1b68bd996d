using System;
using System.IO;
using System.Reflection;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the core's own tests (SolriNex.Test): the test that a test provider
	/// runs now, and the test files that its tests take from their assembly's resources.
	/// </summary>
	public sealed class TestServices : Service
	{
		private TestInfo _RunningTest;

		internal TestServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Test"; }
		}

		/// <summary>
		/// Writes the resource that manifestPath and fileName name in the assembly to fileName in
		/// tempPath; throws when the assembly has no such resource.
		/// </summary>
		public void ExtractTestFile(Assembly assembly, string tempPath, string manifestPath, string fileName)
		{
			string resourceName = TestUtils.FindResourceName(assembly, manifestPath, fileName);
			if (resourceName.Length == 0)
				throw new FileNotFoundException(string.Format("Resource {0} is not found in {1}.", fileName, assembly.FullName), fileName);
			TestUtils.ExtractResourceStream(assembly, resourceName, Path.Combine(tempPath, fileName));
		}

		public void DeleteTestFile(string path)
		{
			if (!string.IsNullOrEmpty(path) && File.Exists(path))
				File.Delete(path);
		}

		public void SetRunningTest(TestInfo test)
		{
			_RunningTest = test;
		}

		public void ResetRunningTest()
		{
			_RunningTest = null;
		}

		/// <summary>
		/// The test that a test provider runs now; null between tests.
		/// </summary>
		public TestInfo RunningTest
		{
			get { return _RunningTest; }
		}
	}
}
