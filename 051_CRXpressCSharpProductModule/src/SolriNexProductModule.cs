/*
 * Defines the product module the host engine reads to assemble this product. The
 * definition-building override registers the plug-in assemblies to load and names restricted and
 * extended features, some of them scoped to C#. The other overrides return fixed identity details
 * (ID, names, description, minimum engine version, update address, module type and supported
 * languages) and load the module's icon from an embedded resource. The class keeps no instance
 * fields: only constants and one private static string.
 */
namespace CR_XpressCSharpProductModule
{
    using DevExpress.SolriNex.Common;
    using System;
    using System.Drawing;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Describes this product to the ZenmeRix engine: which plug-ins to load, which features are
    /// restricted or extended, and its identity and update details.
    /// </summary>
    public class SolriNexProductModule : ProductModule
    {
        /// <summary>
        /// Manifest resource name that GetImage looks up. It must match the embedded resource's
        /// full name exactly, including the namespace prefix, or the lookup finds nothing.
        /// </summary>
        public const string STR_ModuleImageFileName = "CR_XpressCSharpProductModule.SolriNexProductModule.png";
        /// <summary>
        /// Both Name and Title return this constant, so the two always show the same text.
        /// </summary>
        public const string STR_ProductName = "SolriNex Xpress .NET";
        private const string STR_InternalName = "SolriNexXpress";

        /// <summary>
        /// Registration runs in three groups: plug-in assemblies first, then restricted features,
        /// then extended features. Each DefinePlugIn call names an assembly file and returns a
        /// definition object, which two entries below change through AddToInstall.
        /// </summary>
        protected override void BuildDefenition()
        {
            this.DefinePlugIn("Code_Declare.dll");
            this.DefinePlugIn("CR_AdvancedSelections.dll");
            this.DefinePlugIn("CR_CamelCaseNav.dll");
            this.DefinePlugIn("CR_DuplicateLine.dll");
            this.DefinePlugIn("CR_NextReference.dll");
            this.DefinePlugIn("CR_QuickNav.dll");
            this.DefinePlugIn("CR_StructuralHighlighting.dll");
            this.DefinePlugIn("CR_TrainingVideos.dll");

            this.DefinePlugIn("Refactor_AnonymousTypes.dll");
            this.DefinePlugIn("Refactor_CombineConditionals.dll");
            this.DefinePlugIn("Refactor_Conditionals.dll");
            this.DefinePlugIn("Refactor_CreateMethodStub.dll");
            // AddToInstall is set to false on the definition this call returns. The neighbouring
            // entries leave that property untouched.
            this.DefinePlugIn("Refactor_CreateSetterMethod.dll").AddToInstall = false;
            this.DefinePlugIn("Refactor_CreateOverload.dll");
            this.DefinePlugIn("Refactor_CreateMethodContract.dll");
            this.DefinePlugIn("Refactor_Declarations.dll");
            this.DefinePlugIn("Refactor_DecomposeParameters.dll");
            this.DefinePlugIn("Refactor_Delegates.dll");
            this.DefinePlugIn("Refactor_Engine.dll");
            this.DefinePlugIn("Refactor_ExtraConditionals.dll");
            this.DefinePlugIn("Refactor_ExtractInterface.dll");
            this.DefinePlugIn("Refactor_Extractions.dll");
            this.DefinePlugIn("Refactor_Files.dll");
            this.DefinePlugIn("Refactor_FlattenConditional.dll");
            this.DefinePlugIn("Refactor_Initializers.dll");
            this.DefinePlugIn("Refactor_InlineDelegate.dll");
            this.DefinePlugIn("Refactor_IntroduceConstant.dll");            
            this.DefinePlugIn("Refactor_MethodToProperty.dll");
            this.DefinePlugIn("Refactor_NameAnonymousMethod.dll");
            this.DefinePlugIn("Refactor_Parameters.dll");
            this.DefinePlugIn("Refactor_PromoteConstantToClass.dll");
            this.DefinePlugIn("Refactor_PromoteToParameter.dll");
            this.DefinePlugIn("Refactor_Properties.dll");
            this.DefinePlugIn("Refactor_PropertyToMethod.dll");
            this.DefinePlugIn("Refactor_Renaming.dll");
            this.DefinePlugIn("Refactor_ReorderParams.dll");
            this.DefinePlugIn("Refactor_Resources.dll");
            this.DefinePlugIn("Refactor_Statements.dll");
            // AddToInstall is cleared here as well, for the multivariable-declaration plug-in.
            this.DefinePlugIn("Refactor_SplitMultivariableDeclaration.dll").AddToInstall = false;
            this.DefinePlugIn("Refactor_Strings.dll");
            this.DefinePlugIn("Refactor_Temps.dll");
            this.DefinePlugIn("Refactor_UseStringFormat.dll");
            this.DefinePlugIn("Refactor_WidenScope.dll");
            this.DefinePlugIn("Refactor_WithStatement.dll");
            this.DefinePlugIn("Refactor_VBPropertyCollapse.dll");
            this.DefinePlugIn("Refactor_SurroundWith.dll");
            
            // Restricted features are identified by their display name. Entries that pass "CSharp"
            // add a language name spelled as in SupportedLanguages; the rest pass only the feature
            // name.
            DefineRestrictedFeature("Encapsulate Field", "CSharp");
            DefineRestrictedFeature("Introduce ForEach Action");
            DefineRestrictedFeature("Add to Interface");
            DefineRestrictedFeature("Extract Interface", "CSharp");
            DefineRestrictedFeature("Extract Method", "CSharp");
            DefineRestrictedFeature("Extract Function");
            DefineRestrictedFeature("Rename File to Match Type");
            DefineRestrictedFeature("Rename Type to Match File");
            DefineRestrictedFeature("Remove Parameter", "CSharp");
            DefineRestrictedFeature("Promote to Parameter", "CSharp");
           
            DefineRestrictedFeature("Introduce Setter Guard Clause");            
            DefineRestrictedFeature("Remove Setter");            
            DefineRestrictedFeature("Remove Setter Guard Clause");

            DefineRestrictedFeature("Rename", "CSharp");
            DefineRestrictedFeature("Reorder Parameters", "CSharp");

            DefineRestrictedFeature("Lock to Try/Finally");
            DefineRestrictedFeature("Using to Try/Finally");            
            DefineRestrictedFeature("Concatenate Strings");
            DefineRestrictedFeature("Inline Format Item");
            DefineRestrictedFeature("Introduce Format Item");
            DefineRestrictedFeature("Split String");
            DefineRestrictedFeature("Use Environment.NewLine");
            DefineRestrictedFeature("Use IsNullOrEmpty");
            DefineRestrictedFeature("Use IsNullOrEmpty (cp)");
            DefineRestrictedFeature("Use StringCompare");

            DefineRestrictedFeature("Create Descendant");
            DefineRestrictedFeature("Create Descendant (with virtual overrides)");
            DefineRestrictedFeature("Create Implementer");
            DefineRestrictedFeature("Create Implementer (explicit)");
            
            DefineRestrictedFeature("Declare Field with Initializer");
            DefineRestrictedFeature("Declare Fields with Initializers");
            DefineRestrictedFeature("Declare Property with Initializer");
            DefineRestrictedFeature("Declare Properties with Initializers");
           
            DefineRestrictedFeature("Expand Assignment");
            DefineRestrictedFeature("Compress Assignment");

            DefineRestrictedFeature("Consolidate Conditional Blocks");
            DefineRestrictedFeature("Combine Like Statements");
            DefineRestrictedFeature("Use String.Length");
            DefineRestrictedFeature("Add Missing Constructors");
            DefineRestrictedFeature("Inline Constant");

            // All seven extended features pass "CSharp" and carry a "(VS)" suffix. Several share a
            // base name with a restricted C# entry above, for example "Rename (VS)" and "Rename".
            DefineExtendedFeature("Encapsulate Field (VS)", "CSharp");
            DefineExtendedFeature("Extract Interface (VS)", "CSharp");
            DefineExtendedFeature("Extract Method (VS)", "CSharp");
            DefineExtendedFeature("Remove Parameters (VS)", "CSharp");
            DefineExtendedFeature("Promote Local Variable to Parameter (VS)", "CSharp");
            DefineExtendedFeature("Rename (VS)", "CSharp");
            DefineExtendedFeature("Reorder Parameters (VS)", "CSharp");
        }

        /// <summary>
        /// Reads the PNG resource from this assembly and decodes it into a Bitmap. Each call
        /// creates a new Bitmap, so every caller gets its own instance.
        /// </summary>
        public override Image GetImage()
        {
            // GetManifestResourceStream returns null when no resource has this name, and the
            // Bitmap constructor on the next line then throws.
            Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(STR_ModuleImageFileName);
            Image coreStatsModuleImage = new Bitmap(resourceStream);

            return coreStatsModuleImage;
        }

        /// <summary>
        /// Returns true unconditionally; the effect of hiding is up to whatever code reads this
        /// property.
        /// </summary>
        public override bool HidesMenu
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The identifier comes from the shared ProductIds constants, so any other code comparing
        /// against ProductIds.RefactorForCSharp refers to this module.
        /// </summary>
        public override Guid ID
        {
            get
            {
                return ProductIds.RefactorForCSharp;
            }
        }

        public override string Name
        {
            get
            {
                return STR_ProductName;
            }
        }

        public override string InternalName
        {
            get
            {
                return STR_InternalName;
            }
        }

        public override string Description
        {
            get
            {
                // Fixed description text, returned unchanged on every call.
                return "The productivity toolset for Visual Studio developers. Includes code simplification, creation, navigation, visualization and refactoring features. SolriNex Xpress is built based on the ZenmeRix engine.";
            }
        }

        public override DevExpress.SolriNex.Common.Version MinimumEngineVersion => new DevExpress.SolriNex.Common.Version(1, 1, 9, 0, ReleaseType.Stable);

        /// <summary>
        /// This override only forwards to the base class, so the version reported is whatever the
        /// base class supplies.
        /// </summary>
        public override DevExpress.SolriNex.Common.Version Version => base.Version;

        /// <summary>
        /// Title and Name return the same constant.
        /// </summary>
        public override string Title =>
            STR_ProductName;

        /// <summary>
        /// Returns the private static field declared at the end of the class.
        /// </summary>
        public override string UpdateURL =>
            STR_UpdateURL;

        /// <summary>
        /// Returns the SolriNex member of ModuleTypes on every read.
        /// </summary>
        public override DevExpress.SolriNex.Common.ModuleTypes ModuleType =>
            ModuleTypes.SolriNex;

        /// <summary>
        /// A new array is created on each read, so a caller that changes it does not affect later
        /// reads. "CSharp" here is the same string passed as the language argument in
        /// BuildDefenition.
        /// </summary>
        public override string[] SupportedLanguages =>
            new string[] { "CSharp", "Basic" };

        /// <summary>
        /// A static field rather than a constant. Being private, it can only be reassigned from
        /// inside this class, and UpdateURL returns its current value.
        /// </summary>
        private static string STR_UpdateURL = @"https://www.updates.example";
    }
}
