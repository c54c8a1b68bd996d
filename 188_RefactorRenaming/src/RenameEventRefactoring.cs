/*
 * Provides a rename refactoring for events in C# and Basic code. The active code element is
 * resolved to an event declaration. Identifiers go through a source-tree resolver, while other
 * elements use the general declaration lookup. The ranges to rewrite are the event's declared name
 * plus every reference the base class finds within the rename scope. The rename is unavailable
 * inside macros and when the selection falls outside the element's name.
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
    /// Renames an Event (or an EventHandler) element instance in a code file.
    ///</summary>
    public class RenameEventRefactoring : BaseRenameRefactoring {
        /// <summary>
        /// Resolves the element to an event declaration, returning null for a null element or for
        /// anything that is not an event.
        /// </summary>
        private LanguageElement GetDeclaration(LanguageElement element) {
            if (element == null) {
                return null;
            }
            IElement declaration = null;
            // Identifiers are resolved with a new SourceTreeResolver on default options, taking
            // the first declaration it finds; other elements go through
            // SolriNex.Source.GetDeclaration. Unlike the enum rename, the element is always
            // resolved, even when it is itself a declaration.
            if (element.ElementType == LanguageElementType.Identifier) {
                SourceTreeResolverOptions options = new SourceTreeResolverOptions();
                SourceTreeResolver resolver = new SourceTreeResolver(options);
                declaration = resolver.FindFirstDeclaration(element as IExpression);
            }
            else {
                declaration = SolriNex.Source.GetDeclaration(element);
            }
            // Only IEventElement results pass; the converted element is then cast to the parser's
            // Event class, giving null for any other type.
            if (!(declaration is IEventElement)){
                return null;
            }
            return LanguageElementRestorer.ConvertToLanguageElement(declaration) as DevExpress.SolriNex.StructuralParser.Event;
        }
        protected override LanguageElement GetDeclaration(RefactoringContext context, bool isPreview) {
            return GetDeclaration(context.CodeActive);
        }
        protected override FileSourceRangeCollection GetRangesToRename(RefactoringContext context, bool isPreview) {
            FileSourceRangeCollection results = new FileSourceRangeCollection();

            // Returns an empty collection, not null, when the scope or the event is missing;
            // otherwise it returns the event's name range followed by its references inside the
            // scope.
            LanguageElement scope = GetRenameScope(context, isPreview);
            LanguageElement referencedElement = GetDeclaration(context.CodeActive);
            if (scope == null || referencedElement == null) {
                return results;
            }

            FileSourceRange nameRange = GetNameRange(referencedElement);
            if (nameRange != null) {
                results.Add(nameRange);
            }

            AddReferenceRanges(results, referencedElement, scope, isPreview);
            return results;
        }
        protected override bool IsAvailable(RefactoringContext context) {
            // Unavailable in macros and when no event is found; otherwise the selection must lie
            // within the element's name.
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
                // With UseVS05Rename set, the caption and description come from SymbolicRename
                // instead of Rename.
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
            get { return "Rename Event"; }
        }
    }
}
