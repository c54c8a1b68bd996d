/*
 * Method attributes that mark tests and their set-up and tear-down methods, and that carry the
 * settings TestInfo and TestFile read.
 */
using System;

namespace DevExpress.SolriNex.Core
{
	#region SolutionAttributes
	[AttributeUsage(AttributeTargets.Method)]
	public class SetUpAttribute : Attribute
	{
		public SetUpAttribute()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class TearDownAttribute : Attribute
	{
		public TearDownAttribute()
		{
		}
	}
	#endregion

	#region TestAttribute
	/// <summary>
	/// An empty Name means the method name is used. A null or empty TempPath falls back to the
	/// system temp folder when TestInfo reads it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class TestAttribute : Attribute
	{
		public string Name;
		public string TestFile;
		public string ManifestPath;
		public string TempPath;

		/// <summary>
		/// Only Name is set here; TestFile, ManifestPath and TempPath stay null.
		/// </summary>
		public TestAttribute()
		{
			Name = string.Empty;
		}

		public TestAttribute(string name)
		{
			Name = name;
		}

		/// <summary>
		/// This form fills TempPath with the system temp folder.
		/// </summary>
		public TestAttribute(string name, string manifestPath, string testFile)
		{
			Name = name;
			ManifestPath = manifestPath;
			TestFile = testFile;
            TempPath = System.IO.Path.GetTempPath();
		}

		public TestAttribute(string name, string manifestPath, string testFile, string tempPath)
		{
			Name = name;
			ManifestPath = manifestPath;
			TestFile = testFile;
			TempPath = tempPath;
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
		public class TestFileAttribute : Attribute
	{
		public string Location;
		public string FileName;

		public TestFileAttribute(string location, string fileName)
		{
			Location = location;
			FileName = fileName;
		}

	}
	#endregion
}
