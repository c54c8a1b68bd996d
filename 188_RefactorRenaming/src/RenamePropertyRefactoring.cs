/*
 * Renames a C# or Visual Basic property: IsAvailable filters the declaration at the caret, and
 * GetRangesToRename collects the name ranges to change. IsAvailable also records the property's
 * visibility, which UseVS05Rename, Caption and Description read later, so those results follow the
 * last availability check.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_Renaming
{
	public class RenamePropertyRefactoring: RenameMemberWithParametersRefactoring
	{
		MemberVisibility _MemberVisibility;

		protected override SearcherBase CreateSearcher(SourceTreeResolver resolver)
		{
			return new OverridenPropertySearcher(resolver);
		}

		protected override LanguageElement GetDeclaration(RefactoringContext context, bool isPreview)
		{
			return GetDeclaration(context.CodeActive) as Property;
		}

		/// <summary>
		/// References in the active file are found by a property search confined to the
		/// declaration's enclosing class, interface, struct or module; a missing collection,
		/// declaration or container adds nothing.
		/// </summary>
		protected override void AddActiveFileReferenceRanges(FileSourceRangeCollection coll, IElement declaration, IElement scope, bool isPreview)
		{
			if (coll == null || declaration == null)
				return;
			LanguageElement decl = declaration as LanguageElement;

			if (decl == null)
				return;
			LanguageElement parentClass = decl.GetParentClassInterfaceStructOrModule();
			if (parentClass == null)
				return;

			SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
			PropertySearcher searcher = new PropertySearcher(resolver);

			IElementCollection collection = searcher.Search(parentClass, declaration);
			AddRanges(coll, collection);
		}

		/// <summary>
		/// Collects the declaration's own name, then overridden declarations, then references only
		/// when cascade rename is off. A missing scope or declaration yields an empty collection.
		/// </summary>
		protected override FileSourceRangeCollection GetRangesToRename(RefactoringContext context, bool isPreview)
		{
			FileSourceRangeCollection coll = new FileSourceRangeCollection();

			LanguageElement parentClass = context.CodeActive.GetParentClassInterfaceStructOrModule();
			LanguageElement scope = GetRenameScope(context, isPreview);
			LanguageElement decl = GetDeclaration(context, isPreview);

			if (scope == null || decl == null)
				return coll;

			FileSourceRange fsr = GetNameRange(decl);
			if (fsr != null)
				coll.Add(fsr);
			AddOverridenDeclarations(coll, decl, scope, isPreview);
			if (!UseCascadeRename)
				AddReferenceRanges(coll, decl, scope, isPreview);

			return coll;
		}

		private bool IsIndexerProperty(Property property)
		{
			return property != null && property.IsIndexed;
		}

		private bool CanRenameIndexerProperty(Property property)
		{
			// For example, an indexer named Item is refused by IsAvailable, while an indexer with
			// any other name continues through the remaining checks.
			return property != null && property.Name != "Item";
		}

		protected override bool IsAvailable(RefactoringContext context)
		{
			// Each check below can refuse the rename: inside a macro, not a property, an explicit
			// interface member, an indexer named Item, or a type reference.
			if (IsInMacro(context))
				return false;
			LanguageElement lang = GetDeclaration(context, true);
			if (lang == null || !(lang is Property))
				return false;

			if (IsExplicitInterfaceMember(lang))
				return false;

			Property property = lang as Property;
			if (IsIndexerProperty(property) && !CanRenameIndexerProperty(property))
				return false;

			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			if (resolver.IsTypeReference(lang, context.CodeActive))
				return false;
			if (DeclarationTester.IsTypeReference(lang))
				return false;

			// Stored for UseVS05Rename, so a private property never uses the Visual Studio rename.
			_MemberVisibility = ((Property)lang).Visibility;

			if (UseVS05Rename)
			{
				if (!VsRenameCommand.IsAvailable)
					return false;
			}

			// With cascade rename off, a member that the cascade searcher places in a referenced
			// assembly is refused.
			if (!UseCascadeRename)
			{
				if (CascadeSearcher.InReferencedAssembly(lang as IMemberElement, GetRenameScope(context, true)))
					return false;
			}
			return context.CodeElementNameContainsSelection;
		}

		public override bool LanguageSupported(string languageID)
		{
			return languageID == "CSharp" || languageID == "Basic";
		}

		public override string Caption
		{
			get
			{
				if (UseVS05Rename)
					return UI.SymbolicRename.Name;
				else
					return UI.Rename.Name;
			}
		}

		public override string Description
		{
			get
			{
				if (UseVS05Rename)
					return UI.SymbolicRename.Description;
				else
					return UI.Rename.Description;
			}
		}
		public override bool UseVS05Rename
		{
			// For example, when the base allows it but the property is private, this returns false
			// and Caption gives the plain rename name.
			get { return base.UseVS05Rename && !(_MemberVisibility == MemberVisibility.Private); }
		}

		public override string Name
        {
            get { return "Rename Property"; }
        }
	}
}
