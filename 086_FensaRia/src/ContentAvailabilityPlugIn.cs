using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace FensaRia
{
	/// <summary>
	/// Serves ParserServices.ContentService while loaded: the code issue searchers ask it by the
	/// issue's name, and the refactorings (through SolriNex.Content) by their own name, whether the
	/// content is available at an element; the availability helper of this assembly that stands
	/// for the issue and its refactoring decides.
	/// </summary>
	public class ContentAvailabilityPlugIn : StandardPlugIn, IContentService
	{
		/// <summary>
		/// Each issue name and the name of the refactoring that fixes it, with the class of the
		/// helper that decides both; a helper that is not built into
		/// this assembly is passed over, and its name is then never available.
		/// </summary>
		static readonly string[,] _HelperNames = {
			{ "Can combine initialization with declaration", "Move Initialization to Declaration", "MoveInitializationToDeclarationHelper" },
			{ "Can initialize conditionally", "Initialize Conditionally", "InitializeConditionallyHelper" },
			{ "Case statement can be used", "Conditional to Case", "ConditionalToCaseHelper" },
			{ "Delegate can be replaced with lambda expression", "Compress to Lambda Expression", "ConvertToLambdaExpressionHelper" },
			{ "Empty event handler", "Remove Event Handler", "RemoveEventHandlerHelper" },
			{ "ForEach Action can be called", "Introduce ForEach Action", "IntroduceForEachActionHelper" },
			{ "Initializer can be used", "Convert to Initializer", "ConvertToInitializerHelper" },
			{ "Lambda parameter has redundant type specification", "Remove Redundant Type Specification", "RemoveRedundantTypeSpecificationHelper" },
			{ "Member can be static", "Make Member Static", "MakeMemberStaticHelper" },
			{ "Nested code can be flattened", "Replace Nested Conditional", "ReplaceNestedConditional" },
			{ "Null coalescing operation can be used", "Compress to Null Coalescing Operation", "CompressToNullCoalescingOperationHelper" },
			{ "Property can be auto-implemented", "Convert to Auto-implemented Property", "ConvertToAutoImplementedPropertyHelper" },
			{ "Redundant String.Format call", "Remove Redundant String.Format", "RemoveRedundantStringFormatHelper" },
			{ "Redundant base constructor call", "Remove Redundant Call", "RemoveRedundantBaseConstructorCallHelper" },
			{ "Redundant base qualifier", "Remove Redundant Base Qualifier", "RemoveRedundantBaseQualifierHelper" },
			{ "Redundant constructor", "Remove Redundant Constructor", "RemoveRedundantConstructorHelper" },
			{ "Redundant delegate creation", "Remove Redundant Delegate Creation", "RemoveRedundantDelegateCreationHelper" },
			{ "Redundant destructor", "Remove Redundant Destructor", "RemoveRedundantDestructorHelper" },
			{ "Redundant field initialization", "Remove Redundant Assignment", "RemoveRedundantAssignmentHelper" },
			{ "Redundant private setter", "Remove Private Setter", "RemovePrivateSetterHelper" },
			{ "Redundant this qualifier", "Remove Redundant This Qualifier", "RemoveRedundantThisQualifierHelper" },
			{ "String.Compare can be used", "Use String.Compare", "UseStringCompareHelper" },
			{ "String.Format can be used", "Use String.Format", "UseStringFormatHelper" },
			{ "Ternary expression can be used", "Compress to Ternary Expression", "CompressToTernaryExpression" },
			{ "Type can be moved to separate file", "Move Type to File", "MoveTypeToFileHelper" },
			{ "Type name does not correspond to file name", "Rename Type to Match File", "RenameTypeToMatchFileHelper" },
			{ "Unused setter", "Remove Setter", "RemoveSetterHelper" }
		};
		readonly Dictionary<string, ContentAvailabilityHelperBase> _Helpers = new Dictionary<string, ContentAvailabilityHelperBase>();

		public ContentAvailabilityPlugIn()
		{
			for (int i = 0; i < _HelperNames.GetLength(0); i++)
			{
				Type helperType = GetType().Assembly.GetType(GetType().Namespace + "." + _HelperNames[i, 2]);
				if (helperType == null)
					continue;
				ContentAvailabilityHelperBase helper = (ContentAvailabilityHelperBase)Activator.CreateInstance(helperType, true);
				_Helpers[_HelperNames[i, 0]] = helper;
				_Helpers[_HelperNames[i, 1]] = helper;
			}
			// Its initialization ends here, as a designer's InitializeComponent ends: the plug-in the loader
			// creates serves the content service from then on.
			((System.ComponentModel.ISupportInitialize)this).EndInit();
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			ParserServices.RegisterContentService(this);
		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
			ParserServices.UnregisterContentService();
		}

		public bool IsAvailable(string providerName, IElement element, bool checkIssues = false)
		{
			return IsAvailable(providerName, null, element, checkIssues);
		}
		/// <summary>
		/// The helpers decide from the element (and the resolve result, when given) alone, so
		/// checkIssues leaves the answer as it is.
		/// </summary>
		public bool IsAvailable(string providerName, ScopeResolveResult resolverResult, IElement element, bool checkIssues = false)
		{
			ContentAvailabilityHelperBase helper;
			if (providerName == null || element == null || !_Helpers.TryGetValue(providerName, out helper))
				return false;
			return helper.IsAvailable(resolverResult, element);
		}

		public ICodePreviewWindowBase GetCodePreviewWindowInstance(object textView, SourcePoint point, bool moveByHalfLineUp, bool drawBottom)
		{
			return new CodePreviewWindow(textView as TextView, point, moveByHalfLineUp, drawBottom);
		}
	}
}
