/*
 * Declares the source-model service. It finds types, namespaces and members under a
 * LanguageElement, resolves declarations across languages, and queries base types. It also gives
 * access to project data and settings storage, and raises cache and parse notifications. Most
 * lookups come in pairs, where the longer overload adds a bool (findRecursive, recursive or
 * restore), a start element or an identifier. Members marked EditorBrowsable Never are hidden from
 * IntelliSense but remain public and callable on any implementation.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface ISourceModelService
	{
		// Find methods
		LanguageElementCollection GetTypes(LanguageElement element);
		/// <summary>
		/// Each Get pair (types, namespaces, types-or-namespaces, members) differs only by the
		/// trailing findRecursive flag, so callers must pick the overload explicitly.
		/// </summary>
		LanguageElementCollection GetTypes(LanguageElement element, bool findRecursive);
		LanguageElementCollection GetNamespaces(LanguageElement element);
		LanguageElementCollection GetNamespaces(LanguageElement element, bool findRecursive);
		LanguageElementCollection GetTypesOrNamespaces(LanguageElement element);
		LanguageElementCollection GetTypesOrNamespaces(LanguageElement element, bool findRecursive);
		LanguageElementCollection GetMembers(LanguageElement element);
		LanguageElementCollection GetMembers(LanguageElement element, bool findRecursive);
		/// <summary>
		/// FindElement and FindElementByFullName return a single LanguageElement, while
		/// FindElements returns a collection and so can carry every match for a name.
		/// </summary>
		LanguageElement FindElement(LanguageElementCollection elements, string name);
		LanguageElement FindElementByFullName(LanguageElementCollection elements, string fullName);
		LanguageElementCollection FindElements(LanguageElementCollection elements, string name);
		LanguageElement FindMember(LanguageElement element, string name);
		LanguageElementCollection FindMembers(LanguageElement element, string name);
		ITypeElement FindType(string typeName);
		/// <summary>
		/// Adds a startNode LanguageElement to the type name; the one-argument overload takes the
		/// name alone.
		/// </summary>
		ITypeElement FindType(string typeToFind, LanguageElement startNode);
		LanguageElement FindTypeOrNamespace(LanguageElement element, string name);
		LanguageElement FindTypeOrNamespace(LanguageElement element, string name, bool recursive);
		/// <summary>
		/// The location-based finders take a location string in place of a name and return a
		/// general element, a Namespace, or a type or namespace.
		/// </summary>
		LanguageElement FindElementByLocation(LanguageElementCollection elements, string location);
		Namespace FindNamespaceByLocation(LanguageElement element, string location);
		LanguageElement FindTypeOrNamespaceByLocation(LanguageElement element, string location);
		CommentCollection GetComments(CodeElement element);
		Expression GetExpressionInRange(LanguageElement element, SourceRange range);

		// Cross language access
		IElement GetDeclaration(IElement element);
		/// <summary>
		/// GetDeclaration works on IElement rather than LanguageElement; its overloads add a
		/// restore flag, a start element with an identifier string, or both.
		/// </summary>
		IElement GetDeclaration(IElement element, bool restore);
		IElement GetDeclaration(IElement start, string identifier);
		IElement GetDeclaration(IElement start, string identifier, bool restore);

		ITypeElement[] GetBaseTypes(ITypeElement element);
		/// <summary>
		/// GetBaseTypes and GetAllBaseTypes both take one ITypeElement and return an ITypeElement
		/// array.
		/// </summary>
		ITypeElement[] GetAllBaseTypes(ITypeElement element);


		string GetProjectConfigurationName(ProjectElement project);
		string StripNamespace(string typeFullName);

		StringCollection GetAspImportedNamespaces(ProjectElement project);

		SourceFileBuildAction GetBuildAction(SourceFile fileNode);

		// Settings access
		DevExpress.SolriNex.Common.IDecoupledStorage GetStorage(SolutionElement solution, string page);
		/// <summary>
		/// The GetStorage overloads pair a SolutionElement or ProjectElement with a page name,
		/// optionally preceded by a category.
		/// </summary>
		DevExpress.SolriNex.Common.IDecoupledStorage GetStorage(SolutionElement solution, string category, string page);
		DevExpress.SolriNex.Common.IDecoupledStorage GetStorage(ProjectElement project, string page);
		DevExpress.SolriNex.Common.IDecoupledStorage GetStorage(ProjectElement project, string category, string page);

		// Needed for macros
		bool InMacroCall(LanguageElement element);

		// Source Model InSync event trigger methods used internally.
		[EditorBrowsable(EditorBrowsableState.Never)]
		void OnFarCacheChanged();
		/// <summary>
		/// These On methods take file names or nothing and return void, so callers get no result
		/// from raising them.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		void OnFarCacheInSync();
		[EditorBrowsable(EditorBrowsableState.Never)]
		void OnAfterCacheElementUpdate(string fileName);
		[EditorBrowsable(EditorBrowsableState.Never)]
		void OnBeforeCacheElementUpdate(string fileName);
		[EditorBrowsable(EditorBrowsableState.Never)]
		void OnProjectItemLoaded(string fileName);
		[EditorBrowsable(EditorBrowsableState.Never)]
		void OnProjectItemParsed(string fileName);
		[EditorBrowsable(EditorBrowsableState.Never)]
		void OnAfterPreprocessMacro(string fileName, IDocument document, LanguageElement aElement);

		ProjectElement ActiveProject { get; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use ActiveSolution instead.")]
		SolutionElement SolutionNode { get; }
		/// <summary>
		/// ActiveSolution has the same SolutionElement type as the obsolete SolutionNode.
		/// </summary>
		SolutionElement ActiveSolution { get; }

		/// <summary>
		/// Hidden flag exposed read-only; nothing here lets callers change it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool UsePostponedParsing { get; }
	}
}
