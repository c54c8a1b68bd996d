using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;

namespace DevExpress.SolriNex.Core.Testing
{
	/// <summary>
	/// Finds the assembly that a project of the open solution builds (its active configuration's
	/// output). The paths found are kept by project name; the external test runner, which has no
	/// solution, is handed them (SetCache).
	/// </summary>
	public static class AssemblySearcher
	{
		static Dictionary<string, string> _Cache = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The full path of the project's output assembly; empty when no such project is open.
		/// </summary>
		public static string FindByProjectName(string projectName)
		{
			if (string.IsNullOrEmpty(projectName))
				return string.Empty;
			string path;
			if (_Cache.TryGetValue(projectName, out path))
				return path;
			Project project = FindProject(projectName);
			if (project == null)
				return string.Empty;
			path = GetOutputPath(project);
			if (!string.IsNullOrEmpty(path))
				_Cache[projectName] = path;
			return path;
		}

		static Project FindProject(string projectName)
		{
			DTE dte = SolriNex.ApplicationObject;
			if (dte == null || dte.Solution == null || !dte.Solution.IsOpen)
				return null;
			foreach (Project project in dte.Solution.Projects)
				if (string.Compare(project.Name, projectName, StringComparison.OrdinalIgnoreCase) == 0)
					return project;
			return null;
		}

		static string GetOutputPath(Project project)
		{
			try
			{
				string projectFolder = Path.GetDirectoryName(project.FullName);
				string outputFolder = (string)project.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath").Value;
				string outputFile = (string)project.Properties.Item("OutputFileName").Value;
				return Path.GetFullPath(Path.Combine(Path.Combine(projectFolder, outputFolder), outputFile));
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Takes the paths that another process found.
		/// </summary>
		public static void SetCache(IDictionary<string, string> cache)
		{
			_Cache = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (cache == null)
				return;
			foreach (KeyValuePair<string, string> entry in cache)
				_Cache[entry.Key] = entry.Value;
		}

		/// <summary>
		/// Forgets the paths found, so the next search reads the projects again.
		/// </summary>
		public static void ClearCache()
		{
			_Cache.Clear();
		}

		/// <summary>
		/// The paths found so far, by project name.
		/// </summary>
		public static IDictionary<string, string> Cache
		{
			get { return _Cache; }
		}
	}
}
