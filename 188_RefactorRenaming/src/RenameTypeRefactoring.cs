using System;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
using SolriNex = DevExpress.SolriNex.Core.SolriNex;

namespace Refactor_Renaming {
	/// <summary>
	/// A sample refactoring.
	/// </summary>
	public class RenameTypeRefactoring : BaseRenameRefactoring {
		#region Protected Fields...
		private LanguageElement GetElement(RefactoringContext context) {
			LanguageElement element = GetActiveElement(context);
			// For a constraint such as where T : Foo, the rename targets Foo rather than the
			// constraint node.
			if (element is NamedTypeParameterConstraint) {
				NamedTypeParameterConstraint typeConstraint = (NamedTypeParameterConstraint)element;
				element = typeConstraint.TypeReference;
			}
			return element;
		}

		private bool IsFinalizer(IMethodElement method) {
			string name = method.Name;
			// Finalizer names begin with '!'. An empty name would throw an index error here, while
			// null returns false.
			return name != null && name[0] == '!';
		}
		/// <summary>
		/// Returns true if the given element is a constructor or a destructor.
		/// Use this function to determine if the active element is either the declaration or
		/// a reference to a class's constructor/destructor.
		/// </summary>
		/// <param name="element">The specified element to test.</param>
		/// <returns>True if the given element is a constructor or a destructor.</returns>
		private bool IsConstructorOrDestructor(IElement element) {
			if (element == null)
				return false;

			IMethodElement method = element as IMethodElement;
			return method != null && (method.IsConstructor || method.IsDestructor || IsFinalizer(method));
		}

		/// <summary>
		/// Gets the class, interface, structure, struct or enum whose declaration contains
		/// the given element.
		/// </summary>
		/// <param name="element">The element to use when obtaining a type element.</param>
		/// <returns>A type element or null.</returns>
		private ITypeElement GetTypeDeclaration(LanguageElement element) {
			if (element == null)
				return null;

			ITypeElement type = null;

			// SolriNex.Source.GetDeclaration() doesn't return constructors' declarations,
			// so we handle this as a special case.
			if (IsConstructorOrDestructor(element)) {
				type = element.Parent as ITypeElement;
			}
			else {
				// Get the declaration instead of the element to be sure we don't accidentally
				// grab a reference made to a constructor, which is an element whose name
				// is exactly the same as a class with a constructor, but is actually a
				// reference to the constructor instead of a reference to the type itself.
				IElement declaration = GetDeclarationForActiveNode(element);
				if (IsConstructorOrDestructor(declaration))
					type = declaration.Parent as ITypeElement;
				else
					type = declaration as ITypeElement;
			}

			// If the element's project's language has a language model class, and
			// that language model has that element as a subnode (so that SolriNex
			// doesn't have to make a copy of it itself) then we can get the correct
			// element in the project its contained in from the language model.
			return GetDeclarationFromProjectCache(element, type) as ITypeElement;
		}

		/// <summary>
		/// Returns true when the given element has a parent of type IParsedFile, otherwise false.
		/// </summary>
		/// <param name="element">The ITypeElement to test.</param>
		/// <returns>True when the given element has a parent of type IParsedFile, otherwise false.</returns>
		private bool IsInsideParsedFile(ITypeElement element) {
			if (element == null)
				return false;

			System.Collections.Hashtable parents = new System.Collections.Hashtable();
			// The visited set stops the walk if the parent chain ever loops back on itself, so the
			// loop cannot run forever.
			for (IElement element2 = element.Parent; element2 != null; element2 = element2.Parent) {
				if (parents.ContainsKey(element2))
					break;

				parents.Add(element2, null);
				if (element2 is IParsedFile)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Determines whether the given element is a reference to a 
		/// constructor.  e.g. "This.New" or "Base.New"
		/// </summary>
		/// <param name="element">The element to whose name to test.</param>
		/// <returns>True if the element's name is 'New'.</returns>
		private bool IsConstructorReference(LanguageElement element) {
			IHasQualifier expression = element as IHasQualifier;
			if (expression == null)
				return false;

			// The match is case-insensitive, so new and New both count as constructor references.
			if (string.Compare(element.Name, "New", true) != 0)
				return false;

			Expression qualifier = expression.Qualifier;
			if (qualifier == null)
				return false;

			return qualifier is ThisReferenceExpression || qualifier is BaseReferenceExpression;
		}

		private void AddConstructorRanges(FileSourceRangeCollection coll, ITypeElement type, LanguageElement scope, bool isPreview) {
			if (coll == null || type == null)
				return;

			// Constructors share the type's name, so each one's name range must be renamed along
			// with the type.
			IMemberElementCollection constructors = type.FindMembers(type.Name, ElementFilters.Constructor, false);

			if (constructors == null || constructors.Count == 0)
				return;

			for (int i = 0; i < constructors.Count; i++) {
				IElement ctor = constructors[i];
				AddDeclarationNameRange(coll, ctor, scope, isPreview);
			}
		}
		private void AddDestructorRanges(FileSourceRangeCollection coll, ITypeElement type, LanguageElement scope, bool isPreview) {
			if (coll == null || type == null)
				return;

			// Destructors are looked up by the name "~" plus the type name; for example, ~Foo for
			// Foo.
			IMemberElementCollection destructors = type.FindMembers("~" + type.Name, false);

			if (destructors == null || destructors.Count == 0)
				return;
			for (int i = 0; i < destructors.Count; i++) {
				AddDeclarationNameRange(coll, destructors[i], scope, isPreview);
			}
		}
		private void AddFinalizerRanges(FileSourceRangeCollection coll, ITypeElement type, LanguageElement scope, bool isPreview) {
			if (coll == null || type == null)
				return;

			// Finalizers are looked up by the name "!" plus the type name; for example, !Foo for
			// Foo.
			IMemberElementCollection destructors = type.FindMembers("!" + type.Name, false);

			if (destructors == null || destructors.Count == 0)
				return;
			for (int i = 0; i < destructors.Count; i++) {
				AddDeclarationNameRange(coll, destructors[i], scope, isPreview);
			}
		}
		private bool IsValidLocation(LanguageElement element, RefactoringContext context) {
			if (element == null || context == null)
				return false;
			HtmlElement htmlElement = element as HtmlElement;
			if (htmlElement != null)
				return IsValidLocationInHtmlElement(htmlElement, context.SelectionRange);
			HtmlAttribute htmlAttribute = element as HtmlAttribute;
			if (htmlAttribute != null && context.ActiveLanguage == "XAML") {
				string attrValue = htmlAttribute.Value;
				SourceRange attrValueRange = htmlAttribute.ValueRange;
				// For a qualified XAML value such as ns:Type.Member in a prefixed attribute, only
				// the part after the last dot counts. The range start is shifted by the removed
				// prefix length; for example, for "a.Foo", 5 - 3 = 2 characters.
				if (attrValue.Contains(".") && htmlAttribute.Name.Contains(":")) {
					attrValue = attrValue.Remove(0, attrValue.LastIndexOf('.') + 1);
					attrValueRange.Start.Offset += htmlAttribute.Value.Length - attrValue.Length;
				}
				if (!attrValueRange.Contains(context.CaretPoint))
					return false;
				// A non-empty selection must cover exactly the trimmed value range.
				if (context.SelectionExists && attrValueRange != context.SelectionRange)
					return false;
				return true;
			}
			return ActiveNodeContainsRange(element, context.SelectionRange);
		}
		/// <summary>
		/// Server controls expose their tag name through TagNameRange instead of NameRange. A caret
		/// must lie in the open or close tag name, and a selection must match one of them exactly.
		/// </summary>
		private bool IsValidLocationInHtmlElement(HtmlElement htmlElement, SourceRange selection) {
			if (htmlElement == null || selection.IsEmpty)
				return false;
			ServerControlElement isServerControlElement = htmlElement as ServerControlElement;
			SourceRange nameRange = isServerControlElement == null ? htmlElement.NameRange : isServerControlElement.TagNameRange;
			SourceRange closeNameRange = isServerControlElement == null ? htmlElement.CloseTagNameRange : isServerControlElement.CloseTagNameRange;
			if (selection.IsPoint)
				return nameRange.Contains(selection.Start) || closeNameRange.Contains(selection.Start);
			else
				return nameRange.Equals(selection.LogicalRange) || closeNameRange.Equals(selection.LogicalRange);
		}
		protected override void AddActiveFileReferenceRanges(FileSourceRangeCollection coll, IElement declaration, IElement scope, bool isPreview) {
			if (coll == null || declaration == null)
				return;

			ISourceFile file = declaration.FirstFile;

			if (file == null)
				return;

			// Constructor references are indistinguishable from references to the
			// type itself, so we use the new TypeSearcher class to search.
			SourceTreeResolver resolver = (SourceTreeResolver)ParserServices.SourceTreeResolver;
			TypeSearcher searcher = new TypeSearcher(resolver);
			IElementCollection elements = searcher.Search(file, declaration);
			AddRanges(coll, elements);
		}
		#endregion

		#region Protected Methods...
		protected override LanguageElement GetDeclaration(RefactoringContext context, bool isPreview) {
			ITypeElement type = GetTypeDeclaration(context.CodeActive);
			return type == null ? null : type.ToLanguageElement();
		}
		protected override FileSourceRangeCollection GetRangesToRename(RefactoringContext context, bool isPreview) {
			FileSourceRangeCollection coll = new FileSourceRangeCollection();

			// This method returns all the places in the code that need
			// to be changed if the element is renamed.
			LanguageElement scope = this.GetRenameScope(context, isPreview);
			LanguageElement element = this.GetElement(context);
			ITypeElement typeElement = this.GetTypeDeclaration(element);

			if (scope == null || typeElement == null)
				return coll;

			// The order is: the declaration name first, then constructor, destructor and finalizer
			// names, and finally all other references.
			this.AddRange(coll, typeElement);
			this.AddConstructorRanges(coll, typeElement, scope, isPreview);
			this.AddDestructorRanges(coll, typeElement, scope, isPreview);
			this.AddFinalizerRanges(coll, typeElement, scope, isPreview);
			this.AddReferenceRanges(coll, typeElement, scope, isPreview);
			return coll;
		}
		protected override SourceRange GetRangeToSelect(RefactoringContext context) {
			LanguageElement element = GetElement(context);
			HtmlElement htmlElement = element as HtmlElement;
			if (htmlElement != null) {
				ServerControlElement isServerControlElement = htmlElement as ServerControlElement;
				SourceRange nameRange = isServerControlElement == null ? htmlElement.NameRange : isServerControlElement.TagNameRange;
				SourceRange closeNameRange = isServerControlElement == null ? htmlElement.CloseTagNameRange : isServerControlElement.CloseTagNameRange;
				if (!nameRange.IsEmpty && nameRange.Contains(context.CaretPoint))
					return nameRange;
				if (!closeNameRange.IsEmpty && closeNameRange.Contains(context.CaretPoint))
					return closeNameRange;
			}
			return GetRangeToSelectForActiveNode(element);
		}
		protected override bool IsAvailable(RefactoringContext context) {
			// This function is called by SolriNex to determine if this refactoring
			// is available for the current context.  Return false whenever this refactoring
			// should not be exposed.

			if (IsInMacro(context))
				return false;

			LanguageElement element = GetElement(context);

			// Constructor references are indistinguishable from
			// references to the type itself, and this process
			// requires the latter - a new one handles the former.
			if (element is ThisReferenceExpression || element is BaseReferenceExpression)
				return false;

			if (IsConstructorOrDestructor(element) || IsConstructorReference(element)) {
				// Constructors and destructors in Basic are not renamed as a type.
				if (SolriNex.Language.IsBasic) {
					return false;
				}
			}

			TypeReferenceExpression typeReference = element as TypeReferenceExpression;
			if (typeReference != null) {
				if (typeReference.IsArrayType || typeReference.IsPointerType || typeReference.IsReferenceType)
					return false;
			}

			ITypeElement declaration = GetTypeDeclaration(element);
			// Declarations inside a parsed file skip the project check below, because they may
			// have no project.
			if (IsInsideParsedFile(declaration))
				return IsValidLocation(element, context);
			if (declaration == null || declaration.Project == null)
				return false;
			return IsValidLocation(element, context);
		}
		#endregion

		#region Public Properties...
		public override bool LanguageSupported(string languageID) {
			return (languageID == "CSharp" ||
				languageID == "Basic" ||
				languageID == "XAML" ||
				languageID == "C/C++");
		}
		public override string Caption {
			// This is the text that will show up in the refactor menu
			// and in the "Rename Type" dialog box.
			get {
				if (UseVS05Rename)
					return DevExpress.Refactor.Core.UI.SymbolicRename.Name;
				else
					return DevExpress.Refactor.Core.UI.Rename.Name;
			}
		}
		public override string Description {
			// This is the text that will show up in the refactor menu
			// and in the "Rename Type" dialog box.
			get {
				if (UseVS05Rename)
					return DevExpress.Refactor.Core.UI.SymbolicRename.Description;
				else
					return DevExpress.Refactor.Core.UI.Rename.Description;
			}
		}
		public override string Name {
			get { return "Rename Type"; }
		}
		#endregion
	}
}
