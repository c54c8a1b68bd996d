using System;
using System.Collections;
using EnvDTE;
using DevExpress.SolriNex.Diagnostics.Parser;

namespace DevExpress.SolriNex.StructuralParser
{
	using Properties = EnvDTE.Properties;
	/// <summary>
	/// Reads the host's automation model: the kinds of projects and project items, the projects of a
	/// solution (solution folders opened up), item properties, build actions and project languages.
	/// </summary>
	public static class EnvDTEUtils
	{
		const string STR_ProjectKindCSharp = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		const string STR_ProjectKindBasic = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		const string STR_ProjectKindCpp = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		const string STR_ProjectKindWebSite = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";
		const string STR_WapTypeGuid = "{349C5851-65DF-11DA-9384-00065B846F21}";

		static bool IsKind(string kind, string expected)
		{
			return kind != null && String.Compare(kind, expected, StringComparison.OrdinalIgnoreCase) == 0;
		}
		static string GetKind(ProjectItem item)
		{
			if (item == null)
				return null;
			try
			{
				return item.Kind;
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
				return null;
			}
		}

		public static bool IsPhysicalFile(ProjectItem item)
		{
			return IsKind(GetKind(item), Constants.vsProjectItemKindPhysicalFile);
		}
		public static bool IsPhysicalFolder(ProjectItem item)
		{
			return IsKind(GetKind(item), Constants.vsProjectItemKindPhysicalFolder);
		}
		public static bool IsVirtualFolder(ProjectItem item)
		{
			return IsKind(GetKind(item), Constants.vsProjectItemKindVirtualFolder);
		}
		/// <summary>
		/// Items of the miscellaneous files project and solution items.
		/// </summary>
		public static bool IsMiscItem(ProjectItem item)
		{
			string kind = GetKind(item);
			return IsKind(kind, Constants.vsProjectItemKindMisc) || IsKind(kind, Constants.vsProjectItemKindSolutionItems);
		}

		public static bool IsMiscProject(string kind)
		{
			return IsKind(kind, Constants.vsProjectKindMisc);
		}
		public static bool IsUnmodeledProject(string kind)
		{
			return IsKind(kind, Constants.vsProjectKindUnmodeled);
		}
		public static bool IsUnmodeledProject(Project project)
		{
			return project == null || IsUnmodeledProject(project.Kind);
		}
		public static bool IsSolutionItemProject(Project project)
		{
			return project != null && IsKind(project.Kind, Constants.vsProjectKindSolutionItems);
		}
		/// <summary>
		/// A project that holds code of its own: not the miscellaneous files, a solution folder or
		/// an unloaded project.
		/// </summary>
		public static bool IsValidProject(string kind)
		{
			return !String.IsNullOrEmpty(kind) && !IsMiscProject(kind) && !IsUnmodeledProject(kind)
				&& !IsKind(kind, Constants.vsProjectKindSolutionItems);
		}
		public static bool IsWebProject(Project project)
		{
			return project != null && IsKind(project.Kind, STR_ProjectKindWebSite);
		}
		public static bool IsWebAppProject(Project project)
		{
			string guids = SolutionUtils.GetProjectTypeGuids(project);
			return guids != null && guids.ToUpperInvariant().Contains(STR_WapTypeGuid);
		}

		/// <summary>
		/// The projects of the solution in order, those in solution folders included; the folders
		/// themselves are left out.
		/// </summary>
		public static ArrayList GetProjects(Solution solution)
		{
			ArrayList result = new ArrayList();
			if (solution == null)
				return result;
			Projects projects = solution.Projects;
			if (projects == null)
				return result;
			foreach (Project project in projects)
				AddProject(result, project);
			return result;
		}
		static void AddProject(ArrayList result, Project project)
		{
			if (project == null)
				return;
			if (!IsSolutionItemProject(project))
			{
				result.Add(project);
				return;
			}
			ProjectItems items = project.ProjectItems;
			if (items == null)
				return;
			foreach (ProjectItem item in items)
				AddProject(result, item.SubProject);
		}

		/// <summary>
		/// The named property, or null when the collection lacks it.
		/// </summary>
		public static EnvDTE.Property GetProperty(Properties properties, string name)
		{
			if (properties == null || String.IsNullOrEmpty(name))
				return null;
			try
			{
				return properties.Item(name);
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// Writes each property's name and value to the parser log.
		/// </summary>
		public static void LogProperties(Properties properties)
		{
			if (properties == null)
				return;
			try
			{
				for (int i = 1; i <= properties.Count; i++)
				{
					EnvDTE.Property property = properties.Item(i);
					if (property == null)
						continue;
					object value;
					try
					{
						value = property.Value;
					}
					catch (Exception)
					{
						value = "??";
					}
					Log.Send(property.Name, value);
				}
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// The item's BuildAction property, read as the build action of its file; None when the
		/// item has no such property.
		/// </summary>
		public static SourceFileBuildAction GetBuildAction(ProjectItem item)
		{
			if (item == null)
				return SourceFileBuildAction.None;
			EnvDTE.Property property;
			try
			{
				property = GetProperty(item.Properties, "BuildAction");
				if (property == null)
					return SourceFileBuildAction.None;
				return (SourceFileBuildAction)Convert.ToInt32(property.Value);
			}
			catch (Exception)
			{
				return SourceFileBuildAction.None;
			}
		}
		/// <summary>
		/// The language id of the project's code, after its kind: CSharp, Basic, C/C++; a web site
		/// takes the language of its CurrentWebsiteLanguage property.
		/// </summary>
		public static string GetLanguageId(Project project)
		{
			if (project == null)
				return String.Empty;
			string kind = project.Kind;
			if (IsKind(kind, STR_ProjectKindCSharp))
				return "CSharp";
			if (IsKind(kind, STR_ProjectKindBasic))
				return "Basic";
			if (IsKind(kind, STR_ProjectKindCpp))
				return "C/C++";
			if (IsWebProject(project))
			{
				EnvDTE.Property language = null;
				try
				{
					language = GetProperty(project.Properties, "CurrentWebsiteLanguage");
				}
				catch (Exception)
				{
				}
				string name = language == null ? null : language.Value as string;
				if (name == "Visual Basic")
					return "Basic";
				if (name == "Visual C#")
					return "CSharp";
			}
			return String.Empty;
		}
	}
}
