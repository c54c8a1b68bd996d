/*
 * Places Visual Studio project and item template files from embedded resources into template
 * folders. For each template, WizardFileInfo records the C# or Visual Basic project type GUID, a
 * location token, a relative folder, the resource name and the target file name. The
 * VSWizardsInstaller constructor creates and registers the version configuration, collects the
 * list from the subclass's C# and Visual Basic overrides, and replaces the LanguageID token in
 * relative paths. It then gives its base installer the list, the template root folders under the
 * Visual Studio install folder, and, through the VS 8.0 and 9.0 subclasses, the extraction of each
 * resource.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace DevExpress.ZenmeRix.Installer {
	/// <summary>
	/// All values are fixed at construction except RelativePath, which ReplaceLanguageId rewrites.
	/// </summary>
	public class WizardFileInfo {
		private string projectGUID;
		private string location;
		private string relativePath;
		private string fileName;
		private string resourceFileName;

		/// <summary>
		/// The resource name comes before the target file name here, the reverse of the field
		/// order; the Add helpers pass item, then file, to match.
		/// </summary>
		public WizardFileInfo(string projectGUID, string location, string relativePath, string resourceFileName, string fileName) {
			this.projectGUID = projectGUID;
			this.location = location;
			this.relativePath = relativePath;
			this.fileName = fileName;
			this.resourceFileName = resourceFileName;
		}
		public string ProjectGUID { 
			get {
				return projectGUID; 
			} 
		}
		public string Location { 
			get {
				return location; 
			}
		}
		public string RelativePath {
			get {
				return relativePath;
			}
			set {
				relativePath = value;
			}
		}
		public string FileName { 
			get {
				return fileName; 
			}
		}
		public string ResourceFileName { 
			get {
				return resourceFileName; 
			}
		}
	}

	public abstract class VSWizardsInstaller : BaseZenmeRixWizardsInstaller {
		private VSConfiguration configuration;
		private WizardFileInfo[] wizardFiles;

		protected abstract void AddCsWizardFiles(ArrayList wf);
		protected abstract void AddVbWizardFiles(ArrayList wf);
		protected abstract VSConfiguration CreateConfiguration();

		/// <summary>
		/// configuration must be assigned before LoadWizardFiles, because the language lookup reads
		/// its InstallDir. Subclass overrides run here, before their own constructor bodies.
		/// </summary>
		public VSWizardsInstaller() {
			configuration = CreateConfiguration();
			AddConfiguration(configuration);
			LoadWizardFiles();
		}
		/// <summary>
		/// Local helpers tag a file with the item template token and Project helpers with the
		/// project template token; the Cs and Vb prefixes pick the project type GUID.
		/// </summary>
		protected void AddCsLocalItem(ArrayList wf, string folder, string item, string file) {
			wf.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocItemTemplatesDir, folder, item, file));
		}
		protected void AddCsProjectItem(ArrayList wf, string folder, string item, string file) {
			wf.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocProjectTemplatesDir, folder, item, file));
		}
		protected void AddVbLocalItem(ArrayList wf, string folder, string item, string file) {
			wf.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocItemTemplatesDir, folder, item, file));
		}
		protected void AddVbProjectItem(ArrayList wf, string folder, string item, string file) {
			wf.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocProjectTemplatesDir, folder, item, file));
		}

		private void LoadWizardFiles() {
			ArrayList wf = new ArrayList();
			AddCsWizardFiles(wf);
			AddVbWizardFiles(wf);
			// ToArray with a type throws if the list holds anything other than WizardFileInfo.
			wizardFiles = (WizardFileInfo[])wf.ToArray(typeof(WizardFileInfo));
			ReplaceLanguageId(wizardFiles);
		}
		private string GetVsLanguageId() {
			// Locale folder names are probed in this order under the install folder, and the first
			// existing one wins; when none exists, the first name is the default.
			string[] codesArray = { "1033", "1041", "1031", "1036", "1034", "1040", "2052", "1042" };
			// If the version is not installed, InstallDir is empty and each name is checked
			// relative to the current directory.
			string vsInstallDir = configuration.InstallDir;
			foreach (string code in codesArray) {
				string path = Path.Combine(vsInstallDir, code);
				if (Directory.Exists(path)) {
					return code;
				}
			}
			return "1033";
		}
		private void ReplaceLanguageId(WizardFileInfo[] files) {
			if (files == null || files.Length == 0) return;
			string languageId = GetVsLanguageId();
			foreach (WizardFileInfo file in files) {
				string value = file.RelativePath;
				// Replace swaps every occurrence. For example, CSharp\$(LanguageID) becomes
				// CSharp\1031 when 1031 is the first folder found.
				if (value != null && value.Length > 0 && value.IndexOf(StrConstants.LanguageID) >= 0) {
					value = value.Replace(StrConstants.LanguageID, languageId);
					file.RelativePath = value;
				}
			}
		}

		/// <summary>
		/// The result depends only on the configuration, so both languages get the same
		/// ItemTemplates root, and a missing configuration gives null.
		/// </summary>
		protected override string GetItemTemplatesPath(string projectGUID) {
			if (currentCfg == null) return null;
			string dir = currentCfg.InstallDir;
			return Path.Combine(dir,"ItemTemplates");
		}
		protected override string GetProjectsTemplatesPath(string projectGUID) {
			if (currentCfg == null) 
				return null;
			string dir = currentCfg.InstallDir;
			return Path.Combine(dir,"ProjectTemplates");
		}
		/// <summary>
		/// Returns the array built in the constructor rather than a copy, so changes made by
		/// callers persist.
		/// </summary>
		protected override WizardFileInfo[] WizardFiles {
			get {
				return wizardFiles;
			}
		}
	}
	[RunInstaller(true)]
	public class VS8WizardsInstaller : VSWizardsInstaller {
		protected override VSConfiguration CreateConfiguration() {
			return new VSConfiguration80();
		}
		protected override void ExtractWizardFile(WizardFileInfo wfi, string path) {
			// Resource name example:
			// DevExpress.ZenmeRix.Installer.ZenmeRix.TemplatesVS2005.CSharp.Item.DXOptionsPage.zip.
			string resourceName = StrConstants.ManifestPath + ".ZenmeRix.TemplatesVS2005." + wfi.ResourceFileName;
			// The target folder is created if needed, and any existing file, read-only or not, is
			// overwritten.
			ResourceUtils.ExtractResourceStream(Assembly.GetExecutingAssembly(), resourceName, path);
		}

		protected override void AddCsWizardFiles(ArrayList wf) {
			// Version 8.0 puts item templates straight in the language folder, while version 9.0
			// puts them in a ZenmeRix subfolder.
			AddCsLocalItem(wf, "CSharp", "CSharp.Item.DXOptionsPage.zip", "DXOptionsPage.zip");
			AddCsLocalItem(wf, "CSharp", "CSharp.Item.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddCsLocalItem(wf, "CSharp", "CSharp.Item.DXToolWindow.zip", "DXToolWindow.zip");

			// Resource names carry a language and kind prefix that the target names drop, so C#
			// and Visual Basic files with the same target name stay apart only by their folders.
			// Each language's project folder also gets a ZenmeRix.vstdir file under the same name.
			AddCsProjectItem(wf, @"CSharp\ZenmeRix", "ZenmeRix.vstdir", "ZenmeRix.vstdir");
			AddCsProjectItem(wf, @"CSharp\ZenmeRix", "CSharp.Project.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddCsProjectItem(wf, @"CSharp\ZenmeRix", "CSharp.Project.DXToolWindowPlugIn.zip", "DXToolWindowPlugIn.zip");
		}

		protected override void AddVbWizardFiles(ArrayList wf) {
			AddVbLocalItem(wf, "VisualBasic", "VisualBasic.Item.DXOptionsPage.zip", "DXOptionsPage.zip");
			AddVbLocalItem(wf, "VisualBasic", "VisualBasic.Item.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddVbLocalItem(wf, "VisualBasic", "VisualBasic.Item.DXToolWindow.zip", "DXToolWindow.zip");

			AddVbProjectItem(wf, @"VisualBasic\ZenmeRix", "ZenmeRix.vstdir", "ZenmeRix.vstdir");
			AddVbProjectItem(wf, @"VisualBasic\ZenmeRix", "VisualBasic.Project.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddVbProjectItem(wf, @"VisualBasic\ZenmeRix", "VisualBasic.Project.DXToolWindowPlugIn.zip", "DXToolWindowPlugIn.zip");
		}
	}

	[RunInstaller(true)]
	public class VS9WizardsInstaller : VSWizardsInstaller {
		protected override VSConfiguration CreateConfiguration() {
			return new VSConfiguration90();
		}
		protected override void ExtractWizardFile(WizardFileInfo wfi, string path) {
			// Same as the 8.0 extraction but with the TemplatesVS2008 resource prefix.
			string resourceName = StrConstants.ManifestPath + ".ZenmeRix.TemplatesVS2008." + wfi.ResourceFileName;
			ResourceUtils.ExtractResourceStream(Assembly.GetExecutingAssembly(), resourceName, path);
		}

		protected override void AddCsWizardFiles(ArrayList wf) {
			// Here item templates use a ZenmeRix subfolder like the project templates, though
			// under the item template root rather than the project one.
			AddCsLocalItem(wf, @"CSharp\ZenmeRix", "CSharp.Item.DXOptionsPage.zip", "DXOptionsPage.zip");
			AddCsLocalItem(wf, @"CSharp\ZenmeRix", "CSharp.Item.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddCsLocalItem(wf, @"CSharp\ZenmeRix", "CSharp.Item.DXToolWindow.zip", "DXToolWindow.zip");

			AddCsProjectItem(wf, @"CSharp\ZenmeRix", "ZenmeRix.vstdir", "ZenmeRix.vstdir");
			AddCsProjectItem(wf, @"CSharp\ZenmeRix", "CSharp.Project.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddCsProjectItem(wf, @"CSharp\ZenmeRix", "CSharp.Project.DXToolWindowPlugIn.zip", "DXToolWindowPlugIn.zip");
		}

		protected override void AddVbWizardFiles(ArrayList wf) {
			AddVbLocalItem(wf, @"VisualBasic\ZenmeRix", "VisualBasic.Item.DXOptionsPage.zip", "DXOptionsPage.zip");
			AddVbLocalItem(wf, @"VisualBasic\ZenmeRix", "VisualBasic.Item.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddVbLocalItem(wf, @"VisualBasic\ZenmeRix", "VisualBasic.Item.DXToolWindow.zip", "DXToolWindow.zip");

			AddVbProjectItem(wf, @"VisualBasic\ZenmeRix", "ZenmeRix.vstdir", "ZenmeRix.vstdir");
			AddVbProjectItem(wf, @"VisualBasic\ZenmeRix", "VisualBasic.Project.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddVbProjectItem(wf, @"VisualBasic\ZenmeRix", "VisualBasic.Project.DXToolWindowPlugIn.zip", "DXToolWindowPlugIn.zip");
		}
	}
}
