/*
 * Declares what a project exposes for lookup: its solution, its naming and language settings, its
 * source files, and many overloads for finding elements by full name or by name. A name can be
 * looked for within a namespace, its parent namespaces, the default namespace, an included file or
 * the referenced assemblies. Case handling is set per call through flags, or per element through
 * IsCaseSensitive.
 */
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A project of the solution, holding its source files and references.
	/// </summary>
	public partial interface IProjectElement : IElement
	{
		ISolutionElement Solution { get; }
		string RootNamespace { get; }
		bool HasRootNamespace { get; }
		string AssemblyName { get; }
		string[] FriendAssemblyNames { get; }
		/// <summary>
		/// The language of the project's files.
		/// </summary>
		string Language { get; }
		bool IsCaseSensitiveLanguage { get; }
		bool HasNativeCompileOptions { get; }
		bool CanUseAspImportedNamespaces { get; }
		/// <summary>
		/// The namespaces the project imports for all its files (VB).
		/// </summary>
		StringCollection ImportedNamespaces { get; }

		ISourceFileCollection GetAllFiles();
		ISourceFile FindDiskFile(string path);
		ISourceFile FindDiskFile(ISourceFile file);
		/// <summary>
		/// Both overloads return FilteredSourceFile entries, one for a single name and one for a
		/// set of names.
		/// </summary>
		FilteredSourceFile[] FilterDiskFiles(string name);
		FilteredSourceFile[] FilterDiskFiles(StringCollection names);
		void ReleaseAllDiskFiles();
		StringCollection GetFileImportedNamespaces(ISourceFile file);

		/// <summary>
		/// The shorter overloads omit the searchInAssemblies, cache or case flag; what an omitted
		/// flag means is left to the implementation.
		/// </summary>
		IElement FindElementByFullName(string fullName);
		IElement FindElementByFullName(string fullName, bool caseSensitive);
		IElement FindElementByFullName(string fullName, bool searchInAssemblies, bool cache);
		IElement FindElementByFullName(string fullName, bool searchInAssemblies, bool cache, bool caseSensitive);
		IElement FindByFullNameInsideAssemblies(string fullName, bool cache, bool caseSensitive);
		IElement FindTypeOrNamespaceByFullName(string fullName, bool searchInAssemblies, bool cache);
		IElement FindElementInsideNamespace(string namespaceFullName, string name);
		IElement FindElementInsideNamespace(string namespaceFullName, string name, bool isCaseSensitive);
		IElement FindElementInsideParentNamespace(string namespaceFullName, string name);
		IElement FindElementInsideParentNamespace(string namespaceFullName, string name, bool isCaseSensitive);
		IElement FindElementInsideParentNamespace(IElement start, string name);
		IElement FindElementInsideDefaultNamespace(string name);
		IElement FindElementInsideDefaultNamespace(string name, bool isCaseSensitive);
		IElement FindElementInsideIncludes(string filePath, string name);
		IElementCollection FindExtensionMethods(string nameSpace, string name, bool isCaseSensitive);
		IElementCollection GetModuleMembers(string name);
		/// <summary>
		/// Returns a filter rather than a list, so callers can apply it to candidate elements while
		/// searching.
		/// </summary>
		IElementFilter GetDirectlyVisibleMembersFilter();

		bool IsCaseSensitive(IElement element);
		bool IsBuiltInType(IElement element, string name);
		string GetFullTypeName(IElement element, string name);
	}
}
