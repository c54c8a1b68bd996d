/*
 * Merges a run of C# using statements that declare variables of the same type into one using
 * statement with several initializers, offered as a refactoring from the caret on a using keyword.
 * CheckAvailability runs IsAvailable. That checks the caret and selection, requires a
 * variable-declaring first initializer, and needs at least two same-typed, position-related usings
 * with no repeated variable names. Apply and PreparePreview both call
 * GetUsingStatementsToConsolidate. It gathers every using in the enclosing member, keeps those
 * linked to the active one by nesting or adjacency, and then keeps only those whose type matches.
 * Apply then binds the old ranges, builds the merged statement, deletes the old text and inserts
 * the new code. PreparePreview stores highlighters in a field that HidePreview later hides and
 * clears.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix;
using Constants = DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_IntroduceUsing
{
    public class ConsolidateUsingStatementsPlugIn : StandardPlugIn
    {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region members

        /// <summary>
        /// Orders language elements by the start of their source range, so sorting puts them in
        /// document order; if either argument is not a LanguageElement they compare as equal.
        /// </summary>
        private class SourceRangeComparer : IComparer
        {
            #region IComparer Members

            public int Compare(object x, object y)
            {
                LanguageElement first = x as LanguageElement;
                LanguageElement second = y as LanguageElement;
                if (first == null || second == null)
                    return 0;

                SourceRange firstRange = first.Range;
                SourceRange secondRange = second.Range;
                if (firstRange.Start > secondRange.Start)
                    return 1;
                else if (firstRange.Start < secondRange.Start)
                    return -1;
                return 0;
            }

            #endregion
        }

        /// <summary>
        /// Highlighters shown by PreparePreview, kept so HidePreview can hide them; null while no
        /// preview is shown.
        /// </summary>
        private ArrayList _PreviewHighlighters;
        /// <summary>
        /// Container that owns the refactoring provider created in InitializeComponent and is
        /// disposed in Dispose.
        /// </summary>
        private IContainer components;
        private RefactoringProvider rpConsolidateUsings;

        #endregion

        /// <summary>
        /// Returns true as soon as two variables declared across the given usings share a name,
        /// since merging them into one statement would then declare the same name twice; a null
        /// collection has no collisions.
        /// </summary>
        private bool HasNameCollisions(LanguageElementCollection usings)
        {
            if (usings == null)
                return false;

            StringCollection storedNames = new StringCollection();
            foreach (UsingStatement usingStatement in usings)
            {
                foreach (Variable nsElement in usingStatement.AllVariables)
                {
                    // Detail nodes are not standalone declarations, so they are not counted.
                    if (nsElement.IsDetailNode)
                        continue;

                    LanguageElement parentElement = nsElement.Parent;
                    // A variable held in the details of a using other than the one being iterated
                    // is skipped, so it is not counted under this statement.
                    if (parentElement is UsingStatement && parentElement.HasInDetails(nsElement) && parentElement != usingStatement)
                        continue;

                    string name = nsElement.Name;
                    if (storedNames.Contains(name))
                        return true;
                    else
                        storedNames.Add(name);
                }
            }
            return false;
        }

        /// <summary>
        /// Availability requires at least two candidate usings, since one alone has nothing to
        /// merge with.
        /// </summary>
        private bool HasUsingsToConsolidate(UsingStatement activeUsing)
        {
            if (activeUsing == null)
                return false;

            // Get the list of usingStatements to consolidate.
            LanguageElementCollection usings = GetUsingStatementsToConsolidate(activeUsing);
            if (usings == null || usings.Count < 2)
                return false;

            // If this using is nested...
            UsingStatement parentUsing = activeUsing.GetParent(LanguageElementType.UsingStatement) as UsingStatement;
            // When the active using sits inside another using, the direct parent must declare the
            // same type; otherwise the refactoring is not offered even though other candidates
            // exist.
            if (parentUsing != null)
            {
                // We only need to compared direct parent using with the active using
                TypeReferenceExpression usingInitializerType = GetUsingInitializerType(activeUsing);
                if (!UsingStatementHasSameType(parentUsing, usingInitializerType))
                    return false;
            }

            return !HasNameCollisions(usings);
        }

        /// <summary>
        /// The caret must sit between the start of the using statement and the start of its first
        /// initializer, for example on the using keyword or the opening parenthesis. A real
        /// selection spanning text, or a caret exactly at the initializer start, disables the
        /// refactoring.
        /// </summary>
        private bool IsValidSelection(UsingStatement activeUsing, SourceRange selectionRange, SourcePoint caret)
        {
            if (activeUsing == null)
                return false;

            if (!selectionRange.IsEmpty && !selectionRange.IsPoint)
                return false;

            if (activeUsing.Initializers == null || activeUsing.Initializers.Count == 0)
                return false;

            SourcePoint start = activeUsing.Range.Start;
            SourcePoint initializerStart = activeUsing.Initializers[0].Range.Start;
            SourceRange preinitializer = new SourceRange(start, initializerStart);

            return preinitializer.Contains(caret) && caret != initializerStart;
        }

        /// <summary>
        /// Only usings whose first initializer is a Variable declaration qualify, because the type
        /// used for matching is read from that declaration.
        /// </summary>
        private bool IsValidUsingInitializer(UsingStatement activeUsing)
        {
            if (activeUsing == null)
                return false;

            if (activeUsing.Initializers == null || activeUsing.Initializers.Count == 0)
                return false;

            return activeUsing.Initializers[0] as Variable != null;
        }

        /// <summary>
        /// Checks are ordered from cheapest to costliest; the tree search in HasUsingsToConsolidate
        /// runs only after the element, caret and initializer checks pass.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
            UsingStatement activeUsing = GetActiveUsingStatement(ea.Element);
            if (activeUsing == null)
                return false;

            if (!IsValidSelection(activeUsing, ea.SelectionRange, ea.Caret))
                return false;

            if (!IsValidUsingInitializer(activeUsing))
                return false;

            if (HasUsingsToConsolidate(activeUsing))
                return true;

            return false;
        }

        /// <summary>
        /// Collects same-typed usings starting from the active one in the given direction and
        /// appends them to result; any null argument leaves result unchanged.
        /// </summary>
        private void AddUsingStatements(LanguageElementCollection result, UsingStatement activeUsing, TypeReferenceExpression initializerType, SearchDirection searchDirection)
        {
            if (result == null || activeUsing == null || initializerType == null)
                return;

            // Find nested usings
            switch (searchDirection)
            {
                // Inner search gathers every using under the active one whose type matches,
                // wherever it sits, without stopping at mismatches.
                case SearchDirection.NestedInner:
                    LanguageElementCollection usings = SolriNex.Refactoring.FindAllLanguageElements(activeUsing, LanguageElementType.UsingStatement);
                    if (usings != null)
                    {
                        foreach (UsingStatement foundUsing in usings)
                        {
                            if (UsingStatementHasSameType(foundUsing, initializerType))
                                result.Add(foundUsing);
                        }
                    }
                    break;

                case SearchDirection.NestedParent:
                case SearchDirection.SurroundPrevious:
                case SearchDirection.SurroundNext:
                    // Parent and sibling directions follow a chain one step at a time; the first
                    // non-matching using returns from the whole method, so only an unbroken run of
                    // same-typed usings is added.
                    for (UsingStatement usingStatement = GetNextUsingStatement(activeUsing, searchDirection); usingStatement != null; usingStatement = GetNextUsingStatement(usingStatement, searchDirection))
                    {
                        if (!UsingStatementHasSameType(usingStatement, initializerType))
                            return;

                        result.Add(usingStatement);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns a new collection holding only the usings whose first declared variable has the
        /// same type as initializerType; a null input yields an empty collection.
        /// </summary>
        private LanguageElementCollection FilterByInitializer(LanguageElementCollection usings, TypeReferenceExpression initializerType)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            if (usings == null || initializerType == null)
                return result;

            foreach (UsingStatement usingStatement in usings)
            {
                if (UsingStatementHasSameType(usingStatement, initializerType))
                    result.Add(usingStatement);
            }
            return result;
        }

        /// <summary>
        /// Builds the set of usings connected to the active one by nesting or adjacency. Acceptance
        /// by IsAppropriateUsingStatement depends on what is already in result, so the outer loop
        /// repeats the scan once per input element. For siblings u1; u2; u3 scanned in order u3,
        /// u2, u1 with u1 active, the first pass adds u2 and u1, and the second adds u3 as the next
        /// sibling of u2.
        /// </summary>
        private LanguageElementCollection FilterByLocation(LanguageElementCollection usings, UsingStatement activeUsing)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            if (usings == null || activeUsing == null)
                return result;

            for (int i = 0; i < usings.Count; i++)
            {
                foreach (LanguageElement usingStatement in usings)
                {
                    if (IsAppropriateUsingStatement(result, activeUsing, usingStatement))
                    {
                        // The Contains check keeps repeated passes from adding the same statement
                        // twice.
                        if (!result.Contains(usingStatement))
                            result.Add(usingStatement);
                    }
                }
            }
            return result;
        }

        private UsingStatement GetActiveUsingStatement(LanguageElement element)
        {
            if (element == null)
                return null;

            return element as UsingStatement;
        }

        private string GetElementCode(LanguageElement element)
        {
            // Generated code is prefixed with the caret text command, so the text expansion can
            // place the caret at the start of the new statement.
            return Constants.TextCommands.Caret + SolriNex.Language.GenerateElement(element);
        }

        /// <summary>
        /// Takes one step from element in the given direction and returns it only if it is a using
        /// statement; any other element, or an unhandled direction, returns null, which ends the
        /// caller's walk.
        /// </summary>
        private UsingStatement GetNextUsingStatement(LanguageElement element, SearchDirection searchDirection)
        {
            if (element == null)
                return null;

            switch (searchDirection)
            {
                case SearchDirection.NestedParent:
                    return element.Parent as UsingStatement;

                case SearchDirection.SurroundPrevious:
                    return element.PreviousCodeSibling as UsingStatement;

                case SearchDirection.SurroundNext:
                    return element.NextCodeSibling as UsingStatement;
            }
            return null;
        }

        /// <summary>
        /// Builds the merged statement. Initializers are appended in the order of usings, which
        /// ApplyRefactoring has already sorted by position. Child nodes are pooled and sorted into
        /// source order.
        /// </summary>
        private UsingStatement GetNewUsingStatement(LanguageElementCollection usings)
        {
            if (usings == null)
                return null;

            LanguageElementCollection initializers = new LanguageElementCollection();
            LanguageElementCollection nodes = new LanguageElementCollection();

            foreach (UsingStatement usingStatement in usings)
            {
                initializers.AddRange(usingStatement.Initializers);
                nodes.AddRange(usingStatement.Nodes);
            }
            nodes.Sort(new SourceRangeComparer());

            // Removes pooled nodes that are themselves among the usings being merged, since their
            // bodies are already pooled through their own Nodes. For outer using A { using B {
            // x(); } } the pool sorts to [B, x()] and ends as [x()]. The index and count step back
            // after each removal so no element is skipped.
            for (int i = nodes.Count, a = 0; a < i; a++)
            {
                LanguageElement element = nodes[a];
                foreach (UsingStatement usingStatement in usings)
                {
                    if (element == usingStatement)
                    {
                        nodes.Remove(element);
                        a--;
                        i--;
                        break;
                    }
                }
            }

            UsingStatement result = new UsingStatement();
            result.Initializers.AddRange(initializers);
            result.AddNodes(nodes);
            return result;
        }

        /// <summary>
        /// Reads the declared type from the first initializer; it returns null when there is no
        /// initializer or the first one is not a Variable, so such usings never match any type.
        /// </summary>
        private TypeReferenceExpression GetUsingInitializerType(UsingStatement usingStatement)
        {
            if (usingStatement == null)
                return null;

            if (usingStatement.Initializers == null || usingStatement.Initializers.Count == 0)
                return null;

            Variable initializer = usingStatement.Initializers[0] as Variable;
            if (initializer == null)
                return null;

            return initializer.MemberTypeReference;
        }

        /// <summary>
        /// Each full block cut range is bound to the document, so it keeps tracking the right text
        /// while other ranges are deleted before it.
        /// </summary>
        private SourceRangeCollection GetUsingStatementsRanges(TextDocument document, LanguageElementCollection usings)
        {
            SourceRangeCollection result = new SourceRangeCollection();
            if (document == null || usings == null)
                return result;

            foreach (LanguageElement usingStatement in usings)
            {
                SourceRange range = usingStatement.GetFullBlockCutRange();
                range.BindToCode(document);
                result.Add(range);
            }
            return result;
        }

        private LanguageElementCollection GetUsingStatementsToConsolidate(UsingStatement activeUsing)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            if (activeUsing == null)
                return result;

            // Get operand type.
            TypeReferenceExpression initializerType = GetUsingInitializerType(activeUsing);
            if (initializerType == null)
                return result;

            // Find all using statements in the immediate scope.
            LanguageElement parent = activeUsing.GetParentMethodOrPropertyOrEvent();
            // The search runs over the whole enclosing method, property or event; fewer than two
            // usings there are returned unfiltered, and callers treat that as nothing to merge.
            result = SolriNex.Refactoring.FindAllLanguageElements(parent, LanguageElementType.UsingStatement, true);
            if (result == null || result.Count < 2)
                return result;

            // Build collection of using statements to consolidate.
            result = FilterByLocation(result, activeUsing); 

            // Remove using statements with different initializers
            result = FilterByInitializer(result, initializerType);

            return result;
        }

        /// <summary>
        /// Accepts a candidate that is nested with the active using in either direction, is
        /// adjacent to the active using or to one already collected, or is the active using itself.
        /// </summary>
        private bool IsAppropriateUsingStatement(LanguageElementCollection usingsList, UsingStatement activeUsing, LanguageElement usingStatement)
        {
            if (usingsList == null || activeUsing == null || usingStatement == null)
                return false;

            if (IsNestedUsingStatement(activeUsing, usingStatement))
                return true;

            if (IsParentUsingStatement(activeUsing, usingStatement))
                return true;

            if (IsPreviousUsingStatement(usingsList, activeUsing, usingStatement))
                return true;

            if (IsNextUsingStatement(usingsList, activeUsing, usingStatement))
                return true;

            if (usingStatement == activeUsing)
                return true;

            // A shallower candidate that none of the direct tests accept is checked against the
            // active using's ancestor at the candidate's depth. The walk climbs at most 100
            // parents.
            if (usingStatement.LevelsDeep < activeUsing.LevelsDeep)
            {
                LanguageElement parentElement = activeUsing.Parent;
                for (int a = 0; a < 100; a++)
                {
                    if (parentElement == null)
                        break;

                    if (usingStatement.LevelsDeep == parentElement.LevelsDeep)
                    {
                        // The recursion takes the ancestor as the active using, asking whether it
                        // accepts this statement, so acceptance depends on the ancestor being a
                        // UsingStatement; any other element makes the nested call return false and
                        // the walk stops.
                        if (!IsAppropriateUsingStatement(usingsList, parentElement as UsingStatement, usingStatement))
                            break;

                        return true;
                    }
                    parentElement = parentElement.Parent;
                }
            }
            return false;
        }

        /// <summary>
        /// Together with IsParentUsingStatement this asks Parents in both directions, so ancestors
        /// and descendants of the active using are both accepted.
        /// </summary>
        private bool IsNestedUsingStatement(UsingStatement activeUsing, LanguageElement usingStatement)
        {
            if (activeUsing == null || usingStatement == null)
                return false;

            return activeUsing.Parents(usingStatement);
        }

        /// <summary>
        /// Adjacency is checked against the active using and every statement already collected,
        /// which lets a run of consecutive siblings grow one link per pass of FilterByLocation.
        /// </summary>
        private bool IsNextUsingStatement(LanguageElementCollection usingsList, UsingStatement activeUsing, LanguageElement usingStatement)
        {
            if (usingsList == null || activeUsing == null || usingStatement == null)
                return false;

            if (activeUsing.NextCodeSibling == usingStatement)
                return true;

            foreach (LanguageElement element in usingsList)
            {
                if (element.NextCodeSibling == usingStatement)
                    return true;
            }

            return false;
        }

        private bool IsParentUsingStatement(UsingStatement activeUsing, LanguageElement usingStatement)
        {
            if (activeUsing == null || usingStatement == null)
                return false;

            return usingStatement.Parents(activeUsing);
        }

        /// <summary>
        /// Mirror of IsNextUsingStatement for the preceding sibling, so runs extend upward as well
        /// as downward.
        /// </summary>
        private bool IsPreviousUsingStatement(LanguageElementCollection usingsList, UsingStatement activeUsing, LanguageElement usingStatement)
        {
            if (usingsList == null || activeUsing == null || usingStatement == null)
                return false;

            if (activeUsing.PreviousCodeSibling == usingStatement)
                return true;

            foreach (LanguageElement element in usingsList)
            {
                if (element.PreviousCodeSibling == usingStatement)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The active using's range is bound before any deletion so it moves with the text as the
        /// other ranges are removed. It is deleted last, and its binding is released even if a
        /// deletion throws.
        /// </summary>
        private void RemoveUsingStatements(TextDocument document, UsingStatement activeUsing, SourceRangeCollection usingRanges)
        {
            if (document == null || activeUsing == null || usingRanges == null)
                return;

            SourceRange usingRange = activeUsing.Range;
            usingRange.BindToCode(document);
            try
            {
                foreach (SourceRange range in usingRanges)
                {
                    document.DeleteText(range);
                    // Each range's binding is released right after its text is deleted, since it
                    // no longer needs to track edits.
                    range.RemoveAllBindings();
                }
                document.DeleteText(usingRange);
            }
            finally
            {
                usingRange.RemoveAllBindings();
            }
        }

        /// <summary>
        /// Types are compared through the source tree resolver rather than by text, so two
        /// references to the same resolved type count as equal.
        /// </summary>
        private bool UsingStatementHasSameType(UsingStatement usingStatement, TypeReferenceExpression type)
        {
            if (usingStatement == null || type == null)
                return false;

            TypeReferenceExpression usingType = GetUsingInitializerType(usingStatement);
            if (usingType == null)
                return false;

            return TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, usingType, type);
        }

        /// <summary>
        /// The start of the active using is cloned and bound, so the insertion point stays valid
        /// after deletions shift the text.
        /// </summary>
        private void ConsolidateUsingStatements(TextDocument document, UsingStatement activeUsing, LanguageElementCollection usings)
        {
            if (document == null || activeUsing == null || usings == null)
                return;

            SourcePoint cursorLocation = activeUsing.Range.Start;
            SourcePoint startPoint = cursorLocation.Clone();
            startPoint.BindToCode(document);
            try
            {
                // Ranges and the new code are both produced before anything is removed, because
                // building them reads the existing tree elements and their positions.
                SourceRangeCollection ranges = GetUsingStatementsRanges(document, usings);
                UsingStatement newUsingStatement = GetNewUsingStatement(usings);
                string newUsingCode = GetElementCode(newUsingStatement);
                RemoveUsingStatements(document, activeUsing, ranges);
                SolriNex.TextExpansions.Insert(document, startPoint, newUsingCode, false, true);
            }
            finally
            {
                startPoint.RemoveAllBindings();
            }
        }

        private void ApplyRefactoring(DevExpress.SolriNex.Core.TextDocument document, UsingStatement activeUsing)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (activeUsing == null)
            {
                Log.SendErrorWithStackTrace("Active UsingStatement is null.");
                return;
            }

            LanguageElementCollection usings = GetUsingStatementsToConsolidate(activeUsing);
            if (usings == null || usings.Count == 0)
            {
                Log.SendErrorWithStackTrace("There are no UsingStatements to consolidate.");
                return;
            }
            // Sorting into document order makes the merged initializers appear in the same order
            // as the original statements.
            usings.Sort(new SourceRangeComparer());

            ConsolidateUsingStatements(document, activeUsing, usings);
        }

        #region RefactoringProvider: Consolidate Using Statements

            #region Events
            #region CheckAvailability
            private void rpConsolidateUsings_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
            {
                ea.Available = IsAvailable(ea);
            }
            #endregion
            #region Apply
            private void rpConsolidateUsings_Apply(object sender, ApplyContentEventArgs ea)
            {
                var usingStatement = GetActiveUsingStatement(ea.Element);
                ApplyRefactoring(ea.TextDocument, usingStatement);
            }
            #endregion
            #region PreparePreview
            private void rpConsolidateUsings_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
            {
                UsingStatement usingStatement = GetActiveUsingStatement(ea.Element);
                if (usingStatement == null)
                    return;

                LanguageElementCollection usings = GetUsingStatementsToConsolidate(usingStatement);
                if (usings == null)
                    return;

                // A fresh list is created per preview, and every initializer of every using to be
                // merged gets its own highlighter.
                _PreviewHighlighters = new ArrayList();
                foreach (UsingStatement foundUsing in usings)
                {
                    foreach (LanguageElement initializer in foundUsing.Initializers)
                    {
                        BrushStrokeHighlighter bph = new BrushStrokeHighlighter();
                        bph.TextView = ea.TextView;
                        bph.FillColor = RefactorColors.MoveCode;
                        bph.Range = initializer.Range;
                        bph.Show();
                        _PreviewHighlighters.Add(bph);
                    }
                }
            }
            #endregion
            #region HidePreview
            /// <summary>
            /// Hides each stored highlighter and then drops the list, so a second HidePreview does
            /// nothing.
            /// </summary>
            private void rpConsolidateUsings_HidePreview(object sender, HideContentPreviewEventArgs ea)
            {
                if (_PreviewHighlighters != null)
                {
                    foreach (BrushStrokeHighlighter highlighter in _PreviewHighlighters)
                        highlighter.Hide();
                    _PreviewHighlighters = null;
                }
            }
            #endregion
            #endregion // Events
        #endregion // RefactoringProvider: Consolidate Using Statements

        public ConsolidateUsingStatementsPlugIn()
            : base()
        {
            // The provider must exist before LoadUserInterfaceText sets its text, so
            // InitializeComponent runs first.
            InitializeComponent();

            LoadUserInterfaceText();
        }

        #region LoadUserInterfaceText
        /// <summary>
        /// Sets up the DisplayName and Description of the refactoring provider.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            // These values replace the DisplayName and Description set in InitializeComponent.
            rpConsolidateUsings.DisplayName = UI.ConsolidateUsingStatements.Name;
            rpConsolidateUsings.Description = UI.ConsolidateUsingStatements.Description;
        }
        #endregion

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the refactoring provider inside the components container, sets its hint text,
        /// name and activation flags, and attaches the four event handlers between BeginInit and
        /// EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.rpConsolidateUsings = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpConsolidateUsings)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            //
            // rpConsolidateUsings
            //
            this.rpConsolidateUsings.ActionHintText = "Consolidate Usings";
            this.rpConsolidateUsings.AutoActivate = true;
            this.rpConsolidateUsings.AutoUndo = true;
            this.rpConsolidateUsings.Description = "Consolidates using statements into a single statement.";
            this.rpConsolidateUsings.ProviderName = "Consolidate Using Statements";
            this.rpConsolidateUsings.Register = true;
            this.rpConsolidateUsings.Apply += new ApplyRefactoringEventHandler(this.rpConsolidateUsings_Apply);
            this.rpConsolidateUsings.HidePreview += new HideRefactoringPreviewEventHandler(this.rpConsolidateUsings_HidePreview);
            this.rpConsolidateUsings.CheckAvailability += new CheckAvailabilityEventHandler(this.rpConsolidateUsings_CheckAvailability);
            this.rpConsolidateUsings.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpConsolidateUsings_PreparePreview);
            ((ISupportInitialize)(this.rpConsolidateUsings)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
