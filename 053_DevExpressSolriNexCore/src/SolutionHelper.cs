/*
 * Wraps the IDE automation model for tests. It creates, opens and closes solutions, and finds
 * projects, items, documents and references by name or path. Most project operations first look
 * the project up with FindEnvDTEProject and then require its Object to be a VSProject; when either
 * step fails they silently do nothing. SetUpSolution and TearDownSolution work as a pair around
 * the running test: the first opens the solution that TestUtils prepares from the test method, and
 * the second closes it before TestUtils cleans up. GetProjectName and GetFileName split dotted
 * names using plain string searches.
 */
using System.Collections.Specialized;
using System.IO;
using System.Reflection;

using EnvDTE;
using EnvDTE80;

using VSLangProj;

using DevExpress.SolriNex.Diagnostics.Messages;
using DevExpress.SolriNex.StructuralParser;
namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Holds only static members, and the private constructor prevents instances.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class SolutionHelper
	{
		private SolutionHelper()
		{
		}

		/// <summary>
		/// Walks a project item tree depth-first. An item whose Kind equals the GUID below is
		/// opened by its file name, but only when SolriNex.Language has a parser for its extension.
		/// Every other item is recursed into through its child ProjectItems. A null collection ends
		/// the recursion.
		/// </summary>
		private static void OpenAllProjectItems(ProjectItems items)
		{
			if (items == null)
				return;
			foreach (ProjectItem item in items)
			{
				if (item.Kind == "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}")
				{
					string filename = item.get_FileNames(0);
					string extension = Path.GetExtension(filename);
					if (SolriNex.Language.GetParserFromFileExt(extension) != null)
						SolriNex.File.Activate(filename);
				}
				else
					OpenAllProjectItems(item.ProjectItems);
			}
		}

		/// <summary>
		/// True exactly when GetTestSolutionAttribute finds the attribute; a null test gives false.
		/// </summary>
		public static bool UsesTestSolution(TestInfo test)
		{
			if (test == null)
				return false;

			TestSolutionAttribute attr = GetTestSolutionAttribute(test);
			return attr != null;
		}

		/// <summary>
		/// Reads TestSolutionAttribute declared on the test's method itself, not inherited ones. If
		/// reflection yields several, the first is returned. A null test, a null method or no
		/// attribute gives null.
		/// </summary>
		public static TestSolutionAttribute GetTestSolutionAttribute(TestInfo test)
		{
			if (test == null)
				return null;

			MethodInfo mi = test.Method;
			if (mi == null)
				return null;

			object[] attrs = mi.GetCustomAttributes(typeof(TestSolutionAttribute), false);
			if (attrs.Length == 0)
				return null;
			return (TestSolutionAttribute)attrs[0];
		}

		/// <summary>
		/// Keeps the names that begin with path, in input order. For names {"A.B.x", "C.y"} and
		/// path "A.", the result holds only "A.B.x". A null array gives an empty collection, never
		/// null.
		/// </summary>
		public static StringCollection FilterResourceNames(string[] names, string path)
		{
			StringCollection result = new StringCollection();

			if (names == null)
				return result;

			for (int i = 0; i < names.Length; i++)
			{
				if (names[i].StartsWith(path))
					result.Add(names[i]);
			}
			return result;
		}

		/// <summary>
		/// Asserts that the active solution is open, then returns the first top-level project whose
		/// Name matches exactly, or null.
		/// </summary>
		public static Project GetProjectByName(string name)
		{
			Solution sln = SolriNex.Solution.Active;
			Assert.IsTrue(sln.IsOpen);

			foreach (Project p in sln.Projects)
			{
				if (p.Name == name)
					return p;
			}
			return null;
		}

		/// <summary>
		/// Returns the first open document with a matching Name, or null.
		/// </summary>
		public static Document GetDocumentByName(string name)
		{
			ReadOnlyDocumentCollection docs = SolriNex.Documents.AllDocuments;

			foreach (Document doc in docs)
			{
				if (doc.Name == name)
					return doc;
			}
			return null;
		}

		/// <summary>
		/// Resolves a document name to its SourceFile node. Unknown names and documents that are
		/// not TextDocument give null.
		/// </summary>
		public static SourceFile GetFileNode(string name)
		{
			Document doc = GetDocumentByName(name);
			if (doc == null)
				return null; ;
			TextDocument td = doc as TextDocument;
			if (td == null)
				return null; ;
			return td.FileNode;
		}


		/// <summary>
		/// Returns the text before the first dot, but only when a second dot follows it.
		/// "Proj.Folder.File.cs" gives "Proj", while "File.cs" and "File" give an empty string.
		/// </summary>
		public static string GetProjectName(string fullPath)
		{
			if (fullPath == string.Empty)
				return string.Empty;

			int pos = fullPath.IndexOf(".");
			if (pos < 0)
				return string.Empty;

			int pos1 = fullPath.IndexOf(".", pos + 1);
			if (pos1 < 0)
				return string.Empty;

			return fullPath.Substring(0, pos);
		}

		/// <summary>
		/// Returns the last two dot-separated segments, found from the last dot and the dot before
		/// it. "Proj.Folder.File.cs" gives "File.cs"; a name with fewer than two dots gives an
		/// empty string.
		/// </summary>
		public static string GetFileName(string fullPath)
		{
			if (fullPath == string.Empty)
				return string.Empty;

			int pos = fullPath.LastIndexOf(".");
			if (pos < 0)
				return string.Empty;

			int pos1 = fullPath.LastIndexOf(".", pos - 1);
			if (pos1 < 0)
				return string.Empty;

			return fullPath.Substring(pos1 + 1);
		}

		/// <summary>
		/// Starts from an empty folder. Any existing folder at solutionPath is deleted with its
		/// contents, the open solution is closed without saving, and a leftover file at
		/// solutionPath\name is removed. Only then is the new solution created there.
		/// </summary>
		public static void NewSolution(string solutionPath, string name)
		{
			if (Directory.Exists(solutionPath))
				Directory.Delete(solutionPath, true);
			Directory.CreateDirectory(solutionPath);
			Solution sln = SolriNex.ApplicationObject.Solution;
			if (sln.IsOpen)
				sln.Close(false);
			string path = Path.Combine(solutionPath, name);
			if (File.Exists(path))
				File.Delete(path);
			sln.Create(solutionPath, name);
		}

		/// <summary>
		/// Adds a project from the PlugInProject template in the install path's
		/// Wizards\Templates.CSharp folder. Passing false for Exclusive adds the project to the
		/// open solution instead of replacing it.
		/// </summary>
		public static Project NewProject(string path, string name)
		{
			Solution sln = SolriNex.ApplicationObject.Solution;
			Assert.IsTrue(sln.IsOpen);

			string wizardsPath = Path.Combine(SolriNex.Options.Paths.InstallPath, @"Wizards\Templates.CSharp");
			return sln.AddFromTemplate(Path.Combine(wizardsPath, "PlugInProject.csproj"), path, name, false);
		}

		/// <summary>
		/// Uses the same exact Name match as GetProjectByName, but without asserting that the
		/// solution is open.
		/// </summary>
		public static Project FindEnvDTEProject(string name)
		{
			Projects projects = SolriNex.Solution.Active.Projects;

			foreach (Project project in projects)
			{
				if (project.Name == name)
					return project;
			}
			return null;
		}

		/// <summary>
		/// Searches only the project's top-level items, comparing each item's first file name with
		/// path by exact string equality. A null project or a null or empty path gives null.
		/// </summary>
		public static ProjectItem FindProjectItem(Project project, string path)
		{
			if (project == null || path == null || path == string.Empty)
				return null;

			foreach (ProjectItem projectItem in project.ProjectItems)
			{
				if (projectItem.get_FileNames(0) == path)
					return projectItem;
			}
			return null;
		}

		/// <summary>
		/// Works like FindProjectItem but matches the item's Name instead of its file name.
		/// </summary>
		public static ProjectItem FindProjectItemByName(Project project, string name)
		{
			if (project == null || name == null || name == string.Empty)
				return null;

			foreach (ProjectItem projectItem in project.ProjectItems)
			{
				if (projectItem.Name == name)
					return projectItem;
			}
			return null;
		}

		/// <summary>
		/// Skips entries that are not Reference and matches on Path by exact equality.
		/// </summary>
		public static Reference FindReference(VSProject project, string path)
		{
			foreach (object item in project.References)
			{
				Reference reference = item as Reference;
				if ((reference != null) && (reference.Path == path))
					return reference;
			}
			return null;
		}

		public static void RenameProject(string oldProjectName, string newProjectName)
		{
			Project prj = FindEnvDTEProject(oldProjectName);

			if (prj == null)
				return;
			prj.Name = newProjectName;
		}

		/// <summary>
		/// Renames only an item that FindProjectItem finds in a VSProject; otherwise nothing
		/// happens.
		/// </summary>
		public static void RenameFileInProject(string projectName, string path, string newName)
		{
			Project prj = FindEnvDTEProject(projectName);
			if (prj == null)
				return;
			if (!(prj.Object is VSProject))
				return;
			ProjectItem projectItem = FindProjectItem(prj, path);
			if (projectItem != null)
				projectItem.Name = newName;
		}

		public static void AddProjectReference(string projectName, string path)
		{
			Project prj = FindEnvDTEProject(projectName);
			if (prj == null)
				return;
			if (!(prj.Object is VSProject))
				return;
			VSProject vsprj = (VSProject)prj.Object; ;
			if (vsprj == null)
				return;
			vsprj.References.Add(path);
		}

		public static void AddFileToProject(string projectName, string path)
		{
			Project prj = FindEnvDTEProject(projectName);
			if (prj == null)
				return;
			if (!(prj.Object is VSProject))
				return;

			prj.ProjectItems.AddFromFile(path);
		}

		public static void RemoveFileFromProject(string projectName, string path)
		{
			Project prj = FindEnvDTEProject(projectName);
			if (prj == null)
				return;
			if (!(prj.Object is VSProject))
				return;

			ProjectItem projectItem = FindProjectItem(prj, path);
			if (projectItem != null)
				projectItem.Remove();
		}

		public static void RemoveProjectReference(string projectName, string path)
		{
			Project prj = FindEnvDTEProject(projectName);
			if (prj == null)
				return;
			if (!(prj.Object is VSProject))
				return;
			VSProject vsprj = (VSProject)prj.Object; ;
			if (vsprj == null)
				return;

			Reference reference = FindReference(vsprj, path);
			if (reference != null)
				reference.Remove();
		}

		/// <summary>
		/// Opens the file only when it belongs to the project's top-level items, and activates the
		/// given path rather than the path stored on the item.
		/// </summary>
		public static void OpenProjectItem(string projectName, string path)
		{
			Project prj = FindEnvDTEProject(projectName);
			if (prj == null)
				return;
			if (!(prj.Object is VSProject))
				return;

			ProjectItem projectItem = FindProjectItem(prj, path);
			if (projectItem != null)
				SolriNex.File.Activate(path);
		}

		/// <summary>
		/// Finds the item by Name and opens the file stored as its first file name.
		/// </summary>
		public static void OpenProjectItemByName(string projectName, string name)
		{
			Project prj = FindEnvDTEProject(projectName);
			if (prj == null)
				return;
			if (!(prj.Object is VSProject))
				return;

			ProjectItem projectItem = FindProjectItemByName(prj, name);
			if (projectItem == null)
				return;

			string path = projectItem.get_FileNames(0);

			if (path != null)
				SolriNex.File.Activate(path);
		}

		/// <summary>
		/// Opens every parseable file in the named project, including files in nested folders, by
		/// passing its ProjectItems to the recursive overload.
		/// </summary>
		public static void OpenAllProjectItems(string name)
		{
			Project prj = SolutionHelper.GetProjectByName(name);
			OpenAllProjectItems(prj.ProjectItems);
		}

		/// <summary>
		/// Closes the solution without saving before deleting its folder, so the folder is removed
		/// only after the solution is no longer open.
		/// </summary>
		public static void CloseSolution(string solutionPath)
		{
			SolriNex.ApplicationObject.Solution.Close(false);
			if (Directory.Exists(solutionPath))
				Directory.Delete(solutionPath, true);
		}

		/// <summary>
		/// Removes the project from the active solution; an unknown name does nothing.
		/// </summary>
		public static void CloseProject(string name)
		{
			Project prj = FindEnvDTEProject(name);
			if (prj == null)
				return;
			SolriNex.Solution.Active.Remove(prj);
		}

		/// <summary>
		/// Closes the item's document and discards unsaved changes.
		/// </summary>
		public static void CloseProjectItem(string projectName, string path)
		{
			Project prj = FindEnvDTEProject(projectName);
			if (prj == null)
				return;
			if (!(prj.Object is VSProject))
				return;

			ProjectItem projectItem = FindProjectItem(prj, path);
			if (projectItem != null)
				projectItem.Document.Close(vsSaveChanges.vsSaveChangesNo);
		}

		/// <summary>
		/// Asks TestUtils to prepare a solution for the running test's method, then opens it. A
		/// null or empty path means there is nothing to open, so null is returned. Otherwise the
		/// source model's active solution is returned after opening.
		/// </summary>
		public static SolutionElement SetUpSolution()
		{
			TestInfo test = SolriNex.Test.RunningTest;
            string path = TestUtils.PrepareTestSolution(test.Method);

			if (path == null || path.Length == 0)
				return null;

			SolriNex.ApplicationObject.Solution.Open(path);
			return SolriNex.Source.ActiveSolution;
		}

		/// <summary>
		/// Undoes SetUpSolution in order. It closes the active document without saving, closes the
		/// solution without saving, and only then lets TestUtils clean up for the same test method.
		/// </summary>
		public static void TearDownSolution()
		{
			TestInfo test = SolriNex.Test.RunningTest;

			if (SolriNex.Documents.Active != null)
				SolriNex.Documents.Active.Close(vsSaveChanges.vsSaveChangesNo);

			SolriNex.ApplicationObject.Solution.Close(false);
            TestUtils.CleanUpTestSolution(test.Method);
		}
	}
}
