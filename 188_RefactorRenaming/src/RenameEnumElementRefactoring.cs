/*
 * Provides a rename refactoring for enum members in C# and Basic code. The active code element is
 * either an enum member or is resolved to the declaration it refers to, and anything else is
 * rejected. The ranges to rewrite are the member's declared name plus every reference the base
 * class finds within the rename scope. The caption and description switch between two sets of
 * rename texts on the UseVS05Rename flag.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;


namespace Refactor_Renaming {
    ///<summary>
    /// Renames an enum element instance in a code file.
    ///</summary>
    public partial class RenameEnumElementRefactoring : BaseRenameRefactoring {
        protected override LanguageElement GetDeclaration(RefactoringContext context, bool isPreview) {
            // Works from context.CodeActive, the same element that IsAvailable and
            // GetRangesToRename pass to the private overload.
            return GetDeclaration(context.CodeActive);
        }
        /// <summary>
        /// The enum element that the element is, or that it refers to; null for anything else.
        /// </summary>
        private LanguageElement GetDeclaration(LanguageElement element) {
            if (element == null) {
                return null;
            }
            // An enum member under the cursor is used directly; any other element, such as a
            // reference in an expression, is resolved to what it refers to.
            IElement declaration = element is IEnumElement ? element : SolriNex.Source.GetDeclaration(element);
            // Anything that resolves to something other than an enum member yields null, which
            // makes the refactoring unavailable.
            if (!(declaration is IEnumElement)) {
                return null;
            }
            // The resolved IElement is turned back into a LanguageElement; the as-cast returns
            // null if that result is not an EnumElement.
            return LanguageElementRestorer.ConvertToLanguageElement(declaration) as EnumElement;
        }
        protected override FileSourceRangeCollection GetRangesToRename(RefactoringContext context, bool isPreview) {
            FileSourceRangeCollection results = new FileSourceRangeCollection();

            // Returns an empty collection, not null, when no scope or no enum member is found.
            LanguageElement scope = GetRenameScope(context, isPreview);
            LanguageElement referencedElement = GetDeclaration(context.CodeActive);
            if (scope == null || referencedElement == null) {
                return results;
            }

            // The declaration's own name goes in first, then every reference within the scope that
            // the base class finds.
            FileSourceRange nameRange = GetNameRange(referencedElement);
            if (nameRange != null) {
                results.Add(nameRange);
            }

            AddReferenceRanges(results, referencedElement, scope, isPreview);
            return results;
        }
        protected override bool IsAvailable(RefactoringContext context) {
            // Unavailable inside macros and when the active element does not lead to an enum
            // member; otherwise the selection must lie within the element's name.
            if (IsInMacro(context)) {
                return false;
            }
            LanguageElement referencedElement = GetDeclaration(context.CodeActive);
            if (referencedElement == null) {
                return false;
            }
            return context.CodeElementNameContainsSelection;
        }
        public override bool LanguageSupported(string languageID) {
            return languageID == "CSharp" || languageID == "Basic";
        }
        public override string Caption {
            get { 
                // With UseVS05Rename set, the texts come from SymbolicRename instead of Rename.
                if (UseVS05Rename) {
                    return SymbolicRename.Name; 
                }
                return Rename.Name;
            }
        }
        public override string Description {
            get { 
                if (UseVS05Rename) {
                    return SymbolicRename.Description; 
                }
                return Rename.Description; 
            }
        }
        public override string Name {
            get { return "Rename Enum Element"; }
        }
    }
}
