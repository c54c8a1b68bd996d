/*
 * Describes one product to the host: BuildDefenition registers the plug-in assemblies that belong
 * to it and a set of restricted features, and the overridden members report its identity, display
 * text, image, version needs and languages. The LicenseProvider attribute points the license check
 * at SolriNexLicenseProvider. Most getters return constants or static fields, while Version defers
 * to the base class and GetImage reads an embedded resource on every call.
 */
using System.ComponentModel;
using System.Reflection;
using System.Drawing;		// ProductModule.GetImage()

using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.LicenseUtils;

namespace CR_ProductModule
{
	/// <summary> This is the SolriNexProductModule plug-in. </summary>
	[LicenseProvider(typeof(SolriNexLicenseProvider))]
	public class SolriNexProductModule : ProductModule
	{
		/// <summary>
		/// No using System, so Version binds to DevExpress.SolriNex.Common.Version, the type
		/// MinimumEngineVersion returns; importing System would make the name ambiguous.
		/// </summary>
		private static Version _MinimumEngineVersion = new Version(1, 1, 9, 0);

		/// <summary>
		/// Returned unchanged by UpdateURL; it is a mutable static field, not a const, so any
		/// assignment elsewhere in the class would change what every instance reports.
		/// </summary>
		static string STR_UpdateURL = "https://www.product-updates.example";
		/// <summary>
		/// Name and InternalName read separate constants, so the display name can change without
		/// changing the internal identifier, even though both hold the same text now.
		/// </summary>
		const string STR_ProductName = "SolriNex";
		const string STR_InternalName = "SolriNex";

		protected override void BuildDefenition()
		{
			// Each call passes only a bare assembly file name, with no path, and the calls run in
			// the order listed; the names are passed exactly as written, including mixed casing
			// such as CR_VSHElpers.dll.
			DefinePlugIn("Code_Creation.dll");
			DefinePlugIn("Code_Declare.dll");
			DefinePlugIn("Code_Deletions.dll");
			DefinePlugIn("Code_Inversion.dll");
			DefinePlugIn("Code_References.dll");
			DefinePlugIn("Code_Rotate.dll");
			DefinePlugIn("CR_AutoDeclare.dll");
			DefinePlugIn("CR_DuplicateLine.dll");
			DefinePlugIn("CR_Embedding.dll");
			DefinePlugIn("CR_Regions.dll");
			DefinePlugIn("CR_ScopeHelper.dll");
			DefinePlugIn("CR_SelectionHandling.dll");
			DefinePlugIn("CR_SmartConstructor.dll");
			DefinePlugIn("CR_SmartEnter.dll");
			DefinePlugIn("CR_SmartExpressions.dll");
			DefinePlugIn("CR_SmartPaste.dll");
			DefinePlugIn("CR_SmartTemplates.dll");
			DefinePlugIn("CR_Templates.dll");
			DefinePlugIn("CR_Training.dll");
			DefinePlugIn("CR_AdvancedSelections.dll");
			DefinePlugIn("CR_CamelCaseNav.dll");
			DefinePlugIn("CR_ClickIdentifier.dll");
			DefinePlugIn("CR_ExpressionFocus.dll");
			DefinePlugIn("CR_Markers.dll");
			DefinePlugIn("CR_Navigation.dll");
			DefinePlugIn("CR_NextReference.dll");
			DefinePlugIn("CR_OpenFilePicker.dll");
			DefinePlugIn("CR_QuickNav.dll");
			DefinePlugIn("CR_RecentFiles.dll");
			DefinePlugIn("CR_StepIntoMember.dll");
			DefinePlugIn("CR_TableSizeUI.dll");
			DefinePlugIn("CR_UnitTestRunner.dll");
			DefinePlugIn("CR_CodeIssueUI.dll");
			DefinePlugIn("CR_FlowBreak.dll");
			DefinePlugIn("CR_MemberIcons.dll");
			DefinePlugIn("CR_References.dll");
			DefinePlugIn("CR_SourceTree.dll");
			DefinePlugIn("CR_SpellChecker.dll");
			DefinePlugIn("CR_TrainingVideos.dll");
			DefinePlugIn("CR_ClipboardHistory.dll");
			DefinePlugIn("CR_DropMarkerBeforeJump.dll");
			DefinePlugIn("CR_EnumAssist.dll");
			DefinePlugIn("CR_ForEach.dll");
			DefinePlugIn("CR_Intellassist.dll");
			DefinePlugIn("CR_MemberMover.dll");
			DefinePlugIn("CR_MemberOrg.dll");
			DefinePlugIn("CR_PathAssist.dll");
			DefinePlugIn("CR_RightMarginLine.dll");
			DefinePlugIn("CR_ShowMetrics.dll");
			DefinePlugIn("CR_StructuralHighlighting.dll");
			DefinePlugIn("CR_VSHElpers.dll");
			DefinePlugIn("CR_ConvertToInteger.dll");
			DefinePlugIn("CR_MbUnitTesting.dll");
			DefinePlugIn("CR_NUnitTesting.dll");
			DefinePlugIn("CR_VSTesting.dll");
			DefinePlugIn("CR_xUnitTesting.dll");
			DefinePlugIn("CR_CommentPainter.dll");
			DefinePlugIn("CR_GoogleThis.dll");
			DefinePlugIn("CR_LineHighlighter.dll");
			DefinePlugIn("CR_ShowColor.dll");
			DefinePlugIn("CR_Sounds.dll");
			DefinePlugIn("CR_XmlDocCommentPainter.dll");
			// Restricted features are identified by their display strings, so these must match the
			// feature names exactly as written here.
			DefineRestrictedFeature("Encapsulate Field (VS)");
			DefineRestrictedFeature("Extract Interface (VS)");
			DefineRestrictedFeature("Extract Method (VS)");
			DefineRestrictedFeature("Remove Parameters (VS)");
			DefineRestrictedFeature("Promote Local Variable to Parameter (VS)");
			DefineRestrictedFeature("Rename (VS)");
			DefineRestrictedFeature("Reorder Parameters (VS)");
		}

		public override Image GetImage()
		{
			// The resource name is the assembly's root namespace plus the image file name; if it
			// does not match, GetManifestResourceStream returns null and the Bitmap constructor
			// throws. The stream is left open because the Bitmap reads from it for its whole
			// lifetime, and each call hands the caller a new Image.
			return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("CR_ProductModule.SolriNexProductModule.png"));
		}

		public override System.Guid ID
		{
			// Takes the identifier from the shared ProductIds table rather than a local value.
			get { return ProductIds.SolriNex; }
		}

		public override string Name
		{
			get { return STR_ProductName; }
		}

		public override string InternalName
		{
			get { return STR_InternalName; }
		}

		public override string Description
		{
			get { return "The ultimate productivity toolset for Visual Studio developers. Features are organized into three categories: code creation, navigation, and visualization. Features can be chained together to dramatically increase developer speed and efficiency. SolriNex is built on the ZenmeRix engine."; }
		}

		public override DevExpress.SolriNex.Common.Version Version
		{
			// Overridden only to return the base value unchanged.
			get { return base.Version; }
		}

		public override DevExpress.SolriNex.Common.Version MinimumEngineVersion
		{
			get { return _MinimumEngineVersion; }
		}

		public override string Title
		{
			get { return "SolriNex for Visual Studio .NET"; }
		}

		public override string UpdateURL
		{
			get { return STR_UpdateURL; }
		}

		public override ModuleTypes ModuleType
		{
			get { return ModuleTypes.DevelopmentTool; }
		}

		public override string[] SupportedLanguages
		{
			// Builds a new one-element array on each call, so a caller that changes it does not
			// affect later callers.
			get { return new string[] {"All" }; }
		}
	}
}
