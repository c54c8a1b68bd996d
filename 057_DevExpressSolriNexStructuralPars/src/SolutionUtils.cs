using System;
using System.IO;
using System.Xml;
using EnvDTE;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Reads what the automation model does not hand out from the project's own file.
	/// </summary>
	public static class SolutionUtils
	{
		/// <summary>
		/// The project type guids that the project file lists (ProjectTypeGuids), or an empty
		/// string when it lists none or has no file on disk.
		/// </summary>
		public static string GetProjectTypeGuids(Project project)
		{
			if (project == null)
				return String.Empty;
			string fileName = project.FullName;
			if (String.IsNullOrEmpty(fileName) || !File.Exists(fileName))
				return String.Empty;
			XmlDocument document = new XmlDocument();
			document.Load(fileName);
			foreach (System.Xml.XmlNode node in document.GetElementsByTagName("ProjectTypeGuids"))
				return node.InnerText.Trim();
			return String.Empty;
		}
	}
}
