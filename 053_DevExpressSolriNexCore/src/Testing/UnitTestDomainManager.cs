/*
 * Keeps one isolated AppDomain per test assembly, cached in a table keyed by the name
 * GetCorrectFileName resolves. GetDomain creates a domain on first request. MakeAppDomain sets up
 * shadow copying from the assembly's folder, CreateResolverForDomain installs an assembly resolver
 * in it, and a UnitTestDomain is created inside it and handed the provider tasks. When event
 * handling is on, a project build drops and unloads that project's domain, so the next request
 * creates a new one. KillDomain, the build handler and Destroy each destroy the UnitTestDomain
 * before unloading its AppDomain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using EnvDTE;

using DevExpress.SolriNex.Diagnostics.Messages;
using DevExpress.SolriNex.StructuralParser;
namespace DevExpress.SolriNex.Core.Testing
{
	#region UnitTestDomainManager
	///<summary>
	///	Domain manager. Creates, destroys and manages test domains.
	/// </summary>
	[Serializable]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class UnitTestDomainManager : MarshalByRefObject
	{
		#region Vars
		/// <summary>
		/// Maps each resolved file key to its UnitTestDomain; Destroy sets it to null.
		/// </summary>
		Hashtable _Domains;
		bool _HandleEvents;
		Dictionary<string, List<Type>> _ProvidersTasks;
		#endregion

		#region Init
		public UnitTestDomainManager() : this(true, null)
		{
		}

		public UnitTestDomainManager(bool handleEvents, Dictionary<string, List<Type>> providersTasks)
		{
			_Domains = new Hashtable();
			_HandleEvents = handleEvents;
			_ProvidersTasks = providersTasks;

			if (_HandleEvents)
				EventNexus.ProjectBuildBegin += new BuildProjectBeginHandler(EventNexus_ProjectBuildBegin);
		}
		#endregion

		/// <summary>
		/// Reduces the input to the part after its last backslash, so "C:\src\Foo.csproj" becomes
		/// "Foo.csproj". With no extension, that name goes to AssemblySearcher as a project name.
		/// With an extension containing "proj", the first solution project whose full name ends
		/// with it is mapped the same way. Any other input, or a project file that no project
		/// matches, is returned unchanged.
		/// </summary>
		private string GetCorrectFileName(string file)
		{
			if (string.IsNullOrEmpty(file))
				return string.Empty;

			string fileName = file;
			while (fileName.Contains("\\"))
				fileName = fileName.Remove(0, 1);

			string ext = Path.GetExtension(fileName);
			if (string.IsNullOrEmpty(ext))
                return AssemblySearcher.FindByProjectName(fileName);

			if (ext.Contains("proj"))
			{
				foreach (ProjectElement project in SolriNex.Source.ActiveSolution.AllProjects)
				{
					if (project.FullName.EndsWith(fileName))
					{
                        return AssemblySearcher.FindByProjectName(project.Name);
					}
				}
			}
			return file;
		}

		#region Private Implementation
		/// <summary>
		/// Shadow copying makes the domain load copies of the assemblies, so the files in
		/// sourcePath are not locked while the domain is alive.
		/// </summary>
		private AppDomain MakeAppDomain(string domainName, string sourcePath, string tempPath, string configFile)
		{
			AppDomainSetup ads = new AppDomainSetup();
			ads.ApplicationName = "Tests";
			ads.ShadowCopyFiles = "true";
			ads.ShadowCopyDirectories = sourcePath;
			ads.ApplicationBase = sourcePath;
			ads.ConfigurationFile = configFile;
			return AppDomain.CreateDomain(domainName, null, ads);
		}

        private UnitTestDomain CreateDomain(string file, string[] assemliesToLoad)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return null;
			UnitTestDomain domain = _Domains[file] as UnitTestDomain;

			if (domain != null)
				return domain;

			string projectName = Path.GetFileNameWithoutExtension(file);
			string sourcePath = Path.GetDirectoryName(file);
			string tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Path.Combine(tempPath, Path.GetFileName(file));

			AppDomain appDomain = MakeAppDomain(projectName, sourcePath, tempPath, string.Format("{0}.config", file));

			try
			{
				CreateResolverForDomain(appDomain, tempPath, assemliesToLoad);

				// Create our test runner object in that domain.
				Type type = typeof(UnitTestDomain);
				object testDomainObject = appDomain.CreateInstanceAndUnwrap(type.Assembly.FullName, type.FullName, false,
					BindingFlags.Default, null, new object[] {appDomain, file}, null, null, null);
				UnitTestDomain testDomain = (UnitTestDomain) testDomainObject;
				testDomain.SetTaskInstances(_ProvidersTasks);
				return testDomain;
			}
			catch (Exception e)
			{
				Log.SendException(e);
				return null;
			}
		}

		/// <summary>
		/// The resolver first loads the assembly that defines it, then each extra assembly name in
		/// order; a null or empty list adds nothing.
		/// </summary>
		private void CreateResolverForDomain(AppDomain domain, string tempPath, string[] assemliesToLoad)
		{
			// Create resolver for domain, from the core's file: the domain's own folder is the test assembly's.
			Type resolverType = typeof(UnitTestAssemblyResolver);
			object resolverObj = domain.CreateInstanceFromAndUnwrap(resolverType.Assembly.Location, resolverType.FullName,
				false, BindingFlags.Default, null, new object[] {tempPath}, null, null, null);

			UnitTestAssemblyResolver resolver = (UnitTestAssemblyResolver) resolverObj;
			resolver.LoadAssembly(resolverType.Assembly.FullName);

			if (assemliesToLoad != null && assemliesToLoad.Length > 0)
			{
				foreach (string assembly in assemliesToLoad)
				{
					resolver.LoadAssembly(assembly);
				}
			}
		}
		#endregion

		#region Public Implementation
		/// <summary>
		/// A null lease has no expiry, so proxies to this object held in other domains stay usable.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			// This object never "dies"
			return null;
		}

        /// <summary>
        /// A domain is stored only after it is created successfully, so a failed attempt is retried
        /// on the next call. The cache key comes from GetCorrectFileName, while the domain itself
        /// is created for the assembly that AssemblySearcher finds for the project name.
        /// </summary>
        public UnitTestDomain GetDomain(string projectName, string[] assemliesToLoad)
        {
            if (string.IsNullOrEmpty(projectName))
                return null;
			string file = GetCorrectFileName(projectName);
			UnitTestDomain domain = _Domains[file] as UnitTestDomain;

			if (domain == null)
			{
                domain = CreateDomain(AssemblySearcher.FindByProjectName(projectName), assemliesToLoad);
				if (domain != null)
					_Domains.Add(file, domain);
			}
			return domain;
		}

		/// <summary>
		/// Unsubscribes from build events first, then destroys and unloads every cached domain and
		/// discards the table. A second call finds the table null and returns right after
		/// unsubscribing.
		/// </summary>
		public void Destroy()
		{
			if (_HandleEvents)
				EventNexus.ProjectBuildBegin -= new BuildProjectBeginHandler(EventNexus_ProjectBuildBegin);

			if (_Domains == null)
				return;

			foreach (object d in _Domains.Values)
			{
				UnitTestDomain domain = d as UnitTestDomain;

				if (domain != null && domain.InnerDomain != null)
				{
                    domain.Destroy();
                    if (domain != null && domain.InnerDomain != null)
                        AppDomain.Unload(domain.InnerDomain);
				}
			}
			_Domains.Clear();
			_Domains = null;
		}

        /// <summary>
        /// Finds the domain's key by comparing references across the table. A domain that is not
        /// cached is left alone; otherwise it is removed from the table, then destroyed and
        /// unloaded.
        /// </summary>
        public void KillDomain(UnitTestDomain domain)
        {
            if (domain == null)
                return;

            string project = string.Empty;
            foreach(DictionaryEntry item in _Domains)
            {
                if (item.Value == domain)
                {
                    project = item.Key as string;
                    break;
                }
            }
        
            if (string.IsNullOrEmpty(project))
                return;
            _Domains.Remove(project);
            domain.Destroy();
            if (domain != null && domain.InnerDomain != null)
                AppDomain.Unload(domain.InnerDomain);
        }

		/// <summary>
		/// Aborts every cached domain but keeps each one in the table.
		/// </summary>
		public void AbortTestRun()
		{
			foreach (UnitTestDomain domain in _Domains.Values)
			{
				domain.Abort();
			}
		}
		#endregion

		/// <summary>
		/// Only the project argument is used. Its resolved key selects the domain to destroy and
		/// unload, and removing that key lets the next GetDomain build a new domain.
		/// </summary>
		private void EventNexus_ProjectBuildBegin(string project, string projectConfiguration, string platform, string solutionConfiguration)
		{
			string file = GetCorrectFileName(project);

			if (string.IsNullOrEmpty(file))
				return;

			UnitTestDomain domain = _Domains[file] as UnitTestDomain;

			if (domain == null)
				return;
			domain.Destroy();
            if (domain != null && domain.InnerDomain != null)
                AppDomain.Unload(domain.InnerDomain);
			_Domains.Remove(file);
		}
	}
	#endregion
}
