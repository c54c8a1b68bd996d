/*
 * Finds the syntax node around the caret whose parameter, argument, initializer or clause list can
 * be split, and describes that list. GetActiveElement walks up from the caret's element to the
 * nearest supported kind. GetParametersCollection, GetParensRange and IsValidSelection then branch
 * on that node's kind to return its items, the source range to rewrite, and whether the caret
 * position is acceptable. For null or unsupported nodes they return an empty collection,
 * SourceRange.Empty or false instead of throwing.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_SplitCallParameters
{
    /// <summary>
    /// Private constructor and sealed class: only the static members are usable.
    /// </summary>
    public sealed class ParamsHelper
    {
        private ParamsHelper()
        {

        }
        /// <summary>
        /// Keeps only items that are LanguageElement, so three items with one non-element give a
        /// two-item collection; null input yields a new empty collection.
        /// </summary>
        private static LanguageElementCollection ConvertToLanguageElementCollection(ICollection expCollection)
        {
            LanguageElementCollection languageElements = new LanguageElementCollection();
            if (expCollection == null)
                return languageElements;

            foreach (Object item in expCollection)
            {
                if(item is LanguageElement)
                    languageElements.Add(item);
            }
            return languageElements;
        }

        /// <summary>
        /// An object creation counts as an initializer case only when it has an initializer, so new
        /// Foo { A = 1 } splits its initializer entries while new Foo(a, b) falls through to the
        /// later checks.
        /// </summary>
        private static bool IsActiveObjectCreationWithInitializer(LanguageElement active)
        {
            return active is ObjectCreationExpression && (active as ObjectCreationExpression).ObjectInitializer != null;
        }

        /// <summary>
        /// Stops at the first ancestor, or the element itself, of one of nine kinds; if it reaches
        /// a null parent or the SourceFile first, it returns null or that SourceFile, so callers
        /// must not assume the result is a supported kind.
        /// </summary>
        public static LanguageElement GetActiveElement(LanguageElement element)
        {
            if (element == null)
                return null;

            LanguageElement activeElement = element;

            while (activeElement.ElementType != LanguageElementType.Method
                && activeElement.ElementType != LanguageElementType.MethodCall
                && activeElement.ElementType != LanguageElementType.MethodCallExpression
                && activeElement.ElementType != LanguageElementType.ObjectCreationExpression
                && activeElement.ElementType != LanguageElementType.ConstructorInitializer
                && activeElement.ElementType != LanguageElementType.Attribute
                && activeElement.ElementType != LanguageElementType.ConditionalExpression
                && activeElement.ElementType != LanguageElementType.ObjectInitializerExpression
                && activeElement.ElementType != LanguageElementType.CaseClause)
            {
                activeElement = activeElement.Parent;
                if (activeElement == null || activeElement is SourceFile)
                    break;
            }
            return activeElement;
        }

        /// <summary>
        /// return The DevExpress.SolriNex.StructuralParser.SourceRange of the first parameter/argument.
        /// 
        /// return DevExpress.SolriNex.StructuralParser.SourceRange.Empty if parameters is null or less than 1.
        /// </summary>
        /// <param name="parameters">The DevExpress.SolriNex.StructuralParser.LanguageElementCollection of parameters/Arguments.</param>
        public static SourceRange GetFirstParamRange(LanguageElementCollection parameters)
        {
            if (parameters == null || parameters.Count < 1)
                return SourceRange.Empty;

            LanguageElement first = parameters[0];

            // A preceding attribute section belongs to the first parameter, so for [In] int a the
            // range starts at the attribute rather than at int.
            if (first.PreviousCodeSibling is AttributeSection)
                return new SourceRange((first.PreviousCodeSibling as AttributeSection).Range.Start, first.Range.End);
            else
                return first.Range.Clone();
        }

        /// <summary>
        /// The initializer case is tested before IHasParameters and IHasArguments, so an object
        /// creation with an initializer yields its initializer entries rather than its constructor
        /// arguments.
        /// </summary>
        public static LanguageElementCollection GetParametersCollection(LanguageElement active)
        {
            if (active == null)
                return LanguageElementCollection.Empty;

            if (IsActiveObjectCreationWithInitializer(active))
                return ConvertToLanguageElementCollection((active as ObjectCreationExpression).ObjectInitializer.Initializers);

            else if (active is ObjectInitializerExpression)
                return ConvertToLanguageElementCollection((active as ObjectInitializerExpression).Initializers);

            else if (active is ConditionalExpression)
                return ConvertToLanguageElementCollection((active as ConditionalExpression).DetailNodes);

            else if (active is IHasParameters)
                return (active as IHasParameters).Parameters;

            else if (active is IHasArguments)
                return ConvertToLanguageElementCollection((active as IHasArguments).Arguments);

            else if (active is CaseClause && active.Parent is Case)
                return ConvertToLanguageElementCollection((active.Parent as Case).CaseClauses.Clauses);
            
            else
                return LanguageElementCollection.Empty;
        }

        /// <summary>
        /// Return DevExpress.SolriNex.StructuralParser.SourceRange of the parens.
        /// return DevExpress.SolriNex.StructuralParser.SourceRange.Empty if node doesn't have DevExpress.SolriNex.StructuralParser.SourceRange
        /// </summary>
        public static SourceRange GetParensRange(LanguageElement active)
        {
            if (active == null)
                return SourceRange.Empty;

            if (IsActiveObjectCreationWithInitializer(active))
                return (active as ObjectCreationExpression).ObjectInitializer.Range;

            else if (active is ConditionalExpression)
            {
                ConditionalExpression ternaryExp = active as ConditionalExpression;
                // A conditional expression's range runs from the start of the condition to the end
                // of the false branch, covering the whole expression.
                return new SourceRange(ternaryExp.Condition.Range.Start, ternaryExp.FalseExpression.Range.End);
            }
            else if (active is CaseClause)
            {
                // The range spans from the first clause's start to the last clause's end; without
                // a Case ancestor or clause list the result is SourceRange.Empty.
                Case caseStatement = active.GetParent(LanguageElementType.Case) as Case;
                if (caseStatement != null)
                {
                    if (caseStatement.CaseClauses != null)
                    {
                        LanguageElement first = caseStatement.CaseClauses.Clauses[0] as LanguageElement;
                        LanguageElement last = caseStatement.CaseClauses.Clauses[caseStatement.CaseClauses.Clauses.Count - 1] as LanguageElement;
                        if (first != null && last != null)
                            return new SourceRange(first.Range.Start, last.Range.End);
                    }
                }
                return SourceRange.Empty;
            }

            else if (active is IHasParens)
            {
                var range = (active as IHasParens).ParensRange;
                // Shrinks the range by one column at each end to drop the parens: parens at
                // (5,10)-(5,20) give (5,11)-(5,19).
                return new SourceRange(range.Start.Line, range.Start.Offset + 1, range.End.Line, range.End.Offset - 1); //exclude parens default node
            }

            else 
                return SourceRange.Empty;
        }

        public static bool IsValidSelection(LanguageElement active, SourcePoint caretPos)
        {
            if (active == null)
                return false;

            // Initializers, object initializers, conditional expressions and case clauses accept
            // the caret anywhere inside the node's own range.
            if (IsActiveObjectCreationWithInitializer(active))
            {
                var range = active.Range;
                return range.Contains(caretPos);
            }
            else if (active is ObjectInitializerExpression)
            {
                var range = active.Range;
                return range.Contains(caretPos);
            }
            else if (active is ConditionalExpression)
            {
                var range = active.Range;
                return range.Contains(caretPos);
            }
            else if(active is CaseClause)
            {
                return active.Range.Contains(caretPos);
            }

            // Every other kind needs parens; without them the caret position is rejected.
            var parens = active as IHasParens;
            if (parens == null)
                return false;

            var start = active.Range.Start;
            // For members the valid span starts at the name, so in void Foo(int a) a caret on void
            // is rejected while one on Foo is accepted.
            if (active is Member)
                start = (active as Member).NameRange.Start;


            var end = parens.ParensRange.End;
            var range2 = new SourceRange(start, end);
            // The closing end point is excluded, so a caret right after the closing paren is
            // rejected.
            return range2.Contains(caretPos) && caretPos != end;
        }
    }
}
