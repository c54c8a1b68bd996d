using System;
using System.Collections;
using System.Collections.Specialized;
using DTE = EnvDTE.DTE;
using Project = EnvDTE.Project;
using ProjectItem = EnvDTE.ProjectItem;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The source model as the parser's model asks for it (ParserServices.SourceModelService): the
	/// service registers itself, and the resolver that references are resolved with, when the core
	/// starts.
	/// </summary>
	public sealed partial class SourceModelServices : ISourceModelService
	{
		/// <summary>
		/// Writes a method prototype on the line after the prototype of the method (a C++ class
		/// declares its methods apart from their bodies); nothing where the method has none.
		/// </summary>
		public void AddPrototype(Method target, string prototype)
		{
			if (target == null || String.IsNullOrEmpty(prototype) || !ParserServices.HasSourceTreeResolver)
				return;
			LanguageElement existing = ParserServices.SourceTreeResolver.FindPrototype(target) as LanguageElement;
			TextDocument document = existing == null ? null : existing.Document as TextDocument;
			if (document == null)
				return;
			document.InsertText(existing.Range.End, Environment.NewLine + prototype);
		}
		/// <summary>
		/// Writes the code in place of the method's prototype; nothing where it has none.
		/// </summary>
		public void ReplacePrototype(Method target, string prototype)
		{
			if (target == null || !ParserServices.HasSourceTreeResolver)
				return;
			LanguageElement existing = ParserServices.SourceTreeResolver.FindPrototype(target) as LanguageElement;
			TextDocument document = existing == null ? null : existing.Document as TextDocument;
			if (document != null)
				document.SetText(existing.Range, prototype);
		}

		bool _UsePostponedParsing;

		protected internal override void InitializeService(InitializeCause cause)
		{
			ParserServices.RegisterSourceModelService(this);
			ParserServices.RegisterSourceTreeResolver(new SourceTreeResolver());
			AttachSolutionEvents();
		}
		protected internal override void FinalizeService(FinalizeCause cause)
		{
			DetachSolutionEvents();
			ParserServices.UnregisterSourceTreeResolver();
			ParserServices.UnregisterSourceModelService();
		}

		#region Finding elements
		delegate bool ElementTest(LanguageElement element);
		static void Collect(LanguageElementCollection result, LanguageElement element, bool findRecursive, ElementTest test)
		{
			foreach (object node in element.Nodes)
			{
				LanguageElement child = node as LanguageElement;
				if (child == null)
					continue;
				if (test(child))
					result.Add(child);
				if (findRecursive)
					Collect(result, child, true, test);
			}
		}
		static LanguageElementCollection Collect(LanguageElement element, bool findRecursive, ElementTest test)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (element != null)
				Collect(result, element, findRecursive, test);
			return result;
		}
		static LanguageElementCollection ToNodes(ICollection elements)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (elements != null)
				foreach (IElement element in elements)
					if (element != null && element.ToLanguageElement() != null)
						result.Add(element.ToLanguageElement());
			return result;
		}
		public LanguageElementCollection GetTypes(LanguageElement element) { return GetTypes(element, false); }
		public LanguageElementCollection GetTypes(LanguageElement element, bool findRecursive)
		{
			return Collect(element, findRecursive, delegate(LanguageElement node) { return ElementFilters.IsType(node); });
		}
		public LanguageElementCollection GetNamespaces(LanguageElement element) { return GetNamespaces(element, false); }
		public LanguageElementCollection GetNamespaces(LanguageElement element, bool findRecursive)
		{
			return Collect(element, findRecursive, delegate(LanguageElement node) { return node is INamespaceElement; });
		}
		public LanguageElementCollection GetTypesOrNamespaces(LanguageElement element) { return GetTypesOrNamespaces(element, false); }
		public LanguageElementCollection GetTypesOrNamespaces(LanguageElement element, bool findRecursive)
		{
			return Collect(element, findRecursive, delegate(LanguageElement node) { return ElementFilters.IsTypeOrNamespace(node); });
		}
		public LanguageElementCollection GetMembers(LanguageElement element) { return GetMembers(element, false); }
		public LanguageElementCollection GetMembers(LanguageElement element, bool findRecursive)
		{
			return Collect(element, findRecursive, delegate(LanguageElement node) { return ElementFilters.IsMember(node); });
		}
		public LanguageElement FindElement(LanguageElementCollection elements, string name)
		{
			return SourceModelUtils.FindElement(elements, name);
		}
		public LanguageElement FindElementByFullName(LanguageElementCollection elements, string fullName)
		{
			return SourceModelUtils.FindElementByFullName(elements, fullName);
		}
		public LanguageElementCollection FindElements(LanguageElementCollection elements, string name)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (elements != null)
				foreach (LanguageElement element in elements)
					if (SourceModelUtils.NamesMatch(element, name))
						result.Add(element);
			return result;
		}
		public LanguageElement FindMember(LanguageElement element, string name)
		{
			return FindElement(GetMembers(element), name);
		}
		public LanguageElementCollection FindMembers(LanguageElement element, string name)
		{
			return FindElements(GetMembers(element), name);
		}
		/// <summary>
		/// True when the name at the caret resolves to a local or a parameter.
		/// </summary>
		public bool DeclaresLocal(string name)
		{
			BaseVariable variable = GetDeclaration(Active, name) as BaseVariable;
			return variable != null && (variable.IsLocal || variable is Param);
		}
		/// <summary>
		/// True when the active type declares a member of that name.
		/// </summary>
		public bool DeclaresMember(string name)
		{
			return ActiveType != null && FindMember(ActiveType, name) != null;
		}
		public ITypeElement FindType(string typeName)
		{
			return FindType(typeName, ActiveFileNode);
		}
		public ITypeElement FindType(string typeToFind, LanguageElement startNode)
		{
			if (startNode == null || !ParserServices.HasSourceTreeResolver)
				return null;
			return ParserServices.SourceTreeResolver.ResolveType(startNode, typeToFind) as ITypeElement;
		}
		public LanguageElement FindTypeOrNamespace(LanguageElement element, string name)
		{
			return FindTypeOrNamespace(element, name, false);
		}
		public LanguageElement FindTypeOrNamespace(LanguageElement element, string name, bool recursive)
		{
			return FindElementByFullName(GetTypesOrNamespaces(element, recursive), name);
		}
		public LanguageElement FindElementByLocation(LanguageElementCollection elements, string location)
		{
			IElementCollection list = new IElementCollection();
			if (elements != null)
				foreach (LanguageElement element in elements)
					list.Add(element);
			IElement result = LiteModelUtils.FindElementByLocation(list, location, false);
			return result == null ? null : result.ToLanguageElement();
		}
		public Namespace FindNamespaceByLocation(LanguageElement element, string location)
		{
			return FindElementByLocation(GetNamespaces(element, true), location) as Namespace;
		}
		public LanguageElement FindTypeOrNamespaceByLocation(LanguageElement element, string location)
		{
			return FindElementByLocation(GetTypesOrNamespaces(element, true), location);
		}
		public CommentCollection GetComments(CodeElement element)
		{
			return SourceModelUtils.GetComments(element);
		}
		/// <summary>
		/// The innermost expression in the element that holds the range.
		/// </summary>
		public Expression GetExpressionInRange(LanguageElement element, SourceRange range)
		{
			if (element == null || !element.Range.Contains(range))
				return null;
			foreach (NodeList nodes in new NodeList[] { element.DetailNodes, element.Nodes })
				foreach (object node in nodes)
				{
					Expression inner = GetExpressionInRange(node as LanguageElement, range);
					if (inner != null)
						return inner;
				}
			return element as Expression;
		}
		#endregion

		#region Declarations and base types
		public IElement GetDeclaration(IElement element, bool restore)
		{
			return GetDeclaration(element);
		}
		public IElement GetDeclaration(IElement start, string identifier)
		{
			if (start == null || !ParserServices.HasSourceTreeResolver)
				return null;
			return ParserServices.SourceTreeResolver.ResolveFirst(start, identifier);
		}
		/// <summary>
		/// The declaration that identifier names as seen from the element at point in the active
		/// file.
		/// </summary>
		public IElement GetDeclaration(SourcePoint point, string identifier)
		{
			return GetDeclaration(GetNodeAt(point), identifier);
		}
		public IElement GetDeclaration(IElement start, string identifier, bool restore)
		{
			return GetDeclaration(start, identifier);
		}
		public ITypeElement[] GetBaseTypes(ITypeElement element)
		{
			if (element == null || !ParserServices.HasSourceTreeResolver)
				return new ITypeElement[0];
			return ParserServices.SourceTreeResolver.ResolveBaseTypes(element);
		}
		public ITypeElement[] GetAllBaseTypes(ITypeElement element)
		{
			if (element == null || !ParserServices.HasSourceTreeResolver)
				return new ITypeElement[0];
			return ParserServices.SourceTreeResolver.ResolveAllBaseTypes(element);
		}
		#endregion

		#region The host's projects and files
		/// <summary>
		/// The name of the project's active build configuration in the host ("Debug"); null when
		/// the host does not know the project.
		/// </summary>
		public string GetProjectConfigurationName(ProjectElement project)
		{
			Project hostProject = project == null || SolriNex.Solution == null ? null : SolriNex.Solution.FindEnvDTEProject(project.Name);
			if (hostProject == null || hostProject.ConfigurationManager == null || hostProject.ConfigurationManager.ActiveConfiguration == null)
				return null;
			return hostProject.ConfigurationManager.ActiveConfiguration.ConfigurationName;
		}
		public StringCollection GetAspImportedNamespaces(ProjectElement project)
		{
			return NamespaceReferenceHelper.GetAspImportedNamespaces(project);
		}
		/// <summary>
		/// The build action the host gives the file's project item; the one read when the file was
		/// loaded when the host has no item for it.
		/// </summary>
		public SourceFileBuildAction GetBuildAction(SourceFile fileNode)
		{
			if (fileNode == null)
				return SourceFileBuildAction.None;
			DTE dte = SolriNex.ApplicationObject;
			ProjectItem item = dte == null || dte.Solution == null ? null : dte.Solution.FindProjectItem(fileNode.Name);
			return item == null ? fileNode.LoadBuildAction : EnvDTEUtils.GetBuildAction(item);
		}
		/// <summary>
		/// True when the element lies in the text of a macro use of its file.
		/// </summary>
		public bool InMacroCall(LanguageElement element)
		{
			SourceFile file = element == null ? null : element.FileNode;
			if (file == null)
				return false;
			foreach (MacroInfo macro in file.MacroRanges.Values)
				if (macro.MacroFullRange.Contains(element.Range))
					return true;
			return false;
		}
		public IDecoupledStorage GetStorage(SolutionElement solution, string page)
		{
			return GetStorage(solution, string.Empty, page);
		}
		/// <summary>
		/// The settings of a page for the solution or project: the page of the category under the
		/// solution's (or project's) name.
		/// </summary>
		public IDecoupledStorage GetStorage(SolutionElement solution, string category, string page)
		{
			return new DecoupledStorage(StorageCategory(solution, category), page);
		}
		public IDecoupledStorage GetStorage(ProjectElement project, string page)
		{
			return GetStorage(project, string.Empty, page);
		}
		public IDecoupledStorage GetStorage(ProjectElement project, string category, string page)
		{
			return new DecoupledStorage(StorageCategory(project, category), page);
		}
		static string StorageCategory(LanguageElement owner, string category)
		{
			if (owner == null || String.IsNullOrEmpty(owner.Name))
				return category;
			return String.IsNullOrEmpty(category) ? owner.Name : owner.Name + "\\" + category;
		}
		#endregion

		#region Events of the model's cache
		public void OnFarCacheChanged() { EventNexus.OnFarCache(false); }
		public void OnFarCacheInSync() { EventNexus.OnFarCache(true); }
		public void OnAfterCacheElementUpdate(string fileName) { EventNexus.OnCacheElementUpdate(EventNexus.SolriNexEventKey.AfterCacheElementUpdate, fileName); }
		public void OnBeforeCacheElementUpdate(string fileName) { EventNexus.OnCacheElementUpdate(EventNexus.SolriNexEventKey.BeforeCacheElementUpdate, fileName); }
		public void OnProjectItemLoaded(string fileName) { EventNexus.OnCacheElementUpdate(EventNexus.SolriNexEventKey.ProjectItemLoaded, fileName); }
		public void OnProjectItemParsed(string fileName) { EventNexus.OnCacheElementUpdate(EventNexus.SolriNexEventKey.ProjectItemParsed, fileName); }
		public void OnAfterPreprocessMacro(string fileName, IDocument document, LanguageElement aElement)
		{
			EventNexus.OnAfterPreprocessMacro(fileName, document, aElement);
		}
		#endregion

		/// <summary>
		/// The #define of the active file that the caret is on, or null.
		/// </summary>
		public DefineDirective ActiveDefineDirective
		{
			get
			{
				CompilerDirectiveCollection directives = CompilerDirectives;
				if (directives == null)
					return null;
				SourcePoint caret = SolriNex.Caret.SourcePoint;
				foreach (CompilerDirective directive in directives)
					if (directive is DefineDirective && directive.Range.Contains(caret))
						return (DefineDirective)directive;
				return null;
			}
		}
		/// <summary>
		/// The #define of the file that declares the symbol at the point: the #define the point is
		/// on, else the last #define before the point of the name that stands there (in a
		/// directive or a macro call); null when there is none.
		/// </summary>
		public DefineDirective GetDefineDirectiveDeclaration(SourceFile file, SourcePoint point)
		{
			TextDocument document = file == null ? null : file.Document as TextDocument;
			if (document == null)
				return null;
			string line = document.GetLine(point.Line);
			int start = Math.Min(point.Offset - 1, line.Length);
			int end = start;
			while (start > 0 && (Char.IsLetterOrDigit(line[start - 1]) || line[start - 1] == '_'))
				start--;
			while (end < line.Length && (Char.IsLetterOrDigit(line[end]) || line[end] == '_'))
				end++;
			string name = line.Substring(start, end - start);
			DefineDirective result = null;
			foreach (CompilerDirective directive in file.CompilerDirectives)
			{
				DefineDirective define = directive as DefineDirective;
				if (define == null)
					continue;
				if (define.Range.Contains(point))
					return define;
				if (define.Name == name && define.Range.Start < point)
					result = define;
			}
			return result;
		}
		[Obsolete("Use ActiveSolution instead.")]
		public SolutionElement SolutionNode
		{
			get { return ActiveSolution; }
		}
		/// <summary>
		/// Whether method and property bodies are parsed when first needed (the parser engine's
		/// option).
		/// </summary>
		public bool UsePostponedParsing
		{
			get { return _UsePostponedParsing; }
			set { _UsePostponedParsing = value; }
		}
		/// <summary>
		/// True when the active project references the assembly of that name ("System.Xml").
		/// </summary>
		public bool AssemblyReferenced(string assemblyName)
		{
			ProjectElement project = ActiveProject;
			if (project == null || String.IsNullOrEmpty(assemblyName))
				return false;
			foreach (object node in project.AssemblyReferences)
			{
				AssemblyReference reference = node as AssemblyReference;
				if (reference != null && String.Compare(reference.Name, assemblyName, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}
	}
}
