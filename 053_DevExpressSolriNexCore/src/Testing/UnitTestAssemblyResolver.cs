using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DevExpress.SolriNex.Core.Testing
{
	/// <summary>
	/// Made inside a test domain before its UnitTestDomain: loads the assemblies the domain needs
	/// (the core, the test frameworks' plug-ins) and resolves the assemblies they reference from
	/// those already loaded, then from the folders they were loaded from and the domain's own folder.
	/// </summary>
	[Serializable]
	public class UnitTestAssemblyResolver : MarshalByRefObject
	{
		readonly List<string> _Folders = new List<string>();

		public UnitTestAssemblyResolver(string tempPath)
		{
			if (!string.IsNullOrEmpty(tempPath))
				_Folders.Add(tempPath);
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Loads an assembly by its path, or by its name when no such file is there.
		/// </summary>
		public void LoadAssembly(string assembly)
		{
			Assembly loaded = File.Exists(assembly) ? Assembly.LoadFrom(assembly) : Assembly.Load(assembly);
			string folder = Path.GetDirectoryName(loaded.Location);
			if (!string.IsNullOrEmpty(folder) && !_Folders.Contains(folder))
				_Folders.Add(folder);
		}

		Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			string name = new AssemblyName(args.Name).Name;
			foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
				if (loaded.FullName == args.Name || loaded.GetName().Name == name)
					return loaded;
			foreach (string folder in _Folders)
				foreach (string extension in new string[] { ".dll", ".exe" })
				{
					string path = Path.Combine(folder, name + extension);
					if (File.Exists(path))
						return Assembly.LoadFrom(path);
				}
			return null;
		}
	}
}
