/*
 * Feeds the web project manager hand-written fakes of the automation interfaces, so a web site's
 * references can be read without a running IDE. FakeProject's Object is the site, and FakeWebSite
 * holds the references and also serves as its own reference collection. The test checks that only
 * a project whose Object is a web site counts as a web project. A reference is keyed by its full
 * path when it has one, otherwise by its strong name, and its value is the full name of the
 * project it comes from, or empty. A reference with neither path nor strong name is left out.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.ZenmeRix.WebProjectInfo;
using EnvDTE;
using Xunit;

namespace SolriNex.Tests.Projects
{
	// A web site project's references as the project loader reads them: the host's web site object, through
	// the web project manager the core uses.
	public class WebProjectInfoTests
	{
		[Fact]
		public void WebSiteReferencesAreKeyedByPathOrStrongName()
		{
			// The library project has no automation object, so IsWebProject is false for it.
			FakeProject library = new FakeProject(null, @"C:\src\Library\Library.csproj");
			FakeWebSite site = new FakeWebSite();
			site.Add(new FakeReference("System.Web", @"C:\fw\System.Web.dll", "System.Web, Version=2.0.0.0", null));
			site.Add(new FakeReference("Library", "", "Library, Version=1.0.0.0", library));
			// Neither a path nor a strong name, so this reference is missing from the keys.
			site.Add(new FakeReference("Nothing", "", "", null));
			FakeProject project = new FakeProject(site, @"C:\src\Site\");
			WebProjectManager manager = new WebProjectManager90();

			Assert.True(manager.IsWebProject(project));
			Assert.False(manager.IsWebProject(library));
			NameValueCollection references = manager.CreateProjectInfo(project).GetReferences();

			// Keys keep the site's order: the file reference is keyed by its path, and the project
			// reference, which has an empty path, by its strong name.
			Assert.Equal(new string[] { @"C:\fw\System.Web.dll", "Library, Version=1.0.0.0" }, references.AllKeys);
			// A reference to a file, not to a project, maps to an empty string.
			Assert.Equal("", references[@"C:\fw\System.Web.dll"]);
			Assert.Equal(library.FullName, references["Library, Version=1.0.0.0"]);
		}

		class FakeReference : VsWebSite.AssemblyReference
		{
			readonly string _Name, _FullPath, _StrongName;
			readonly Project _ReferencedProject;
			public FakeReference(string name, string fullPath, string strongName, Project referencedProject)
			{
				_Name = name; _FullPath = fullPath; _StrongName = strongName; _ReferencedProject = referencedProject;
			}
			public string Name { get { return _Name; } }
			public string FullPath { get { return _FullPath; } }
			public string StrongName { get { return _StrongName; } }
			public Project ContainingProject { get { return null; } }
			public Project ReferencedProject { get { return _ReferencedProject; } }
		}

		class FakeWebSite : VsWebSite.VSWebSite, VsWebSite.AssemblyReferences
		{
			readonly List<VsWebSite.AssemblyReference> _References = new List<VsWebSite.AssemblyReference>();
			public void Add(VsWebSite.AssemblyReference reference) { _References.Add(reference); }
			/// <summary>
			/// The index counts from 1, as COM collections do, so Item(1) returns _References[0].
			/// </summary>
			public VsWebSite.AssemblyReference Item(object index) { return _References[(int)index - 1]; }
			public int Count { get { return _References.Count; } }
			/// <summary>
			/// The site returns itself as its References collection, since it implements
			/// AssemblyReferences as well.
			/// </summary>
			public VsWebSite.AssemblyReferences References { get { return this; } }
			public VsWebSite.VSWebSiteEvents VSWebSiteEvents { get { return null; } }
		}

		/// <summary>
		/// Only Object and FullName carry data: Name, FileName and UniqueName all return the path,
		/// and every other member returns null, false, true or empty, or does nothing.
		/// </summary>
		class FakeProject : Project
		{
			readonly object _Object;
			readonly string _FullName;
			public FakeProject(object automationObject, string fullName) { _Object = automationObject; _FullName = fullName; }
			public object Object { get { return _Object; } }
			public string FullName { get { return _FullName; } }
			public string Name { get { return _FullName; } set { } }
			public string FileName { get { return _FullName; } }
			public bool IsDirty { get { return false; } set { } }
			public EnvDTE.Projects Collection { get { return null; } }
			public void SaveAs(string NewFileName) { }
			public DTE DTE { get { return null; } }
			public string Kind { get { return ""; } }
			public ProjectItems ProjectItems { get { return null; } }
			public Properties Properties { get { return null; } }
			public string UniqueName { get { return _FullName; } }
			public object get_Extender(string ExtenderName) { return null; }
			public object ExtenderNames { get { return null; } }
			public string ExtenderCATID { get { return ""; } }
			public bool Saved { get { return true; } set { } }
			public ConfigurationManager ConfigurationManager { get { return null; } }
			public Globals Globals { get { return null; } }
			public void Save(string FileName) { }
			public ProjectItem ParentProjectItem { get { return null; } }
			public CodeModel CodeModel { get { return null; } }
			public void Delete() { }
		}
	}
}
