using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace FensaRia
{
	/// <summary>
	/// Serves ParserServices.ContentService while loaded: the code issue searchers ask it, by the
	/// issue's name, whether the content that fixes the issue is available at an element, and the
	/// availability helper of this assembly that stands for that name decides.
	/// </summary>
	public class ContentAvailabilityPlugIn : StandardPlugIn, IContentService
	{
		/// <summary>
		/// Each name with the class of the helper that decides it; a helper that is not built into
		/// this assembly is passed over, and its name is then never available.
		/// </summary>
		static readonly string[,] _HelperNames = {
			{ "Can combine initialization with declaration", "MoveInitializationToDeclarationHelper" },
			{ "Can initialize conditionally", "InitializeConditionallyHelper" },
			{ "Case statement can be used", "ConditionalToCaseHelper" },
			{ "Delegate can be replaced with lambda expression", "ConvertToLambdaExpressionHelper" },
			{ "Empty event handler", "RemoveEventHandlerHelper" },
			{ "ForEach Action can be called", "IntroduceForEachActionHelper" },
			{ "Initializer can be used", "ConvertToInitializerHelper" },
			{ "Lambda parameter has redundant type specification", "RemoveRedundantTypeSpecificationHelper" },
			{ "Nested code can be flattened", "ReplaceNestedConditional" },
			{ "Null coalescing operation can be used", "CompressToNullCoalescingOperationHelper" },
			{ "Property can be auto-implemented", "ConvertToAutoImplementedPropertyHelper" },
			{ "Redundant String.Format call", "RemoveRedundantStringFormatHelper" },
			{ "Redundant base constructor call", "RemoveRedundantBaseConstructorCallHelper" },
			{ "Redundant base qualifier", "RemoveRedundantBaseQualifierHelper" },
			{ "Redundant constructor", "RemoveRedundantConstructorHelper" },
			{ "Redundant destructor", "RemoveRedundantDestructorHelper" },
			{ "Redundant field initialization", "RemoveRedundantAssignmentHelper" },
			{ "Redundant private setter", "RemovePrivateSetterHelper" },
			{ "Redundant this qualifier", "RemoveRedundantThisQualifierHelper" },
			{ "String.Compare can be used", "UseStringCompareHelper" },
			{ "String.Format can be used", "UseStringFormatHelper" },
			{ "Ternary expression can be used", "CompressToTernaryExpression" },
			{ "Type name does not correspond to file name", "RenameTypeToMatchFileHelper" },
			{ "Unused setter", "RemoveSetterHelper" }
		};
		readonly Dictionary<string, ContentAvailabilityHelperBase> _Helpers = new Dictionary<string, ContentAvailabilityHelperBase>();

		public ContentAvailabilityPlugIn()
		{
			for (int i = 0; i < _HelperNames.GetLength(0); i++)
			{
				Type helperType = GetType().Assembly.GetType(GetType().Namespace + "." + _HelperNames[i, 1]);
				if (helperType != null)
					_Helpers[_HelperNames[i, 0]] = (ContentAvailabilityHelperBase)Activator.CreateInstance(helperType, true);
			}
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
