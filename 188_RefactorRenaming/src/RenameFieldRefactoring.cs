/*
 * Renames a field or other non-local variable, building on BaseRenameRefactoring. IsAvailable
 * resolves the declaration behind the active element and rejects locals and parameters. It records
 * the declaration's visibility and requires the selection to lie inside the active element's name.
 * GetRangesToRename gathers the declaration's own name range, then either the name ranges of its
 * implementations (for field elements) or of its prototypes (for other variables), then the
 * reference ranges added by the base class. The visibility recorded by IsAvailable decides
 * UseVS05Rename, which in turn picks Caption and Description.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;

namespace Refactor_Renaming
{
	public class RenameFieldRefactoring : BaseRenameRefactoring
	{
		private const string STR_RenameField = "Rename Field";
		private const string STR_RenameConstant = "Rename Constant";
		/// <summary>
		/// Written only in IsAvailable and read by UseVS05Rename, so it holds the visibility of the
		/// last declaration checked; until then it keeps its default value.
		/// </summary>
		private MemberVisibility _MemberVisibility;

		#region Helpers
		/// <summary>
		/// Searches the given scope for implementations of the field through a
		/// FieldImplementationSearcher and adds each one's name range.
		/// </summary>
		private void AddImplementationNameRange(FileSourceRangeCollection coll, IFieldElement declaration, IElement scope)
		{
			SourceTreeResolver resolver = new SourceTreeResolver();
			FieldImplementationSearcher finder = new FieldImplementationSearcher(resolver);
			IElementCollection implementations = finder.Search(scope, declaration);
			
			AddNameRanges(coll, implementations);
		}

		/// <summary>
		/// A null or empty list adds nothing; an element whose GetNameRange returns null is skipped
		/// instead of being added.
		/// </summary>
		private void AddNameRanges(FileSourceRangeCollection coll, IList elements)
		{
			if (elements == null || elements.Count == 0) return;

			for(int i = elements.Count, index = 0; index < i; index++)
			{
				IElement element = elements[index] as IElement;
				FileSourceRange nameRange = GetNameRange(element);
				if (nameRange != null) coll.Add(nameRange);
			}
		}

		private void AddPrototypeNameRange(FileSourceRangeCollection coll, IBaseVariable declaration)
		{
			if (coll == null || declaration == null) return;

			SourceTreeResolver resolver = new SourceTreeResolver();
			// Prototypes are located by a fresh SourceTreeResolver rather than by searching a
			// scope.
			IFieldElement[] prototypes = resolver.FindPrototypes(declaration);

			AddNameRanges(coll, prototypes);
		}

		private void AddFieldDeclarationNameRange(FileSourceRangeCollection coll, IElement declaration, IElement scope)
		{
			if (coll == null || declaration == null) return;
			FileSourceRange nameRange = GetNameRange(declaration);
			if (nameRange != null)
				coll.Add(nameRange);
			// The IFieldElement test comes first, so an element matching both types contributes
			// implementation ranges and never prototype ranges.
			if (declaration is IFieldElement)
				AddImplementationNameRange(coll, (IFieldElement) declaration, scope);
			else if (declaration is IBaseVariable)
				AddPrototypeNameRange(coll, (IBaseVariable) declaration);
		}
		#endregion

		#region overridden
		/// <summary>
		/// Gives null unless the resolved declaration is an IBaseVariable; the converted element is
		/// cast to BaseVariable, so a conversion yielding another type also gives null.
		/// </summary>
		protected override LanguageElement GetDeclaration(RefactoringContext context, bool isPreview)
		{
			LanguageElement currentActive = GetActiveElement(context);
			IElement element = GetDeclarationForActiveNode(currentActive);
			if (!(element is IBaseVariable)) return null;
			return LanguageElementRestorer.ConvertToLanguageElement(element) as BaseVariable;
		}

		protected override void AddActiveFileReferenceRanges(FileSourceRangeCollection coll, IElement declaration, IElement scope, bool isPreview)
		{
			if (coll == null || declaration == null) return;
			BaseVariable variable = declaration as BaseVariable;
			if (variable == null) return;
			// Ranges in the active file come from the variable's own References list instead of a
			// scope search.
			ArrayList references = variable.References;
			IElementCollection elements = new IElementCollection();
			elements.AddRange(references);
			AddRanges(coll, elements);
		}

		/// <summary>
		/// An empty collection, not null, is returned when no variable declaration is found, which
		/// leaves nothing to rename.
		/// </summary>
		protected override FileSourceRangeCollection GetRangesToRename(RefactoringContext context, bool isPreview)
		{
			FileSourceRangeCollection ranges = new FileSourceRangeCollection();
			BaseVariable declaration = GetDeclaration(context, isPreview) as BaseVariable;
			if (declaration == null) return ranges;
			LanguageElement scope = GetRenameScope(context, isPreview);
			AddFieldDeclarationNameRange(ranges, declaration, scope);
			AddReferenceRanges(ranges, declaration, GetRenameScope(context, isPreview), isPreview);
			return ranges;
		}

		protected override bool IsAvailable(RefactoringContext context)
		{
			if (IsInMacro(context)) return false;
			BaseVariable declaration = GetDeclaration(context, false) as BaseVariable;
			// Locals and parameters are renamed by Rename Local.
			if (declaration == null || declaration.Visibility == MemberVisibility.Local || declaration.Visibility == MemberVisibility.Param)
				return false;
			// Kept so that UseVS05Rename can rule out symbolic rename for private members.
			_MemberVisibility = declaration.Visibility;
			// Even with a valid declaration, the refactoring is offered only while the selection
			// sits inside the active element's name range.
			return context.ElementNameRangeContainsSelection(GetActiveElement(context));
		}

		protected override SourceRange GetRangeToSelect(RefactoringContext context)
		{
			LanguageElement currentActive = GetActiveElement(context);
			return GetRangeToSelectForActiveNode(currentActive);
		}

		private static bool IsValidDeclarationParent(IElement parent)
		{
			return parent != null && (parent.ElementType == LanguageElementType.Interface ||
							parent.ElementType == (LanguageElementType) SolriNexElementType.Union ||
							parent.ElementType == LanguageElementType.Struct ||
							parent.ElementType == (LanguageElementType) SolriNexElementType.StructInterface);
		}

		public override bool LanguageSupported(string languageID)
		{
			// Language IDs are matched with exact, case-sensitive string comparison.
			return languageID == "CSharp" || languageID == "C/C++" || languageID == "Basic" || languageID == "HTML/XML" || languageID == "HTML" || languageID == "CSS";
		}

		public override string Caption
		{
			get
			{
				if (UseVS05Rename)
					return SymbolicRename.Name;
				return Rename.Name;
			}
		}

		public override string Description
		{
			get
			{
				if (UseVS05Rename)
					return SymbolicRename.Description;
				return Rename.Description;
			}
		}

		public override bool UseVS05Rename
		{
			// For example, a private field checked last turns this off even if the base allows it,
			// so Caption becomes Rename.Name.
			get { return base.UseVS05Rename && _MemberVisibility != MemberVisibility.Private; }
		}
		#endregion

		/// <summary>
		/// The shown code never reassigns this field, so Name always returns the field caption.
		/// </summary>
		private string _RefactoringName = STR_RenameField;
		public override string Name { get { return _RefactoringName; } }
	}
}
