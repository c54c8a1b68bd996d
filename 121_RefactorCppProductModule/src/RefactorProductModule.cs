/*
 * Describes one product module to its host by subclassing ProductModule. BuildDefenition hands
 * plug-in assembly names and restricted feature names to inherited helpers, and the overridden
 * members return fixed identity, branding, version and language data. No shown member writes to a
 * field, so the members can be read in any order.
 */
using System;
using System.Drawing;
using System.Reflection;

using DevExpress.SolriNex.Common;
using Version = DevExpress.SolriNex.Common.Version;

namespace Refactor_CppProductModule
{
    public class RefactorProductModule: ProductModule
    {
        public const string STR_ProductName = "Refactor! for C++";
        private const string STR_InternalName = "RefactorCpp";
        private static string STR_UpdateURL = "https://www.product-updates.example";

        /// <summary>
        /// Manifest resource name of the embedded module image that GetImage loads; it must match
        /// the embedded resource's name exactly, including case.
        /// </summary>
        public const string STR_ModuleImageFileName = @"Refactor_CppProductModule.RefactorProductModule.png";
        protected override void BuildDefenition()
        {
            // Each plug-in is named by its assembly file name only, with no path.
            DefinePlugIn("Refactor_Conditionals.dll");
            DefinePlugIn("Refactor_CreateMethodContract.dll");
            DefinePlugIn("Refactor_CreateOverload.dll");
            DefinePlugIn("Refactor_Declarations.dll");
            DefinePlugIn("Refactor_Engine.dll");
            DefinePlugIn("Refactor_Extractions.dll");
            DefinePlugIn("Refactor_FlattenConditional.dll");
            DefinePlugIn("Refactor_IntroduceConstant.dll");
            DefinePlugIn("Refactor_MoveMethod.dll");
            DefinePlugIn("Refactor_PromoteConstantToClass.dll");
            DefinePlugIn("Refactor_Renaming.dll");
            DefinePlugIn("Refactor_ReorderParams.dll");
            DefinePlugIn("Refactor_SwitchConditionals.dll");
            DefinePlugIn("Refactor_WidenScope.dll");

            // Restricted features are named by display text; suffixes such as " (VS)" are part of
            // the name and must be kept when editing.
            DefineRestrictedFeature("Encapsulate Field (VS)");
            DefineRestrictedFeature("Move Declaration Near Reference");
            DefineRestrictedFeature("Move Initialization To Declaration");
            DefineRestrictedFeature("Split Initialization From Declaration");
            DefineRestrictedFeature("Add to Interface");
            DefineRestrictedFeature("Extract Interface (VS)");
            DefineRestrictedFeature("Extract Method (VS)");
            DefineRestrictedFeature("Extract Property");
            DefineRestrictedFeature("Introduce Local");
            DefineRestrictedFeature("Introduce Local (replace all)");
            DefineRestrictedFeature("Remove Parameters (VS)");
            DefineRestrictedFeature("Promote Local Variable to Parameter (VS)");
            DefineRestrictedFeature("Rename (VS)");
            DefineRestrictedFeature("Safe Rename");
            DefineRestrictedFeature("Reorder Parameters (VS)");
            DefineRestrictedFeature("ExtractMethodToType");
			DefineRestrictedFeature("Inline Constant");
            DefineRestrictedFeature("Reverse Conditional");
        }

        public override Image GetImage()
        {
            // GetExecutingAssembly is the assembly holding this class, so the image must be
            // embedded in this project.
            Assembly asm = Assembly.GetExecutingAssembly(); 
            // If no resource matches the name, the stream is null and the Bitmap constructor
            // throws. Each call builds a new Bitmap that the caller owns.
            return new Bitmap(asm.GetManifestResourceStream(STR_ModuleImageFileName));
        }
	
        public override bool HidesMenu 
        {
            get
            {
                return true;
            }
        }
	
        public override Guid ID 
        {
            get
            {
                // The Guid comes from the shared ProductIds table rather than being created here,
                // so it matches what other code looks up for this product.
                return ProductIds.RefactorForCPP;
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
                return
                    "Revolutionary refactoring and code simplification tools for Visual Studio developers. " +
                    "Refactor combines extreme power with unprecedented ease of use. " +
                    "Refactor is built on the ZenmeRix engine.";
            }
        }
	
        public override Version MinimumEngineVersion 
        {
            get
            {
                return new Version(1, 1, 9, 0, ReleaseType.Release);
            }
        }
	
        public override Version Version 
        {
            get
            {
                // Overrides only to defer to the base implementation, so the reported version is
                // whatever ProductModule computes.
                return base.Version;
            }
        }
	
        public override string Title 
        {
            get
            {
                return "Refactor! for Visual Studio .NET";
            }
        }
		
        public override string UpdateURL 
        {
            get
            {
                // Reads the private static field, which no shown code changes after its
                // initializer runs.
                return STR_UpdateURL;
            }
        }

        public override ModuleTypes ModuleType
        {
            get
            {
                return ModuleTypes.Commercial;
            }
        }

        public override string[] SupportedLanguages
        {
            get
            {
                // A new array is returned on each call, so a caller that changes it cannot affect
                // later results.
                return new string[] { "C/C++" }; 
            }
        }
    }
}
