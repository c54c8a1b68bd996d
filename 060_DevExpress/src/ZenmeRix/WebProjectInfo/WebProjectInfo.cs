using System.Collections.Specialized;
using EnvDTE;

namespace DevExpress.ZenmeRix.WebProjectInfo
{
	/// <summary>
	/// What the core reads of a web site project: its assembly references, by the host version's
	/// web site automation.
	/// </summary>
	public abstract class WebProjectInfo
	{
		Project _Project;

		protected WebProjectInfo(Project project)
		{
			_Project = project;
		}

		public abstract WebSiteReferenceInfo[] GetAssemblyReferences();
		/// <summary>
		/// The references by path (or strong name), each with the full name of the project it
		/// refers to, or empty.
		/// </summary>
		public abstract NameValueCollection GetReferences();
		public abstract string[] AssemblyReferences { get; }

		public Project Project
		{
			get { return _Project; }
		}
	}
}
