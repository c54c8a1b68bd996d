using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.ZenmeRix.MetaData.Internal;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;

namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Opens assemblies as metadata scopes and keeps the scopes opened from files, one a path, so
	/// that the assemblies they reference are opened once. A referenced assembly is looked for
	/// beside the referencing file, then among the running framework's assemblies.
	/// </summary>
	public static class ScopeManager {
		static readonly object g_Lock = new object();
		static Dictionary<string, MetaDataScope> g_Scopes = new Dictionary<string, MetaDataScope>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The version of the framework the reader runs on; type definitions are read with
		/// generics from version 2 on.
		/// </summary>
		public static Version FrameworkVersion {
			get { return Environment.Version; }
		}

		public static IMetaDataScope FromFile(string fileName) {
			return FromFile(fileName, ScopeOptions.None);
		}
		/// <summary>
		/// The scope already open for the file, when it was opened with the same options and the
		/// file has not changed since; otherwise the file is read again.
		/// </summary>
		public static IMetaDataScope FromFile(string fileName, ScopeOptions options) {
			if(fileName == null)
				throw new ArgumentNullException("fileName");
			string path = Path.GetFullPath(fileName);
			lock(g_Lock) {
				MetaDataScope scope;
				if(g_Scopes.TryGetValue(path, out scope) && scope.Options == options) {
					scope.ReloadIfModified();
					return scope;
				}
				scope = new MetaDataScope(File.ReadAllBytes(path), path, options);
				g_Scopes[path] = scope;
				return scope;
			}
		}
		/// <summary>
		/// Reads an image from memory. The location, when given, is where referenced assemblies
		/// are looked for; with register the scope is kept as the one open for that location.
		/// </summary>
		public static IMetaDataScope FromBytes(byte[] bytes, ScopeOptions options, string location, bool register) {
			if(bytes == null)
				throw new ArgumentNullException("bytes");
			MetaDataScope scope = new MetaDataScope(bytes, location, options);
			if(register && location != null) {
				lock(g_Lock)
					g_Scopes[Path.GetFullPath(location)] = scope;
			}
			return scope;
		}
		/// <summary>
		/// Forgets every open scope, and the framework types that signatures share across scopes.
		/// </summary>
		public static void ClearAll() {
			lock(g_Lock)
				g_Scopes.Clear();
			ObjectTypeElement.Clear();
			PrimitiveTypeElement.Clear();
			StringTypeElement.Clear();
			TypedByRefElement.Clear();
			VoidElement.Clear();
			SZArrayTypeElement.Clear();
		}
		internal static void Remove(MetaDataScope scope) {
			lock(g_Lock) {
				if(scope.Location != null && g_Scopes.ContainsKey(scope.Location) && g_Scopes[scope.Location] == scope)
					g_Scopes.Remove(scope.Location);
			}
		}
		/// <summary>
		/// The scope of the assembly of that simple name: one already open, else the first of
		/// name.dll and name.exe found beside nearLocation, in the framework's folder or in its
		/// Facades folder. Null when there is none.
		/// </summary>
		internal static MetaDataScope FindAssembly(string assemblyName, string nearLocation) {
			lock(g_Lock) {
				foreach(MetaDataScope scope in g_Scopes.Values) {
					if(scope.Assembly != null && string.Equals(scope.Assembly.Name, assemblyName, StringComparison.OrdinalIgnoreCase))
						return scope;
				}
			}
			string frameworkFolder = Path.GetDirectoryName(typeof(object).Assembly.Location);
			List<string> folders = new List<string>();
			if(nearLocation != null)
				folders.Add(Path.GetDirectoryName(Path.GetFullPath(nearLocation)));
			folders.Add(frameworkFolder);
			folders.Add(Path.Combine(frameworkFolder, "Facades"));
			foreach(string folder in folders) {
				foreach(string extension in new string[] { ".dll", ".exe" }) {
					string fileName = Path.Combine(folder, assemblyName + extension);
					if(File.Exists(fileName))
						return (MetaDataScope)FromFile(fileName);
				}
			}
			return null;
		}
	}
}
