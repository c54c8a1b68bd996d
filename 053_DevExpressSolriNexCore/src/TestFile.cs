/*
 * Describes one test file by source location and file name. It can be built directly or from a
 * TestFileAttribute, and its copy is prepared or deleted through TestUtils.
 */
using System.IO;
using System.Reflection;

namespace DevExpress.SolriNex.Core
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class TestFile
	{
		public string Location = "TestFiles";
		public string FileName = "TestFile.cs";

		public TestFile(string location, string fileName)
		{
			Location = location;
			FileName = fileName;
		}

		public static TestFile FromAttribute(TestFileAttribute attribute)
		{
			if (attribute == null)
				return null;
			return new TestFile(attribute.Location, attribute.FileName);
		}

		/// <summary>
		/// The path is the system temp folder joined with FileName; Location plays no part in it.
		/// </summary>
		public string FilePath
		{
			get
			{
				return Path.Combine(Path.GetTempPath(), FileName);
			}

		}
		public bool Exists
		{
			get { return File.Exists(FilePath) == true; }
		}
		public void SetUp(Assembly assembly)
		{
			TestUtils.PrepareTestFile(assembly, Location, FileName);
		}
		public void TearDown()
		{
			TestUtils.DeleteTestFile(FileName);
		}

	}
}
