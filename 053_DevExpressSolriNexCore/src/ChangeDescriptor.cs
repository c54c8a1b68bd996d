/*
 * Describes one change to a declaration in a file and works out which source files in the active
 * solution reference it. The constructor copies the element and its ancestors, without their
 * children, into a detached tree. When AffectedItems is first read, the references are searched. A
 * deleted element is searched for through that copy, which is injected into a fake file whose
 * symbols are built into the file's project and cleared afterwards. For other change types an
 * existing element with the same full name and signature is looked for first. Each referencing
 * file becomes one ChangeDescriptorItem, and the list is cached.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Core
{
	using StructuralParser;
	using SP = DevExpress.SolriNex.StructuralParser;

	public class ChangeDescriptor
	{
		private string _Path;
		/// <summary>
		/// _Element is the copy of the element passed in; _Root is the outermost copied ancestor,
		/// which is what gets attached to the fake file.
		/// </summary>
		private LanguageElement _Element;
		LanguageElement _Root;
		private ChangeDescriptorType _ChangeType;
		/// <summary>
		/// Stays null until AffectedItems or AffectedItemsArray is read; AddNewItems,
		/// RemoveIdenticalItems and RemoveItem do nothing before then.
		/// </summary>
		List<ChangeDescriptorItem> _Items;

		/// <summary>
		/// ChangeType is not set here, so it keeps its default value until the caller assigns it.
		/// </summary>
		public ChangeDescriptor(string path, IElement element)
		{
			_Path = path;
			_Element = BuildElementWithParents(element, out _Root);
		}

		/// <summary>
		/// Makes a childless copy of one element, either by cloning a LanguageElement with
		/// CloneNodes off or by converting any other IElement through ElementConverter; null input
		/// gives null.
		/// </summary>
		private LanguageElement CreateElementForInject(IElement element)
		{
			if (element == null) return null;
			LanguageElement clone = null;

			if (element is LanguageElement)
			{
				ElementCloneOptions options = new ElementCloneOptions();
				options.CloneNodes = false;
				LanguageElement existing = element as LanguageElement;
				if(existing != null)
					clone = existing.Clone(options) as LanguageElement;
			}
			else
				clone = ElementConverter.Build(element, false);

			if (clone != null)
			{
				clone.SetRange(new SourceRange(1, 1, 1, 1));
				clone.NameRange = new SourceRange(1, 1, 1, 1);
			}

			return clone;
		}

		/// <summary>
		/// Walks Parent links upward from origin and stops before a SourceFile or at the top,
		/// nesting each copy inside the copy of its parent. For a method in a class in a namespace,
		/// the method copy is returned, and root ends as the namespace copy, which holds the class
		/// copy, which holds the method copy.
		/// </summary>
		private LanguageElement BuildElementWithParents(IElement origin, out LanguageElement root)
		{
			root = null;

			if (origin == null) return null;
			
			LanguageElement result = null;
			IElement current = origin;

			while (current != null && !(current is SourceFile))
			{
				LanguageElement element = CreateElementForInject(current);

				// Only the first copy, the one for origin itself, becomes the result.
				if (result == null)
				{
					result = element;
				}

				// root still holds the copy made in the previous pass, which is the child of the
				// current element, so it is added under the new copy before root moves up.
				if (root != null)
				{
					element.AddNode(root);
				}

				root = element;

				current = current.Parent;
			}

			return result;
		}

		/// <summary>
		/// Looks up the file named by the path in the active solution; null when the path is empty,
		/// no solution is open or the file isn't found.
		/// </summary>
		private SourceFile GetFile()
		{
			if (string.IsNullOrEmpty(_Path)) return null;

			SolutionElement solution = SolriNex.Source.ActiveSolution;
			if (solution == null) return null;

			SourceFile file = solution.FindSourceFile(_Path);

			return file;
		}

		/// <summary>
		/// Attaches the copied tree to a new source file named by a fresh GUID. If the original
		/// file belongs to a project, it builds that file's symbols into the project so the
		/// reference search can see the copied declaration. Both the element and the file are
		/// flagged as fake. Returns false without changes when there is no tree or the original
		/// file can't be found.
		/// </summary>
		private bool Inject()
		{
			if (_Root == null) return false;

			SourceFile originalFile = GetFile();
			if (originalFile == null) return false;

			_Element.SetFakeFlag(true);

			SourceFile destinationFile = new SourceFile(Guid.NewGuid().ToString("B"));
			destinationFile.SetFakeFlag(true);
			destinationFile.AddNode(_Root);

			ProjectElement project = originalFile.Project;
			if (project != null)
			{
				destinationFile.AssignProject(project);
				project.SourceModel.ForceBuildProjectSymbols(destinationFile);
			}

			return true;
		}

		/// <summary>
		/// Undoes the symbol build done by Inject, reaching the fake file through the file that
		/// owns _Root; it runs after Inject, in the finally blocks of FindDeletedMemberReferences
		/// and FindNewMemberReferences.
		/// </summary>
		private void Clear()
		{
			if (_Root == null) return;

			SourceFile originalFile = GetFile();
			if (originalFile == null) return;

			SourceFile fileToClear = _Root.FileNode;
			if (fileToClear == null) return;

			ProjectElement project = originalFile.Project;
			if (project != null)
			{
				project.SourceModel.ClearProjectSymbols(fileToClear);
			}
		}

		/// <summary>
		/// Collects the files of every project in the active solution whose cached code issues
		/// include at least one issue of type Error; returns null when no solution is open.
		/// </summary>
		private IElementCollection GetFilesWithSolutionIssues()
		{
			ISourceModelService models = ParserServices.SourceModelService;

			SP.SolutionElement solution = models.ActiveSolution;
			if (solution == null) return null;

			IElementCollection scopes = new IElementCollection();

			foreach (ProjectElement element in solution.ProjectElements)
			{
				GetFilesWithSolutionIssues(scopes, element);
			}

			return scopes;
		}

		private void GetFilesWithSolutionIssues(IElementCollection scopes, ProjectElement project)
		{
			if ((scopes == null) || (project == null)) return;

			foreach(SourceFile file in project.AllFiles) 
			{
				if(HasSolutionIssues(file))
				{
					scopes.Add(file);
				}
			}
		}

		/// <summary>
		/// Only issues of type Error count; warnings and other types are ignored.
		/// </summary>
		private bool IsSolutionIssue(CodeIssue issue)
		{
			return ((issue != null) && (issue.Type == CodeIssueType.Error));
		}

		private bool HasSolutionIssues(SourceFile fileNode)
		{
			IEnumerable<CodeIssue> issues = SolriNex.Issues.GetCachedCodeIssues(fileNode);
			if (issues == null) return false;

			foreach (CodeIssue issue in issues)
			{
				if(IsSolutionIssue(issue))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Searches the whole active solution for cascade references to the element; null input
		/// gives null.
		/// </summary>
		private IElementCollection FindCascadeReferences(IElement element)
		{
			if(element == null) return null;

			IElement solution = ParserServices.SourceModelService.ActiveSolution;
			
			CascadeReferenceSearcher searcher = new CascadeReferenceSearcher();
			return searcher.FindCascadeReferences(solution, element);
		}

		/// <summary>
		/// The finally block clears the injected symbols even if the search throws, so the fake
		/// file's symbols don't stay in the project.
		/// </summary>
		private IElementCollection FindDeletedMemberReferences()
		{
			Inject();
			try
			{
				return FindCascadeReferences(_Element);
			}
			finally
			{
				Clear();
			}
		}

		/// <summary>
		/// Finds the element in the project's built symbols that corresponds to the copy: a type by
		/// full name, a member through its parent type's full name and then by name. Anything that
		/// is neither a type nor a member, or that can't be found, gives null.
		/// </summary>
		private IElement GetElementFromCache(IElement target)
		{
			if(target == null) return null;

			SourceFile original = GetFile();
			if(original == null) return null;

			ProjectElement project = original.Project;
			if(project == null) return null;

			if(target is ITypeElement)
			{
				return project.FindElementByFullName(target.FullName);
			}
			else if(target is IMemberElement)
			{
				IElement parent = target.Parent;
				if (parent == null) return null;

				// A member is looked up through its parent's full name and then by its simple
				// name; of overloads, only the one whose signature matches the target's is taken.
				ITypeElement foundParent = project.FindElementByFullName(parent.FullName) as ITypeElement;
				if(foundParent == null) return null;

				// When the target has no parameter list, the first member with that name is taken.
				foreach(IMemberElement member in foundParent.FindMembers(target.Name))
					if(!(target is IWithParameters) || SignatureHelper.SignaturesMatch(ParserServices.SourceTreeResolver, member as IWithParameters, target as IWithParameters))
						return member;
				return null;
			}

			return null;
		}

		/// <summary>
		/// An element already present in the project's symbols is searched for directly; only when
		/// none is found is the copy injected, searched and then cleared.
		/// </summary>
		private IElementCollection FindNewMemberReferences()
		{
			IElement element = GetElementFromCache(_Element);
			if (element != null) return FindCascadeReferences(element);
			
			Inject();
			try
			{
				return FindCascadeReferences(_Element);
			}
			finally
			{
				Clear();
			}
		}

		/// <summary>
		/// Deleted changes are searched only through the injected copy; every other change type
		/// tries the project's existing symbols first.
		/// </summary>
		private IElementCollection FindReferences()
		{
			if (ChangeType == ChangeDescriptorType.Deleted)
			{
				return FindDeletedMemberReferences();
			}

			return FindNewMemberReferences();
		}

		/// <summary>
		/// Yields each referencing file once, in the order of its first reference; the dictionary
		/// serves as the set of files already seen. References with no file are skipped, and the as
		/// cast yields null for an ISourceFile that isn't a SourceFile.
		/// </summary>
		private IEnumerable<SourceFile> GetFiles(IElementCollection references)
		{
			if(references == null || references.Count == 0) yield break;

			Dictionary<ISourceFile, ISourceFile> existing = new Dictionary<ISourceFile, ISourceFile>();

			foreach(IElement reference in references)
			{
				ISourceFile file = reference.FirstFile;

				if(file != null && !existing.ContainsKey(file))
				{
					existing.Add(file, file);
					yield return file as SourceFile;
				}
			}

			yield break;
		}

		private IEnumerable<SourceFile> GetAffectedFiles()
		{
			IElementCollection references = FindReferences();

			return GetFiles(references);
		}

		/// <summary>
		/// Runs the reference search and wraps each affected file in a new item that points back at
		/// this descriptor; IsChecked starts false.
		/// </summary>
		private List<ChangeDescriptorItem> GetAffectedItems()
		{
			IEnumerable<SourceFile> files = GetAffectedFiles();
			List<ChangeDescriptorItem> items = new List<ChangeDescriptorItem>();
			if (files == null) return items;

			foreach (SourceFile file in files)
			{
				items.Add(new ChangeDescriptorItem(this, file));
			}

			return items;
		}

		/// <summary>
		/// Types and namespaces match when their full names are equal, ignoring case; false if
		/// either is null.
		/// </summary>
		private bool CheckExcludesTypeOrNamespace(IElement first, IElement second)
		{
			if (first == null || second == null) return false;

			return (string.Compare(first.FullName, second.FullName, true) == 0);
		}

		/// <summary>
		/// Members match when their parents' full names match and SignatureHelper reports matching
		/// signatures.
		/// </summary>
		private bool CheckExcludesMember(IMemberElement first, IMemberElement second)
		{
			if (first == null || second == null) return false;
			
			IElement firstParent = first.Parent;
			IElement secondParent = second.Parent;
			if (!CheckExcludesTypeOrNamespace(firstParent, secondParent)) return false;
			
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;

			return SignatureHelper.SignaturesMatch(resolver, first as IWithParameters, second as IWithParameters);
		}

		/// <summary>
		/// True when the other change is for the same path, ignoring case, and for a matching type,
		/// namespace or member; any other element kind never matches.
		/// </summary>
		public bool Excludes(ChangeDescriptor change)
		{
			if (change == null) return false;
			if (string.Compare(_Path, change._Path, true) != 0) return false;
			if (_Element == null || change._Element == null) return false;

			if (ElementFilters.IsTypeOrNamespace(_Element))
			{
				return CheckExcludesTypeOrNamespace(_Element, change._Element);
			}
			else if(ElementFilters.IsMember(_Element))
			{
				return CheckExcludesMember(_Element as IMemberElement, change._Element as IMemberElement);
			}

			return false;
		}

		/// <summary>
		/// Adds each incoming item whose file path is not already in the list, assigns it to this
		/// descriptor and unchecks it; items for files already present are skipped.
		/// </summary>
		public void AddNewItems(IEnumerable<ChangeDescriptorItem> items)
		{
			if (items == null) return;
			if (_Items == null) return;

			foreach (ChangeDescriptorItem item in items)
			{
				Predicate<ChangeDescriptorItem> p = delegate(ChangeDescriptorItem check)
				{
					return ((check != null) && (check.IsEqualTo(item)));
				};
				ChangeDescriptorItem found = _Items.Find(p);
				if (found == null)
				{
					_Items.Add(item);
					item.SetChange(this);
					item.IsChecked = false;
				}
			}
		}

		/// <summary>
		/// For each incoming item that has an entry with the same file path in the list, passes the
		/// incoming item itself to RemoveItem.
		/// </summary>
		public void RemoveIdenticalItems(IEnumerable<ChangeDescriptorItem> items)
		{
			if (items == null) return;
			if (_Items == null) return;

			foreach (ChangeDescriptorItem item in items)
			{
				Predicate<ChangeDescriptorItem> p = delegate(ChangeDescriptorItem check)
				{
					return ((check != null) && (check.IsEqualTo(item)));
				};
				ChangeDescriptorItem found = _Items.Find(p);
				if (found != null)
				{
					RemoveItem(item);
				}
			}
		}

		public void RemoveItem(ChangeDescriptorItem item)
		{
			if (item == null) return;
			if (_Items == null) return;

			_Items.Remove(item);
		}

		public ChangeDescriptorType ChangeType
		{
			get { return _ChangeType; }
			set { _ChangeType = value; }
		}

		/// <summary>
		/// Runs the reference search on first read and returns the cached list after that, so later
		/// edits to the solution are not picked up.
		/// </summary>
		public IEnumerable<ChangeDescriptorItem> AffectedItems
		{
			get 
			{
				if (_Items == null)
				  _Items = GetAffectedItems();

				return _Items; 
			}
		}

		/// <summary>
		/// Returns a copy, so changes to the array don't touch the cached list.
		/// </summary>
		public ChangeDescriptorItem[] AffectedItemsArray
		{
			get 
			{ 
				if (_Items == null)
					_Items = GetAffectedItems();

				return _Items.ToArray();
			}
		}

		/// <summary>
		/// Filters AffectedItems lazily; if the list changes during enumeration, the List&lt;T&gt;
		/// enumerator throws.
		/// </summary>
		public IEnumerable<ChangeDescriptorItem> CheckedItems
		{
			get
			{
				foreach (ChangeDescriptorItem item in AffectedItems)
				{
					if(item.IsChecked)
						yield return item;
				}
			}
		}
		
		/// <summary>
		/// Works like CheckedItems, but for items that are not checked.
		/// </summary>
		public IEnumerable<ChangeDescriptorItem> UnCheckedItems
		{
			get
			{
				foreach (ChangeDescriptorItem item in AffectedItems)
				{
					if (!item.IsChecked)
						yield return item;
				}
			}
		}
	}
}
