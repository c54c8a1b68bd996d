using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.Common.Collections;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The symbols of one project: for each source file its declarations in compact (lite) form
	/// and the names it references, the table of the project's namespaces and types by full
	/// name, and the assemblies the project references. Files that change are marked and
	/// rebuilt on the next sync; a file's symbols are read from the project's cache when the
	/// file has not changed since they were stored, and stored after they are built.
	/// </summary>
	public class ProjectSourceModelCache
	{
		const string STR_InternalsVisibleTo = "InternalsVisibleTo";
		const string STR_XmlnsDefinition = "XmlnsDefinition";
		const string STR_Attribute = "Attribute";
		const string STR_VBRuntime = "Microsoft.VisualBasic";

		static bool _UseSeparateMembersStorage;
		static bool _LoadMembersOnDemand;

		ProjectElement _Project;
		readonly bool _CaseSensitive;
		readonly Hashtable _ProjectSymbols;
		readonly Hashtable _FileTables = new Hashtable();
		readonly Hashtable _InvalidFiles = new Hashtable();
		readonly Hashtable _AspBaseClasses = new Hashtable();
		readonly AssemblyReferenceCollection _Assemblies = new AssemblyReferenceCollection();
		readonly DefinesNames _MacrosCalls = new DefinesNames();
		IElementCollection _RootProjectSymbols = new IElementCollection();
		SourceCacheManager _CacheManager;
		int _SyncDisabled;
		bool _KeepMethods = true;

		public ProjectSourceModelCache(ProjectElement project, bool caseSensitive)
		{
			_Project = project;
			_CaseSensitive = caseSensitive;
			_ProjectSymbols = caseSensitive ? new Hashtable() : new Hashtable(StringComparer.OrdinalIgnoreCase);
		}
		public void AssignProject(ProjectElement project)
		{
			_Project = project;
		}

		#region Serialization of compact elements
		/// <summary>
		/// A count, then each element as LiteElement.Write writes it.
		/// </summary>
		public static void Write(BinaryWriter writer, IElementCollection elements)
		{
			int count = elements == null ? 0 : elements.Count;
			writer.Write(count);
			for (int i = 0; i < count; i++)
				LiteElement.Write(writer, elements[i] as LiteElement);
			writer.Flush();
		}
		public static IElementCollection Read(BinaryReader reader, ProjectElement project)
		{
			return ReadElements(reader, null);
		}
		public static IElementCollection Read(Stream stream, ProjectElement project)
		{
			return ReadElements(new BinaryReader(stream), null);
		}
		/// <summary>
		/// The members of a type that were stored apart from it come back as its children.
		/// </summary>
		public static IElementCollection Read(Stream stream, ProjectElement project, ITypeElement type)
		{
			return ReadElements(new BinaryReader(stream), type);
		}
		static IElementCollection ReadElements(BinaryReader reader, IElement parent)
		{
			IElementCollection result = new IElementCollection();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				LiteElement element = LiteElement.Read(reader);
				if (element == null)
					continue;
				if (parent != null)
					element.SetParent(parent);
				result.Add(element);
			}
			return result;
		}
		/// <summary>
		/// While set, a member's children are written to their own cache entry and read back on
		/// first use.
		/// </summary>
		public static bool UseSeparateMembersStorage
		{
			get { return _UseSeparateMembersStorage; }
			set { _UseSeparateMembersStorage = value; }
		}
		/// <summary>
		/// While set, the members of types stored apart are not read with the type; they are read
		/// when they are asked for.
		/// </summary>
		public static bool LoadMembersOnDemand
		{
			get { return _LoadMembersOnDemand; }
			set { _LoadMembersOnDemand = value; }
		}
		#endregion

		#region Symbols
		string GetFileName(SourceFile file)
		{
			return file == null ? null : file.Name;
		}
		SourceFile FindFile(string fileName)
		{
			foreach (DictionaryEntry entry in _FileTables)
			{
				SourceFile file = entry.Key as SourceFile;
				if (file != null && String.Compare(file.Name, fileName, StringComparison.OrdinalIgnoreCase) == 0)
					return file;
			}
			return null;
		}
		/// <summary>
		/// Reads the file's symbols from the cache when it still matches the file on disk,
		/// otherwise converts the parsed file and stores the result.
		/// </summary>
		FileReferencesCache CreateFileTable(SourceFile file)
		{
			SourceCacheManager cache = CacheManager;
			BinaryReader reader;
			if (cache != null && cache.CanLoadFromCache(file, out reader))
			{
				try
				{
					SourceCacheData data;
					bool storeStrings;
					cache.LoadDataFromCache(file, reader, out data, out storeStrings);
					return new FileReferencesCache(data.Symbols, data.FileReferenceHash, storeStrings);
				}
				catch (Exception)
				{
					// A damaged entry is rebuilt from the parsed file below.
				}
				finally
				{
					reader.Close();
				}
			}
			LiteConverter converter = new LiteConverter();
			IElementCollection symbols = converter.ConvertElementList(file.Nodes);
			for (int i = 0; i < symbols.Count; i++)
			{
				LiteElement lite = symbols[i] as LiteElement;
				if (lite != null)
					lite.SetParent(file);
			}
			FileReferencesCache table = new FileReferencesCache(symbols, FileReferencesCache.CollectReferences(file), true);
			if (cache != null)
			{
				SourceCacheData data = new SourceCacheData();
				data.Symbols = symbols;
				data.FileReferenceHash = table.References;
				cache.SaveDataToCache(file, data, true);
			}
			return table;
		}
		void AddSymbols(IElement element)
		{
			if (element == null || !(element is INamespaceElement || element is ITypeElement))
				return;
			string fullName = element.FullName;
			if (!String.IsNullOrEmpty(fullName) && !_ProjectSymbols.ContainsKey(fullName))
				_ProjectSymbols.Add(fullName, element);
			IEnumerable<IElement> children = element.AllChildren;
			if (children == null)
				return;
			foreach (IElement child in children)
				AddSymbols(child);
		}
		/// <summary>
		/// The table by full name and the root list are made again from the files' symbols, so a
		/// namespace or partial type declared in several files stays while any file declares it.
		/// </summary>
		void RebuildSymbolTable()
		{
			_ProjectSymbols.Clear();
			IElementCollection roots = new IElementCollection();
			foreach (FileReferencesCache table in _FileTables.Values)
				foreach (IElement element in table.LiteElements)
				{
					roots.Add(element);
					AddSymbols(element);
				}
			_RootProjectSymbols = roots;
			CollectAspBaseClasses();
		}
		/// <summary>
		/// The base classes that the project's pages name and the project does not declare; the
		/// solution looks for them in the other projects.
		/// </summary>
		void CollectAspBaseClasses()
		{
			_AspBaseClasses.Clear();
			foreach (SourceFile file in _FileTables.Keys)
			{
				string baseType = file.AspPageBaseType;
				if (!String.IsNullOrEmpty(baseType) && !_ProjectSymbols.ContainsKey(baseType))
					_AspBaseClasses[baseType] = baseType;
			}
		}
		void BuildFileSymbols(SourceFile file)
		{
			if (file == null)
				return;
			lock (this)
			{
				SetFileTable(file);
				RebuildSymbolTable();
			}
		}
		void SetFileTable(SourceFile file)
		{
			_FileTables[file] = CreateFileTable(file);
			_InvalidFiles.Remove(file);
			_MacrosCalls.AddDefineNames(file.MacrosCalls, GetFileName(file));
		}
		public void BuildProjectSymbols(SourceFile file)
		{
			if (_SyncDisabled > 0)
			{
				InvalidateProjectSymbols(file);
				return;
			}
			BuildFileSymbols(file);
		}
		/// <summary>
		/// Builds the file's symbols even while sync is disabled.
		/// </summary>
		public void ForceBuildProjectSymbols(SourceFile file)
		{
			BuildFileSymbols(file);
		}
		/// <summary>
		/// Builds the symbols of every file the project has open.
		/// </summary>
		public void BuildProjectSymbols()
		{
			if (_Project == null)
				return;
			lock (this)
			{
				foreach (object item in _Project.AllOpenFiles)
				{
					SourceFile file = item as SourceFile;
					if (file != null)
						SetFileTable(file);
				}
				RebuildSymbolTable();
			}
		}
		/// <summary>
		/// Marks the file; its symbols are rebuilt on the next sync.
		/// </summary>
		public void InvalidateProjectSymbols(SourceFile file)
		{
			if (file == null)
				return;
			lock (this)
				_InvalidFiles[file] = file;
		}
		/// <summary>
		/// Rebuilds the symbols of the files marked since the last sync, unless sync is disabled.
		/// </summary>
		public void SyncProjectSymbols()
		{
			if (_SyncDisabled > 0)
				return;
			SourceFile[] files;
			lock (this)
			{
				if (_InvalidFiles.Count == 0)
					return;
				files = new SourceFile[_InvalidFiles.Count];
				_InvalidFiles.Keys.CopyTo(files, 0);
			}
			lock (this)
			{
				foreach (SourceFile file in files)
					SetFileTable(file);
				RebuildSymbolTable();
			}
		}
		public void DisableSymbolsSync()
		{
			_SyncDisabled++;
		}
		public void EnableSymbolsSync()
		{
			if (_SyncDisabled > 0)
				_SyncDisabled--;
			SyncProjectSymbols();
		}
		public void ClearProjectSymbols()
		{
			lock (this)
			{
				_FileTables.Clear();
				_InvalidFiles.Clear();
				RebuildSymbolTable();
			}
		}
		public void ClearProjectSymbols(SourceFile file)
		{
			if (file == null)
				return;
			lock (this)
			{
				_FileTables.Remove(file);
				_InvalidFiles.Remove(file);
				RebuildSymbolTable();
			}
		}
		public IElementCollection GetFileSnapshotList(string fileName)
		{
			SyncProjectSymbols();
			return GetFileSnapshotListWithoutCacheSync(fileName);
		}
		/// <summary>
		/// The file's declarations in compact form, after the changed files are synchronized.
		/// </summary>
		public IEnumerable<IElement> GetFileSnapshot(string fileName)
		{
			return GetFileSnapshotList(fileName);
		}
		public IElementCollection GetFileSnapshotListWithoutCacheSync(string fileName)
		{
			SourceFile file = FindFile(fileName);
			if (file == null)
				return null;
			FileReferencesCache table = _FileTables[file] as FileReferencesCache;
			return table == null ? null : table.LiteElements;
		}
		/// <summary>
		/// The types the project declares, nested ones included.
		/// </summary>
		public IElementCollection GetAllTypes()
		{
			SyncProjectSymbols();
			IElementCollection result = new IElementCollection();
			foreach (object value in _ProjectSymbols.Values)
				if (value is ITypeElement)
					result.Add((IElement)value);
			return result;
		}
		/// <summary>
		/// The compact element that stands for a declaration of a parsed file: the one of its full
		/// name at its place in the file's symbols (so one overload of several, or an element put
		/// into the file's tree for a while, stands for itself), else the symbol of its full name,
		/// or else the element of its name in the file's symbols.
		/// </summary>
		public IElement FindElementInSnapshotStructure(IElement declaration)
		{
			if (declaration == null)
				return null;
			SyncProjectSymbols();
			ISourceFile file = declaration.FirstFile;
			IElementCollection elements = file == null ? null : GetFileSnapshotListWithoutCacheSync(file.Name);
			IElement atLocation = FindElementAtLocation(elements, declaration);
			if (atLocation != null)
				return atLocation;
			IElement symbol = _ProjectSymbols[declaration.FullName] as IElement;
			if (symbol != null)
				return symbol;
			if (elements == null)
				return declaration;
			IElement found = LiteModelUtils.FindElementByFullName(elements, declaration.FullName, _CaseSensitive);
			return found == null ? declaration : found;
		}
		/// <summary>
		/// The element of the list, or below one on the way of the declaration's full name, that has
		/// its full name and its place.
		/// </summary>
		IElement FindElementAtLocation(IElementCollection elements, IElement declaration)
		{
			if (elements == null)
				return null;
			string fullName = declaration.FullName;
			foreach (IElement element in elements)
			{
				if (element == null)
					continue;
				if (LiteModelUtils.NamesMatch(element.FullName, fullName, _CaseSensitive))
				{
					if (LiteModelUtils.LocationsAreEqual(element, declaration))
						return element;
				}
				else if (fullName.StartsWith(element.FullName + ".", _CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
				{
					IElement found = FindElementAtLocation(element.Children, declaration);
					if (found != null)
						return found;
				}
			}
			return null;
		}
		public void ClearCache()
		{
			lock (this)
			{
				_FileTables.Clear();
				_InvalidFiles.Clear();
				_ProjectSymbols.Clear();
				_RootProjectSymbols = new IElementCollection();
				_AspBaseClasses.Clear();
				_Assemblies.Clear();
				if (_CacheManager != null)
					_CacheManager.Close();
				_CacheManager = null;
			}
		}
		#endregion

		#region Attributes of the project's files
		static bool IsAttribute(IElement attribute, string name)
		{
			if (attribute == null || attribute.Name == null)
				return false;
			string attributeName = attribute.Name;
			int dot = attributeName.LastIndexOf('.');
			if (dot >= 0)
				attributeName = attributeName.Substring(dot + 1);
			return attributeName == name || attributeName == name + STR_Attribute;
		}
		static string GetStringArgument(IAttributeElement attribute, int index)
		{
			IExpressionCollection arguments = attribute.Arguments;
			if (arguments == null || arguments.Count <= index)
				return null;
			IPrimitiveExpression primitive = arguments[index] as IPrimitiveExpression;
			if (primitive == null || !primitive.IsStringLiteral)
				return null;
			return primitive.Value as string;
		}
		/// <summary>
		/// The file-level attributes of the project (assembly attributes stand outside types).
		/// </summary>
		List<IAttributeElement> GetAttributes(string name)
		{
			SyncProjectSymbols();
			List<IAttributeElement> result = new List<IAttributeElement>();
			foreach (FileReferencesCache table in _FileTables.Values)
				foreach (IElement element in table.LiteElements)
					CollectAttributes(result, element, name);
			return result;
		}
		static void CollectAttributes(List<IAttributeElement> result, IElement element, string name)
		{
			IAttributeElement attribute = element as IAttributeElement;
			if (attribute != null)
			{
				if (IsAttribute(attribute, name))
					result.Add(attribute);
				return;
			}
			if (element == null || element is ITypeElement || element is INamespaceElement)
				return;
			IEnumerable<IElement> children = element.AllChildren;
			if (children != null)
				foreach (IElement child in children)
					CollectAttributes(result, child, name);
		}
		/// <summary>
		/// The assemblies named by the project's InternalsVisibleTo attributes, without their
		/// public keys.
		/// </summary>
		public string[] FriendAssemblyNames
		{
			get
			{
				FriendAssemblies friends = new FriendAssemblies();
				foreach (IAttributeElement attribute in GetAttributes(STR_InternalsVisibleTo))
				{
					string name = GetStringArgument(attribute, 0);
					if (name == null)
					{
						if (attribute.Arguments.Count > 0)
							friends.AddUnresolved(attribute.Arguments[0]);
						continue;
					}
					int comma = name.IndexOf(',');
					friends.Add((comma < 0 ? name : name.Substring(0, comma)).Trim());
				}
				return friends.FriendAssembliesNames;
			}
		}
		/// <summary>
		/// The CLR namespaces that the project's XmlnsDefinition attributes map to the XML
		/// namespace.
		/// </summary>
		public IEnumerable<NamespaceInfo> GetXmlNamespaces(string xmlns)
		{
			XmlNamespaces namespaces = new XmlNamespaces();
			foreach (IAttributeElement attribute in GetAttributes(STR_XmlnsDefinition))
			{
				string xmlNamespace = GetStringArgument(attribute, 0);
				string clrNamespace = GetStringArgument(attribute, 1);
				if (xmlNamespace != null && clrNamespace != null)
					namespaces.Add(xmlNamespace, clrNamespace, null);
			}
			return namespaces[xmlns];
		}
		/// <summary>
		/// The namespaces that the page registers for the tag prefix.
		/// </summary>
		public IEnumerable<NamespaceInfo> GetAspxNamespaces(ISourceFile file, string tagPrefix)
		{
			List<NamespaceInfo> result = new List<NamespaceInfo>();
			SourceCacheManager cache = CacheManager;
			SourceFile sourceFile = file as SourceFile;
			BinaryReader reader;
			if (cache == null || sourceFile == null || !cache.CanLoadFromCache(sourceFile, out reader))
				return result;
			try
			{
				SourceCacheData data;
				bool storeStrings;
				cache.LoadDataFromCache(sourceFile, reader, out data, out storeStrings);
				TagPrefixInfoList prefixes;
				if (data.TagPrefixes != null && data.TagPrefixes.TryGetValue(tagPrefix, out prefixes))
					foreach (TagPrefixInfo prefix in prefixes)
						result.Add(prefix.CreateNamespaceInfo());
			}
			finally
			{
				reader.Close();
			}
			return result;
		}
		#endregion

		#region Assemblies
		/// <summary>
		/// The assemblies the project references.
		/// </summary>
		public AssemblyReferenceCollection Assemblies
		{
			get { return _Assemblies; }
		}
		/// <summary>
		/// The name qualified with the project's root namespace, when it has one.
		/// </summary>
		public string AddRootNamespace(string name)
		{
			if (_Project == null || String.IsNullOrEmpty(_Project.RootNamespace))
				return name;
			return _Project.RootNamespace + "." + name;
		}
		/// <summary>
		/// The reference shared through the solution's assembly manager, now one of the project's.
		/// </summary>
		public AssemblyReference AddAssemblyReference(AssemblyReference reference)
		{
			return AddAssemblyReference(reference, ScopeOptions.None);
		}
		/// <summary>
		/// An assembly new to the solution has its metadata loaded on the parser thread.
		/// </summary>
		AssemblyReference AddAssemblyReference(AssemblyReference reference, ScopeOptions options)
		{
			AssemblyReference shared = AssemblyReferenceManager.Instance.AddAssembly(reference);
			if (shared == null)
				return null;
			lock (_Assemblies)
				if (!_Assemblies.Contains(shared))
					_Assemblies.Add(shared);
			if (shared == reference)
				ParseWorkerThread.Instance.AddReference(shared, options);
			return shared;
		}
		public void RemoveAssemblyReference(AssemblyReference reference)
		{
			if (reference == null)
				return;
			lock (_Assemblies)
			{
				for (int i = _Assemblies.Count - 1; i >= 0; i--)
					if (_Assemblies[i] == reference || _Assemblies[i].IsEqual(reference))
						_Assemblies.RemoveAt(i);
			}
		}
		/// <summary>
		/// Adds the framework assemblies of the names (e.g. "System.Xml"); a name that is a path
		/// to a file is taken as it is.
		/// </summary>
		public void AddAssemblyReferencesByName(StringCollection names)
		{
			if (names == null)
				return;
			foreach (string name in names)
			{
				string path = GetFrameworkAssemblyPath(name);
				if (path != null)
					AddAssemblyReference(new AssemblyReference(path));
			}
		}
		static string GetFrameworkAssemblyPath(string name)
		{
			if (String.IsNullOrEmpty(name))
				return null;
			if (File.Exists(name))
				return name;
			string fileName = name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? name : name + ".dll";
			string path = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), fileName);
			return File.Exists(path) ? path : null;
		}
		void LoadAssembly(string path, ScopeOptions options)
		{
			if (path == null)
				return;
			AddAssemblyReference(new AssemblyReference(path), options);
		}
		public void LoadCoreAssembly(ScopeOptions options)
		{
			LoadAssembly(AssemblyReferenceManager.Instance.GetCoreAssemblyPath(), options);
		}
		public void LoadVBRuntimeAssembly(ScopeOptions options)
		{
			LoadAssembly(GetFrameworkAssemblyPath(STR_VBRuntime), options);
		}
		AssemblyReference[] GetAssemblies()
		{
			lock (_Assemblies)
			{
				AssemblyReference[] result = new AssemblyReference[_Assemblies.Count];
				for (int i = 0; i < result.Length; i++)
					result[i] = _Assemblies[i];
				return result;
			}
		}
		/// <summary>
		/// The first element of the full name in the project's assemblies, in reference order.
		/// </summary>
		public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive)
		{
			foreach (AssemblyReference reference in GetAssemblies())
			{
				IElement element = reference.FindElementByFullName(fullName, cache, caseSensitive);
				if (element != null)
					return element;
			}
			return null;
		}
		public IElementCollection FindExtensionMethodsInsideAssemblies(string nameSpace, string name, bool isCaseSensitive)
		{
			IElementCollection result = new IElementCollection();
			foreach (AssemblyReference reference in GetAssemblies())
			{
				IElementCollection methods = reference.FindExtensionMethods(nameSpace, name, isCaseSensitive);
				if (methods != null)
					result.AddRange(methods);
			}
			return result;
		}
		/// <summary>
		/// The extension methods of the name that the static types of the namespace (any
		/// namespace, when none is given) declare.
		/// </summary>
		public IElementCollection FindExtensionMethodsInsideProject(string nameSpace, string name, bool isCaseSensitive)
		{
			IElementCollection result = new IElementCollection();
			foreach (IElement element in GetAllTypes())
			{
				ITypeElement type = (ITypeElement)element;
				if (!type.IsStatic)
					continue;
				if (!String.IsNullOrEmpty(nameSpace))
				{
					INamespaceElement typeNamespace = type.ParentNamespace;
					if (typeNamespace == null || String.Compare(typeNamespace.FullName, nameSpace, !isCaseSensitive) != 0)
						continue;
				}
				foreach (IElement member in type.Members)
				{
					IMethodElement method = member as IMethodElement;
					if (method != null && method.IsExtensionMethod() && String.Compare(method.Name, name, !isCaseSensitive) == 0)
						result.Add(method);
				}
			}
			return result;
		}
		/// <summary>
		/// Elements read from an assembly are completed by the assembly's model.
		/// </summary>
		public void CompleteElement(IElement element, bool full)
		{
			AssemblyModelBase model = LiteModelUtils.GetAssemblyModel(element) as AssemblyModelBase;
			if (model != null)
				model.CompleteElement(element, full);
		}
		public void CompleteElementIfNeeded(IElement element)
		{
			AssemblyModelBase model = LiteModelUtils.GetAssemblyModel(element) as AssemblyModelBase;
			if (model != null)
				model.CompleteElementIfNeeded(element);
		}
		#endregion

		#region Macros (C++)
		/// <summary>
		/// The files that call the macro.
		/// </summary>
		public List<string> GetMacroCallFiles(string name)
		{
			return _MacrosCalls[name];
		}
		public void RemoveFilePathsForMacroCalls(List<string> macrosCalls, string fileName)
		{
			_MacrosCalls.Remove(macrosCalls, fileName);
		}
		public void WriteMacrosCalls()
		{
			if (CacheManager != null && _Project != null)
				CacheManager.WriteMacrosCalls(_Project.Name, _MacrosCalls);
		}
		public void ReadMacrosCalls()
		{
			if (CacheManager == null || _Project == null)
				return;
			DefinesNames stored = CacheManager.ReadMacrosCalls(_Project.Name);
			if (stored == null)
				return;
			foreach (DictionaryEntry entry in stored)
			{
				List<string> files = entry.Value as List<string>;
				if (files != null)
					foreach (string file in files)
						_MacrosCalls.AddDefineName((string)entry.Key, file);
			}
		}
		public void WriteProjectMacros()
		{
			if (CacheManager != null && _Project != null)
				CacheManager.WriteProjectMacros(_Project.Name, _Project.ValueDefines);
		}
		public Dictionary<string, object> ReadProjectMacrosWithValues()
		{
			if (CacheManager == null || _Project == null)
				return null;
			return CacheManager.ReadProjectMacrosDictionary(_Project.Name);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The project's namespaces and types by full name.
		/// </summary>
		public Hashtable ProjectSymbols
		{
			get { return _ProjectSymbols; }
		}
		/// <summary>
		/// For each source file the FileReferencesCache of its symbols and references.
		/// </summary>
		public Hashtable FileTables
		{
			get { return _FileTables; }
		}
		/// <summary>
		/// The top-level symbols of all the project's files.
		/// </summary>
		public IElementCollection RootProjectSymbols
		{
			get { return _RootProjectSymbols; }
		}
		public Hashtable AspBaseClasses
		{
			get { return _AspBaseClasses; }
		}
		public ICollection AspBaseClassesNames
		{
			get { return _AspBaseClasses.Keys; }
		}
		/// <summary>
		/// The project's cache in its storage folder, made on first use.
		/// </summary>
		public SourceCacheManager CacheManager
		{
			get
			{
				if (_CacheManager == null && _Project != null && !String.IsNullOrEmpty(_Project.GetStorageBasePath()))
					_CacheManager = new SourceCacheManager(_Project);
				return _CacheManager;
			}
		}
		/// <summary>
		/// The members of source types are kept by the cache manager's separate storage, not by a
		/// members manager; only assemblies have one.
		/// </summary>
		public TypeMembersManager MembersManager
		{
			get { return null; }
		}
		/// <summary>
		/// Whether the compact symbols keep the statements of method bodies.
		/// </summary>
		public bool KeepMethods
		{
			get { return _KeepMethods; }
			set { _KeepMethods = value; }
		}
		#endregion
	}
}
