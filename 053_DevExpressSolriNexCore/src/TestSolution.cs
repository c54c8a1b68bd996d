using System;
using System.IO;
using System.Reflection;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Names the solution that a test opens: its files are the resources under Location in the
	/// test's assembly, FileName is the solution file among them.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class TestSolutionAttribute : Attribute
	{
		public string Location;
		public string FileName;

		public TestSolutionAttribute(string location, string fileName)
		{
			Location = location;
			FileName = fileName;
		}
	}

	/// <summary>
	/// A test's solution, extracted from the resources of the test's assembly into a folder under
	/// the system temp folder (the location's parts become folders), and deleted after the test.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class TestSolution
	{
		/// <summary>
		/// The extensions kept as extensions when resource names are turned into file paths.
		/// </summary>
		public static string[] DefaultExtensions = new string[] { ".sln", ".csproj", ".vbproj", ".vcproj", ".cs", ".vb", ".cpp", ".h", ".resx", ".config", ".xml", ".txt" };

		public string Location;
		public string FileName;

		public TestSolution(string location, string fileName)
		{
			Location = location;
			FileName = fileName;
		}

		public static TestSolution FromAttribute(TestSolutionAttribute attribute)
		{
			if (attribute == null)
				return null;
			return new TestSolution(attribute.Location, attribute.FileName);
		}

		public string FolderPath
		{
			get { return Path.Combine(Path.GetTempPath(), TestUtils.GetResourcePath(Location)); }
		}

		public string FilePath
		{
			get { return Path.Combine(FolderPath, FileName); }
		}

		public void SetUp(Assembly assembly)
		{
			TestUtils.PrepareTestSolution(assembly, Location, DefaultExtensions, Path.GetTempPath());
		}

		public void TearDown()
		{
			TestUtils.DeleteTestSolution(FolderPath);
		}
	}
}
