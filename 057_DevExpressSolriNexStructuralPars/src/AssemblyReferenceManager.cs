using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The assemblies that the projects of the open solution reference, one reference (and so
	/// one metadata model) an assembly file, shared by all projects. It also numbers the
	/// assemblies for the type references read from their metadata, and keeps their models'
	/// caches in the solution's storage folder.
	/// </summary>
	public class AssemblyReferenceManager
	{
		static readonly AssemblyReferenceManager _Instance = new AssemblyReferenceManager();
		readonly AssemblyReferenceCollection _Assemblies = new AssemblyReferenceCollection();
		readonly Dictionary<string, int> _Cookies = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		SolutionElement _Solution;
		bool _CanClear = true;

		AssemblyReferenceManager()
		{
		}
		public static AssemblyReferenceManager Instance
		{
			get { return _Instance; }
		}

		#region Assemblies
		/// <summary>
		/// The reference already held for the same file, or the given one, which is then held.
		/// </summary>
		public AssemblyReference AddAssembly(AssemblyReference reference)
		{
			if (reference == null)
				return null;
			lock (_Assemblies)
			{
				AssemblyReference existing = GetAssemblyReference(GetAssemblyPath(reference));
				if (existing != null)
					return existing;
				_Assemblies.Add(reference);
				return reference;
			}
		}
		public AssemblyReference GetAssemblyReference(string path)
		{
			if (String.IsNullOrEmpty(path))
				return null;
			lock (_Assemblies)
			{
				foreach (AssemblyReference reference in _Assemblies)
					if (String.Compare(GetAssemblyPath(reference), path, StringComparison.OrdinalIgnoreCase) == 0)
						return reference;
			}
			return null;
		}
		public string GetAssemblyPath(AssemblyReference reference)
		{
			return reference == null ? null : reference.FilePath;
		}
		/// <summary>
		/// mscorlib of the running framework, where the core types are looked up.
		/// </summary>
		public string GetCoreAssemblyPath()
		{
			return typeof(object).Assembly.Location;
		}
		public IElement FindElementByFullName(string assemblyPath, string fullName, bool caseSensitive)
		{
			AssemblyReference reference = GetAssemblyReference(assemblyPath);
			if (reference == null && !String.IsNullOrEmpty(assemblyPath) && File.Exists(assemblyPath))
				reference = AddAssembly(new AssemblyReference(assemblyPath));
			if (reference == null)
				return null;
			return reference.FindElementByFullName(fullName, true, caseSensitive);
		}
		public AssemblyModelBase CreateAssemblyModel(AssemblyReference reference)
		{
			if (reference == null)
				return null;
			return new MetaDataAssemblyModel(reference);
		}
		/// <summary>
		/// A number for the assembly's name, the same for the whole session.
		/// </summary>
		public int GetAssemblyModelCookie(string assemblyName)
		{
			if (assemblyName == null)
				assemblyName = String.Empty;
			lock (_Cookies)
			{
				int cookie;
				if (!_Cookies.TryGetValue(assemblyName, out cookie))
				{
					cookie = _Cookies.Count + 1;
					_Cookies.Add(assemblyName, cookie);
				}
				return cookie;
			}
		}
		/// <summary>
		/// Has each assembly whose file changed reload its metadata.
		/// </summary>
		public void Rebuild()
		{
			foreach (AssemblyReference reference in Snapshot())
				reference.InvalidateAssembly();
		}
		/// <summary>
		/// The members managers of the assemblies whose models exist.
		/// </summary>
		public List<TypeMembersManager> GetTypeManagers()
		{
			List<TypeMembersManager> result = new List<TypeMembersManager>();
			foreach (AssemblyReference reference in Snapshot())
			{
				AssemblyModelBase model = reference.IsProjectReference ? null : reference.AssemblyModel;
				if (model != null)
					result.Add(model.MembersManager);
			}
			return result;
		}
		/// <summary>
		/// Forgets the assemblies when the solution closes, unless a caller (a test run) keeps them.
		/// </summary>
		public void Clear()
		{
			if (!_CanClear)
				return;
			lock (_Assemblies)
				_Assemblies.Clear();
		}
		AssemblyReference[] Snapshot()
		{
			lock (_Assemblies)
			{
				AssemblyReference[] result = new AssemblyReference[_Assemblies.Count];
				for (int i = 0; i < result.Length; i++)
					result[i] = _Assemblies[i];
				return result;
			}
		}
		#endregion

		#region Cache
		public void SetParentSolution(SolutionElement solution)
		{
			_Solution = solution;
		}
		/// <summary>
		/// The file of the assembly's cache in the solution's storage folder, named from a hash
		/// of the assembly's path; empty when the solution has no storage folder.
		/// </summary>
		public string GetAssemblyCachePath(SolutionElement solution, string assemblyPath)
		{
			if (solution == null)
				solution = _Solution;
			if (solution == null || String.IsNullOrEmpty(assemblyPath))
				return String.Empty;
			string storage = solution.GetStorageBasePath();
			if (String.IsNullOrEmpty(storage))
				return String.Empty;
			return Path.Combine(storage, CacheUtils.GetHashedFileName(assemblyPath));
		}
		/// <summary>
		/// Writes the assembly's model to its cache, so the next session reads it from there.
		/// </summary>
		public void SaveAssembly(SolutionElement solution, AssemblyReference reference)
		{
			if (reference == null || reference.IsProjectReference)
				return;
			MetaDataAssemblyModel model = reference.AssemblyModel as MetaDataAssemblyModel;
			string cachePath = GetAssemblyCachePath(solution, GetAssemblyPath(reference));
			if (model == null || String.IsNullOrEmpty(cachePath))
				return;
			model.Write(cachePath);
		}
		#endregion

		public AssemblyReferenceCollection Assemblies
		{
			get { return _Assemblies; }
		}
		public bool CanClear
		{
			get { return _CanClear; }
			set { _CanClear = value; }
		}
	}
}
