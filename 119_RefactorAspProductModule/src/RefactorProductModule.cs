/*
 * Describes one product module to a host framework by overriding members of the ProductModule base
 * class. BuildDefenition hands the base class the plug-in assembly file names and restricted
 * feature names, GetImage loads the module icon from a resource embedded in this assembly, and the
 * properties return fixed metadata such as name, ID, versions and supported languages. The only
 * state is the constants and the static update address field.
 */
using DevExpress.SolriNex.Common;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Version = DevExpress.SolriNex.Common.Version;

namespace Refactor_AspProductModule
{
    /// <summary>
    /// Defines a class that holds general information about the Refactor! for ASP .NET product module.
    /// </summary>
    public class RefactorProductModule : ProductModule
    {
        /// <summary>
        /// Both Name and Title return this constant, so changing it changes the module's name in
        /// both places.
        /// </summary>
        public const string STR_ProductName = "Refactor! for ASP .NET";
        /// <summary>
        /// Returned by InternalName, and private unlike the other two constants.
        /// </summary>
        private const string STR_InternalName = "RefactorAsp";
        /// <summary>
        /// GetImage passes this string as a manifest resource name, so it must match the embedded
        /// resource's name exactly, case included.
        /// </summary>
        public const string STR_ModuleImageFileName = "Refactor_AspProductModule.RefactorProductModule.png";

        #region BuildDefenition
        protected override void BuildDefenition()
        {
            // Each call registers one plug-in assembly with the base class by file name only; no
            // path is given here.
            base.DefinePlugIn("Refactor_AddValidator.dll");
            base.DefinePlugIn("Refactor_Conditionals.dll");
            base.DefinePlugIn("Refactor_CreateMethodContract.dll");
            base.DefinePlugIn("Refactor_CreateOverload.dll");
            base.DefinePlugIn("Refactor_Declarations.dll");
            base.DefinePlugIn("Refactor_Engine.dll");
            base.DefinePlugIn("Refactor_ExtractContentPlaceHolder.dll");
            base.DefinePlugIn("Refactor_Extractions.dll");
            base.DefinePlugIn("Refactor_ExtractStyle.dll");
            base.DefinePlugIn("Refactor_ExtractUserControl.dll");
            base.DefinePlugIn("Refactor_FlattenConditional.dll");
            base.DefinePlugIn("Refactor_IntroduceConstant.dll");
            base.DefinePlugIn("Refactor_MoveStyleToCss.dll");
            base.DefinePlugIn("Refactor_MoveToCodeBehind.dll");
            base.DefinePlugIn("Refactor_RenameStyle.dll");
            base.DefinePlugIn("Refactor_Renaming.dll");
            base.DefinePlugIn("Refactor_ReorderParams.dll");
            base.DefinePlugIn("Refactor_SurroundWithUpdatePanel.dll");
            base.DefinePlugIn("Refactor_Temps.dll");

            // The second group registers feature names rather than files; each string, including
            // any "(VS)" suffix, is passed to the base class as written.
            base.DefineRestrictedFeature("Add Block Delimiters");
            base.DefineRestrictedFeature("Remove Redundant Block Delimiters");
            base.DefineRestrictedFeature("Encapsulate Field (VS)");
            base.DefineRestrictedFeature("Add to Interface");
            base.DefineRestrictedFeature("Extract Interface (VS)");
            base.DefineRestrictedFeature("Extract Method (VS)");
            base.DefineRestrictedFeature("Extract Function");
            base.DefineRestrictedFeature("Remove Parameters (VS)");
            base.DefineRestrictedFeature("Inline Constant");
            base.DefineRestrictedFeature("Promote Local Variable to Parameter (VS)");
            base.DefineRestrictedFeature("Rename (VS)");
            base.DefineRestrictedFeature("Reorder Parameters (VS)");
            base.DefineRestrictedFeature("Remove Assignments to Parameter");
            base.DefineRestrictedFeature("ExtractMethodToType");
        }
        #endregion BuildDefenition

        #region GetImage
        public override Image GetImage()
        {
            string strBitmapResourceName = RefactorProductModule.STR_ModuleImageFileName;
            // GetManifestResourceStream returns null when no resource has that name, and the
            // Bitmap constructor then throws instead of this method returning null.
            Stream imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(strBitmapResourceName);
            return new Bitmap(imageStream);
        }
        #endregion GetImage

        #region Properties
        public override bool HidesMenu
        {
            get
            {
                // Always true for this module; no state is checked.
                return true;
            }
        }
        public override Guid ID
        {
            get
            {
                // The identifier comes from the shared ProductIds table rather than being created
                // here.
                return ProductIds.RefactorForAsp;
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
                return "Revolutionary refactoring and code simplification tools for Visual Studio developers. Refactor combines extreme power with unprecedented ease of use. Refactor is built on the ZenmeRix engine.";
            }
        }
        public override Version MinimumEngineVersion
        {
            get
            {
                return new Version(1, 1, 9, 0, ReleaseType.Alpha);
            }
        }
        public override Version Version
        {
            get
            {
                // The override returns the base value unchanged.
                return base.Version;
            }
        }
        public override string Title
        {
            get
            {
                return STR_ProductName;
            }
        }
        public override string UpdateURL
        {
            get
            {
                return STR_UpdateURL;
            }
        }
        public override ModuleTypes ModuleType
        {
            get
            {
                // Always reports the module type as Dynamic.
                return ModuleTypes.Dynamic;
            }
        }
        public override string[] SupportedLanguages
        {
            get
            {
                // A new array is created on each read, so a caller that changes the returned array
                // does not affect later reads.
                return new string[] { "CSharp", "Basic", "HTML", "HTML/XML", "XML", "XAML", "CSS" };
            }
        }
        #endregion Properties
        /// <summary>
        /// Read by UpdateURL. As a static field rather than a constant, one value is shared by
        /// every instance of the class.
        /// </summary>
        static string STR_UpdateURL = "https://www.updates.example";
    }
}
