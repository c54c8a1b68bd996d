/*
 * Finds or creates the .resx file that resource strings are written to, in the active project,
 * using EnvDTE and the SolriNex services. GetResourceProjectItem first looks for an existing item
 * by name. Otherwise ExtractResourceTemplateFile adds one from the "Resource.zip" item template,
 * placed in the Properties folder when there is one. AddResourceFromTemplate falls back to writing
 * an empty resx and adding it to the project. Results go back through the caller's ResourceInfo:
 * the file path and whether resource and designer files were added. New files are pushed onto the
 * undo stack, and RunCustomTool saves the item and runs its generator.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using EnvDTE;
using DevExpress.Refactor.Diagnostics;
using System.IO;
using EnvDTE80;

namespace Refactor_Resources {
	/// <summary>
	/// Holds static members only; the private constructor stops instances from being created.
	/// </summary>
	sealed class EnvDTEHelper {
		private EnvDTEHelper() { }

		public const string STR_ResourceFileName = "Resources.resx";
		private const string STR_Designer = ".Designer";
		private const string STR_PropertiesFolder = "Properties";

		private static ProjectItem AddResourceFromTemplate(Project project, ProjectItems destination, string itemPath, string projectName, ResourceInfo info) {
			// The name is checked against project file names and against the Properties folder on
			// disk, or the project folder if there is no Properties folder.
			string uniqueFileName = GetUniqueFileName(STR_ResourceFileName);
			ProjectItem item = destination.AddFromTemplate(itemPath, uniqueFileName);
			// AddFromTemplate can return null, so the item is looked up by the name just used
			// before the code gives up on the template.
			if(item == null) {
				item = SolriNex.Solution.FindProjectItemByName(project, uniqueFileName);
			}

			// When the template route fails, the code writes an empty resx at a fresh unique path
			// with ResXResourceWriter and adds it to the project by hand; no designer file is made
			// on this path.
			if(item == null) {
				info.DesignerFileAdded = false;
				info.ResourceFilePath = GetNewResourceFilePath();

				System.Resources.ResXResourceWriter writer = new System.Resources.ResXResourceWriter(info.ResourceFilePath);
				writer.Generate();
				writer.Close();

				SolriNex.Solution.AddFileToProject(projectName, info.ResourceFilePath);
				return SolriNex.Solution.FindProjectItemByPath(project, info.ResourceFilePath);
			}
			else {
				info.DesignerFileAdded = true;
				info.ResourceFilePath = GetResourceProjectItemFilePath(item);
			}

			return item;
		}

		/// <summary>
		/// Reads the file's text through a SolriNex text buffer and returns empty for a null path
		/// or a buffer that can't be opened; the text is kept as a snapshot for the undo units.
		/// </summary>
		private static string GetFileCode(string path) {
			if(path == null)
				return string.Empty;

			DevExpress.ZenmeRix.TextBuffers.ITextBuffer tb = SolriNex.TextBuffers.Open(path);
			if(tb != null) {
				return tb.Text;
			}

			return string.Empty;
		}
		/// <summary>
		/// Maps the active language to the language name passed to GetProjectItemTemplate; for any
		/// other language it returns empty.
		/// </summary>
		private static string GetVSLanguage() {
			if(SolriNex.Language.IsCSharp)
				return "CSharp";
			if(SolriNex.Language.IsBasic)
				return "VisualBasic";
			if(SolriNex.Language.IsCPlusPlus)
				return "VisualC";
			return string.Empty;
		}
		private static string GetUniqueFileName(string baseName) {
			ProjectElement project = SolriNex.Source.ActiveProject;
			if(project == null)
				return string.Empty;

			string result = baseName;
			string node = Path.GetDirectoryName(project.FilePath);
			string folder = Path.Combine(node, STR_PropertiesFolder);
			if(Directory.Exists(folder))
				node = folder;

			string ext = Path.GetExtension(baseName);

			// For example, if Resources.resx is taken, loop 1 tries Resources1.resx and loop 2
			// tries Resources2.resx. A project file counts as a clash by file name alone, whatever
			// its folder. After 999 tries, the last name is returned as it is.
			for(int loop = 1; loop < 1000; loop++) {
				bool exists = false;
				foreach(SourceFile sf in project.AllFiles) {
					if(Path.GetFileName(sf.Name) == result) {
						exists = true;
						break;
					}
				}
				if(!exists) {
					if(File.Exists(Path.Combine(node, result))) {
						exists = true;
					}
				}

				if(!exists) return result;

				result = Path.GetFileNameWithoutExtension(baseName) + loop.ToString() + ext;
			}
			return result;
		}

		public static string GetActiveProjectName() {
			ProjectElement activeProject = SolriNex.Source.ActiveProject;
			if(activeProject == null)
				return string.Empty;
			return activeProject.Name;
		}
		public static ProjectItem ExtractResourceTemplateFile(ResourceInfo info) {
			Solution2 solution = SolriNex.ApplicationObject.Solution as Solution2;
			if(solution == null) {
				Log.SendErrorWithStackTrace("SolriNex.ApplicationObject.Solution is null.");
				return null;
			}

			string activeProject = GetActiveProjectName();

			Project project = SolriNex.Solution.FindEnvDTEProject(activeProject);
			if(project == null) {
				Log.SendErrorWithStackTrace("Active EnvDTE.Project is null.");
				return null;
			}

			string itemPath = solution.GetProjectItemTemplate("Resource.zip", GetVSLanguage());

			ProjectItems destination = null;
			// The new item goes into the Properties project folder when one is found, otherwise
			// into the project root.
			ProjectItem item = SolriNex.Solution.FindProjectItemByName(project, STR_PropertiesFolder);
			if(item != null) {
				destination = item.ProjectItems;
			}
			else {
				destination = project.ProjectItems;
			}

			return AddResourceFromTemplate(project, destination, itemPath, activeProject, info);
		}
		public static ProjectItem FindProjectItemByName(string fileName) {
			Project activeProject = GetActiveEnvDTEProject();
			if(activeProject == null) {
				Log.SendErrorWithStackTrace("Active Project is null.");
				return null;
			}

			return SolriNex.Solution.FindProjectItemByName(activeProject, fileName);
		}
		public static ProjectItem FindProjectItemByPath(string fileName) {
			Project activeProject = GetActiveEnvDTEProject();
			if(activeProject == null) {
				Log.SendErrorWithStackTrace("Active Project is null.");
				return null;
			}

			return SolriNex.Solution.FindProjectItemByPath(activeProject, fileName);
		}
		public static Project GetActiveEnvDTEProject() {
			string activeProject = GetActiveProjectName();
			return SolriNex.Solution.FindEnvDTEProject(activeProject);
		}
		/// <summary>
		/// For example, Properties\Resources.resx in a project whose language extension is .cs
		/// gives Properties\Resources.Designer.cs.
		/// </summary>
		public static string GetDesignerFilePath(string resourceFilePath) {
			ProjectElement project = SolriNex.Source.ActiveProject;
			if(project == null)
				return string.Empty;

			string ext = SolriNex.Language.GetSupportedFileExtensions(project.Language);
			return System.IO.Path.ChangeExtension(resourceFilePath, STR_Designer + ext);
		}
		public static string GetNewResourceFilePath() {
			ProjectElement project = SolriNex.Source.ActiveProject;
			if(project == null)
				return string.Empty;

			string node = Path.GetDirectoryName(project.FilePath);
			string folder = Path.Combine(node, STR_PropertiesFolder);
			if(Directory.Exists(folder))
				node = folder;

			return Path.Combine(node, GetUniqueFileName(STR_ResourceFileName));
		}
		public static ProjectItem GetResourceProjectItem(ResourceInfo info, string fileName) {
			ProjectItem result;
			// A match on the given name is reused as it is: ResourceFileAdded stays false and no
			// undo units are recorded.
			if(!string.IsNullOrEmpty(fileName)) {
				result = FindProjectItemByName(fileName);
				if(result != null) {
					info.ResourceFileAdded = false;
					info.ResourceFilePath = GetResourceProjectItemFilePath(result);
					return result;
				}
			}

			result = ExtractResourceTemplateFile(info);
			if(result != null) {
				info.ResourceFileAdded = true;

				string activeProject = GetActiveProjectName();

				string fileCode = GetFileCode(info.ResourceFilePath);
				string designerFilePath = GetDesignerFilePath(info.ResourceFilePath);
				string designerCode = GetFileCode(designerFilePath);

				// Undo units are added in this order: the created files first, then their
				// additions to the project. The designer file is included only when the template
				// produced it.
				SolriNex.UndoStack.Add(new DevExpress.Refactor.Core.CreatedFileUndoUnit(info.ResourceFilePath, fileCode));

				if(info.DesignerFileAdded) {
					SolriNex.UndoStack.Add(new DevExpress.Refactor.Core.CreatedFileUndoUnit(designerFilePath, designerCode));
				}

				SolriNex.UndoStack.Add(new DevExpress.Refactor.Core.AddedProjectFileUndoUnit(activeProject, info.ResourceFilePath));

				if(info.DesignerFileAdded) {
					SolriNex.UndoStack.Add(new DevExpress.Refactor.Core.AddedProjectFileUndoUnit(activeProject, designerFilePath));
				}
			}
			return result;
		}
		public static string GetResourceProjectItemFilePath(ProjectItem item) {
			if(item == null)
				return string.Empty;

			string result = string.Empty;
			try {
				// FileNames is 1-based in EnvDTE; index 1 is the item's first file path.
				result = item.get_FileNames(1);
			}
			catch(Exception ex) {
				// A failure is logged and turned into an empty path, so callers get no exception.
				Log.SendException("Could not get ProjectItem's file path.", ex);
				result = string.Empty;
			}
			return result;
		}
		public static SourceFile GetResourceSourceFile(ResourceInfo info) {
			if(info == null)
				return null;

			ProjectElement project = SolriNex.Source.ActiveProject;
			if(project == null)
				return null;

			foreach(SourceFile sf in project.AllFiles) {
				// Files match only when the full path string is exactly equal to ResourceFilePath.
				if(sf.Name == info.ResourceFilePath) {
					return sf;
				}
			}
			return null;
		}
		public static void RunCustomTool(ProjectItem resProjectItem) {
			if(resProjectItem == null)
				return;

			try {
				// The item is saved first so that its generator runs on the current contents; a
				// failed save is ignored and the tool still runs.
				try {
					string resxFileName = resProjectItem.get_FileNames(1);
					resProjectItem.Save(resxFileName);
				}
				catch {
					// ignore save failures
				}

				// Items whose Object is not a VSProjectItem are skipped without a log entry.
				VSLangProj.VSProjectItem vsItem = resProjectItem.Object as VSLangProj.VSProjectItem;
				if(vsItem != null) {
					vsItem.RunCustomTool();
				}
			}
			catch(Exception ex) {
				Log.SendException("Could not run CustomTool", ex);
			}
		}
	}
}
