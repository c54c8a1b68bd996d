using System;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace Refactor_Renaming {
	/// <summary>
	/// A sample refactoring.
	/// </summary>
	public class RenameTypeParameterRefactoring : BaseRenameRefactoring {
		#region Protected Fields...
		private const string STR_RenameField = "Rename TypeParameter";

		// doesn't generate a compile time error so we can fallback
		//   to VS2005 symbolic rename when the VSSDK is not available
		private bool _UseVS05Rename;

		/// <summary>
		/// True only when the type declaring this type parameter spans more than one file, which is
		/// the case that switches the refactoring to the Visual Studio symbolic rename. Any missing
		/// link along the chain (parameter, generic modifier, owning type, project, project
		/// element) yields false.
		/// </summary>
		private bool NeedRenamePartialElement(LanguageElement active) {
			if (active == null)
				return false;

			TypeParameter typeParameter = GetTypeParameter(active);
			if (typeParameter == null)
				return false;

			GenericModifier parentGenericModifier = typeParameter.Parent as GenericModifier;
			if (parentGenericModifier == null)
				return false;

			ITypeElement parentClassInterfaceStructOrModule = parentGenericModifier.Parent as ITypeElement;
			if (parentClassInterfaceStructOrModule == null)
				return false;

			IProjectElement project = parentClassInterfaceStructOrModule.Project;
			if (project == null)
				return false;

			IElement element = project.FindElementByFullName(parentClassInterfaceStructOrModule.FullName);
			if (element == null)
				return false;

			// A single-file type, or one whose Files is null, keeps the in-editor rename.
			return element.Files != null && element.Files.Count > 1;
		}
		/// <summary>
		/// Accepts a declaration, a doc-comment attribute, or an unqualified name. A qualified name
		/// such as X.T is rejected, because a type parameter is never reached through a qualifier.
		/// </summary>
		private bool CanBeTypeParameterReference(LanguageElement element) {
			if (element == null)
				return false;

			if (element is TypeParameter)
				return true;

			if (element is XmlAttribute)
				return true;

			if (element is IHasQualifier) {
				IHasQualifier expression = (IHasQualifier)element;
				return expression.Qualifier == null;
			}

			return false;
		}
		/// <summary>
		/// Resolves a doc-comment attribute value by matching it, by exact case-sensitive name,
		/// against the type parameters of the element the comment documents. The first match wins,
		/// and null is returned when nothing matches.
		/// </summary>
		private TypeParameter GetTypeParameterForAttribute(XmlAttribute attr) {
			XmlDocComment docComment = attr.GetParent(LanguageElementType.XmlDocComment) as XmlDocComment;
			if (docComment == null)
				return null;

			AccessSpecifiedElement targetNode = docComment.TargetNode as AccessSpecifiedElement;
			if (targetNode == null || targetNode.GenericModifier == null)
				return null;

			string name = attr.Value;
			SourceTreeEnumerator enumerator = new SourceTreeEnumerator(targetNode.GenericModifier);
			while (enumerator.MoveNext()) {
				TypeParameter typeParameter = enumerator.Current as TypeParameter;
				if (typeParameter == null)
					continue;

				if (typeParameter.Name != name)
					continue;

				return typeParameter;
			}
			return null;
		}
		private TypeParameter GetTypeParameter(LanguageElement element) {
			SourceRange range;
			return GetTypeParameter(element, out range);
		}
		/// <summary>
		/// nameRange is always assigned, even when null is returned. IsAvailable compares the
		/// selection against it, so it must hold the attribute value range for doc comments and the
		/// element name range otherwise.
		/// </summary>
		private TypeParameter GetTypeParameter(LanguageElement element, out SourceRange nameRange) {
			nameRange = SourceRange.Empty;
			if (element == null)
				return null;

			if (element is XmlAttribute) {
				nameRange = ((XmlAttribute)element).ValueRange;
				return GetTypeParameterForAttribute((XmlAttribute)element);
			}

			nameRange = element.NameRange;
			ITypeParameter typeParameter = SolriNex.Source.GetDeclaration(element) as ITypeParameter;
			if (typeParameter == null)
				return null;

			return typeParameter.ToLanguageElement() as TypeParameter;
		}
		/// <summary>
		/// Adds the name ranges from the typeparam tags in the owner's doc comment. Empty ranges
		/// are skipped so that no zero-length edit is queued.
		/// </summary>
		private void AddXmlDocRange(FileSourceRangeCollection coll, TypeParameter typeParameter) {
			GenericModifier gm = typeParameter.Parent as GenericModifier;
			if (gm == null)
				return;

			CodeElement ce = gm.Parent as CodeElement;
			if (ce == null)
				return;

			XmlDocComment xdc = ce.DocComment;
			if (xdc == null)
				return;

			SourceRange[] ranges = GetXmlParamSourceRanges(xdc, new string[] { "typeparam" }, typeParameter.Name);
			for (int i = 0; i < ranges.Length; i++) {
				if (!ranges[i].IsEmpty) {
					FileSourceRange fsr = new FileSourceRange(typeParameter.FileNode, ranges[i]);
					coll.Add(fsr);
				}
			}
		}
		#endregion

		#region Protected Methods...
		protected override LanguageElement GetRenameScope(RefactoringContext context, bool isPreview) {
			// This method returns the scope in which to perform the search for occurrences of the
			// element being renamed.  Returning null indicates that the given context is not
			// valid for this particular refactoring.

			TypeParameter typeParameter = GetTypeParameter(context.CodeActive);
			if (typeParameter == null)
				return null;

			LanguageElement langElem = typeParameter.GetParentClassInterfaceStructOrModule();
			if (langElem == null) {
				// Type parameters of generic methods have no enclosing type to search, so the
				// method becomes the scope. A null result here makes the context invalid.
				langElem = typeParameter.GetParent(LanguageElementType.Method); //Don't support anonymous methods
			}
			return langElem;
		}
		protected override SourceRange GetRangeToSelect(RefactoringContext context) {
			return GetRangeToSelect(context, true);
		}
		protected override LanguageElement GetDeclaration(RefactoringContext context, bool isPreview) {
			//This method should return the element being renamed.

			return GetTypeParameter(context.CodeActive);
		}

		/// <summary>
		/// Returns an empty collection, never null, when the scope or the parameter cannot be
		/// resolved.
		/// </summary>
		protected override FileSourceRangeCollection GetRangesToRename(RefactoringContext context, bool isPreview) {
			FileSourceRangeCollection coll = new FileSourceRangeCollection();

			LanguageElement scope = GetRenameScope(context, isPreview);
			TypeParameter typeParameter = GetTypeParameter(context.CodeActive);

			if (scope == null || typeParameter == null)
				return coll;

			AddXmlDocRange(coll, typeParameter);
			FileSourceRange fsrName = GetNameRange(typeParameter);
			if (fsrName != null)
				coll.Add(fsrName);

			AddReferenceRanges(coll, typeParameter, scope, isPreview);
			return coll;
		}
		protected override bool IsAvailable(RefactoringContext context) {
			// This function is called by SolriNex to determine if this refactoring
			// is available for the current context.  Return false whenever this refactoring
			// should not be exposed, such as when no TypeParameter is active.

			_UseVS05Rename = false;
			if (IsInMacro(context))
				return false;

			if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
				return false;

			LanguageElement active = GetActiveElement(context);
			// Doc-comment attributes are exempt from this check, since the caret sits in the
			// attribute value rather than in a node name.
			if (!ActiveNodeContainsRange(active, context.SelectionRange)) {
				if (!(context.CodeActive is XmlAttribute))
					return false;
			}

			_UseVS05Rename = NeedRenamePartialElement(context.CodeActive);
			// A partial type needs the symbolic rename, so the refactoring is hidden when that
			// command cannot run.
			if (UseVS05Rename && !VsRenameCommand.IsAvailable)
				return false;

			LanguageElement element = context.CodeActive;
			if (!CanBeTypeParameterReference(element))
				return false;

			SourceRange nameRange;
			TypeParameter typeParameter = GetTypeParameter(element, out nameRange);
			if (typeParameter == null)
				return false;

			SourceRange selection = context.SelectionRange;
			// The selection must equal or lie inside the name range; for example, a caret on the T
			// inside <T> qualifies.
			return selection == nameRange || nameRange.Contains(selection);
		}
		#endregion

		#region Public Properties...
		public override string Caption {
			// This is the text that will show up in the refactor menu
			// and in the "Rename TypeParameter" dialog box.
			get {
				if (UseVS05Rename)
					return DevExpress.Refactor.Core.UI.SymbolicRename.Name;
				else
					return DevExpress.Refactor.Core.UI.Rename.Name;
			}
		}

		public override string Description {
			// This is the text that will show up in the refactor menu
			// and in the "Rename TypeParameter" dialog box.
			get {
				if (UseVS05Rename)
					return DevExpress.Refactor.Core.UI.SymbolicRename.Description;
				else
					return DevExpress.Refactor.Core.UI.Rename.Description;
			}
		}
		public override bool UseVS05Rename {
			get { return _UseVS05Rename; }
		}
		public override string Name {
			get {
				return _RefactoringName;
			}
		}
		private string _RefactoringName = "Rename TypeParameter";
		#endregion
	}
}
