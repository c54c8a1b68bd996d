/*
 * Offers a Visual Basic refactoring that takes a qualifier repeated across selected statements,
 * such as "a.B" in "a.B.X = 1" and "a.B.Y = 2", and wraps the statements in a With block on that
 * expression. The availability check finds the statements fully covered by the selection, collects
 * every qualifying expression with a use count, drops those used fewer than twice and ranks the
 * rest, then offers the top one or a submenu of all of them. Apply repeats that analysis and
 * rewrites the code: it binds the selection range to the code, deletes each occurrence of the
 * chosen reference, lifts leading local declarations out in front, and replaces the range with a
 * generated With block. Preview collects the same occurrence ranges and paints them struck through
 * until the preview is hidden. Instance fields carry the active element, chosen reference and
 * preview ranges between these steps, and InitializeFields clears them at set-up, tear-down, each
 * availability check and the end of each apply.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.Refactor.Core;
using System.Drawing;
using System.Collections;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.SolriNex.Core.Replacement;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_WithStatement {
    public partial class CreateWithStatementPlugIn : StandardPlugIn {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Wires up the designer-built components first, then replaces their designer text with the
        /// localized UI strings.
        /// </summary>
        public CreateWithStatementPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
            // Don't do anything here!  Danger! Will Robinson!
            // Instead, use InitializePlugIn to configure plug-ins.
        }
        #endregion
        /// <summary>
        /// A candidate expression must occur at least this many times in the selection to be
        /// offered; FilterElementsByCount drops anything below it.
        /// </summary>
        int _MinimalReferencesCount = 2;
        /// <summary>
        /// Load User Interface Text
        /// </summary>
        public void LoadUserInterfaceText() {
            // 
            // rpCreateWithStatement
            // 
            this.rpCreateWithStatement.Description = UI.CreateWithStatement.Description;
            // The display name set here is also the undo caption that
            // ReplaceSelectionWithStatement passes to ApplyChanges.
            this.rpCreateWithStatement.DisplayName = UI.CreateWithStatement.Name;
            // 
            // actCreateWithStatement
            // 
            this.actCreateWithStatement.Feature = SharedText.Refactoring;
            this.actCreateWithStatement.Text = UI.CreateWithStatement.Name;
        }
        /// <summary>
        /// Start of the first element of the wrapped range, recorded by SaveFirstElementStartPoint
        /// as a clone so later edits to the element do not move it.
        /// </summary>
        private SourcePoint _FirstSelectedElementStart;
        /// <summary>
        /// Element the apply step works from; CreateWithStatement returns without doing anything
        /// while it is null, so the Apply handler must set it first.
        /// </summary>
        private LanguageElement _ActiveElement;
        /// <summary>
        /// True while EventNexus_EditorPaintForeground is subscribed, so that repeated preview
        /// events add the handler only once and hiding removes it only once.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Ranges of the reference occurrences struck through in the preview; null means they have
        /// not been collected yet for the current preview.
        /// </summary>
        private ArrayList _PreviewReferences;
        /// <summary>
        /// Clone of the range being wrapped, bound to the code so it follows the deletions made
        /// before the final replacement.
        /// </summary>
        private SourceRange _SelectedNodesRange;
        /// <summary>
        /// Text of the chosen reference; set from the top-ranked candidate during the availability
        /// check or from the picked submenu item, and reset to empty by InitializeFields.
        /// </summary>
        private string _SelectedReference;
        /// <summary>
        /// Set when the analysed code already sits inside a With; candidates then have to trace
        /// back to a leading member access, as AddReferenceExpression checks.
        /// </summary>
        bool _AreNodesInsideWith;
        #region AreValidElements, AreValidSelectedNodes, IsValidMemberAccessExpression, HasTopMemberAcessSource
        /// <summary>
        /// Mutates both lists through GetValidElements (filter, then sort) before testing them, so
        /// callers see the ranked survivors afterwards; it fails when nothing survives or the two
        /// lists have fallen out of step.
        /// </summary>
        private bool AreValidElements(ArrayList selectedElements, ArrayList elementsCount) {
            if(selectedElements == null || elementsCount == null)
                return false;
            GetValidElements(selectedElements, elementsCount);
            if(selectedElements.Count < 1 || selectedElements.Count != elementsCount.Count)
                return false;
            return true;
        }
        /// <summary>
        /// Rejects a selection that contains a misplaced member access, or an existing With whose
        /// body already uses one of the candidate names as a qualifier; as a side effect it raises
        /// _AreNodesInsideWith when any selected node lies inside a With.
        /// </summary>
        private bool AreValidSelectedNodes(LanguageElementCollection nodes, ArrayList selectedElements) {
            if(nodes == null || nodes.Count == 0 || selectedElements == null)
                return false;
            NodeList nodesList = new NodeList();
            nodesList.AddRange(nodes);
            if(MemberAccessExpressionExist(nodes))
                return false;
            for(int i = 0; i < nodes.Count; i++) {
                LanguageElement node = nodes[i];
                if(node == null)
                    continue;
                if(node is With) {
                    if(WithNodeContainsSelectedElement(node.Nodes, selectedElements))
                        return false;
                }
                if(node.GetParent(LanguageElementType.With) != null)
                    _AreNodesInsideWith = true;
            }
            return true;
        }
        /// <summary>
        /// Any node that is not a MemberAccessExpression passes; a member access passes only when
        /// it is the qualifier of its own parent and that parent's qualifier chain reaches a member
        /// access expression.
        /// </summary>
        private bool IsValidMemberAccessExpression(LanguageElement node) {
            MemberAccessExpression memberAccess = node as MemberAccessExpression;
            if(memberAccess == null)
                return true;
            IHasQualifier memberAccessParent = memberAccess.Parent as IHasQualifier;
            return (memberAccessParent != null) && (memberAccessParent.Qualifier == memberAccess) && HasTopMemberAcessSource(memberAccessParent);
        }
        /// <summary>
        /// Walks down the qualifier chain ("x" of "x.Y.Z", then further qualifiers) and answers
        /// true as soon as a link is an IMemberAccessExpression; a link that has no qualifier of
        /// its own ends the walk with false.
        /// </summary>
        private bool HasTopMemberAcessSource(IHasQualifier element) {
            if(element == null)
                return false;
            Expression qualifier = element.Qualifier;
            while(qualifier != null) {
                if(qualifier is IMemberAccessExpression)
                    return true;
                IHasQualifier iHasQualifier = qualifier as IHasQualifier;
                if(iHasQualifier != null)
                    qualifier = iHasQualifier.Qualifier;
                else
                    qualifier = null;
            }
            return false;
        }
        /// <summary>
        /// Recursive search through children and detail nodes for a member access that
        /// IsValidMemberAccessExpression rejects; With nodes are skipped, because
        /// AreValidSelectedNodes inspects their bodies separately.
        /// </summary>
        private bool MemberAccessExpressionExist(NodeList nodes) {
            if(nodes == null)
                return false;
            for(int i = 0; i < nodes.Count; i++) {
                LanguageElement node = (LanguageElement)nodes[i];
                if(node is With)
                    continue;
                if(!IsValidMemberAccessExpression(node))
                    return true;
                if(MemberAccessExpressionExist(node.Nodes))
                    return true;
                if(MemberAccessExpressionExist(node.DetailNodes))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Matches on the element's Name, not its full text, and counts a match only where
        /// ValidWithExpressionCandidate accepts the node as its parent's qualifier.
        /// </summary>
        private bool NodesContainsSelectedElement(NodeList nodes, string elementName) {
            if(nodes == null || nodes.Count == 0 || SolriNex.StrUtil.IsNullOrEmpty(elementName))
                return false;
            for(int i = 0; i < nodes.Count; i++) {
                LanguageElement node = (LanguageElement)nodes[i];
                if(node.Name == elementName && ValidWithExpressionCandidate(node, node.Parent))
                    return true;
                if(NodesContainsSelectedElement(node.Nodes, elementName))
                    return true;
                if(NodesContainsSelectedElement(node.DetailNodes, elementName))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True when the nodes mention any one of the candidate names; used on the body of an
        /// existing With inside the selection.
        /// </summary>
        private bool WithNodeContainsSelectedElement(NodeList nodes, ArrayList selectedElements) {
            if(nodes == null || nodes.Count == 0 || selectedElements == null || selectedElements.Count == 0)
                return false;
            for(int i = 0; i < selectedElements.Count; i++) {
                string elementName = (string)selectedElements[i];
                if(NodesContainsSelectedElement(nodes, elementName))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Checks only variables declared directly in the selection whose initializer uses the
        /// reference; ExtractDeclarationsFromNodes keeps such declarations inside the With block,
        /// so any use after the selection end would fall outside it, and the refactoring is
        /// refused.
        /// </summary>
        private bool ReferencedElementsExistOutsideOfSelection(LanguageElementCollection nodes, SourceRange selectionRange, string referenceName) {
            if(nodes == null)
                return false;
            SourcePoint selectionEnd = selectionRange.End;
            for(int i = 0; i < nodes.Count; i++) {
                Variable variable = nodes[i] as Variable;
                if(variable == null)
                    continue;
                if(!MemberAccessExpressionPresent(variable, referenceName))
                    continue;
                LanguageElement parentMethodOrAccessor = variable.GetParentMethodOrAccessor();
                // The search for uses is limited to the method or accessor that declares the
                // variable.
                IElementCollection references = variable.FindAllReferences(parentMethodOrAccessor);
                if(references != null) {
                    foreach(IElement element in references) {
                        LanguageElement node = element.ToLanguageElement();
                        // A use that starts past the selection end is enough to refuse.
                        if(node != null && node.Range.Start > selectionEnd)
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Applies only to references that begin with a dot, which resolve against an enclosing
        /// With; any With among the selected nodes or their descendants then refuses the
        /// refactoring.
        /// </summary>
        private bool ContainsInnerWithStatement(LanguageElementCollection selectedNodes, string selectedReference) {
            if(selectedNodes == null || selectedReference == null)
                return false;
            if(!selectedReference.StartsWith("."))
                return false;
            foreach(LanguageElement element in selectedNodes) {
                if(element is With)
                    return true;
                LanguageElementCollection innerNodes = new LanguageElementCollection();
                innerNodes.AddRange(element.Nodes);
                if(ContainsInnerWithStatement(innerNodes, selectedReference))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Used when exactly one candidate survives; the menu caption becomes the refactoring name,
        /// a colon and the reference text.
        /// </summary>
        private void SetupDisplayName(CheckAvailabilityEventArgs ea, string reference) {
            if(ea == null || reference == string.Empty)
                return;
            string displayName = string.Format("{0}: {1}", UI.CreateWithStatement.Name, reference);
            ea.MenuCaption = displayName;
            ea.HintCaption = UI.CreateWithStatement.Name;
        }
        #endregion
        /// <summary>
        /// Runs the whole analysis without changing the document: find the active element, check
        /// that the selection lies within a method, property or event body, gather the fully
        /// selected nodes, count candidate qualifiers, validate, filter and rank them, then reject
        /// references whose lifted-out state would break scoping.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            RefactoringContext ctx = new RefactoringContext(ea);

            // A Case element can be widened to its parent here; see GetActiveElement.
            LanguageElement active = GetActiveElement(ctx.Element, ctx.Selection);
            if(active == null)
                return RefactoringAvailability.NotAvailable;
            TextView textView = ctx.View;
            if(textView == null)
                return RefactoringAvailability.NotAvailable;
            TextViewSelection selection = textView.Selection;
            if(selection == null || !selection.Exists)
                return RefactoringAvailability.NotAvailable;
            // The active element must be inside, or itself be, a method, property, property
            // accessor, event or event accessor.
            if(!active.InsideMethod && !active.InsideProperty && !active.InsideEvent
                && !(active is Method) && !(active is Property) && !(active is PropertyAccessor) && !(active is Event) && !(active is EventAccessor))
                return RefactoringAvailability.NotAvailable;
            // Seeded from the active element before the scan; AreValidSelectedNodes can raise it
            // later, but the counting done by GetSelectedElements has already used this first
            // value.
            _AreNodesInsideWith = active.GetParent(LanguageElementType.With) != null;
            LanguageElementCollection selectedNodes = GetSelectedNodes(active, selection);
            if(selectedNodes == null || selectedNodes.Count == 0)
                return RefactoringAvailability.NotAvailable;
            ArrayList selectedElements = new ArrayList();
            ArrayList elementsCount = new ArrayList();
            // The two lists run in parallel: entry i of elementsCount is the number of occurrences
            // of the text at entry i of selectedElements.
            GetSelectedElements(active, selectedNodes, out selectedElements, out elementsCount);
            if(selectedElements == null || selectedElements.Count == 0)
                return RefactoringAvailability.NotAvailable;
            if(!AreValidSelectedNodes(selectedNodes, selectedElements))
                return RefactoringAvailability.NotAvailable;
            // This equality is checked before filtering; AreValidElements checks it again after
            // its filter and sort have changed both lists.
            if(selectedElements.Count != elementsCount.Count)
                return RefactoringAvailability.NotAvailable;
            if(AreValidElements(selectedElements, elementsCount)) {
                // After AreValidElements the lists are sorted, so entry 0 is the preferred
                // reference, and it is stored for the later apply step.
                string reference = GetFirstReference(selectedElements);
                _SelectedReference = reference;
                if(ReferencedElementsExistOutsideOfSelection(selectedNodes, selection.LogicalRange, reference))
                    return RefactoringAvailability.NotAvailable;
                if(ContainsInnerWithStatement(selectedNodes, _SelectedReference))
                    return RefactoringAvailability.NotAvailable;
                // With several candidates each becomes a submenu item named by its text; Apply and
                // ShowPreview read the chosen one back from SelectedSubMenuItem.Name.
                if(selectedElements.Count > 1) {
                    for(int i = 0; i < selectedElements.Count; i++) {
                        string caption = selectedElements[i] as string;
                        if(caption == null || caption == string.Empty)
                            continue;
                        ea.AddSubMenuItem(caption);
                    }
                } else
                    SetupDisplayName(ea, reference);
                return RefactoringAvailability.Available;
            }
            return RefactoringAvailability.NotAvailable;
        }
        #region AddNodeToList, GetReferenceRangesFromNode, GetReferenceRangesFromNodes
        /// <summary>
        /// Adds the node's range only when its text equals the reference exactly; with bindToCode
        /// the range is bound so it tracks edits made before it is used.
        /// </summary>
        private void AddNodeToList(ArrayList list, LanguageElement node, TextDocument document, string reference, bool bindToCode) {
            if(list == null || node == null || document == null || reference == string.Empty)
                return;
            string nodeText = document.GetText(node.Range);
            if(nodeText == reference) {
                if(node is ElementReferenceExpression && !IsValidElementReferenceExpression(node as ElementReferenceExpression))
                    return;
                LanguageElement nodeParent = node.Parent;
                SourceRange nodeRange = node.Range;
                // When the match sits inside a method call whose text starts with the reference,
                // the call range is taken instead, but only if that call is the qualifier of its
                // own parent; otherwise the occurrence is skipped.
                if(nodeParent is MethodCallExpression && document.GetText(nodeParent.Range).StartsWith(reference)) {
                    IHasQualifier nodeParentQualifier = nodeParent.Parent as IHasQualifier;
                    if(nodeParentQualifier == null || nodeParentQualifier.Qualifier != node)
                        return;
                    nodeRange = nodeParent.Range;
                }
                if(bindToCode)
                    nodeRange.BindToCode(document);
                list.Add(nodeRange);
            }
        }
        /// <summary>
        /// A reference can be taken into the With only where it qualifies its parent ("a" in "a.B").
        /// </summary>
        private bool IsValidElementReferenceExpression(ElementReferenceExpression element) {
            IHasQualifier parent = element.Parent as IHasQualifier;
            return parent != null && parent.Qualifier == element;
        }
        /// <summary>
        /// Searches children and detail nodes without testing the starting node itself.
        /// </summary>
        private void GetReferenceRangesFromNode(ArrayList list, LanguageElement node, TextDocument document, string reference, bool bindToCode) {
            if(list == null || node == null || document == null || reference == string.Empty)
                return;
            GetReferenceRangesFromNodes(list, node.Nodes, document, reference, bindToCode);
            GetReferenceRangesFromNodes(list, node.DetailNodes, document, reference, bindToCode);
        }
        private void GetReferenceRangesFromNodes(ArrayList list, NodeList nodeList, TextDocument document, string reference, bool bindToCode) {
            if(list == null || nodeList == null || document == null || reference == null)
                return;
            for(int i = 0; i < nodeList.Count; i++) {
                LanguageElement element = nodeList[i] as LanguageElement;
                if(element == null)
                    continue;
                LanguageElement parent = element.Parent;
                // An expression is tested only when it sits exactly one level below its parent
                // expression; every element is still descended into, so deeper matches are found
                // as well.
                if(element is Expression && parent != null && parent is Expression && (element as Expression).Level == (parent as Expression).Level - 1)
                    AddNodeToList(list, element, document, reference, bindToCode);
                GetReferenceRangesFromNode(list, element, document, reference, bindToCode);
            }
        }
        #endregion
        #region IsSelectionContainOtherElements, GetParentingStatementParent, GetSelectedNodes 
        /// <summary>
        /// True when non-whitespace text lies between the selection start and the active element's
        /// start, or between its end and the selection end; a selection lying strictly inside the
        /// element returns false.
        /// </summary>
        private bool IsSelectionContainOtherElements(LanguageElement active, TextViewSelection selection) {
            if(active == null || selection == null)
                return false;
            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            if(doc == null)
                return false;
            SourceRange activeRange = active.Range;
            SourceRange selectionRange = selection.Range;
            SourceRange leftRange = new SourceRange(selectionRange.Start, activeRange.Start);
            SourceRange rightRange = new SourceRange(activeRange.End, selectionRange.End);
            if((activeRange.Start < selectionRange.Start) && (activeRange.End > selectionRange.End))
                return false;
            string leftSideRange = doc.GetText(leftRange);
            string rightSideRange = doc.GetText(rightRange);
            if(leftSideRange.Trim() != string.Empty || rightSideRange.Trim() != string.Empty)
                return true;
            return false;
        }
        /// <summary>
        /// Picks the container whose direct children are compared with the selection: a block
        /// element selected exactly yields its parent, a selection inside it with nothing else
        /// around yields the element itself, and otherwise the nearest ParentingStatement, method,
        /// property or accessor above it; reaching the source file yields null.
        /// </summary>
        private LanguageElement GetParentingStatementParent(LanguageElement active, TextViewSelection selection) {
            if(active == null || selection == null)
                return null;
            LanguageElement tmpElement = active;
            if(tmpElement is ParentingStatement || tmpElement is Method || tmpElement is Property || tmpElement is PropertyAccessor) {
                if(!IsSelectionContainOtherElements(active, selection)) {
                    if(active.Range == selection.LogicalRange)
                        return active.Parent;
                    else
                        return tmpElement;
                }
            }
            do {
                tmpElement = tmpElement.Parent;
                if(tmpElement == null || tmpElement is SourceFile)
                    return null;
            }
            while(!(tmpElement is ParentingStatement) && !(tmpElement is Method) && !(tmpElement is Property) && !(tmpElement is PropertyAccessor));
            return tmpElement;
        }
        /// <summary>
        /// Returns an empty collection on null arguments, null when no container is found or a
        /// child straddles a selection boundary, and otherwise the children lying wholly inside the
        /// selection, in child order.
        /// </summary>
        private LanguageElementCollection GetSelectedNodes(LanguageElement active, TextViewSelection selection) {
            LanguageElementCollection selectedElements = new LanguageElementCollection();
            if(active == null || selection == null)
                return selectedElements;
            LanguageElement parent = GetParentingStatementParent(active, selection);
            if(parent == null)
                return null;
            SourceRange selectionRange = selection.Range;
            for(int i = 0; i < parent.NodeCount; i++) {
                LanguageElement element = parent.Nodes[i] as LanguageElement;
                if(element == null)
                    continue;
                SourcePoint elementStart = element.Range.Start;
                SourcePoint elementEnd = element.Range.End;
                if(selectionRange.Contains(elementStart) && selectionRange.Contains(elementEnd))
                    selectedElements.Add(element);
                // A child that is only partly selected makes the whole selection unusable, since
                // it could not be moved into the With intact.
                if((selectionRange.Contains(elementStart) && !selectionRange.Contains(elementEnd)) ||
                    (!selectionRange.Contains(elementStart) && selectionRange.Contains(elementEnd)))
                    return null;
            }
            return selectedElements;
        }
        #endregion
        #region CollectReferencesFromNodes
        /// <summary>
        /// Gathers the ranges of every occurrence of the reference below each selected node; the
        /// apply step deletes them, and the preview strikes them through.
        /// </summary>
        private ArrayList CollectReferencesFromNodes(LanguageElementCollection nodes, TextDocument document, string reference, bool bindToCode) {
            ArrayList referenceRanges = new ArrayList();
            if(nodes == null || document == null || reference == string.Empty)
                return referenceRanges;
            for(int i = 0; i < nodes.Count; i++) {
                LanguageElement node = nodes[i];
                if(node == null)
                    continue;
                GetReferenceRangesFromNode(referenceRanges, node, document, reference, bindToCode);
            }
            return referenceRanges;
        }
        #endregion
        #region IsValidExpressionType, AddReferenceExpression
        /// <summary>
        /// Me and indexer expressions are always allowed; any other expression is resolved, and one
        /// that resolves to a class or enumeration is refused, so a shared type access is not
        /// offered as a With target.
        /// </summary>
        private bool IsValidExpressionType(Expression node) {
            if(node == null)
                return false;
            if(node is ThisReferenceExpression)
                return true;
            if(node is IndexerExpression)
                return true;
            SourceTreeResolver resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
            IElement declaration = resolver.FindFirstDeclaration(node);
            if(declaration is IClassElement || declaration is IEnumerationElement)
                return false;
            return true;
        }
        /// <summary>
        /// Filters one candidate expression and records it by text: it skips method names of calls,
        /// type references, calls inside calls and member accesses, widens an array-style element
        /// reference to its indexer, and dedupes by source range so an expression reached from
        /// several leaves is counted once.
        /// </summary>
        private void AddReferenceExpression(LanguageElement node, LanguageElement parent, SourceRangeCollection usedRanges,
            ArrayList selectedElements, ArrayList elementsCount) {
            if(node == null || parent == null || selectedElements == null || elementsCount == null)
                return;
            if(node is MethodReferenceExpression && parent is MethodCallExpression)
                return;
            if(node is ElementReferenceExpression && parent is IndexerExpression)
                node = parent;
            if(node is TypeReferenceExpression || parent is TypeReferenceExpression)
                return;
            if(node is MethodCallExpression && parent is MethodCallExpression)
                return;
            if(node is MemberAccessExpression)
                return;
            // Inside an existing With, only expressions whose qualifier chain reaches a leading
            // member access are counted.
            if(_AreNodesInsideWith && !HasTopMemberAcessSource(node as IHasQualifier))
                return;
            if(!IsValidExpressionType((Expression)node))
                return;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(document == null)
                return;
            SourceRange nodeRange = node.Range;
            if(usedRanges.Contains(nodeRange))
                return;
            usedRanges.Add(nodeRange);
            string nodeText = document.GetText(nodeRange);
            // Example: a second occurrence of "a.B" at a new range finds it at its existing
            // position and raises that count from 1 to 2.
            if(!selectedElements.Contains(nodeText)) {
                selectedElements.Add(nodeText);
                elementsCount.Add(1);
            } else {
                int position = selectedElements.IndexOf(nodeText);
                if(position < elementsCount.Count)
                    elementsCount[position] = (int)elementsCount[position] + 1;
            }
        }
        #endregion
        #region AddReferenceWithParents
        /// <summary>
        /// Accepts an expression only when it is the direct qualifier of its parent expression,
        /// exactly one level below it, and does not resolve to a type, though Me is never rejected
        /// on that ground.
        /// </summary>
        bool ValidWithExpressionCandidate(LanguageElement element, LanguageElement parent) {
            if(element == null || parent == null)
                return false;
            if(!(element is Expression))
                return false;
            if(!(parent is Expression))
                return false;
            if(!(parent is IHasQualifier))
                return false;
            Expression elementExpression = (Expression)element;
            if((elementExpression.Level != ((Expression)parent).Level - 1) || (((IHasQualifier)parent).Qualifier != element))
                return false;
            if(!(elementExpression is ThisReferenceExpression)) {
                ITypeElement data = elementExpression.GetDeclaration() as ITypeElement;
                if(data != null)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Starting at a leaf expression, offers the leaf and then each enclosing expression as a
        /// candidate for as long as the chain of qualifiers continues upward; for the leaf "a" in
        /// "a.B.X" that yields "a" and "a.B".
        /// </summary>
        private void AddReferenceWithParents(LanguageElement node, SourceRangeCollection usedRanges, ArrayList selectedElements,
            ArrayList elementsCount) {
            if(node == null || selectedElements == null || elementsCount == null)
                return;
            LanguageElement currentElement = node as Expression;
            if(currentElement == null)
                return;
            LanguageElement parentStatement = currentElement.Parent as Expression;
            if(parentStatement == null || !(parentStatement is IHasQualifier))
                return;
            if(ValidWithExpressionCandidate(currentElement, parentStatement))
                AddReferenceExpression(currentElement, parentStatement, usedRanges, selectedElements, elementsCount);
            do {
                if(parentStatement == null)
                    return;
                LanguageElement nextParent = parentStatement.Parent as Expression;
                if(nextParent == null)
                    break;
                // A parent expression that takes no qualifier ends the walk entirely.
                if(!(nextParent is IHasQualifier))
                    return;
                if(ValidWithExpressionCandidate(parentStatement, nextParent))
                    AddReferenceExpression(parentStatement, nextParent, usedRanges, selectedElements, elementsCount);
                parentStatement = parentStatement.Parent as Expression;
            } while((parentStatement is Expression));
        }
        #endregion
        /// <summary>
        /// Removes candidates used fewer than _MinimalReferencesCount times, keeping both lists
        /// aligned; after a removal the index steps back so the entry that moved into the same slot
        /// is also checked.
        /// </summary>
        private void FilterElementsByCount(ArrayList selectedElements, ArrayList elementsCount) {
            if(selectedElements == null || elementsCount == null)
                return;
            int count = elementsCount.Count;
            for(int i = 0; i < count; i++) {
                int elementCount = (int)elementsCount[i];
                if(elementCount < _MinimalReferencesCount && elementsCount.Count > i && selectedElements.Count > i) {
                    elementsCount.RemoveAt(i);
                    selectedElements.RemoveAt(i);
                    count--;
                    i--;
                }
            }
        }
        /// <summary>
        /// Swaps the entries at j - 1 and j in both lists; count1 and count2 are the counts that
        /// were read from j - 1 and j.
        /// </summary>
        private void SwapElements(ArrayList selectedElements, ArrayList elementsCount, int j, int count1, int count2) {
            elementsCount[j] = count1;
            elementsCount[j - 1] = count2;
            if(j < selectedElements.Count) {
                string tmp = (string)selectedElements[j];
                selectedElements[j] = selectedElements[j - 1];
                selectedElements[j - 1] = tmp;
            }
        }
        /// <summary>
        /// Bubble sort putting higher counts first and, on equal counts, longer text first;
        /// example: with "a" and "a.B" each counted twice, "a.B" moves ahead and becomes the
        /// default reference.
        /// </summary>
        private void SortElementsByCount(ArrayList selectedElements, ArrayList elementsCount) {
            if(selectedElements == null || elementsCount == null)
                return;
            for(int i = 0; i < elementsCount.Count - 1; i++) {
                for(int j = 1; j < elementsCount.Count; j++) {
                    int count1 = (int)elementsCount[j - 1];
                    int count2 = (int)elementsCount[j];
                    if(count1 < count2) {
                        SwapElements(selectedElements, elementsCount, j, count1, count2);
                        continue;
                    }
                    if(count1 == count2) {
                        string element1 = (string)selectedElements[j - 1];
                        string element2 = (string)selectedElements[j];
                        if(element1.Length < element2.Length) {
                            SwapElements(selectedElements, elementsCount, j, count1, count2);
                            continue;
                        }
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk that starts AddReferenceWithParents only from leaf expressions, those
        /// without children or detail nodes; inner expressions are reached as parents of those
        /// leaves.
        /// </summary>
        private void GetReferencesRecursive(LanguageElement node, SourceRangeCollection usedRanges, ArrayList selectedElements, ArrayList elementsCount) {
            if(node == null || selectedElements == null || elementsCount == null)
                return;
            int nodesCount = node.NodeCount;
            int detailNodeCount = node.DetailNodeCount;
            if(nodesCount == 0 && detailNodeCount == 0 && node is Expression)
                AddReferenceWithParents(node, usedRanges, selectedElements, elementsCount);
            for(int i = 0; i < nodesCount; i++) {
                LanguageElement element = node.Nodes[i] as LanguageElement;
                GetReferencesRecursive(element, usedRanges, selectedElements, elementsCount);
            }
            for(int i = 0; i < detailNodeCount; i++) {
                LanguageElement element = node.DetailNodes[i] as LanguageElement;
                GetReferencesRecursive(element, usedRanges, selectedElements, elementsCount);
            }
        }
        /// <summary>
        /// A single usedRanges collection is shared across all selected nodes, so counts reflect
        /// distinct occurrences in the whole selection.
        /// </summary>
        private void GetElementReferences(LanguageElementCollection nodes, ArrayList selectedElements, ArrayList elementsCount) {
            if(nodes == null || nodes.Count == 0)
                return;
            SourceRangeCollection usedRanges = new SourceRangeCollection();
            for(int i = 0; i < nodes.Count; i++) {
                LanguageElement node = nodes[i];
                if(node == null)
                    continue;
                GetReferencesRecursive(node, usedRanges, selectedElements, elementsCount);
            }
        }
        /// <summary>
        /// Both lists are always replaced with new ones, so the callers' preallocated lists are
        /// discarded.
        /// </summary>
        private void GetSelectedElements(LanguageElement active, LanguageElementCollection nodes, out ArrayList selectedElements,
            out ArrayList elementsCount) {
            selectedElements = new ArrayList();
            elementsCount = new ArrayList();
            if(active == null || nodes == null || nodes.Count == 0)
                return;
            GetElementReferences(nodes, selectedElements, elementsCount);
        }
        /// <summary>
        /// Order matters: filtering first means the sort ranks only surviving candidates.
        /// </summary>
        private void GetValidElements(ArrayList selectedElements, ArrayList elementsCount) {
            if(selectedElements == null || elementsCount == null)
                return;
            FilterElementsByCount(selectedElements, elementsCount);
            SortElementsByCount(selectedElements, elementsCount);
        }
        #region GetActiveElement
        /// <summary>
        /// When a Case is active and the selection ends where its parent ends, the parent is used
        /// instead, so selecting through the end of the block treats the whole statement as
        /// selected.
        /// </summary>
        private LanguageElement GetActiveElement(LanguageElement element, TextViewSelection selection) {
            if(element == null || selection == null)
                return null;
            SourceRange selectionLogicalRange = selection.LogicalRange;
            if(element is Case) {
                LanguageElement elementParent = element.Parent;
                SourceRange parentSelectionLogicalRange = elementParent.Range.LogicalRange;
                if(parentSelectionLogicalRange.End == selectionLogicalRange.End)
                    return elementParent;
            }
            return element;
        }
        #endregion
        #region ElementContainsReference
        /// <summary>
        /// Recursively tests whether any descendant's ToString matches _SelectedReference.
        /// </summary>
        private bool ElementContainsReference(NodeList nodes) {
            if(nodes == null || nodes.Count == 0)
                return false;
            for(int i = 0; i < nodes.Count; i++) {
                LanguageElement node = (LanguageElement)nodes[i];
                if(node == null)
                    continue;
                if(node.ToString() == _SelectedReference)
                    return true;
                if(ElementContainsReference(node))
                    return true;
            }
            return false;
        }
        private bool ElementContainsReference(LanguageElement element) {
            if(element == null)
                return false;
            return ElementContainsReference(element.Nodes) || ElementContainsReference(element.DetailNodes);
        }
        #endregion
       /// <summary>
       /// Chooses the range that the With will replace: a fully selected block statement of an
       /// allowed kind is wrapped whole, a Case widens to its enclosing Switch, and otherwise the
       /// range runs from the first selected element's start to the last one's end.
       /// </summary>
       SourceRange GetSelectedNodesRange(LanguageElementCollection elements) {
            if(elements == null)
                return SourceRange.Empty;
            int elementsCount = elements.Count;
            if(elementsCount == 0)
                return SourceRange.Empty;
            // The statement's whole range is used only when every one of its children is among the
            // selected elements; accessors, Using, For, For Each, Try, Else and With are excluded.
            if(_ActiveElement is ParentingStatement
               && !(_ActiveElement is Accessor) && !(_ActiveElement is UsingStatement) 
                && !(_ActiveElement is For) && !(_ActiveElement is ForEach)
               && !(_ActiveElement is Try) && !(_ActiveElement is Else)
               && !(_ActiveElement is With) && _ActiveElement.NodeCount == elements.Count) {
                SaveFirstElementStartPoint(_ActiveElement);
                return _ActiveElement.Range;
            }
            if(_ActiveElement is Case) {
                LanguageElement switchElement = _ActiveElement.GetParent(LanguageElementType.Switch);
                if(switchElement != null) {
                    SaveFirstElementStartPoint(switchElement);
                    return switchElement.Range;
                }
            }
            LanguageElement firstElement = elements[0];
            LanguageElement lastElement = elements[elementsCount - 1];
            if(firstElement == null || lastElement == null)
                return SourceRange.Empty;
            SaveFirstElementStartPoint(firstElement);
            return new SourceRange(firstElement.Range.Start, lastElement.Range.End);
        }
        #region GenerateWithStatement
        /// <summary>
        /// Builds a With syntax node from the reference and the body text as snippet elements and
        /// lets the active language generate it, then strips the last line terminator so the result
        /// fits in the replaced range.
        /// </summary>
        private string GenerateWithStatement(TextDocument document, string nodesText, string reference) {
            if(document == null || nodesText == string.Empty || reference == string.Empty)
                return string.Empty;
            With withStatement = new With();
            withStatement.Expression = new SnippetExpression(reference);
            SnippetCodeElement wrappedNodes = new SnippetCodeElement(nodesText);
            withStatement.AddNode(wrappedNodes);
            string generatedWith = SolriNex.Language.GenerateElement(withStatement);
            return SolriNex.StrUtil.RemoveLastLineTerminator(generatedWith);
        }
        #endregion
        #region SaveFirstElementStartPoint
        private void SaveFirstElementStartPoint(LanguageElement firstElement) {
            if(firstElement == null)
                return;
            _FirstSelectedElementStart = firstElement.Range.Start.Clone();
        }
        #endregion
        /// <summary>
        /// Replaces the bound range with the final text as one file change, then moves the caret to
        /// the top of that range.
        /// </summary>
        private void ReplaceSelectionWithStatement(TextDocument document, string withStatement) {
            if(document == null || withStatement == string.Empty)
                return;
            FileChangeCollection changes = new FileChangeCollection();
            string fileFullName = document.FullName;
            changes.Add(new FileChange(fileFullName, _SelectedNodesRange, withStatement));
            ApplyChanges(changes, rpCreateWithStatement.DisplayName);
            SolriNex.Caret.MoveTo(_SelectedNodesRange.Top);
        }
        /// <summary>
        /// Opens a compound undo action and a linked-identifier container group around the change;
        /// an exception is logged but not rethrown, and both objects are closed in any case.
        /// </summary>
        void ApplyChanges(FileChangeCollection changes, string displayName) {
            if(changes == null || string.IsNullOrEmpty(displayName))
                return;
            ICompoundAction undoAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(displayName, true);
            IMultiLidContainerGroup container = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try {
                SolriNex.File.ApplyChanges(changes, true, true);
            }
            catch(Exception exception) {
                DevExpress.Refactor.Diagnostics.Log.SendException(exception);
            }
            finally {
                if(container != null)
                    container.Close();
                if(undoAction != null)
                    undoAction.Close();
            }
        }
        /// <summary>
        /// An empty range leaves _SelectedNodesRange unchanged; binding lets the range follow the
        /// deletions made before the replacement.
        /// </summary>
        private void BindNodesRanges(TextDocument document, SourceRange selectedNodesRange) {
            if(document == null || selectedNodesRange == SourceRange.Empty)
                return;
            _SelectedNodesRange = selectedNodesRange.Clone();
            _SelectedNodesRange.BindToCode(document);
        }
        private void RemoveBindings() {
            if(_SelectedNodesRange.IsBoundToCode)
                _SelectedNodesRange.RemoveBinding();
        }
        /// <summary>
        /// Deletes from the last collected range back to the first, so when the ranges are in
        /// document order no deletion moves text lying before it.
        /// </summary>
        private void RemoveExpressionFromNodes(TextDocument document, ArrayList referenceRanges) {
            if(document == null || referenceRanges == null || referenceRanges.Count == 0)
                return;
            for(int i = referenceRanges.Count - 1; i >= 0; i--)
                document.DeleteText((SourceRange)referenceRanges[i]);
        }
        /// <summary>
        /// Lifted declarations come first, separated from the With by a line break; with no
        /// declarations the With stands alone.
        /// </summary>
        string CombineDeclarationAndStatement(string withStatement, string declaration) {
            if(declaration == string.Empty)
                return withStatement;
            return string.Format("{0}{1}{2}", declaration, SolriNex.StrUtil.CrLf, withStatement);
        }
        /// <summary>
        /// Reads the bound range after the deletions, trims leading whitespace, and adds a trailing
        /// newline unless the last node was removed as a declaration.
        /// </summary>
        private string GetConvertedNodesText(TextDocument document, bool isLastNodeDeleted) {
            if(document == null)
                return string.Empty;
            string nodesText = document.GetText(_SelectedNodesRange);
            if(nodesText == null)
                return string.Empty;
            nodesText = nodesText.TrimStart();
            string result = nodesText;
            result += isLastNodeDeleted ? string.Empty : Environment.NewLine;
            return result;
        }
        /// <summary>
        /// Covers a whole "Dim a, b, c" list: the range runs from the first variable to the last,
        /// and i rises once per extra variable, here by 2.
        /// </summary>
        private SourceRange GetMultiDeclarationRange(Variable variable, ref int i) {
            if(variable == null)
                return SourceRange.Empty;
            Variable nextVariable = variable.NextVariable;
            Variable lastVariable = variable;
            while(nextVariable != null) {
                i++;
                lastVariable = nextVariable;
                nextVariable = nextVariable.NextVariable;
            }
            return new SourceRange(variable.Range.Start, lastVariable.Range.End);
        }
        /// <summary>
        /// Only elements that take a qualifier produce text, generated from a clone; other elements
        /// give an empty string.
        /// </summary>
        private string GetElementNameWithQualifiers(LanguageElement element) {
            if(element == null)
                return string.Empty;
            if(element is IHasQualifier) {
                LanguageElement copyElement = element.Clone() as LanguageElement;
                string generatedNode = SolriNex.Language.GenerateElement(copyElement);
                return SolriNex.StrUtil.RemoveLastLineTerminator(generatedNode);
            }
            return string.Empty;
        }
        /// <summary>
        /// A node matches by Name; when the reference contains the type access operator, the
        /// generated qualified text of the node is compared as well, so a dotted reference like
        /// "a.B" can be matched.
        /// </summary>
        private bool MemberAccessExpressionPresent(NodeList nodes, string referenceName) {
            if(nodes == null || nodes.Count == 0 || referenceName == null || referenceName == string.Empty)
                return false;
            bool referenceNameContainsDot = referenceName.Contains(SolriNex.Language.TypeAccessOperator);
            for(int i = 0; i < nodes.Count; i++) {
                LanguageElement node = (LanguageElement)nodes[i];
                if(node == null)
                    continue;
                if(node.Name == referenceName)
                    return true;
                if(referenceNameContainsDot) {
                    string elementNameWithQualifier = GetElementNameWithQualifiers(node);
                    if(elementNameWithQualifier == referenceName)
                        return true;
                }
                if(MemberAccessExpressionPresent(node, referenceName))
                    return true;
            }
            return false;
        }
        private bool MemberAccessExpressionPresent(LanguageElement variable, string referenceName) {
            if(variable == null || referenceName == null || referenceName == string.Empty)
                return false;
            return MemberAccessExpressionPresent(variable.Nodes, referenceName) || MemberAccessExpressionPresent(variable.DetailNodes, referenceName);
        }
        /// <summary>
        /// Cuts local declarations out of the selected code so they can be placed before the With,
        /// keeping them in scope after it; a declaration whose contents use the reference stays
        /// inside. When the selection is one block statement, its children are scanned instead.
        /// </summary>
        private string ExtractDeclarationsFromNodes(LanguageElementCollection nodes, TextDocument document, string reference, ref bool isLastNodeDeleted) {
            string declarations = string.Empty;
            if(nodes == null || document == null || reference == string.Empty)
                return declarations;
            SourceRangeCollection usedRanges = new SourceRangeCollection(document);
            int nodesCount;
            IEnumerable detailNodes;
            if(nodes.Count == 1 && nodes[0] is ParentingStatement) {
                detailNodes = nodes[0].Nodes;
                nodesCount = nodes[0].NodeCount;
            } else {
                detailNodes = nodes;
                nodesCount = nodes.Count;
            }
            int i = 0;
            foreach(LanguageElement node in detailNodes) {
                Variable localVariable = node as Variable;
                // Only the first variable of a declaration list is processed; the other variables
                // of that list are covered by GetMultiDeclarationRange.
                if(localVariable != null && localVariable.PreviousVariable == null) {
                    if(MemberAccessExpressionPresent(localVariable, reference))
                        continue;
                    string declaration = document.GetText(localVariable.Range);
                    SourceRange declarationRange = localVariable.GetCutRange();
                    if(localVariable.IsInDeclarationList) {
                        declarationRange = GetMultiDeclarationRange(localVariable, ref i);
                        declaration = document.GetText(declarationRange);
                    }
                    usedRanges.Add(declarationRange);
                    declarations += declaration + Environment.NewLine;
                    // The counter i advances once per extracted declaration and once per extra
                    // variable in a list; reaching nodesCount - 1 marks the last node as removed.
                    if(i == nodesCount - 1)
                        isLastNodeDeleted = true;
                    i++;
                }
            }
            // Collected ranges are deleted in reverse collection order.
            for(int j = usedRanges.Count - 1; j >= 0; j--) {
                SourceRange range = usedRanges[j];
                document.DeleteText(range);
            }
            return SolriNex.StrUtil.RemoveLastLineTerminator(declarations);
        }
        /// <summary>
        /// The rewrite needs this order: bind the range before any edit, collect reference ranges
        /// before deleting, delete the references, lift declarations out, read what remains, then
        /// generate and insert the With and drop the binding.
        /// </summary>
        private void CreateWithStatement(string reference) {
            if(_ActiveElement == null || reference == null || reference == string.Empty)
                return;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(document == null)
                return;
            TextView textView = SolriNex.Documents.ActiveTextView;
            if(textView == null)
                return;
            TextViewSelection selection = textView.Selection;
            if(selection == null || !selection.Exists)
                return;
            LanguageElementCollection selectedNodes = GetSelectedNodes(_ActiveElement, selection);
            SourceRange selectedNodesRange = GetSelectedNodesRange(selectedNodes);
            BindNodesRanges(document, selectedNodesRange);
            // Example: with reference "a.B", the statement "a.B.X = 1" loses "a.B" and reads ".X =
            // 1" inside the new With.
            ArrayList referenceRanges = CollectReferencesFromNodes(selectedNodes, document, reference, true);
            RemoveExpressionFromNodes(document, referenceRanges);
            bool isLastNodeDeleted = false;
            string nodesDeclarations = ExtractDeclarationsFromNodes(selectedNodes, document, reference, ref isLastNodeDeleted);
            string convertedNodes = GetConvertedNodesText(document, isLastNodeDeleted);
            string withStatement = GenerateWithStatement(document, convertedNodes, reference);
            if(withStatement == null || withStatement == string.Empty)
                return;
            withStatement = CombineDeclarationAndStatement(withStatement, nodesDeclarations);
            ReplaceSelectionWithStatement(document, withStatement);
            RemoveBindings();
        }
        
        private string GetFirstReference(ArrayList selectedElements) {
            if(selectedElements == null || selectedElements.Count == 0)
                return string.Empty;
            return (string)selectedElements[0];
        }
        /// <summary>
        /// Repeats filtering and ranking on the freshly collected lists; a non-empty
        /// _SelectedReference overrides the top-ranked candidate.
        /// </summary>
        private void ReplaceWithMostPrefferedReference(ArrayList selectedElements, ArrayList elementsCount) {
            if(selectedElements == null || elementsCount == null)
                return;
            GetValidElements(selectedElements, elementsCount);
            if(selectedElements == null || selectedElements.Count == 0 || selectedElements.Count != elementsCount.Count)
                return;
            string reference = GetFirstReference(selectedElements);
            if(_SelectedReference != string.Empty)
                reference = _SelectedReference;
            CreateWithStatement(reference);
        }
        #region Class events handlers
        /// <summary>
        /// Returns all per-operation state to its empty defaults; _HandlingEditorForegroundPaint is
        /// left alone because it tracks the paint subscription.
        /// </summary>
        private void InitializeFields() {
            _SelectedNodesRange = SourceRange.Empty;
            _FirstSelectedElementStart = SourcePoint.Empty;
            _ActiveElement = null;
            _PreviewReferences = null;
            _SelectedReference = string.Empty;
            _AreNodesInsideWith = false;
        }
        private void rpCreateWithStatement_LanguageSupported(LanguageSupportedEventArgs ea) {
            // With blocks are generated only for Visual Basic.
            ea.Handled = ea.LanguageID == DevExpress.ZenmeRix.Constants.Str.Language.VisualBasic;
        }
        private void rpCreateWithStatement_SetUp(object sender, SetUpRefactoringEventArgs ea) {
            InitializeFields();
        }
        private void rpCreateWithStatement_TearDown(object sender, TearDownRefactoringEventArgs ea) {
            InitializeFields();
        }
        /// <summary>
        /// Redoes the analysis against the current selection instead of reusing results from the
        /// availability check; the finally block clears all state whether or not the rewrite runs.
        /// </summary>
        private void rpCreateWithStatement_Apply(object sender, ApplyRefactoringEventArgs ea) {
            LanguageElement active = GetActiveElement(ea.Element, ea.TextView.Selection);
            if(active == null)
                return;
            if(ea.SelectedSubMenuItem != null && ea.SelectedSubMenuItem.Name != string.Empty)
                _SelectedReference = ea.SelectedSubMenuItem.Name;
            try {
                _ActiveElement = active;
                _AreNodesInsideWith = active.GetParent(LanguageElementType.With) != null;
                
                LanguageElementCollection selectedNodes = GetSelectedNodes(active, ea.TextView.Selection);
                ArrayList selectedElements = new ArrayList();
                ArrayList elementsCount = new ArrayList();
                GetSelectedElements(active, selectedNodes, out selectedElements, out elementsCount);
                if(selectedElements == null || selectedElements.Count < 1 || selectedElements.Count != elementsCount.Count)
                    return;
                ReplaceWithMostPrefferedReference(selectedElements, elementsCount);
            }
            finally {
                InitializeFields();
            }

        }
        private void rpCreateWithStatement_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            // Clears state from any earlier check before analysing, so the reference stored by
            // GetAvailability belongs to this check.
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }
        /// <summary>
        /// Uses the same collection as the apply step but leaves the ranges unbound, since the
        /// preview only paints them.
        /// </summary>
        private ArrayList GetPreviewReferences(TextDocument document, TextViewSelection selection, LanguageElement active) {
            ArrayList referenceRanges = new ArrayList();
            if(document == null || selection == null || !selection.Exists || active == null || _SelectedReference == null || _SelectedReference == string.Empty)
                return referenceRanges;
            LanguageElementCollection selectedNodes = GetSelectedNodes(active, selection);
            if(selectedNodes == null || selectedNodes.Count == 0)
                return referenceRanges;
            return CollectReferencesFromNodes(selectedNodes, document, _SelectedReference, false);
        }
        /// <summary>
        /// The ranges are collected only on the first preview event after a hide, and the paint
        /// handler is subscribed once no matter how many preview events arrive.
        /// </summary>
        private void rpCreateWithStatement_ShowPreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            if(_PreviewReferences == null) {
                if(ea.SelectedSubMenuItem != null && ea.SelectedSubMenuItem.Name != string.Empty)
                    _SelectedReference = ea.SelectedSubMenuItem.Name;
                _PreviewReferences = GetPreviewReferences(ea.TextDocument, ea.TextView.Selection, ea.Element); 
            }
            if(_PreviewReferences == null || _PreviewReferences.Count == 0)
                return;
            if(!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
            }
            InvalidatePreviews(ea);
        }
        /// <summary>
        /// Invalidation must run before the ranges are cleared, because InvalidatePreviews does
        /// nothing once they are null; that repaint removes the strike-through.
        /// </summary>
        private void rpCreateWithStatement_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if(_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
            }
            InvalidatePreviews(ea);
            _PreviewReferences = null;
        }
        /// <summary>
        /// Each range's rectangle is inflated by two space widths sideways and one line height up
        /// and down before the view is invalidated.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            if(_PreviewReferences == null)
                return;
            int horizontalInflationWidth = ea.TextView.SpaceWidth * 2;
            int verticalInflationHeight = ea.TextView.LineHeight;
            for(int i = 0; i < _PreviewReferences.Count; i++) {
                SourceRange currentRange = (SourceRange)_PreviewReferences[i];
                Rectangle rectangle = ea.TextView.GetRectangleFromRange(currentRange);
                rectangle.Inflate(horizontalInflationWidth, verticalInflationHeight);
                ea.TextView.Invalidate(rectangle);
            }
        }
        /// <summary>
        /// Paints a strike-through over every preview range using one painter for all of them.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            if(_PreviewReferences == null)
                return;
            StrikeThrough painter = new StrikeThrough(); 
            painter.TextView = ea.TextView;
            painter.FillColor = RefactorColors.StrikeThrough;
            for(int i = 0; i < _PreviewReferences.Count; i++) {
                painter.Range = (SourceRange)_PreviewReferences[i];
                painter.Paint(ea.Graphics);
            }
        }
        #endregion
    }
}
