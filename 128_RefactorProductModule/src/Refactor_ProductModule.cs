/*
 * Describes one optional add-in product to a host that loads product modules: its identity,
 * display text, update location, required engine version, image and languages. The host calls
 * BuildDefenition to collect the plug-in assembly file names and the restricted feature names, and
 * reads the other overrides as metadata. Licensing is attached through the class attribute, whose
 * provider type supplies the product kind that license checks use. The class keeps no instance
 * state; every member returns a constant or a newly built object.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using DevExpress.ZenmeRix.LicenseUtils;
using DevExpress.SolriNex.Common;
using Version = DevExpress.SolriNex.Common.Version;

namespace Refactor_ProductModule
{
    /// <summary>
    /// LicenseManager in System.ComponentModel reads this attribute and creates the named provider
    /// whenever licensing is validated for this type, so the provider class at the end of the file
    /// must stay reachable by that name.
    /// </summary>
    [LicenseProvider(typeof(RefactorProLicenseProvider))]
    public class RefactorProductModule : ProductModule
    {
        /// <summary>
        /// Public so other code can show the same name that the Name property returns.
        /// </summary>
        public const string STR_ProductName = "Refactor! Pro";
        /// <summary>
        /// Returned by InternalName; kept apart from the display name, which has punctuation and
        /// spaces.
        /// </summary>
        const string STR_InternalName       = "Refactor";
        static string STR_UpdateURL          = "https://updates.example";
        /// <summary>
        /// Must equal the manifest name of the embedded image, which for embedded files is the
        /// default namespace followed by the file name; any rename of the file, folder or namespace
        /// has to change this too.
        /// </summary>
        public const string STR_ModuleImageFileName = "Refactor_ProductModule.RefactorProductModule.png";

        /// <summary>
        /// Each DefinePlugIn call passes one plug-in assembly file name, and each
        /// DefineRestrictedFeature call passes one feature name, to the inherited definition
        /// methods; adding a plug-in to the product means adding a call here.
        /// </summary>
        protected override void BuildDefenition()
        {
            // Listed in alphabetical order of file name, which makes a missing or duplicate entry
            // easy to spot.
            DefinePlugIn("Refactor_AddAssociatedControlID.dll");
            DefinePlugIn("Refactor_AddRunAt.dll");
            DefinePlugIn("Refactor_AddValidator.dll");
            DefinePlugIn("Refactor_AnonymousTypes.dll");
            DefinePlugIn("Refactor_Attributes.dll");
            DefinePlugIn("Refactor_BooleanToEnum.dll");
            DefinePlugIn("Refactor_BreakApartLineUpAttributes.dll");
            DefinePlugIn("Refactor_CombineConditionals.dll");
            DefinePlugIn("Refactor_ComplexityMetrics.dll");
            DefinePlugIn("Refactor_Conditionals.dll");
            DefinePlugIn("Refactor_ConvertColor.dll");
            DefinePlugIn("Refactor_ConvertLength.dll");
            DefinePlugIn("Refactor_ConvertToSkin.dll");
            DefinePlugIn("Refactor_ConvertTypes.dll");
            DefinePlugIn("Refactor_CreateCaseBlocks.dll");
            DefinePlugIn("Refactor_CreateMethodContract.dll");
            DefinePlugIn("Refactor_CreateMethodStub.dll");
            DefinePlugIn("Refactor_CreateMultivariableDeclaration.dll");
            DefinePlugIn("Refactor_CreateOverload.dll");
            DefinePlugIn("Refactor_CreateSetterMethod.dll");
            DefinePlugIn("Refactor_Declarations.dll");
            DefinePlugIn("Refactor_DecomposeParameters.dll");
            DefinePlugIn("Refactor_DefineDirectives.dll");
            DefinePlugIn("Refactor_Delegates.dll");
            DefinePlugIn("Refactor_EncapsulateDowncast.dll");
            DefinePlugIn("Refactor_EncapsulateMember.dll");
            DefinePlugIn("Refactor_Engine.dll");
            DefinePlugIn("Refactor_ExtraConditionals.dll");
            DefinePlugIn("Refactor_ExtractContentPlaceHolder.dll");
            DefinePlugIn("Refactor_ExtractInterface.dll");
            DefinePlugIn("Refactor_Extractions.dll");
            DefinePlugIn("Refactor_ExtractionsXAML.dll");
            DefinePlugIn("Refactor_ExtractScript.dll");
            DefinePlugIn("Refactor_ExtractStyle.dll");
            DefinePlugIn("Refactor_ExtractUserControl.dll");
            DefinePlugIn("Refactor_Files.dll");
            DefinePlugIn("Refactor_FlattenConditional.dll");
            DefinePlugIn("Refactor_Formatting.dll");
            DefinePlugIn("Refactor_Initializers.dll");
            DefinePlugIn("Refactor_InlineDelegate.dll");
            DefinePlugIn("Refactor_InlineMacro.dll");
            DefinePlugIn("Refactor_InlineRecentAssignment.dll");
            DefinePlugIn("Refactor_InlineResult.dll");
            DefinePlugIn("Refactor_IntroduceConstant.dll");
            DefinePlugIn("Refactor_IntroduceParameterObject.dll");
            DefinePlugIn("Refactor_IntroduceUsing.dll");
            DefinePlugIn("Refactor_Loops.dll");
            DefinePlugIn("Refactor_MakeExtensionMethod.dll");
            DefinePlugIn("Refactor_MakeIDUnique.dll");
            DefinePlugIn("Refactor_MergeStyles.dll");
            DefinePlugIn("Refactor_MethodToProperty.dll");
            DefinePlugIn("Refactor_MoveMembers.dll");
            DefinePlugIn("Refactor_MoveMethod.dll");
            DefinePlugIn("Refactor_MoveSyleAttributesToTheme.dll");
            DefinePlugIn("Refactor_MoveStyleToCss.dll");
            DefinePlugIn("Refactor_MoveSyleToExternalCss.dll");
            DefinePlugIn("Refactor_MoveToCodeBehind.dll");
            DefinePlugIn("Refactor_NameAnonymousMethod.dll");
            DefinePlugIn("Refactor_NullCoalescingOperation.dll");
            DefinePlugIn("Refactor_OptimizeUsings.dll");
            DefinePlugIn("Refactor_Parallel.dll");
            DefinePlugIn("Refactor_Parameters.dll");
            DefinePlugIn("Refactor_PromoteConstantToClass.dll");
            DefinePlugIn("Refactor_PromoteToParameter.dll");
            DefinePlugIn("Refactor_Properties.dll");
            DefinePlugIn("Refactor_PropertyToMethod.dll");
            DefinePlugIn("Refactor_RemoveRedundantElement.dll");
            DefinePlugIn("Refactor_RemoveTag.dll");
            DefinePlugIn("Refactor_RenameStyle.dll");
            DefinePlugIn("Refactor_Renaming.dll");
            DefinePlugIn("Refactor_ReorderAttributes.dll");
            DefinePlugIn("Refactor_ReorderParams.dll");
            DefinePlugIn("Refactor_Replacement.dll");
            DefinePlugIn("Refactor_Resources.dll");
            DefinePlugIn("Refactor_SetCssClass.dll");
            DefinePlugIn("Refactor_SplitCallParameters.dll");
            DefinePlugIn("Refactor_SplitMultivariableDeclaration.dll");
            DefinePlugIn("Refactor_SplitWithStatement.dll");
            DefinePlugIn("Refactor_Statements.dll");
            DefinePlugIn("Refactor_Strings.dll");
            DefinePlugIn("Refactor_SurroundWith.dll");
            DefinePlugIn("Refactor_SurroundWithUpdatePanel.dll");
            DefinePlugIn("Refactor_SwitchConditionals.dll");
            DefinePlugIn("Refactor_Tags.dll");
            DefinePlugIn("Refactor_Temps.dll");
            DefinePlugIn("Refactor_ToggleViewState.dll");
            DefinePlugIn("Refactor_UseStringFormat.dll");
            DefinePlugIn("Refactor_VBSpecific.dll");
            DefinePlugIn("Refactor_Visibilities.dll");
            DefinePlugIn("Refactor_WidenScope.dll");			
            DefinePlugIn("Refactor_WithStatement.dll");			

            // These names end in "(VS)" and are passed as restricted features rather than as
            // plug-in files.
            DefineRestrictedFeature("Encapsulate Field (VS)");
            DefineRestrictedFeature("Extract Interface (VS)");
            DefineRestrictedFeature("Extract Method (VS)");
            DefineRestrictedFeature("Remove Parameters (VS)");
            DefineRestrictedFeature("Promote Local Variable to Parameter (VS)");
            DefineRestrictedFeature("Rename (VS)");
            DefineRestrictedFeature("Reorder Parameters (VS)");
        }
        /// <summary>
        /// Builds a new Bitmap on each call, so the caller owns it and should dispose it.
        /// </summary>
        public override Image GetImage()
        {
            // If no resource has this name the stream is null and the Bitmap constructor throws
            // instead of returning null. The stream is not disposed here, since GDI+ needs it open
            // for as long as the bitmap is used.
            return new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(STR_ModuleImageFileName));
        }
        public override Guid ID
        {
            // Taken from the shared ProductIds table, so this module and any other code that looks
            // up the same product use one Guid.
            get { return ProductIds.Refactor; }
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
            get { return @"Revolutionary refactoring and code simplification tools for Visual Studio developers. Refactor combines extreme power with unprecedented ease of use. Refactor is built on the ZenmeRix engine."; }
        }
        public override Version MinimumEngineVersion
        {
            get { return new Version(1, 1, 9, 0, ReleaseType.Beta4); }
        }
        public override Version Version
        {
            // Overrides only to pass the base value through unchanged.
            get { return base.Version; }
        }
        public override string Title
        {
            get { return "Refactor! for Visual Studio .NET"; }
        }
        public override string UpdateURL
        {
            // Returns the static field, so whatever value that field holds when this is read is
            // what callers get.
            get { return STR_UpdateURL; }
        }
        public override ModuleTypes ModuleType
        {
            // Optional marks the product as one the host may leave out, unlike a required module.
            get { return ModuleTypes.Optional; }
        }
        public override string ProductDocumentation
        {
            get { return @"RefactorPro"; }
        }

        /// <summary>
        /// Returns a fresh one-element array on each read, so a caller that changes it cannot
        /// affect later callers; "All" is the only entry.
        /// </summary>
        public override string[] SupportedLanguages
        {
            get { return new string[] { "All" }; }
        }
    }
    /// <summary>
    /// Named in the LicenseProvider attribute above; it keeps the base DXLicenseProvider behaviour
    /// and only supplies which product kind to check.
    /// </summary>
    class RefactorProLicenseProvider : DXLicenseProvider
    {
        protected override ProductKind Kind
        {
            // Must name the same product as the module; a different kind would make license checks
            // look up the wrong product.
            get { return PredefinedProductKinds.Refactor; }
        }
    }
}
