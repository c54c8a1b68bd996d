/*
 * Builds the resource-file submenu for a refactoring and maps the chosen submenu item back to a
 * target file name. SetupDisplayName lists the .resx files of the active project under a "create
 * new" entry. GetTargetResourceFileName later turns the picked item into a file name. That entry,
 * or no item, becomes an empty string.
 */
namespace Refactor_Resources {
	using System.Collections.Generic;
	using System.IO;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.Core;
	using DevExpress.Refactor.Core;

	internal sealed class MenuHelper {

		/// <summary>
		/// Serves both as a submenu label and as the sentinel that GetTargetResourceFileName maps
		/// to an empty string.
		/// </summary>
		public const string CreateNewFile = "Create new resource file";

		/// <summary>
		/// Returns only the file name of each .resx file, so two files with the same name in
		/// different folders collapse into one entry. With no active project the list is empty.
		/// </summary>
		static List<string> EnumerateResxFiles() {
			List<string> fileList = new List<string>();

			ProjectElement project = SolriNex.Source.ActiveProject;
			if(project == null)
				return fileList;

			foreach(object item in project.AllFiles) {
				ISourceFile sourceFile = item as ISourceFile;
				if(sourceFile == null)
					continue;

				string fileName = sourceFile.Name;
				string ext = Path.GetExtension(fileName);
				if(ext == ".resx") {
					string shortFileName = Path.GetFileName(fileName);
					if(!fileList.Contains(shortFileName))
						fileList.Add(shortFileName);
				}
			}
			fileList.Sort();
			return fileList;
		}

		public static string GetTargetResourceFileName(SubMenuItem subMenuItem) {
			if(subMenuItem == null)
				return string.Empty;
			string name = subMenuItem.Name;
			if(name == CreateNewFile)
				return string.Empty;
			return name;
		}

		/// <summary>
		/// Adds items only when at least one .resx file exists: the create-new entry first, then
		/// the sorted names.
		/// </summary>
		public static void SetupDisplayName(CheckAvailabilityEventArgs ea) {
			List<string> list = EnumerateResxFiles();
			if(list != null && list.Count > 0) {
				ea.AddSubMenuItem(CreateNewFile);
				foreach(string item in list)
					ea.AddSubMenuItem(item);
			}
		}

	}
}
