/*
 * Locates web.config files, loads the chosen one into an XmlDocument, and searches it for assembly
 * entries or an HTTP handler registration. The framework-wide file sits under the active
 * framework's config folder. Local files are found among a project's source files. Each lookup
 * walks element names one level at a time through configuration/system.web to pages/controls,
 * compilation/assemblies or httpHandlers, and returns null or false as soon as a level is missing
 * or has no children. Assembly searches try the global file before the project's, and within a
 * document they check controls before assemblies. Every public lookup reads the file from disk
 * again; nothing is cached.
 */
using System;
using System.Xml;
using XmlNode = System.Xml.XmlNode;
using XmlAttribute = System.Xml.XmlAttribute;
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using System.IO;

namespace DevExpress.SolriNex.Core {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class WebConfigHelper {
		/// <summary>
		/// A node with no children counts as missing, so a walk stops early on an empty element
		/// such as &lt;pages /&gt;.
		/// </summary>
		static bool NodeIsNullOrEmpty(XmlNode node) {
			return node == null || node.ChildNodes.Count == 0;
		}
		/// <summary>
		/// Returns the first direct child whose Name equals name exactly and case-sensitively. If
		/// sections repeat, only the first is searched, and deeper descendants are never visited.
		/// </summary>
		static XmlNode FindChildByName(XmlNode root, string name) {
			if(NodeIsNullOrEmpty(root))
				return null;
			for(int i = 0; i < root.ChildNodes.Count; i++)
				if(root.ChildNodes[i].Name == name)
					return root.ChildNodes[i];
			return null;
		}
		/// <summary>
		/// The final step is not tested for emptiness, so an empty &lt;controls/&gt; is returned;
		/// GetAssemblyFromGroup then rejects it with its own check.
		/// </summary>
		static XmlNode GetControlsFromConfig(XmlNode node) {
			if(NodeIsNullOrEmpty(node))
				return null;
			XmlNode child = FindChildByName(node, "configuration");
			if(NodeIsNullOrEmpty(child))
				return null;
			child = FindChildByName(child, "system.web");
			if(NodeIsNullOrEmpty(child))
				return null;
			child = FindChildByName(child, "pages");
			if(NodeIsNullOrEmpty(child))
				return null;
			child = FindChildByName(child, "controls");
			return child;
		}
		/// <summary>
		/// Same walk as GetControlsFromConfig, but through compilation and then assemblies.
		/// </summary>
		static XmlNode GetAssembliesFromConfig(XmlNode node) {
			if(NodeIsNullOrEmpty(node))
				return null;
			XmlNode child = FindChildByName(node, "configuration");
			if(NodeIsNullOrEmpty(child))
				return null;
			child = FindChildByName(child, "system.web");
			if(NodeIsNullOrEmpty(child))
				return null;
			child = FindChildByName(child, "compilation");
			if(NodeIsNullOrEmpty(child))
				return null;
			child = FindChildByName(child, "assemblies");
			return child;
		}
		/// <summary>
		/// Matches when the assembly attribute contains assemblyName anywhere. For example, "Web"
		/// matches assembly="System.Web.Extensions, Version=...". Comment nodes are excluded first
		/// because a non-element node's Attributes collection is null.
		/// </summary>
		static XmlNode GetAssembly(string assemblyName, XmlNode node) { 
			if(node == null || String.IsNullOrEmpty(assemblyName) || node is XmlComment)
				return null;
			XmlAttribute attribute = node.Attributes["assembly"];
			if(attribute == null || String.IsNullOrEmpty(attribute.Value))
				return null;
			if(attribute.Value.IndexOf(assemblyName) == -1)
				return null;
			return node;
		}
		/// <summary>
		/// Children are scanned in document order and the first match wins. If nothing matches,
		/// node keeps the last child's result, which is null.
		/// </summary>
		static XmlNode GetAssemblyFromGroup(string assemblyName, XmlNode groupRoot) {
			if(NodeIsNullOrEmpty(groupRoot))
				return null;
			XmlNode node = null;
			for(int i = 0; i < groupRoot.ChildNodes.Count; i++) {
				node = GetAssembly(assemblyName, groupRoot.ChildNodes[i]);
				if(node != null)
					return node;
			}
			return node;
		}
		/// <summary>
		/// Loads either the global or the project document and searches controls first, then
		/// assemblies. When the document can't be found, both section lookups get null and so does
		/// the result.
		/// </summary>
		static XmlNode GetAssemblyDefinition(string assemblyName, bool isGlobalConfig) {
			XmlNode configXml = GetConfigDocument(isGlobalConfig);
			XmlNode controlsNode = GetControlsFromConfig(configXml);
			XmlNode assembliesNode = GetAssembliesFromConfig(configXml);
			XmlNode result = GetAssemblyFromGroup(assemblyName, controlsNode);
			if(result == null) {
				result = GetAssemblyFromGroup(assemblyName, assembliesNode);
			}
			return result;
		}
		/// <summary>
		/// Compares only the file-name part of each SourceFile's Name, ignoring case, and returns
		/// the first hit. For example, "Admin\Web.Config" matches "web.config".
		/// </summary>
		static DevExpress.SolriNex.StructuralParser.SourceFile GetFileByName(DevExpress.SolriNex.StructuralParser.ProjectElement prj, string name) {
			if(prj == null || prj.AllFiles == null)
				return null;
			NodeList all = prj.AllFiles;
			if(all == null)
				return null;
			int count = all.Count;
			for(int i = 0; i < count; i++) {
				SourceFile file = all[i] as SourceFile;
				string fileName = Path.GetFileName(file.Name);
				if(string.Compare(fileName, name, true) == 0)
					return file;
			}
			return null;
		}
		/// <summary>
		/// Collects every match in AllFiles order, so a root web.config and one in a subfolder are
		/// both returned. A missing project or file list gives an empty array, not null.
		/// </summary>
		static DevExpress.SolriNex.StructuralParser.SourceFile[] GetFilesByName(DevExpress.SolriNex.StructuralParser.ProjectElement prj, string name) {
			ArrayList result = new ArrayList();
			if(prj == null)
				return new DevExpress.SolriNex.StructuralParser.SourceFile[0];
			NodeList all = prj.AllFiles;
			if(all == null)
				return new DevExpress.SolriNex.StructuralParser.SourceFile[0];
			int count = all.Count;
			for(int i = 0; i < count; i++) {
				SourceFile file = all[i] as SourceFile;
				string fileName = Path.GetFileName(file.Name);
				if(string.Compare(fileName, name, true) == 0)
					result.Add(file);
			}
			return result.ToArray(typeof(SourceFile)) as SourceFile[];
		}
		/// <summary>
		/// Both the attribute name and the whole value compare case-insensitively.
		/// </summary>
		static bool HasAttribute(XmlNode node, string name, string value) {
			for(int i = 0; i < node.Attributes.Count; i++) {
				XmlAttribute attr = node.Attributes[i];
				if(string.Compare(attr.Name, name, true) == 0 && string.Compare(attr.Value, value, true) == 0)
					return true;
			}
			return false;
		}
		/// <summary>
		/// An &lt;add&gt; element counts only when it carries both verb GET,HEAD and path
		/// ScriptResource.axd.
		/// </summary>
		static bool IsAjaxNode(XmlNode node) {
			if(node == null || string.Compare(node.Name, "add", true) != 0)
				return false;
			return
				HasAttribute(node, "verb", "GET,HEAD") &&
				HasAttribute(node, "path", "ScriptResource.axd");
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GetConfigPath(bool isGlobalConfig) {
			ISourceModelService srcSrv = DevExpress.SolriNex.StructuralParser.ParserServices.SourceModelService;
			return GetConfigPath(srcSrv.ActiveProject, isGlobalConfig);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GetConfigPath(DevExpress.SolriNex.StructuralParser.ProjectElement prj, bool isGlobalConfig) {
			string result = string.Empty;
			string filename = "web.config";
			if(isGlobalConfig) {
				string fxPath = DevExpress.SolriNex.StructuralParser.FrameworkHelper.GetActiveFrameworkPath();
				if(String.IsNullOrEmpty(fxPath))
					return result;
				string config = Path.Combine(fxPath, "config");
				result = Path.Combine(config, filename);
			}
			else {
				if(prj == null || prj.AllFiles == null)
					return result;
				SourceFile file = GetFileByName(prj, filename);
				if(file == null)
					return result;
				result = file.FilePath;
			}
			return result;
		}
		/// <summary>
		/// Gathers the FilePath of every web.config in the project and skips null entries.
		/// </summary>
		public static string[] GetLocalConfigPaths(DevExpress.SolriNex.StructuralParser.ProjectElement prj) {
			SourceFile[] files = GetFilesByName(prj, "web.config");
			if(files == null)
				return new string[0];
			ArrayList list = new ArrayList();
			for(int i = 0; i < files.Length; i++) {
				SourceFile file = files[i];
				if(file != null)
					list.Add(file.FilePath);
			}
			return list.ToArray(typeof(string)) as String[];
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static XmlDocument GetConfigDocument(bool isGlobalConfig) {
			string path = GetConfigPath(isGlobalConfig);
			if(path == null || path.Length == 0 || !File.Exists(path))
				return null;
			XmlTextReader reader = new XmlTextReader(path);
			reader.XmlResolver = null;
			try {
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);
				return doc;
			} finally {
				reader.Close();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool AssemblyIsDefinedInConfig(string assemblyName) {
			return GetAssemblyDefinition(assemblyName) != null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static XmlNode GetAssemblyDefinition(string assemblyName) {
			XmlNode result = GetAssemblyDefinition(assemblyName, true);
			if(result == null) {
				return GetAssemblyDefinition(assemblyName, false);
			}
			return result;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool ConfigContainsAjaxSection() {
			XmlNode configXml = GetConfigDocument(false);
			if(NodeIsNullOrEmpty(configXml))
				return false;
			XmlNode child = FindChildByName(configXml, "configuration");
			if(NodeIsNullOrEmpty(child))
				return false;
			child = FindChildByName(child, "system.web");
			if(NodeIsNullOrEmpty(child))
				return false;
			child = FindChildByName(child, "httpHandlers");
			if(NodeIsNullOrEmpty(child))
				return false;
			for(int i = 0; i < child.ChildNodes.Count; i++)
				if(IsAjaxNode(child.ChildNodes[i]))
					return true;
			return false;
		}
	}
}
