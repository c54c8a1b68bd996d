/*
 * Offers two code providers that swap an expression between the `as` form (ConditionalTypeCast)
 * and the parenthesized cast form (TypeCastExpression). Each provider's CheckAvailability,
 * PreparePreview and Apply handlers pass a UseTypeCast mode to shared helpers.
 * GetValidActiveElement finds the expression to rewrite, IsAvailable adds the selection and type
 * checks, and ConvertTypeCast builds the replacement text. Apply deletes the old range and inserts
 * that text, while the preview shows the same text over the old range.
 */
namespace Code_Inversion
{
    using System;

    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using Constants = DevExpress.ZenmeRix.Constants;
    using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
    using DevExpress.SolriNex.UserControls;
    using DevExpress.Refactor.Core;
    using DevExpress.ZenmeRix;

    public partial class SwitchTypeCastingPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Selects which node kind is looked for: Explicit looks for a ConditionalTypeCast to turn
        /// into a cast, and Implicit looks for a TypeCastExpression to turn into a
        /// ConditionalTypeCast.
        /// </summary>
        private enum UseTypeCast
        {
            Explicit, Implicit
        }
        /// <summary>
        /// Returns the node of the kind the mode asks for, either the element itself or its nearest
        /// such ancestor, or null when there is none; with the caret on obj in (Foo)obj, the
        /// element is obj and its parent cast is returned in Implicit mode.
        /// </summary>
        private LanguageElement GetValidActiveElement(LanguageElement element, UseTypeCast useTypeCast)
        {
            if (element == null)
                return null;
            // Reinterpret casts are rejected before the ancestor search, so no rewrite is offered
            // on them.
            if (element is ReinterpretCastExpression)
                return null;
            LanguageElement retVal = null;
            if (useTypeCast == UseTypeCast.Explicit)
            {
                retVal = element as ConditionalTypeCast;
                if (retVal == null)
                    retVal = element.GetParent(LanguageElementType.ConditionalTypeCast);
            }
            else if (useTypeCast == UseTypeCast.Implicit)
            {
                retVal = element as TypeCastExpression;
                if (retVal == null)
                    retVal = element.GetParent(LanguageElementType.TypeCastExpression);
            }
            return retVal;
        }
        /// <summary>
        /// With a selection, the selection's logical range must match the node's range exactly, so
        /// selecting only part of the cast fails; without one, the caret only needs to fall inside
        /// the node.
        /// </summary>
        private bool IsValidSelection(LanguageElement element, bool selectionExists, SourceRange selectionRange, 
            SourcePoint caret)
        {
            if (element == null)
                return false;
            SourceRange elementRange = element.Range;
            if (selectionExists)
                return elementRange == selectionRange.LogicalRange;  // Parser catches some of the operators
            else
                return elementRange.Contains(caret);
        }
        /// <summary>
        /// The checks run in order: find the node, match the selection or caret, then reject
        /// value-type targets; the remaining checks only apply when the node is a
        /// TypeCastExpression, that is, in Implicit mode.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea, UseTypeCast useTypeCast)
        {
            LanguageElement element = GetValidActiveElement(ea.Element, useTypeCast);
            if (element == null)
                return false;
            if (!IsValidSelection(element, ea.SelectionExists, ea.SelectionRange, ea.Caret))
                return false;
            if (!IsValidTypeReference(element))
                return false;

            TypeCastExpression typeCast = element as TypeCastExpression;
            if (typeCast != null)
            {
                if (typeCast.Target is AnonymousMethodExpression)
                    return false;   // "Action a = () => {} as ..."
                TypeReferenceExpression typeRef = typeCast.TypeReference;
                if (typeRef != null)
                {
                    // Action`1 is the metadata name of the generic Action<T>, so both the plain
                    // and the one-argument delegate casts are turned down.
                    ITypeElement typeElement = typeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                    if (typeElement != null && (typeElement.FullName == "System.Action" || typeElement.FullName == "System.Action`1"))
                        return false;   // "Action a = (Action)() => { }"
                }
            }
            return true;
        }
        private bool IsValidTypeReference(LanguageElement active)
        {
            // Ensure that "as" is not being used to cast from an object to a value type (double, bool, char etc)
            TypeCastExpression typeCast = active as TypeCastExpression;
            if (typeCast != null && typeCast.TypeReference != null)
            {
                ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
                ITypeElement typeElement = typeCast.TypeReference.Resolve(resolver) as ITypeElement;
                // `as` cannot target a value type, so turning (int)x into x as int is refused
                // here.
                if (typeElement != null && DefaultValueGenerator.IsValueType(typeElement))
                {
                    return false;   // Old as type is value type
                }
            }
            return true;
        }

        /// <summary>
        /// Works on clones, so the new node is built from copies rather than from nodes still in
        /// the document's tree; Target and TypeReference map to the ConditionalTypeCast's left and
        /// right sides, and the reverse conversion swaps them back.
        /// </summary>
        private string ConvertTypeCast(LanguageElement element)
        {
            Expression newExpression = null;
            if (element is TypeCastExpression)
            {
                TypeCastExpression typeCast = element as TypeCastExpression;
                if (typeCast != null)
                {
                    typeCast = typeCast.Clone() as TypeCastExpression;
                    newExpression = new ConditionalTypeCast(typeCast.Target, typeCast.TypeReference);
                }
            }
            else if (element is ConditionalTypeCast)
            {
                ConditionalTypeCast conditionalTypeCast = element as ConditionalTypeCast;
                if (conditionalTypeCast != null)
                {
                    conditionalTypeCast = conditionalTypeCast.Clone() as ConditionalTypeCast;
                    // normal TypeReferenceExpression creation isn't being handled correctly:
                    newExpression = new TypeCastExpression(conditionalTypeCast.RightSide as TypeReferenceExpression, conditionalTypeCast.LeftSide);
                }
            }
            // The caret text command is prefixed so the caret ends up at the start of the inserted
            // expression; PreparePreview strips it out again before display.
            return Constants.TextCommands.Caret + SolriNex.Language.GenerateExpressionCode(newExpression);
        }
        private void SwitchTypeCast(TextDocument document, LanguageElement element)
        {
            if (document == null || element == null)
                return;
            // The range is copied before the text is deleted, so the insertion point stays the
            // node's original start.
            SourceRange elementRange = element.Range.Clone();
            string updateText = ConvertTypeCast(element);
            document.DeleteText(elementRange);
            // Inserts through text expansion so the caret command in the text is acted on rather
            // than typed.
            SolriNex.TextExpansions.Insert(document, elementRange.Start, updateText, false, true);
        }

        private void cpUseExplicitTypecast_CheckAvailability(object sender,
            DevExpress.SolriNex.Core.CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea, UseTypeCast.Explicit);
        }
        private void cpUseExplicitTypecast_Apply(object sender, DevExpress.SolriNex.Core.ApplyContentEventArgs ea)
        {
            // Apply finds the node again from ea.Element instead of reusing a result from
            // CheckAvailability.
            LanguageElement element = GetValidActiveElement(ea.Element, UseTypeCast.Explicit);
            SwitchTypeCast(ea.TextDocument, element);
        }
        private void cpUseExplicitTypecast_PreparePreview(object sender,
            DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, UseTypeCast.Explicit);
        }

        private void cpUseImplicitTypecast_CheckAvailability(object sender,
            DevExpress.SolriNex.Core.CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea, UseTypeCast.Implicit);
        }
        private void cpUseImplicitTypecast_Apply(object sender, DevExpress.SolriNex.Core.ApplyContentEventArgs ea)
        {
            LanguageElement element = GetValidActiveElement(ea.Element, UseTypeCast.Implicit);
            SwitchTypeCast(ea.TextDocument, element);
        }
        private void cpUseImplicitTypecast_PreparePreview(object sender,
            DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, UseTypeCast.Implicit);
        }

        /// <summary>
        /// Shows the converted code in a window at the node's start and marks the node's range as
        /// the one to be replaced.
        /// </summary>
        private void PreparePreview(DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea, UseTypeCast useTypeCast)
        {
            LanguageElement element = GetValidActiveElement(ea.Element, useTypeCast);
            string previewText = ConvertTypeCast(element);
            if (string.IsNullOrEmpty(previewText))
                return;
            SolriNex.StrUtil.RemoveTagsForPreview(ref previewText);
            ea.AddPreviewRange(element.Range);
            SourcePoint previewPoint = element.Range.Start;
            CodePreviewWindow window = new CodePreviewWindow(ea.TextView, previewPoint);
            window.AddCode(previewText);
            window.ShowPreview();
            ea.AddPreviewWindow(window);
        }
    }
}
