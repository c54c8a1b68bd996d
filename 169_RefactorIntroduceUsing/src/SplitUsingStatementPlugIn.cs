/*
 * Splits a using statement that declares several variables into separate, nested using statements,
 * each owning only the body nodes where its variable is referenced. For each initializer, the code
 * records the span of body node indexes between the first and last reference to that variable.
 * These spans are reversed so index 0 is the last initializer, then widened so that each span
 * encloses the spans before it. New usings are built from the innermost outward, wrapping the
 * previously built ones. A built using is moved out to sit beside its parent rather than inside it
 * when its span overlaps no other span and it is the parent's trailing node. Generated code
 * replaces the original statement's text. Availability, preview highlighting and apply are driven
 * by the refactoring provider's events.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_IntroduceUsing
{
    /// <summary>
    /// Inclusive range of body node indexes that one initializer's variable needs, plus its
    /// position among the initializers and whether its range stands apart from all others.
    /// </summary>
    class ScopeUsingStatement
    {
        /// <summary>
        /// Default range is 0..0; GetListScopes overwrites both ends for every initializer.
        /// </summary>
        int _FirstNodeNumber;
        int _LastNodeNumber;
        int _IndexStatement;
        bool _IsSingle;

        public int FirstNodeNumber
        {
            get { return _FirstNodeNumber; }
            set { _FirstNodeNumber = value; }
        }

        public int LastNodeNumber
        {
            get { return _LastNodeNumber; }
            set { _LastNodeNumber = value; }
        }

        public int IndexStatement
        {
            get { return _IndexStatement; }
            set { _IndexStatement = value; }
        }

        public bool IsSingle
        {
            get { return _IsSingle; }
            set { _IsSingle = value; }
        }

        public ScopeUsingStatement()
        {
            _FirstNodeNumber = 0;
            _LastNodeNumber = 0;
            _IndexStatement = 0;
            _IsSingle = false;
        }

        /// <summary>
        /// Both ends inclusive, e.g. a range of 2..4 contains 2, 3 and 4 but not 5.
        /// </summary>
        public bool Contains(int nodeNumber)
        {
            return (nodeNumber >= _FirstNodeNumber && nodeNumber <= _LastNodeNumber);
        }

    }
    
    public partial class SplitUsingStatementPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Kept between PreparePreview and HidePreview so the same highlighter can be hidden later.
        /// </summary>
        BrushStrokeHighlighter _PreviewHighlighter;
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Requires all three checks: the element is a using statement, the caret sits in its
        /// header before the first declaration with nothing selected, and it declares at least two
        /// plain variables.
        /// </summary>
        bool IsAvailable(LanguageElement activeElement, TextViewSelection selection, SourcePoint caret)
        {
            UsingStatement activeUsing = GetActiveUsingStatement(activeElement);
            if (activeUsing == null)
                return false;

            if (!IsValidSelection(activeUsing, selection, caret))
                return false;

            return IsValidUsingInitializer(activeUsing);
        }

        /// <summary>
        /// Fewer than two initializers gives nothing to split; any initializer that is not a
        /// Variable also rejects the statement.
        /// </summary>
        bool IsValidUsingInitializer(UsingStatement activeUsing)
        {
            if (activeUsing == null)
                return false;

            if (activeUsing.Initializers == null || activeUsing.Initializers.Count < 2)
                return false;

            foreach (LanguageElement element in activeUsing.Initializers)
                if (!(element is Variable))
                    return false;


            return true;
        }

        /// <summary>
        /// An active text selection disables the refactoring; only a bare caret counts.
        /// </summary>
        bool IsValidSelection(UsingStatement activeUsing, TextViewSelection selection, SourcePoint caret)
        {
            if (activeUsing == null || selection == null)
                return false;

            if (selection.Exists)
                return false;

            if (activeUsing.Initializers == null || activeUsing.Initializers.Count < 2)
                return false;

            SourcePoint beginBlock = activeUsing.Range.Start;
            SourcePoint firstVariable = activeUsing.Initializers[0].Range.Start;

            // Spans from the using keyword to the first declaration's start; the caret exactly at
            // that start is excluded, so the caret must lie strictly before the variable.
            SourceRange range = new SourceRange(beginBlock, firstVariable);
            return range.Contains(caret) && caret != firstVariable;
        }

        /// <summary>
        /// Expects the reversed list (last initializer first) and a non-empty list. Running min/max
        /// make each range cover every earlier one, so outer usings enclose inner ones. Example:
        /// [2..3],[0..1],[1..4] becomes [2..3],[0..3],[0..4].
        /// </summary>
        void CorrectListStatement(List<ScopeUsingStatement> listScopeStatements, int nodeCount)
        {
            int min = listScopeStatements[0].FirstNodeNumber;
            int max = listScopeStatements[0].LastNodeNumber;
            foreach (ScopeUsingStatement item in listScopeStatements)
            {
                item.FirstNodeNumber = min = Math.Min(min, item.FirstNodeNumber);
                item.LastNodeNumber = max = Math.Max(max, item.LastNodeNumber);
            }

            // The final entry is the first initializer, which becomes the outermost using, so it
            // is forced to cover all nodes 0..nodeCount-1; in the example above with six nodes it
            // becomes [0..5].
            int count = listScopeStatements.Count - 1;
            listScopeStatements[count].FirstNodeNumber = 0;
            listScopeStatements[count].LastNodeNumber = nodeCount - 1;
        }

        /// <summary>
        /// Returns the index of the first body node whose children include a reference expression
        /// with the variable's name; with no reference the scope starts at node 0.
        /// </summary>
        int GetBeginScope(InitializedVariable variable, UsingStatement usingStatment)
        {
            string name = variable.Name;
            int count = 0;
            foreach (IElement element in usingStatment.Nodes)
            {
                IElement anyElement = element.FindChildByName(name);
                if (anyElement != null && anyElement.ElementType == LanguageElementType.ElementReferenceExpression)
                    return count;
                count++;
            }
            return 0;
        }

        /// <summary>
        /// Scans backwards for the last referencing node; with no reference the scope runs to the
        /// last node, so an unused variable spans the whole body.
        /// </summary>
        int GetEndScope(InitializedVariable variable, UsingStatement usingStatment)
        {
            string name = variable.Name;
            int count = usingStatment.Nodes.Count - 1;

            for (int i = count; i >= 0; i--)
            {
                IElement element = usingStatment.Nodes[i] as IElement;
                IElement anyElement = element.FindChildByName(name);
                if (anyElement != null && anyElement.ElementType == LanguageElementType.ElementReferenceExpression)
                    return i;
            }

            return usingStatment.Nodes.Count - 1;
        }

        UsingStatement GetActiveUsingStatement(LanguageElement element)
        {
            if (element == null)
                return null;

            return element as UsingStatement;
        }

        /// <summary>
        /// Covers the first declaration's start through the last one's end for preview
        /// highlighting; with fewer than two initializers it yields an empty range.
        /// </summary>
        SourceRange GetInitializersRange(UsingStatement usingStatement)
        {
            SourceRange range = new SourceRange();
            int count = usingStatement.Initializers.Count;
            if (count < 2)
                return SourceRange.Empty;

            range.Start = usingStatement.Initializers[0].Range.Start;
            range.End = usingStatement.Initializers[count - 1].Range.End;

            return range;
        }

        /// <summary>
        /// One scope per initializer, in declaration order, before any reversing or widening.
        /// </summary>
        List<ScopeUsingStatement> GetListScopes(UsingStatement usingStatement, LanguageElementCollection initializers)
        {
            List<ScopeUsingStatement> listScopeStatements = new List<ScopeUsingStatement>();
            int count = 0;
            foreach (LanguageElement element in initializers)
            {
                InitializedVariable variable = element as InitializedVariable;
                ScopeUsingStatement scopeStatement = new ScopeUsingStatement();
                scopeStatement.FirstNodeNumber = GetBeginScope(variable, usingStatement);
                scopeStatement.LastNodeNumber = GetEndScope(variable, usingStatement);
                scopeStatement.IndexStatement = count;
                listScopeStatements.Add(scopeStatement);
                count++;
            }

            return listScopeStatements;
        }

        void RemoveUsingStatement(TextDocument text, UsingStatement statement)
        {
            if (text == null || statement == null)
                return;
            SourceRange range = statement.Range;
            // Binding makes the range track document edits while the text is deleted; the bindings
            // are released right after.
            range.BindToCode(text);
            text.DeleteText(range);
            range.RemoveAllBindings();
        }

        /// <summary>
        /// Matches the nested using's single variable by name against the active using's
        /// declarations. It converts the declaration index i into the reversed-list index
        /// count-i-1, e.g. with three declarations the last one (i=2) maps to scope 0.
        /// </summary>
        bool IsSingleStatement(UsingStatement nodeUsing, UsingStatement activeUsing, List<ScopeUsingStatement> list)
        {
            int indexItem = -1;
            int count = activeUsing.Initializers.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                if (nodeUsing.Initializers[0].Name == activeUsing.Initializers[i].Name)
                {
                    indexItem = count - i - 1;
                    break;
                }
            }

            return indexItem >= 0 ? list[indexItem].IsSingle : false;
        }

        /// <summary>
        /// A scope is single when no other scope has either endpoint inside it. The test is
        /// one-sided: with [0..3] and [1..2], the first is not single but the second is.
        /// </summary>
        void FindSingleScopes(List<ScopeUsingStatement> list)
        {
            int count = 0;
            foreach (ScopeUsingStatement item in list)
            {
                bool isSingle = true;
                for (int i = 0; i < list.Count; i++)
                {
                    if (i != count && !CheckScopes(item, list[i]))
                    {
                        isSingle = false;
                        break;
                    }
                }
                item.IsSingle = isSingle;
                count++;
            }
        }

        bool CheckScopes(ScopeUsingStatement scope, ScopeUsingStatement scopeFromList)
        {
            return (!scope.Contains(scopeFromList.FirstNodeNumber) && !scope.Contains(scopeFromList.LastNodeNumber));
        }

        /// <summary>
        /// Used for the innermost new using; scopes[0] is the last declaration's scope after
        /// reversing.
        /// </summary>
        void CopyNodes(UsingStatement activeUsing, UsingStatement newUsing, List<ScopeUsingStatement> scopes)
        {
            ScopeUsingStatement statement = scopes[0];
            for (int i = statement.FirstNodeNumber; i <= statement.LastNodeNumber; i++)
                newUsing.AddNode((LanguageElement)activeUsing.Nodes[i]);
        }

        /// <summary>
        /// Copies the nodes from the start of this using's scope up to just before where the inner
        /// using's scope begins. Widening guarantees the inner scope starts no earlier, so the
        /// range may be empty but not reversed.
        /// </summary>
        void CopyNodesBefore(UsingStatement activeUsing, UsingStatement newUsing, List<ScopeUsingStatement> scopes, int numbInitializer)
        {
            int beg = scopes[numbInitializer].FirstNodeNumber;
            int end = scopes[numbInitializer - 1].FirstNodeNumber - 1;
            for (int i = beg; i <= end; i++)
                newUsing.AddNode((LanguageElement)activeUsing.Nodes[i]);
        }

        /// <summary>
        /// Copies the nodes after the inner scope's end through this scope's end.
        /// </summary>
        void CopyNodesAfter(UsingStatement activeUsing, UsingStatement newUsing, List<ScopeUsingStatement> scopes, int numbInitializer)
        {
            int beg = scopes[numbInitializer - 1].LastNodeNumber + 1;
            int end = scopes[numbInitializer].LastNodeNumber;
            for (int i = beg; i <= end; i++)
                newUsing.AddNode((LanguageElement)activeUsing.Nodes[i]);
        }

        /// <summary>
        /// Builds a using with a single declaration. The innermost one takes its scope's nodes
        /// directly; each outer one places the previously built usings between its before and after
        /// nodes, nesting them.
        /// </summary>
        UsingStatement GetUsingStatement(UsingStatement activeUsing, List<ScopeUsingStatement> scopes,
            List<UsingStatement> previousUsings, int numbInitializer, LanguageElement initializer)
        {
            UsingStatement newUsing = new UsingStatement();
            newUsing.Initializers.Add(initializer);
            if (previousUsings == null)
                CopyNodes(activeUsing, newUsing, scopes);
            else
            {
                CopyNodesBefore(activeUsing, newUsing, scopes, numbInitializer);
                foreach (LanguageElement statement in previousUsings)
                    newUsing.AddNode(statement);
                CopyNodesAfter(activeUsing, newUsing, scopes, numbInitializer);
            }

            return newUsing;
        }

        /// <summary>
        /// Walks the previous usings from last to first. A previous using is detached from newUsing
        /// only while it is still newUsing's trailing node and its scope is single, so hoisting
        /// stops at the first one that fails. Reversing puts newUsing first, followed by the
        /// hoisted usings in their original order.
        /// </summary>
        List<UsingStatement> CutSimpleUsingStatements(UsingStatement activeUsing, UsingStatement newUsing,
            List<UsingStatement> previousUsings, List<ScopeUsingStatement> scopes)
        {
            List<UsingStatement> createdUsing = new List<UsingStatement>();
            int count = previousUsings == null ? 0 : previousUsings.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                UsingStatement item = previousUsings[i];
                if (newUsing.Nodes[newUsing.NodeCount - 1].Equals(item) && IsSingleStatement(item, activeUsing, scopes))
                {
                    newUsing.RemoveNode(item);
                    createdUsing.Add(item);
                }
            }

            createdUsing.Add(newUsing);
            createdUsing.Reverse();
            return createdUsing;
        }

        string GetElementCode(LanguageElement element)
        {
            return SolriNex.Language.GenerateElement(element);
        }

        /// <summary>
        /// Builds from the last declaration to the first; numbInitializer is the matching index
        /// into the reversed scope list. Each pass's result becomes the nested content of the next,
        /// and the final list is the top-level sequence of statements to emit.
        /// </summary>
        List<UsingStatement> GetNewUsingStatements(UsingStatement activeUsing, List<ScopeUsingStatement> scopes)
        {
            if (activeUsing == null)
                return null;

            List<UsingStatement> item = null;
            List<UsingStatement> previous = null;
            int count = activeUsing.Initializers.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                int numbInitializer = count - i - 1;
                UsingStatement newUsing = GetUsingStatement(activeUsing, scopes, previous, numbInitializer, activeUsing.Initializers[i]);
                if (newUsing == null)
                    return null;

                item = CutSimpleUsingStatements(activeUsing, newUsing, previous, scopes);
                previous = item;
            }

            return item;
        }

        /// <summary>
        /// The start point is bound before deletion so it still marks the insertion spot after the
        /// old text is removed.
        /// </summary>
        void ChangeDocument(UsingStatement activeUsing, string newCode, TextDocument document)
        {
            SourcePoint point = activeUsing.Range.Start;
            point.BindToCode(document);

            RemoveUsingStatement(document, activeUsing);

            SolriNex.TextExpansions.Insert(document, point, newCode, false, true);
            point.RemoveAllBindings();
        }

        void ApplyRefactoring(LanguageElement active, TextDocument document)
        {
            UsingStatement activeUsing = GetActiveUsingStatement(active);
            if (activeUsing == null)
                return;

            LanguageElementCollection initializers = activeUsing.Initializers;

            if (initializers == null)
                return;

            // Single flags are computed on the raw reference ranges, before widening would make
            // the ranges overlap. The flags stay with the scope objects through the reverse.
            List<ScopeUsingStatement> scopes = GetListScopes(activeUsing, initializers);
            FindSingleScopes(scopes);
            // Reversing before widening is required: CorrectListStatement, the CopyNodes helpers
            // and IsSingleStatement all index the list from the last declaration outward.
            scopes.Reverse();
            CorrectListStatement(scopes, activeUsing.NodeCount);

            SourcePoint caret = activeUsing.Range.Start.Clone();
            caret.BindToCode(document);

            string newCode = string.Empty;
            List<UsingStatement> newUsings = GetNewUsingStatements(activeUsing, scopes);
            if (newUsings == null)
                return;

            foreach (LanguageElement item in newUsings)
                newCode += GetElementCode(item);
            // Prefixes the caret text command and drops the final line terminator before the
            // generated code replaces the original statement.
            newCode = TextCommands.Caret + SolriNex.StrUtil.RemoveLastLineTerminator(newCode);

            ChangeDocument(activeUsing, newCode, document);
        }

        private void rpSeparateUsingStatements_CheckAvailability(object sender, DevExpress.SolriNex.Core.CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea.Element, ea.TextView.Selection, ea.Caret);
        }

        private void rpSeparateUsingStatements_Apply(object sender, DevExpress.SolriNex.Core.ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.Element, ea.TextDocument);
        }

        /// <summary>
        /// Highlights only the declaration list, the part that gets spread across the new
        /// statements.
        /// </summary>
        private void rpSeparateUsingStatements_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            UsingStatement activeUsing = GetActiveUsingStatement(ea.Element);
            if (activeUsing == null)
                return;

            BrushStrokeHighlighter highlighter = new BrushStrokeHighlighter();
            highlighter.TextView = ea.TextView;
            highlighter.FillColor = RefactorColors.MoveCode;
            highlighter.Range = GetInitializersRange(activeUsing);
            highlighter.Show();
            _PreviewHighlighter = highlighter;
        }

        /// <summary>
        /// Hides the highlighter stored by PreparePreview.
        /// </summary>
        private void rpSeparateUsingStatements_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            _PreviewHighlighter.Hide();
        }

        /// <summary>
        /// LoadUserInterfaceText runs after InitializeComponent, so its description replaces the
        /// one set by the designer code.
        /// </summary>
        public SplitUsingStatementPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            rpSplitUsingStatements.DisplayName = UI.SplitUsingStatement.Name;
            rpSplitUsingStatements.Description = UI.SplitUsingStatement.Description;
        }
    }

    public enum SearchDirection { NestedInner, NestedParent, SurroundPrevious, SurroundNext }

}
