/*
 * Declares the settings upgrade rules as an abstract base and one subclass per options page. The
 * base's virtual Apply has an empty body, and no subclass overrides it, so calling Apply on any
 * rule leaves the settings it is given unchanged. The rules behave alike and differ only in their
 * runtime type, so code can tell them apart by type. A rule that is meant to change settings must
 * override Apply in its own class.
 */
namespace DevExpress.SolriNex.Core.Settings
{
	/// <summary>
	/// A settings upgrade rule: SettingsManager applies each to the merged settings, in its list order.
	/// What each rule would change is not known; each is named after the options page it
	/// upgrades, and Apply keeps that page's settings as they are (see README).
	/// </summary>
	public abstract class BaseSettingsRule
	{
		/// <summary>
		/// Virtual with an empty body: the settings argument is never read, so a null argument
		/// causes nothing here either. Every class below inherits this body as it stands.
		/// </summary>
		public virtual void Apply(Settings settings)
		{
		}
	}

	/// <summary>
	/// Rules for the Core pages: the system and user aliases, the dynamic type lists of each
	/// language and library, enum type overrides, features, known languages and unavailable
	/// contexts. Each is an empty class, so Apply does nothing for it.
	/// </summary>
	public class CoreAliasesSystemRule : BaseSettingsRule { }
	public class CoreAliasesUserRule : BaseSettingsRule { }
	public class CoreDynamicListsCppTypesRule : BaseSettingsRule { }
	public class CoreDynamicListsCSTypesRule : BaseSettingsRule { }
	public class CoreDynamicListsCustomTypesRule : BaseSettingsRule { }
	public class CoreDynamicListsDependencyPropertiesRule : BaseSettingsRule { }
	public class CoreDynamicListsGenericTypesOneParamRule : BaseSettingsRule { }
	public class CoreDynamicListsGenericTypesTwoParamRule : BaseSettingsRule { }
	public class CoreDynamicListsIteratorVariablesRule : BaseSettingsRule { }
	public class CoreDynamicListsJSTypesRule : BaseSettingsRule { }
	public class CoreDynamicListsNativeTypesRule : BaseSettingsRule { }
	/// <summary>
	/// Each of these dynamic-list rules is a separate type with nothing of its own, so putting two
	/// of them in a list gives two rules that run the same empty Apply.
	/// </summary>
	public class CoreDynamicListsScopeRule : BaseSettingsRule { }
	public class CoreDynamicListsSharePointTypesRule : BaseSettingsRule { }
	public class CoreDynamicListsSystemDrawingTypesRule : BaseSettingsRule { }
	public class CoreDynamicListsSystemTypesRule : BaseSettingsRule { }
	public class CoreDynamicListsWCFBindingsRule : BaseSettingsRule { }
	public class CoreDynamicListsWCFTypesRule : BaseSettingsRule { }
	public class CoreDynamicListsWPFTypesRule : BaseSettingsRule { }
	public class CoreDynamicListsXPOGenericTypesOneParamRule : BaseSettingsRule { }
	public class CoreDynamicListsXPORule : BaseSettingsRule { }
	public class CoreEnumTypeOverridesRule : BaseSettingsRule { }
	public class CoreFeaturesRule : BaseSettingsRule { }
	public class CoreKnownLanguagesRule : BaseSettingsRule { }
	public class CoreUnavailableContextsRule : BaseSettingsRule { }
	/// <summary>
	/// Rules for the Editor pages (auto-complete, clipboard, the catalogs, organization, painting,
	/// refactoring, selections, XPO settings), each with the inherited empty Apply.
	/// </summary>
	public class EditorAutoCompleteDuplicateLineRule : BaseSettingsRule { }
	public class EditorClipboardIntelligentPasteRule : BaseSettingsRule { }
	public class EditorCodeAnalysisCatalogRule : BaseSettingsRule { }
	public class EditorCodeModificationCatalogRule : BaseSettingsRule { }
	public class EditorNavigationCatalogRule : BaseSettingsRule { }
	public class EditorOrganizationMemberMoveRule : BaseSettingsRule { }
	public class EditorPaintingStructuralHighlightingRule : BaseSettingsRule { }
	public class EditorRefactoringCatalogRule : BaseSettingsRule { }
	public class EditorRefactoringDuplicateLineRule : BaseSettingsRule { }
	public class EditorSelectionsEmbeddingRule : BaseSettingsRule { }
	public class EditorSelectionsInversionRule : BaseSettingsRule { }
	public class EditorXPOSettingsRule : BaseSettingsRule { }
	/// <summary>
	/// Rules for the IDE Shortcuts pages, one class per shortcut group; none of them overrides
	/// Apply.
	/// </summary>
	public class IDEShortcutsCodeClipboardRule : BaseSettingsRule { }
	public class IDEShortcutsCodeExpansionRule : BaseSettingsRule { }
	public class IDEShortcutsCodeIntellassistCSStyleRule : BaseSettingsRule { }
	public class IDEShortcutsCodeIntellassistRule : BaseSettingsRule { }
	public class IDEShortcutsCodeIntellassistVBStyleRule : BaseSettingsRule { }
	public class IDEShortcutsCodeRule : BaseSettingsRule { }
	public class IDEShortcutsDebuggingRule : BaseSettingsRule { }
	public class IDEShortcutsDesignerRule : BaseSettingsRule { }
	public class IDEShortcutsZenmeRixRule : BaseSettingsRule { }
	public class IDEShortcutsZenmeRixSmartTagsRule : BaseSettingsRule { }
	public class IDEShortcutsZenmeRixSupportRule : BaseSettingsRule { }
	public class IDEShortcutsFieldsRule : BaseSettingsRule { }
	public class IDEShortcutsLinkedIdentifiersNavFieldsRule : BaseSettingsRule { }
	public class IDEShortcutsLinkedIdentifiersNavLinksRule : BaseSettingsRule { }
	public class IDEShortcutsLinkedIdentifiersRule : BaseSettingsRule { }
	public class IDEShortcutsNavigationCodeIssuesRule : BaseSettingsRule { }
	public class IDEShortcutsNavigationLegacyNavigationRule : BaseSettingsRule { }
	public class IDEShortcutsNavigationMarkersBookmarksRule : BaseSettingsRule { }
	public class IDEShortcutsNavigationMarkersRule : BaseSettingsRule { }
	public class IDEShortcutsNavigationReferencesNavFieldsRule : BaseSettingsRule { }
	public class IDEShortcutsNavigationReferencesRule : BaseSettingsRule { }
	public class IDEShortcutsNavigationRule : BaseSettingsRule { }
	public class IDEShortcutsNavigationStructurePossibleConflictsRule : BaseSettingsRule { }
	public class IDEShortcutsNavigationStructureRule : BaseSettingsRule { }
	public class IDEShortcutsNavigationTableCellsRule : BaseSettingsRule { }
	public class IDEShortcutsRefactorAlternateBindingsRule : BaseSettingsRule { }
	public class IDEShortcutsRefactorRule : BaseSettingsRule { }
	public class IDEShortcutsSelectionDefiningRule : BaseSettingsRule { }
	public class IDEShortcutsSelectionEmbeddingHTMLRule : BaseSettingsRule { }
	public class IDEShortcutsSelectionEmbeddingRule : BaseSettingsRule { }
	public class IDEShortcutsSelectionModifyingRule : BaseSettingsRule { }
	public class IDEShortcutsSelectionRule : BaseSettingsRule { }
	public class IDEShortcutsTextReplacerRule : BaseSettingsRule { }
	public class IDEShortcutsUserInfoFieldsRule : BaseSettingsRule { }
	public class IDEShortcutsUserInfoKeysRule : BaseSettingsRule { }
	public class IDEShortcutsVBandCSRule : BaseSettingsRule { }
	/// <summary>
	/// The root options services rule and the system and user RegEx alias entry rules close the
	/// set; they too keep the empty Apply from the base.
	/// </summary>
	public class RootOptionsServicesRule : BaseSettingsRule { }
	public class SystemRegExAliasEntriesSettingsRule : BaseSettingsRule { }
	public class UserRegExAliasEntriesSettingsRule : BaseSettingsRule { }
}
