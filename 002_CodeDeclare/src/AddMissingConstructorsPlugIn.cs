/*
 * Decides when the "Add Missing Constructors" code provider is offered and, when it is applied,
 * writes the generated constructors into the active type. An availability check finds the type at
 * the element or its parent. It then checks that the caret or selection sits on the type's name or
 * its primary ancestor's name, and asks AddMissingConstructorsHelper for a non-empty set of
 * missing constructors. Apply looks up that set again and picks an insertion point: after the last
 * constructor, else after the last field, else at the start of the body. It gets the code from the
 * helper, inserts it, then declares the namespaces the helper collected. Code-issue checks are
 * handed to CanImplementBaseTypeConstructorsSearcher.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.StructuralParser;

namespace Code_Declare
{
    public partial class AddMissingConstructorsPlugIn : StandardPlugIn
    {
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Passes when the selection exactly equals the type's first name range or the primary
        /// ancestor's name range. With no selection, the caret must fall inside one of those
        /// ranges; for example, a caret on "Base" in "class Foo : Base" passes.
        /// </summary>
        private bool IsValidSelection(ITypeElement type, TextViewSelection selection, SourcePoint caret)
        {
            if (type == null)
                return false;

            if (selection == null)
                return false;

            // Stays Empty when the type has no primary ancestor, so only the type's own name is
            // meant to match.
            SourceRange primaryAncestorRange = SourceRange.Empty;
            ITypeReferenceExpression primaryAncestor = type.PrimaryAncestor;
            if (primaryAncestor != null)
                primaryAncestorRange = primaryAncestor.FirstNameRange;
            SourceRange typeReferenceRange = type.FirstNameRange;

            if (selection.Exists)
            {
                SourceRange selectionRange = selection.LogicalRange;
                return ((typeReferenceRange == selectionRange) || (primaryAncestorRange == selectionRange));
            }
            else
            {
                if (typeReferenceRange.Contains(caret))
                    return true;
                if (primaryAncestorRange.Contains(caret))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The cheap null and position checks run first, so the helper is asked only once the caret
        /// position qualifies.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
            ITypeElement type = GetActiveType(ea.Element);
            if (type == null)
                return false;

            if (!IsValidSelection(type, ea.TextView.Selection, ea.Caret))
                return false;

            // The flags passed here differ from those used in Apply (false, false) and in the
            // searcher (true, true).
            IElementCollection missingConstructors = AddMissingConstructorsHelper.GetMissingConstructors(type, true, false);
            return ((missingConstructors != null) && (missingConstructors.Count > 0));
        }

        private void AddMissingConstructors(TextDocument doc, TypeDeclaration type, IElementCollection missingConstructors)
        {
            if (doc == null)
                return;
            if (type == null)
                return;
            if (missingConstructors == null)
                return;

            bool insertAtStart;
            // Filled by GetConstructorsCode while it builds the text, and read after the
            // insertion.
            List<string> namespaceReferences = new List<string>();
            SourcePoint insertPoint = GetTargetPoint(type, out insertAtStart);
            string result = AddMissingConstructorsHelper.GetConstructorsCode(missingConstructors, type, insertAtStart, namespaceReferences);

            // A C# type with no braces has an empty BlockStart. The code goes after the last base
            // type and is wrapped in a new body; for example, "class Foo : Base" gets "{
            // ...constructors... }" after "Base".
            if (SolriNex.Language.IsCSharp && type.BlockStart == SourceRange.Empty)
            {
                insertPoint = GetLastAncestorRangeEnd(type);
                result = "\r\n{\r\n" + result + "}\r\n";
            }

            SolriNex.TextExpansions.Insert(doc,
                                           insertPoint,
                                           result,
                                           false,
                                           true);
            // Each namespace the generated code needs is declared once the text is in place.
            foreach (string reference in namespaceReferences)
                SolriNex.Source.DeclareNamespaceReference(reference);
        }

        /// <summary>
        /// Looks only one level up, so an element nested deeper than a direct child of the type
        /// yields null.
        /// </summary>
        private ITypeElement GetActiveType(LanguageElement element)
        {
            if (element == null)
                return null;

            ITypeElement result = element as ITypeElement;
            if (result == null)
                result = element.Parent as ITypeElement;

            return result;
        }

        /// <summary>
        /// The last secondary ancestor ends the base list, so it wins over the primary one; for
        /// "class Foo : Base, IA, IB" the result is the end of IB. With no ancestors, the end of
        /// the type name is used.
        /// </summary>
        private SourcePoint GetLastAncestorRangeEnd(TypeDeclaration type)
        {
            if (type == null)
                return SourcePoint.Empty;

            TypeReferenceExpression lastAncestorType = null;
            TypeReferenceExpressionCollection secondaryAncestorTypes = type.SecondaryAncestorTypes;
            if (secondaryAncestorTypes != null && secondaryAncestorTypes.Count > 0)
            {
                lastAncestorType = secondaryAncestorTypes[secondaryAncestorTypes.Count - 1];
            }
            else
            {
                lastAncestorType = type.PrimaryAncestorType;
            }

            if (lastAncestorType != null)
                return lastAncestorType.Range.End;

            return type.NameRange.End;
        }

        /// <summary>
        /// isCodeBlockStart is true only when the point is the start of the type's body, which
        /// tells GetConstructorsCode how to lay out the text.
        /// </summary>
        private SourcePoint GetTargetPoint(TypeDeclaration type, out bool isCodeBlockStart)
        {
            isCodeBlockStart = false;
            SourcePoint result = SourcePoint.Empty;
            if (type == null)
                return result;

            if (type.NodeCount == 0)
            {
                SolriNex.Language.GetCodeBlockStart(type, ref result);
                isCodeBlockStart = true;
                return result;
            }

            LanguageElement targetElement = null;

            // The loop keeps overwriting, so the result is the last constructor in AllMethods
            // order.
            foreach (Method method in type.AllMethods)
            {
                if (method.IsConstructor)
                    targetElement = method;
            }
            if (targetElement != null)
                return targetElement.Range.End;

            // Reached only when there is no constructor; the last field in AllFields wins.
            foreach (BaseVariable field in type.AllFields)
                targetElement = field;
            if (targetElement != null)
                return targetElement.Range.End;

            // The type has members but no constructor or field, so the code goes at the start of
            // the body.
            SolriNex.Language.GetCodeBlockStart(type, ref result);
            isCodeBlockStart = true;
            return result;
        }

        private void cpAddConstructors_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }

        /// <summary>
        /// Apply checks everything again and, on failure, logs an error and leaves the document
        /// unchanged.
        /// </summary>
        private void cpAddConstructors_Apply(object sender, ApplyContentEventArgs ea)
        {
            ITypeElement type = GetActiveType(ea.Element);
            if (type == null)
            {
                Log.SendErrorWithStackTrace("Active type is null.");
                return;
            }

            IElementCollection missingConstructors = AddMissingConstructorsHelper.GetMissingConstructors(type, false, false);
            if (missingConstructors == null || missingConstructors.Count == 0)
            {
                Log.SendErrorWithStackTrace("Could not find missing constructors.");
                return;
            }

            // The as-cast can give null, and AddMissingConstructors then returns without
            // inserting.
            TypeDeclaration insertionPoint = type.ToLanguageElement() as TypeDeclaration;

            AddMissingConstructors(ea.TextDocument, insertionPoint, missingConstructors);
        }

        private void cipCanImplementBaseTypeConstructors_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            // A new searcher is created for each check, so no state carries over between checks.
            CanImplementBaseTypeConstructorsSearcher searcher = new CanImplementBaseTypeConstructorsSearcher();
            searcher.CheckCodeIssues(ea);
        }
    }
}
