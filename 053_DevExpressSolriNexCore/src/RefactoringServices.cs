using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the refactorings (SolriNex.Refactoring).
	/// </summary>
	public sealed class RefactoringServices : Service, IRefactoringService
	{
		private PickerBase _ActivePicker;
		private RefactoringProviderBase _Active;
		private bool _SuppressActionHints;
		private bool _IsMenuActive;
		private EnvDTE.EditPoint _InsertionPoint;

		internal RefactoringServices() : base()
		{
		}

		/// <summary>
		/// A picker that starts becomes the active one, and stops being it when it stops.
		/// </summary>
		internal void SetActivePicker(PickerBase picker)
		{
			if (picker != null || _ActivePicker == null || !_ActivePicker.IsActive)
				_ActivePicker = picker;
		}

		/// <summary>
		/// The picker that the refactoring target actions move, accept and cancel.
		/// </summary>
		public PickerBase ActivePicker
		{
			get { return _ActivePicker; }
		}

		public bool PickerIsActive
		{
			get { return _ActivePicker != null && _ActivePicker.IsActive; }
		}

		internal void ActivateRefactoring(RefactoringProviderBase refactoring)
		{
			_Active = refactoring;
		}

		internal void DeactivateRefactoring(RefactoringProviderBase refactoring)
		{
			if (_Active == refactoring)
				_Active = null;
		}

		/// <summary>
		/// The refactoring that is being applied (between its Activate and Deactivate).
		/// </summary>
		public RefactoringProviderBase Active
		{
			get { return _Active; }
		}

		public bool IsActive
		{
			get { return _Active != null; }
		}

		/// <summary>
		/// The registered refactoring providers, in the order they registered.
		/// </summary>
		public RefactoringProviderBase[] Providers
		{
			get
			{
				PlugInExtension[] extensions = SolriNex.PlugInExtensions["Refactoring"];
				RefactoringProviderBase[] result = new RefactoringProviderBase[extensions.Length];
				for (int i = 0; i < extensions.Length; i++)
					result[i] = extensions[i] as RefactoringProviderBase;
				return result;
			}
		}

		/// <summary>
		/// The registered refactoring of that name (its provider name, or the name it shows), or null.
		/// </summary>
		public RefactoringProviderBase Get(string name)
		{
			foreach (RefactoringProviderBase provider in Providers)
				if (provider != null && (provider.ProviderName == name || provider.DisplayName == name))
					return provider;
			return null;
		}

		/// <summary>
		/// Whether a refactoring is available at the caret, so that the smart tag shows.
		/// </summary>
		public bool CanShowSmartTag
		{
			get { return CanShowSmartTagAsync(null); }
		}

		/// <summary>
		/// The same check run in the background; an aborted check (ea) finds none.
		/// </summary>
		public bool CanShowSmartTagAsync(AsyncAvailabilityEventArgs ea)
		{
			foreach (RefactoringProviderBase provider in Providers)
			{
				if (ea != null && ea.IsAborted)
					return false;
				if (provider != null && provider.GetAvailability() != RefactoringAvailability.NotAvailable)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The registered refactoring providers that are available at the caret now.
		/// </summary>
		public RefactoringProviderBase[] AvailableRefactorings
		{
			get
			{
				RefactoringProviderBase[] providers = Providers;
				System.Collections.Generic.List<RefactoringProviderBase> result = new System.Collections.Generic.List<RefactoringProviderBase>();
				foreach (ContentProvider provider in SolriNex.Content.AvailableProviders)
					if (Array.IndexOf(providers, provider) >= 0)
						result.Add(provider);
				return result.ToArray();
			}
		}

		/// <summary>
		/// Whether the refactoring menu is shown (between MenuActivated and MenuDeactivated).
		/// </summary>
		public bool IsMenuActive
		{
			get { return _IsMenuActive; }
		}

		public void MenuActivated()
		{
			_IsMenuActive = true;
		}

		public void MenuDeactivated()
		{
			_IsMenuActive = false;
		}

		/// <summary>
		/// Whether the refactoring engine shows its smart tag; false while no engine is registered.
		/// </summary>
		public bool IsSmartTagActive
		{
			get
			{
				IRefactoringEngine engine = SolriNex.Interfaces.RefactoringEngine;
				return engine != null && engine.IsSmartTagActive;
			}
		}

		public void HideSmartTag()
		{
			IRefactoringEngine engine = SolriNex.Interfaces.RefactoringEngine;
			if (engine != null)
				engine.HideSmartTag();
		}

		/// <summary>
		/// Set when the next refactoring action hint should not show; the smart tag engine resets it
		/// when it skips that hint.
		/// </summary>
		public bool SuppressActionHints
		{
			get { return _SuppressActionHints; }
			set { _SuppressActionHints = value; }
		}

		/// <summary>
		/// Where the target picker dropped the code; the refactoring that asked for the target reads
		/// it back and cleans it up when it is done.
		/// </summary>
		public void StoreInsertionPoint(EnvDTE.EditPoint insertionPoint)
		{
			_InsertionPoint = insertionPoint;
		}

		public EnvDTE.EditPoint GetInsertionPoint()
		{
			return _InsertionPoint;
		}

		public void CleanUpInsertionPoint()
		{
			_InsertionPoint = null;
		}

		/// <summary>
		/// The type the expression resolves to (a type declaration or a type reference); null when
		/// it does not resolve.
		/// </summary>
		public IElement GetExpressionType(Expression expression)
		{
			return TypeInferenceHelper.ResolveExpression(expression);
		}

		/// <summary>
		/// The full name of the expression's type; empty when it does not resolve.
		/// </summary>
		public string GetExpressionTypeName(Expression expression)
		{
			IElement type = GetExpressionType(expression);
			if (type == null)
				return String.Empty;
			return type.FullName;
		}

		public IElement GetElementType(LanguageElement element)
		{
			return GetExpressionType(element as Expression);
		}

		public string GetElementTypeName(LanguageElement element)
		{
			return GetExpressionTypeName(element as Expression);
		}

		/// <summary>
		/// Every element of the type below the scope, at any depth.
		/// </summary>
		public LanguageElementCollection FindAllLanguageElements(LanguageElement scope, LanguageElementType elementType)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			foreach (LanguageElement element in new ElementEnumerable(scope, elementType, true))
				result.Add(element);
			return result;
		}

		/// <summary>
		/// Every element of the type below the scope, at any depth. An element type is one value, so
		/// with or without the or-condition the elements are those of that type.
		/// </summary>
		public LanguageElementCollection FindAllLanguageElements(LanguageElement scope, LanguageElementType elementType, bool useOrCondition)
		{
			return FindAllLanguageElements(scope, elementType);
		}

		/// <summary>
		/// The return statements below the scope, at any depth.
		/// </summary>
		public LanguageElementCollection FindAllReturnStatements(LanguageElement scope)
		{
			return FindAllLanguageElements(scope, LanguageElementType.Return);
		}

		/// <summary>
		/// The return statements below the scope; with skipNestedMethods, those of the anonymous methods and lambdas
		/// in it (which return from them, not from the scope) are left out.
		/// </summary>
		public LanguageElementCollection FindAllReturnStatements(LanguageElement scope, bool skipNestedMethods)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			foreach (LanguageElement element in FindAllReturnStatements(scope))
			{
				LanguageElement parent = element.Parent;
				while (skipNestedMethods && parent != null && parent != scope && !(parent is AnonymousMethodExpression))
					parent = parent.Parent;
				if (!skipNestedMethods || parent == null || parent == scope)
					result.Add(element);
			}
			return result;
		}

		/// <summary>
		/// The literals in the scope that read as name (the same text).
		/// </summary>
		public ArrayList FindAllPrimitiveExpressions(LanguageElement scope, string name)
		{
			ArrayList result = new ArrayList();
			if (scope == null)
				return result;
			foreach (LanguageElement element in new ElementEnumerable(scope, LanguageElementType.PrimitiveExpression, true))
				if (element.Name == name)
					result.Add(element);
			return result;
		}

		protected internal override void InitializeService(InitializeCause cause)
		{
			ParserServices.RegisterRefactoringService(this);
		}

		protected internal override void FinalizeService(FinalizeCause cause)
		{
			ParserServices.UnregisterRefactoringService();
		}

		/// <summary>
		/// The trees to search: the files of a solution's or a project's projects, else the scope.
		/// </summary>
		static IEnumerable GetSearchRoots(IElement scope)
		{
			SolutionElement solution = scope as SolutionElement;
			if (solution != null)
			{
				ArrayList files = new ArrayList();
				foreach (ProjectElement project in solution.AllProjects)
					files.AddRange(project.AllFiles);
				return files;
			}
			ProjectElement projectScope = scope as ProjectElement;
			if (projectScope != null)
				return projectScope.AllFiles;
			return new object[] { scope };
		}

		/// <summary>
		/// The references under scope that resolve to declaration.
		/// </summary>
		static ArrayList FindReferences(IElement scope, IElement declaration)
		{
			ArrayList result = new ArrayList();
			if (scope == null || declaration == null || !ParserServices.HasSourceTreeResolver)
				return result;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			// In a project the references resolve to the element of its symbols that stands for the
			// declaration.
			ProjectElement project = declaration.Project as ProjectElement;
			IElement symbol = project == null || project.SourceModel == null ? declaration : project.SourceModel.FindElementInSnapshotStructure(declaration);
			foreach (object root in GetSearchRoots(scope))
			{
				LanguageElement rootElement = root as LanguageElement;
				if (rootElement == null)
					continue;
				foreach (LanguageElement element in new ElementEnumerable(rootElement, true))
				{
					if (!(element is IReferenceExpression) || element.Name != declaration.Name)
						continue;
					IElement resolved = resolver.GetDeclaration(element);
					if (resolved != declaration && resolved != symbol)
						continue;
					// A method is referenced by the call that calls it, as the method searcher finds it.
					IWithSource call = element.Parent as IWithSource;
					if (declaration is IMethodElement && (call is IMethodCallStatement || call is IMethodCallExpression) && call.Source == element)
						result.Add(element.Parent);
					else
						result.Add(element);
				}
			}
			return result;
		}

		/// <summary>
		/// The local variable or parameter that a reference names, or null when it names anything else.
		/// </summary>
		public LanguageElement FindLocalDeclaration(LanguageElement reference)
		{
			if (reference == null || !ParserServices.HasSourceTreeResolver)
				return null;
			BaseVariable declaration = ParserServices.SourceTreeResolver.GetDeclaration(reference) as BaseVariable;
			if (declaration == null)
				return null;
			if (declaration.Visibility != MemberVisibility.Local && declaration.Visibility != MemberVisibility.Param)
				return null;
			return declaration;
		}
		readonly Hashtable _FakeElements = new Hashtable();
		readonly Hashtable _FakeElementParents = new Hashtable();
		/// <summary>
		/// Puts the element, for a while, into the type of the file's tree that holds the point,
		/// so that what resolves names there finds it too (a method as it was before a change of
		/// its signature, for the search of its references); ClearFromFakeElement takes it out
		/// again and gives it back its parent. Whether it was put there.
		/// </summary>
		public bool InjectFakeElement(string fileName, SourcePoint point, LanguageElement element)
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			LanguageElement node = document == null || document.FileNode == null ? null : document.FileNode.GetNodeAt(point);
			LanguageElement type = node == null ? null : node.GetParentClassInterfaceStructOrModule();
			if (type == null || element == null || _FakeElements.ContainsKey(fileName))
				return false;
			_FakeElementParents[fileName] = element.Parent;
			type.AddNode(element);
			_FakeElements[fileName] = element;
			return true;
		}
		public void ClearFromFakeElement(string fileName)
		{
			LanguageElement element = _FakeElements[fileName] as LanguageElement;
			if (element == null)
				return;
			_FakeElements.Remove(fileName);
			if (element.Parent != null)
				element.Parent.RemoveNode(element);
			element.SetParent(_FakeElementParents[fileName] as LanguageElement);
			_FakeElementParents.Remove(fileName);
		}
		/// <summary>
		/// The local variable or parameter of the name that can be seen from start.
		/// </summary>
		public LanguageElement FindLocalDeclaration(LanguageElement start, string name)
		{
			return SourceModelUtils.FindLocalDeclaration(start, name);
		}

		/// <summary>
		/// The delegate creations under scope that take the method named methodName: object creations
		/// whose one argument is a reference to that name (new EventHandler(OnClick)).
		/// </summary>
		public ArrayList FindAllDelegateCreationExpressions(LanguageElement scope, string methodName)
		{
			ArrayList result = new ArrayList();
			if (scope == null || String.IsNullOrEmpty(methodName))
				return result;
			foreach (ObjectCreationExpression creation in new ElementEnumerable(scope, typeof(ObjectCreationExpression), true))
			{
				if (creation.Arguments.Count != 1)
					continue;
				ElementReferenceExpression argument = creation.Arguments[0] as ElementReferenceExpression;
				if (argument != null && argument.Name == methodName)
					result.Add(creation);
			}
			return result;
		}

		public ArrayList FindAllLocalReferences(LanguageElement scope, LanguageElement element)
		{
			return FindReferences(scope, element);
		}

		/// <summary>
		/// The assignment statements to the local (or to the local a reference names) in its method
		/// or accessor, in order, each once.
		/// </summary>
		public ArrayList CollectAssignments(LanguageElement local)
		{
			ArrayList result = new ArrayList();
			if (local is IReferenceExpression)
				local = FindLocalDeclaration(local);
			if (local == null)
				return result;
			ArrayList references = FindAllLocalReferences(local.GetParentMethodOrAccessor(), local);
			if (references == null)
				return result;
			foreach (LanguageElement reference in references)
			{
				Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
				if (assignment != null && assignment.LeftSide != null && assignment.LeftSide.Name == reference.Name && !result.Contains(assignment))
					result.Add(assignment);
			}
			return result;
		}

		public ArrayList FindAllFieldReferences(LanguageElement scope, LanguageElement element)
		{
			return FindReferences(scope, element);
		}

		/// <summary>
		/// The calls under scope of a method named name with count arguments.
		/// </summary>
		public ArrayList FindAllMethodReferences(LanguageElement scope, string name, int count)
		{
			ArrayList result = new ArrayList();
			if (scope == null)
				return result;
			foreach (LanguageElement element in new ElementEnumerable(scope, true))
			{
				IHasArguments call = element as IHasArguments;
				if (call != null && element.Name == name && call.ArgumentsCount == count)
					result.Add(element);
			}
			return result;
		}

		/// <summary>
		/// The namespace references (usings, imports and aliases) under scope: its own children, or with
		/// recursive set those in its namespaces and types as well.
		/// </summary>
		public LanguageElementCollection FindAllNamespaceReferences(LanguageElement scope, bool recursive)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (scope == null)
				return result;
			foreach (NamespaceReference reference in new ElementEnumerable(scope, typeof(NamespaceReference), recursive))
				result.Add(reference);
			return result;
		}

		public LanguageElementCollection FindAllDefineDirectives(LanguageElement scope)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (scope == null)
				return result;
			foreach (DefineDirective directive in new ElementEnumerable(scope, typeof(DefineDirective), true))
				result.Add(directive);
			return result;
		}

		public string GetUniqueNameInsideScope(LanguageElement scope, string name)
		{
			return NameCollision.GetUniqueNameInsideScope(scope, name);
		}
		/// <summary>
		/// The locals declared below target and target's own parameters.
		/// </summary>
		public ArrayList CollectLocalDeclarations(LanguageElement target)
		{
			return SourceModelUtils.CollectLocalDeclarations(target);
		}
		/// <summary>
		/// The type declarations under scope: its own children, or with recursive set the nested
		/// ones as well.
		/// </summary>
		public LanguageElementCollection FindAllTypeDeclarations(LanguageElement scope, bool recursive)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (scope == null)
				return result;
			foreach (TypeDeclaration type in new ElementEnumerable(scope, typeof(TypeDeclaration), recursive))
				result.Add(type);
			return result;
		}
		public IElementCollection FindAllReferences(IElement scope, IElement declaration)
		{
			IElementCollection result = new IElementCollection();
			foreach (IElement reference in FindReferences(scope, declaration))
				result.Add(reference);
			return result;
		}

		protected internal override string Name
		{
			get { return "Refactoring"; }
		}

		/// <summary>
		/// The type references below the element, each without its array or pointer part, in order.
		/// </summary>
		static ArrayList GetTypeReferences(LanguageElement element)
		{
			ArrayList result = new ArrayList();
			foreach (TypeReferenceExpression reference in new ElementEnumerable(element, LanguageElementType.TypeReferenceExpression, true))
			{
				TypeReferenceExpression type = reference;
				while (type.HasElementType && type.BaseType != null)
					type = type.BaseType;
				result.Add(type);
			}
			return result;
		}

		/// <summary>
		/// Qualifies the clone's references to the types nested in the element's type by their outer
		/// types (Inner becomes Outer.Inner), so that the clone finds them outside that type. The
		/// clone holds the element's references in the same order. False where the language declares
		/// members in order (the clone cannot name them there).
		/// </summary>
		public bool ProcessInnerTypes(LanguageElement element, LanguageElement clone)
		{
			TypeDeclaration parentType = element == null ? null : element.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (parentType == null || clone == null)
				return true;
			ArrayList original = GetTypeReferences(element);
			ArrayList modified = GetTypeReferences(clone);
			SourceTreeResolver resolver = new SourceTreeResolver();
			for (int i = 0; i < original.Count && i < modified.Count; i++)
			{
				ITypeElement type = ((TypeReferenceExpression)original[i]).Resolve(resolver) as ITypeElement;
				LanguageElement nested = type == null ? null : LanguageElementRestorer.ConvertToLanguageElement(type);
				if (nested == null || nested == parentType || !parentType.Range.Contains(nested.Range) || nested.FileNode != parentType.FileNode)
					continue;
				if (SolriNex.Language.HasSerialMembersOrder())
					return false;
				TypeReferenceExpression reference = (TypeReferenceExpression)modified[i];
				for (LanguageElement scope = nested.Parent; scope != null && scope != parentType.Parent; scope = scope.Parent)
				{
					TypeReferenceType kind = reference.TypeReferenceType;
					reference.BaseType = new TypeReferenceExpression(scope.Name);
					reference.TypeReferenceType = kind;
					reference = reference.BaseType;
				}
			}
			return true;
		}

		/// <summary>
		/// Writes each type reference of the clone as code in the target type must name its type
		/// (qualified by the namespaces that the target's file does not import); source holds the
		/// same references where they are found.
		/// </summary>
		public void ResolveShortTypesToFullTypesIfNeeded(LanguageElement targetType, LanguageElement source, LanguageElement sourceClone)
		{
			if (targetType == null || source == null || sourceClone == null)
				return;
			ArrayList original = GetTypeReferences(source);
			ArrayList modified = GetTypeReferences(sourceClone);
			SourceTreeResolver resolver = new SourceTreeResolver();
			for (int i = 0; i < original.Count && i < modified.Count; i++)
			{
				ITypeElement type = ((TypeReferenceExpression)original[i]).Resolve(resolver) as ITypeElement;
				TypeReferenceExpression relative = type == null ? null : SourceModelUtils.GetRelativeQualifier(targetType, type);
				if (relative != null && relative.BaseType != null)
					((TypeReferenceExpression)modified[i]).BaseType = relative.BaseType;
			}
		}
	}
}
