using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Finds the framework's folders and the files of the assemblies that are referenced by name
	/// only.
	/// </summary>
	public static class FrameworkHelper
	{
		/// <summary>
		/// The folder of the running framework version, which holds its assemblies and its config
		/// folder.
		/// </summary>
		public static string GetActiveFrameworkPath()
		{
			return RuntimeEnvironment.GetRuntimeDirectory();
		}
		/// <summary>
		/// The folder that holds every installed framework version.
		/// </summary>
		public static string GetFrameworkRootPath()
		{
			string active = GetActiveFrameworkPath().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			return Path.GetDirectoryName(active) + Path.DirectorySeparatorChar;
		}
		/// <summary>
		/// The file of the named assembly (a simple or a full name, with or without ".dll"): from the
		/// running framework's folder, else where the runtime finds it; null when it is not found.
		/// </summary>
		public static string GetAssemblyPath(string assemblyName)
		{
			return FindAssembly(GetActiveFrameworkPath(), assemblyName);
		}
		/// <summary>
		/// The file of the named assembly among the newest installed Silverlight's assemblies;
		/// null when it is not found.
		/// </summary>
		public static string GetSilverlightAssemblyPath(string assemblyName)
		{
			string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Microsoft Silverlight");
			if (!Directory.Exists(root))
				return null;
			string[] versions = Directory.GetDirectories(root);
			Array.Sort(versions);
			for (int i = versions.Length - 1; i >= 0; i--)
			{
				string path = FindFile(versions[i], GetSimpleName(assemblyName));
				if (path != null)
					return path;
			}
			return null;
		}

		static string GetSimpleName(string assemblyName)
		{
			string name = assemblyName.Trim();
			int comma = name.IndexOf(',');
			if (comma >= 0)
				name = name.Substring(0, comma).Trim();
			if (name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
				name = name.Substring(0, name.Length - 4);
			return name;
		}
		static string FindFile(string folder, string simpleName)
		{
			string path = Path.Combine(folder, simpleName + ".dll");
			return File.Exists(path) ? path : null;
		}
		static string FindAssembly(string folder, string assemblyName)
		{
			if (String.IsNullOrEmpty(assemblyName))
				return null;
			string path = FindFile(folder, GetSimpleName(assemblyName));
			if (path != null)
				return path;
			try
			{
				string name = assemblyName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? GetSimpleName(assemblyName) : assemblyName;
				return Assembly.ReflectionOnlyLoad(name).Location;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
