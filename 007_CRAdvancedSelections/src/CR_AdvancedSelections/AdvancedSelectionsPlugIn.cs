/*
 * Adds editor commands that grow the selection step by step to enclosing syntax elements, shrink
 * it back to earlier selections, and extend it to the previous or next language element.
 * ExpandSelection maps the current selection to a start and a stop parse-tree node and picks a
 * strategy: a region, a single node, a run of siblings, or nodes at different depths. It then
 * widens the result to parent assignments, expressions, support comments and regions, or to an
 * active linked identifier or text field, before setting the view selection. Expand, and each
 * include step that changes the selection, first pushes a SelectionMarker onto a stack; Reduce
 * pops that stack to restore earlier selections. A caret move the plug-in did not cause clears the
 * stack, so _ChangingSelectionInternally must be true around every selection change a command
 * makes.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Drawing;
using DevExpress.ZenmeRix.Localization;

namespace CR_AdvancedSelections {
    /// <summary>
    /// Holds four actions and the selection history that links Expand to Reduce; most other members
    /// are private helpers called from ExpandSelection.
    /// </summary>
    public class AdvancedSelectionsPlugIn : StandardPlugIn {
        private Action cmdSelectionExpand;
        private Action cmdSelectionReduce;
        private IContainer components = null;
        /// <summary>
        /// True only while a command of this plug-in is changing the selection; the CaretMoved
        /// handler reads it so the plug-in's own moves do not wipe the selection history.
        /// </summary>
        private bool _ChangingSelectionInternally = false;
        private Action actSelectionIncludePreviousElement;
        private Action actSelectionIncludeNextElement;
        /// <summary>
        /// Created lazily by SelectionStack; null means there is no history, and the caret handler
        /// clears the history by setting this field to null rather than emptying the stack.
        /// </summary>
        private Stack _SelectionStack;

        /// <summary>
        /// InitializeComponent must run before LoadUserInterfaceText, because the latter writes
        /// through the action fields that InitializeComponent creates and would hit null fields
        /// otherwise.
        /// </summary>
        public AdvancedSelectionsPlugIn(IContainer aContainer) {
            // Required for Windows.Forms Class Composition Designer support
            aContainer.Add(this);
            InitializeComponent();
            LoadUserInterfaceText();
        }
        /// <summary>
        /// This constructor skips LoadUserInterfaceText, so the actions keep the literal English
        /// text assigned in InitializeComponent.
        /// </summary>
        public AdvancedSelectionsPlugIn() {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();
        }

        /// <summary>
        /// Creates the stack on first access so SaveSelection always has one to push to;
        /// RestorePreviousSelection reads the field directly so that an empty history does not
        /// create a stack.
        /// </summary>
        [ReadOnly(true)]
        public Stack SelectionStack {
            get {
                if (_SelectionStack == null) {
                    _SelectionStack = new Stack();
                }
                return _SelectionStack;
            }
        }
        [Localizable(true)]
        private void LoadUserInterfaceText() {
            // Replaces the button text and descriptions set in InitializeComponent with the
            // strings returned by Loc.GetString, which receives the same English wording as its
            // second argument.
            cmdSelectionExpand.ButtonText = Loc.GetString(433, "Expand Selection");
            cmdSelectionExpand.Description = Loc.GetString(434, "Expands selected text to the next contiguous selection of code that contains the current selection.");
            cmdSelectionReduce.ButtonText = Loc.GetString(435, "Reduce Selection");
            cmdSelectionReduce.Description = Loc.GetString(436, "Reduces selected text to a smaller logical selection inside the current selection.");
            actSelectionIncludePreviousElement.ButtonText = Loc.GetString(437, "Expand Selection to Previous Element");
            actSelectionIncludePreviousElement.Description = Loc.GetString(438, "Expands the selection to include the beginning of the previous language element (either a prior sibling or a parent to the node at the top of the selection).");
            actSelectionIncludeNextElement.ButtonText = Loc.GetString(439, "Expand Selection to Next Element.");
            actSelectionIncludeNextElement.Description = Loc.GetString(440, "Expands the selection to include the end of the next language element (either a subsequent sibling or a parent to the node at the bottom of the selection).");
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        /// <summary>
        /// Creates the four actions inside the components container, so Dispose releases them, and
        /// configures each between BeginInit and EndInit. Each action's Execute event is wired to
        /// its handler, and the CaretMoved event is wired to the handler that drops the selection
        /// history.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AdvancedSelectionsPlugIn));
            this.cmdSelectionExpand = new DevExpress.SolriNex.Core.Action(this.components);
            this.cmdSelectionReduce = new DevExpress.SolriNex.Core.Action(this.components);
            this.actSelectionIncludePreviousElement = new DevExpress.SolriNex.Core.Action(this.components);
            this.actSelectionIncludeNextElement = new DevExpress.SolriNex.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cmdSelectionExpand)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdSelectionReduce)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSelectionIncludePreviousElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSelectionIncludeNextElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            //
            // cmdSelectionExpand
            //
            this.cmdSelectionExpand.ActionName = "SelectionExpand";
            this.cmdSelectionExpand.ButtonText = "Expand Selection";
            this.cmdSelectionExpand.Description = "Expands selected text to the next contiguous selection of code that contains the" +
                " current selection.";
            this.cmdSelectionExpand.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdSelectionExpand.Image")));
            this.cmdSelectionExpand.ImageBackColor = System.Drawing.Color.FromArgb(((System.Int32)(((System.Byte)(0)))), ((System.Int32)(((System.Byte)(0)))), ((System.Int32)(((System.Byte)(0)))), ((System.Int32)(((System.Byte)(0)))));
            this.cmdSelectionExpand.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdSelectionExpand_Execute);
            //
            // cmdSelectionReduce
            //
            this.cmdSelectionReduce.ActionName = "SelectionReduce";
            this.cmdSelectionReduce.ButtonText = "Reduce Selection";
            this.cmdSelectionReduce.Description = "Reduces selected text to a smaller logical selection inside the current selectio" +
                "n.";
            this.cmdSelectionReduce.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdSelectionReduce.Image")));
            this.cmdSelectionReduce.ImageBackColor = System.Drawing.Color.FromArgb(((System.Int32)(((System.Byte)(0)))), ((System.Int32)(((System.Byte)(0)))), ((System.Int32)(((System.Byte)(0)))), ((System.Int32)(((System.Byte)(0)))));
            this.cmdSelectionReduce.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdSelectionReduce_Execute);
            //
            // actSelectionIncludePreviousElement
            //
            this.actSelectionIncludePreviousElement.ActionName = "SelectionIncludePreviousElement";
            this.actSelectionIncludePreviousElement.ButtonText = "Expand Selection to Previous Element";
            this.actSelectionIncludePreviousElement.Description = "Expands the selection to include the beginning of the previous language element (" +
                "either a prior sibling or a parent to the node at the top of the selection).";
            this.actSelectionIncludePreviousElement.Image = ((System.Drawing.Bitmap)(resources.GetObject("actSelectionIncludePreviousElement.Image")));
            this.actSelectionIncludePreviousElement.ImageBackColor = System.Drawing.Color.FromArgb(((System.Int32)(((System.Byte)(0)))), ((System.Int32)(((System.Byte)(0)))), ((System.Int32)(((System.Byte)(0)))), ((System.Int32)(((System.Byte)(0)))));
            this.actSelectionIncludePreviousElement.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actSelectionIncludePreviousElement_Execute);
            //
            // actSelectionIncludeNextElement
            //
            this.actSelectionIncludeNextElement.ActionName = "SelectionIncludeNextElement";
            this.actSelectionIncludeNextElement.ButtonText = "Expand Selection to Next Element.";
            this.actSelectionIncludeNextElement.Description = "Expands the selection to include the end of the next language element (either a s" +
                "ubsequent sibling or a parent to the node at the bottom of the selection).";
            this.actSelectionIncludeNextElement.Image = ((System.Drawing.Bitmap)(resources.GetObject("actSelectionIncludeNextElement.Image")));
            this.actSelectionIncludeNextElement.ImageBackColor = System.Drawing.Color.FromArgb(((System.Int32)(((System.Byte)(0)))), ((System.Int32)(((System.Byte)(0)))), ((System.Int32)(((System.Byte)(0)))), ((System.Int32)(((System.Byte)(0)))));
            this.actSelectionIncludeNextElement.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actSelectionIncludeNextElement_Execute);
            //
            // Events
            //
            base.CaretMoved += new DevExpress.SolriNex.Core.CaretMovedEventHandler(this.AdvancedSelectionsPlugIn_CaretMoved);
            //
            // AdvancedSelectionsPlugIn
            //
            ((System.ComponentModel.ISupportInitialize)(this.cmdSelectionExpand)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdSelectionReduce)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSelectionIncludePreviousElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSelectionIncludeNextElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Disposing the container also disposes the four actions it owns; base cleanup runs on
        /// both paths.
        /// </summary>
        protected override void Dispose(bool aDisposing) {
            if (aDisposing) {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(aDisposing);
        }

        /// <summary>
        /// Decides whether an element counts as the same kind as aTypeToMatch for sibling runs. An
        /// exact type match passes, and methods and constructors match each other. An element that
        /// completes a previous one is judged by the head of its chain: matching If against an Else
        /// whose chain starts at an If returns true.
        /// </summary>
        private bool TypesMatch(LanguageElementType aTypeToMatch, LanguageElement aLanguageElement) {
            if (aLanguageElement.ElementType == aTypeToMatch)
                return true;
            if (aTypeToMatch == LanguageElementType.Method && aLanguageElement.ElementType == LanguageElementType.Constructor)
                return true;
            if (aTypeToMatch == LanguageElementType.Constructor && aLanguageElement.ElementType == LanguageElementType.Method)
                return true;
            // Comment and XmlDocComment elements match only when a comment type is being sought,
            // so comments break a run of code elements.
            if (aTypeToMatch != LanguageElementType.Comment && aTypeToMatch != LanguageElementType.XmlDocComment) {
                if (aLanguageElement.ElementType == LanguageElementType.Comment || aLanguageElement.ElementType == LanguageElementType.XmlDocComment)
                    return false;
            }
            if (aLanguageElement.CompletesPrevious) {
                LanguageElement firstCompletedNode = FirstCompletedNode(aLanguageElement, false);
                if (firstCompletedNode != null && firstCompletedNode.ElementType == aTypeToMatch)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns false only when element is a Comment or XmlDocComment and lNodeToMatch is not of
        /// that same comment type; any other pair is accepted.
        /// </summary>
        private bool XmlCommentMatch(LanguageElement lNodeToMatch, LanguageElement element) {
            if (lNodeToMatch.ElementType != LanguageElementType.Comment && element.ElementType == LanguageElementType.Comment) {
                return false;
            }
            if (lNodeToMatch.ElementType != LanguageElementType.XmlDocComment && element.ElementType == LanguageElementType.XmlDocComment) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Walks forward over next code siblings while each one completes the node before it,
        /// returning the tail of the chain. Example: for A followed by B and C, where B and C both
        /// complete their predecessor, LastCompletedNode(A) returns C. When the next sibling does
        /// not complete A, A itself is returned.
        /// </summary>
        private LanguageElement LastCompletedNode(LanguageElement stopNode) {
            if (stopNode == null)
                return null;

            LanguageElement elementToMatch = stopNode.NextCodeSibling;
            if (elementToMatch != null) {
                while (elementToMatch.CompletesPrevious) {
                    stopNode = elementToMatch;
                    elementToMatch = stopNode.NextCodeSibling;
                    if (elementToMatch == null)
                        break;
                }
            }
            return stopNode;
        }
        /// <summary>
        /// Walks backward over previous code siblings while the current node completes its
        /// predecessor, returning the head of the chain. It returns null when the walk runs out of
        /// previous siblings before reaching a node that does not complete another.
        /// </summary>
        private LanguageElement FirstCompletedNode(LanguageElement startNode, bool doNotChangeStartNode) {
            if (startNode == null)
                return null;

            // With doNotChangeStartNode false, an Else is returned unchanged;
            // ExpandSelectionAroundNode passes true so an Else is walked back to the head of its
            // chain.
            if (!doNotChangeStartNode && startNode is DevExpress.SolriNex.StructuralParser.Else)
                return startNode;

            while (startNode.CompletesPrevious) {
                startNode = startNode.PreviousCodeSibling;
                if (startNode == null)
                    break;
            }
            return startNode;
        }
        /// <summary>
        /// Returns the earliest sibling in the contiguous run, ending at startNode, of elements
        /// that match startNode's type. Each step collapses a multi-part chain to its head before
        /// testing it. Example: starting from the third of three adjacent field declarations
        /// returns the first. Comment runs step through PreviousSibling, and all other types step
        /// through PreviousCodeSibling.
        /// </summary>
        private LanguageElement FirstSimilarSibling(LanguageElement startNode) {
            if (startNode == null)
                return null;

            if (startNode.CompletesPrevious)
                startNode = FirstCompletedNode(startNode, false);

            if (startNode == null)
                return null;

            LanguageElementType startNodeType = startNode.ElementType;
            LanguageElement elementToMatch = startNode;
            LanguageElement lastNode = startNode;
            while (elementToMatch != null && TypesMatch(startNodeType, elementToMatch)) {
                lastNode = elementToMatch;
                if (startNodeType == LanguageElementType.Comment)
                    elementToMatch = elementToMatch.PreviousSibling;
                else
                    elementToMatch = elementToMatch.PreviousCodeSibling;
                if (elementToMatch != null && elementToMatch.CompletesPrevious)
                    elementToMatch = FirstCompletedNode(elementToMatch, false);
            }
            return lastNode;
        }
        /// <summary>
        /// Mirror of FirstSimilarSibling going forward. The type comes from the head of startNode's
        /// chain. Each step tests the head of the next chain (startElement) but records its tail
        /// (elementToMatch), so the returned node is the last piece of the last matching chain.
        /// </summary>
        private LanguageElement LastSimilarSibling(LanguageElement startNode) {
            if (startNode == null)
                return null;

            LanguageElement adjustedStartNode = startNode;
            if (startNode.CompletesPrevious)
                adjustedStartNode = FirstCompletedNode(adjustedStartNode, false);

            if (adjustedStartNode == null)
                return null;

            LanguageElementType startNodeType = adjustedStartNode.ElementType;
            LanguageElement startElement = adjustedStartNode;
            LanguageElement elementToMatch = startNode;
            LanguageElement lastNode = startNode;
            while (elementToMatch != null && startElement != null && TypesMatch(startNodeType, startElement)) {
                lastNode = elementToMatch;
                if (startNodeType == LanguageElementType.Comment)
                    elementToMatch = elementToMatch.NextSibling;
                else
                    elementToMatch = elementToMatch.NextCodeSibling;
                // Jumping to the tail lets a multi-part statement be crossed in one step; the head
                // recomputed next is what the type test uses.
                elementToMatch = LastCompletedNode(elementToMatch);
                startElement = FirstCompletedNode(elementToMatch, false);
            }
            return lastNode;
        }
        /// <summary>
        /// True only when every sibling from startNode up to stopNode, walked with NextSibling,
        /// matches aType. It is false when the walk leaves the sibling list (reaches null) before
        /// reaching stopNode.
        /// </summary>
        private bool RangeMatchesType(LanguageElement startNode, LanguageElement stopNode, LanguageElementType aType) {
            if (startNode == null || stopNode == null)
                return false;

            while (startNode != stopNode && startNode != null && TypesMatch(aType, startNode))
                startNode = startNode.NextSibling;
            return startNode == stopNode && TypesMatch(aType, stopNode);

        }
        private bool IsComment(LanguageElement aNode) {
            if (aNode == null)
                return false;
            return aNode.ElementType == LanguageElementType.Comment || aNode.ElementType == LanguageElementType.XmlDocComment;
        }
        /// <summary>
        /// Expects a non-null startNode. It checks whether startNode to stopNode is one run of the
        /// same type, allowing a leading comment.
        /// </summary>
        protected bool ChildNodesInRangeAreSimilar(LanguageElement startNode, LanguageElement stopNode) {
            LanguageElementType startNodeType = startNode.ElementType;
            if (RangeMatchesType(startNode, stopNode, startNodeType))
                return true;

            // When the range starts with a comment, the test is retried from the first code
            // sibling after it, provided that sibling is not of the comment's own type. A comment
            // followed by several statements of one kind therefore still counts as similar.
            if (IsComment(startNode)) // This is for cascading comment elements.
            {
                LanguageElement next = startNode.NextCodeSibling;
                if (next != null && next.ElementType != startNodeType)  // make sure it's another comment block
                    if (RangeMatchesType(next, stopNode, next.ElementType))
                        return true;
            }
            return false;
        }
        /// <summary>
        /// Picks a wider range around a single selected node by trying cases in order; the first
        /// case that applies sets newStartNode and newStopNode and returns. The cases are qualifier
        /// chains, strings, nodes that enclose the selection without matching it, chains of
        /// completing nodes, code elements with their comments and attributes, support elements,
        /// type references in members, and initializer expressions. When none applies, the method
        /// falls back to sibling expansion.
        /// </summary>
        private void ExpandSelectionAroundNode(LanguageElement aNode, ref LanguageElement newStartNode, ref LanguageElement newStopNode) {
            if (aNode != null) {
                // When the parent's qualifier chain reaches this node, the node is a qualifier
                // inside a longer qualified expression, so the selection runs from it to the
                // element that GetEndElement reports.
                if (aNode.Parent is DevExpress.SolriNex.StructuralParser.IHasQualifier && CanBeReached(aNode.Parent as DevExpress.SolriNex.StructuralParser.IHasQualifier, aNode)) {
                    DevExpress.SolriNex.StructuralParser.Expression expr = aNode as DevExpress.SolriNex.StructuralParser.Expression;
                    if (expr != null) {
                        newStartNode = expr;
                        newStopNode = expr.GetEndElement();
                        return;
                    }
                } else if (aNode is DevExpress.SolriNex.StructuralParser.IHasQualifier && ((DevExpress.SolriNex.StructuralParser.IHasQualifier)aNode).Qualifier != null) {
                    DevExpress.SolriNex.StructuralParser.Expression expr = aNode as DevExpress.SolriNex.StructuralParser.Expression;
                    if (expr != null && !expr.MatchesSelection()) {
                        newStartNode = expr.GetStartElement();
                        newStopNode = expr;
                        return;
                    }
                } else if (aNode is DevExpress.SolriNex.StructuralParser.TextString) {
                    // For a string, the node found at the string's start position becomes both
                    // bounds.
                    LanguageElement node = SolriNex.Source.GetNodeAt(aNode.Range.Start);
                    newStartNode = node;
                    newStopNode = node;
                    return;
                } else if (aNode.ContainsSelection() && !aNode.MatchesSelection()) {
                    if (aNode is DevExpress.SolriNex.StructuralParser.IHasQualifier) {
                        LanguageElement qualifier = ((DevExpress.SolriNex.StructuralParser.IHasQualifier)aNode).Qualifier;
                        if (qualifier != null) {
                            newStartNode = qualifier;
                            newStopNode = aNode;
                            return;
                        }
                    }
                    newStartNode = aNode;
                    newStopNode = aNode;
                    return;
                }

                // If the node, or its next code sibling, completes an earlier node, the whole
                // chain from head to tail is selected. Passing true walks an Else back to its head
                // as well.
                LanguageElement elementToMatch = null;
                if (aNode.CompletesPrevious)
                    elementToMatch = aNode;
                else {
                    LanguageElement sibling = aNode.NextCodeSibling;
                    if (sibling != null && sibling.CompletesPrevious == true)
                        elementToMatch = sibling;
                }
                if (elementToMatch != null) {
                    newStartNode = FirstCompletedNode(elementToMatch, true);
                    newStopNode = LastCompletedNode(elementToMatch);
                    return;
                }
            }

            // GetFullRangeNodes adds attached comments, a doc comment and attribute sections. The
            // result is used only if it differs from the node itself; otherwise later cases are
            // tried.
            if (aNode is CodeElement) {
                GetFullRangeNodes((CodeElement)aNode, out newStartNode, out newStopNode);
                if (aNode != newStartNode || aNode != newStopNode) {
                    return;
                }
            }

            // For a comment attached to a code element, the selection first widens to the adjacent
            // support elements that share its target. If that run is only this element, it widens
            // to the target's full range instead.
            if (aNode is SupportElement) {
                SupportElement supportElement = (SupportElement)aNode;
                LanguageElement target = supportElement.TargetNode;
                if (target != null && target is CodeElement) {
                    IncreaseSelectionAroundSupportElements((SupportElement)aNode, target, out newStartNode, out newStopNode);
                    if (newStartNode != newStopNode) {
                        return;
                    }

                    GetFullRangeNodes((CodeElement)target, out newStartNode, out newStopNode);
                    if (aNode != newStartNode || aNode != newStopNode) {
                        return;
                    }
                }
            }

            // A type reference directly inside a member expands to the whole member.
            if (aNode is DevExpress.SolriNex.StructuralParser.TypeReferenceExpression && aNode.Parent is DevExpress.SolriNex.StructuralParser.Member) {
                newStartNode = aNode.Parent;
                newStopNode = aNode.Parent;
                return;
            }

            // newStartNode and newStopNode may still hold the caller's values here. When either
            // one is the initializer expression of the node's parent InitializedValue, the whole
            // InitializedValue is selected.
            if (aNode != null) {
                DevExpress.SolriNex.StructuralParser.InitializedValue initialized = aNode.Parent as DevExpress.SolriNex.StructuralParser.InitializedValue;
                if (initialized != null) {
                    DevExpress.SolriNex.StructuralParser.Expression init = initialized.Expression;
                    if (init == newStartNode || init == newStopNode) {
                        newStartNode = (LanguageElement)initialized;
                        newStopNode = (LanguageElement)initialized;
                        return;
                    }
                }
            }

            IncreaseSiblingExpansion(aNode, aNode, ref newStartNode, ref newStopNode);
        }
        /// <summary>
        /// Walks sibling by sibling in one direction while each sibling is a SupportElement with
        /// the same target node. It returns the last one that qualified, so a non-support sibling
        /// (where the cast yields null) ends the run.
        /// </summary>
        private SupportElement GetSupportElement(SupportElement element, LanguageElement target, bool previous) {
            if (element == null || target == null)
                return null;
            SupportElement lastElementValid = element;
            while (element != null && element.TargetNode == target) {
                lastElementValid = element;
                if (previous) {
                    element = lastElementValid.PreviousSibling as SupportElement;
                } else {

                    element = lastElementValid.NextSibling as SupportElement;
                }
            }
            return lastElementValid;
        }
        /// <summary>
        /// The outputs fall back to the element itself when either argument is null; otherwise they
        /// bound the contiguous run of support elements on both sides that target the same node.
        /// </summary>
        private void IncreaseSelectionAroundSupportElements(SupportElement element, LanguageElement target, out LanguageElement newStart, out LanguageElement newStop) {
            newStart = element;
            newStop = element;
            if (element == null || target == null)
                return;
            newStart = GetSupportElement(element, target, true);
            newStop = GetSupportElement(element, target, false);
        }
        /// <summary>
        /// Returns the earliest comment in the unbroken run of comment siblings just before
        /// startNode, startNode itself when no comment precedes it, and null for null.
        /// </summary>
        private LanguageElement PreviousSiblingComment(LanguageElement startNode) {
            LanguageElement lastElement = startNode;
            if (startNode != null) {
                for (LanguageElement element = startNode.PreviousSibling; element != null; element = element.PreviousSibling) {
                    if (IsComment(element) == false)
                        break;
                    lastElement = element;
                }
            }
            return lastElement;
        }
        /// <summary>
        /// Follows the qualifier chain starting at element's own qualifier, not at element itself.
        /// Example: if element's qualifier is Q1 and Q1's qualifier is Q2, the method is true for
        /// target Q1 or Q2. The walk stops at the first qualifier that is not an IHasQualifier.
        /// </summary>
        private bool CanBeReached(DevExpress.SolriNex.StructuralParser.IHasQualifier element, LanguageElement target) {
            if (element == null || target == null)
                return false;

            DevExpress.SolriNex.StructuralParser.IHasQualifier qualifier = element.Qualifier as DevExpress.SolriNex.StructuralParser.IHasQualifier;
            while (qualifier != null) {
                if (qualifier == target)
                    return true;
                qualifier = qualifier.Qualifier as DevExpress.SolriNex.StructuralParser.IHasQualifier;
            }
            return false;
        }
        /// <summary>
        /// Handles start and stop nodes at different levels of the tree. When one is nested under
        /// the other, expansion works from the outer node; otherwise the source service supplies
        /// the ancestors of each that are siblings of one another.
        /// </summary>
        private void ExpandSelectionAroundNonSiblings(LanguageElement startNode, LanguageElement stopNode, ref LanguageElement newStartNode, ref LanguageElement newStopNode)
        {
            if (startNode.Parents(stopNode)) {
                IncreaseSiblingExpansion(startNode, startNode, ref newStartNode, ref newStopNode);
                return;
            }

            // Qualifier handling comes first, for the case where the selection covers part of a
            // qualified expression whose chain reaches startNode.
            if (stopNode.Parents(startNode))
            {
                if (startNode is DevExpress.SolriNex.StructuralParser.IHasQualifier && stopNode is DevExpress.SolriNex.StructuralParser.IHasQualifier && CanBeReached(stopNode as DevExpress.SolriNex.StructuralParser.IHasQualifier, startNode))
                {
                    // If stopNode is itself a qualifier of its parent, the selection becomes
                    // startNode through its end element. It returns only when that end differs
                    // from startNode; otherwise later checks run.
                    if (stopNode.Parent is DevExpress.SolriNex.StructuralParser.IHasQualifier && CanBeReached(stopNode.Parent as DevExpress.SolriNex.StructuralParser.IHasQualifier, stopNode))
                    {
                        newStartNode = startNode;
                        newStopNode = (startNode as DevExpress.SolriNex.StructuralParser.Expression).GetEndElement();
                        if (newStopNode != startNode)
                            return;
                    }
                    else if ((startNode as DevExpress.SolriNex.StructuralParser.IHasQualifier).Qualifier != null)
                    {
                        if (startNode is DevExpress.SolriNex.StructuralParser.Expression)
                            newStartNode = (startNode as DevExpress.SolriNex.StructuralParser.Expression).GetStartElement();
                        else
                            newStartNode = startNode;

                        if (stopNode is DevExpress.SolriNex.StructuralParser.Expression)
                            newStopNode = (stopNode as DevExpress.SolriNex.StructuralParser.Expression).GetEndElement();
                        else
                            newStopNode = stopNode;
                        return;
                    }
                }

                // An outer node that encloses the selection without matching it is selected whole
                // before any sibling expansion.
                if (stopNode.ContainsSelection() && !stopNode.MatchesSelection())
                {
                    newStartNode = stopNode;
                    newStopNode = stopNode;
                    return;
                }
                IncreaseSiblingExpansion(stopNode, stopNode, ref newStartNode, ref newStopNode);
                return;
            }
            SolriNex.Source.GetParentsThatAreSiblings(startNode, stopNode, out newStartNode, out newStopNode);
        }
        /// <summary>
        /// Central widening step. It first widens to the runs of similar siblings at both ends. If
        /// nothing changed, it widens to all siblings; if still nothing changed, it climbs to the
        /// parent. The result is finally adjusted for generic type arguments.
        /// </summary>
        private void IncreaseSiblingExpansion(LanguageElement startNode, LanguageElement stopNode, ref LanguageElement newStartNode, ref LanguageElement newStopNode) {
            LanguageElement possibleStart = null;
            // A comment at the start is skipped over: the run of similar siblings is measured from
            // the code after it, and is used only if that run begins before the comment. The
            // comment is then absorbed into a run of same-type elements above it.
            if (IsComment(startNode)) {
                LanguageElement nodeAfterComment = startNode.NextCodeSibling;
                if (nodeAfterComment != null && (nodeAfterComment == stopNode || nodeAfterComment.EndsBefore(stopNode))) {
                    LanguageElement firstSimilarSibling = FirstSimilarSibling(nodeAfterComment);
                    if (firstSimilarSibling != null && firstSimilarSibling.StartsBefore(startNode)) {
                        possibleStart = firstSimilarSibling;
                    }
                }
            }
            if (possibleStart == null)
                newStartNode = FirstSimilarSibling(startNode);
            else
                newStartNode = possibleStart;
            newStopNode = LastSimilarSibling(stopNode);

            // Example: a lone statement with no neighbor of its type comes back unchanged from
            // both similar-sibling walks, so the whole sibling list is tried next.
            if (newStartNode == startNode && newStopNode == stopNode) {
                newStartNode = startNode.FirstSibling;
                newStopNode = stopNode.LastSibling;
                // Still unchanged means startNode and stopNode are already the first and last
                // siblings. A detail node moves to its parent; otherwise the parent chain is used.
                if (newStartNode == startNode && newStopNode == stopNode) {
                    if (startNode.IsDetailNode) {
                        newStartNode = startNode.Parent;
                        newStopNode = stopNode.Parent;
                    }
                    if (newStartNode == startNode && newStopNode == stopNode) {
                        LanguageElement parent = stopNode.Parent;
                        if (parent != null) {
                            // A parent with an empty range is not used, so the nodes stay as they
                            // were.
                            if (parent.Range.IsEmpty == false) {
                                newStartNode = FirstCompletedNode(stopNode.Parent, false);
                                newStopNode = LastCompletedNode(newStartNode);
                            }
                        }
                    }
                }
            }

            if (newStartNode is DevExpress.SolriNex.StructuralParser.TypeReferenceExpression &&
                newStopNode is DevExpress.SolriNex.StructuralParser.TypeReferenceExpression &&
                newStartNode.Parent == newStopNode.Parent &&
                newStartNode.Parent is DevExpress.SolriNex.StructuralParser.TypeReferenceExpression) {
                // select the entire expression, not just the inner type args
                DevExpress.SolriNex.StructuralParser.TypeReferenceExpression typeParent = (DevExpress.SolriNex.StructuralParser.TypeReferenceExpression)newStartNode.Parent;
                // This applies only to lists with more than one argument, and only when the two
                // nodes are the first and last argument. Example: selecting K through V in a
                // two-argument type reference selects the whole reference.
                int argsCount = typeParent.TypeArguments.Count;
                if (argsCount > 1) {
                    DevExpress.SolriNex.StructuralParser.TypeReferenceExpression first = typeParent.TypeArguments[0];
                    DevExpress.SolriNex.StructuralParser.TypeReferenceExpression last = typeParent.TypeArguments[argsCount - 1];
                    if (first == newStartNode && last == newStopNode) {
                        newStartNode = newStopNode = newStartNode.Parent;
                    }
                }
            }
        }
        /// <summary>
        /// Ensures the new bounds cover the original nodes. A single node whose range extends past
        /// the selection on both sides is accepted at once. Otherwise the bounds climb through
        /// DefineNewStartStopNodes until the start is not after startNode and the end is not before
        /// stopNode.
        /// </summary>
        private void MakeSureExpandedNodesReallyExpandSelection(SourceRange selectionRange, LanguageElement startNode, LanguageElement stopNode, ref LanguageElement newStartNode, ref LanguageElement newStopNode) {
            if (newStartNode == null || newStopNode == null)
                return;

            if (startNode == stopNode && newStartNode == newStopNode) {
                SourceRange newRange = newStartNode.Range;
                if ((newRange.Start < selectionRange.Start && newRange.End > selectionRange.End) == true)
                    return;
            }

            int count = 0;
            bool bNewStartNodeValid = IsNewStartNodeValid(newStartNode, startNode);
            bool bNewEndNodeValid = IsNewEndNodeValid(newStopNode, stopNode);
            // The cap of 1000 rounds ends the climb even if the tree never produces valid bounds.
            while ((bNewStartNodeValid == false || bNewEndNodeValid == false) && count < 1000) {
                DefineNewStartStopNodes(ref newStartNode, ref newStopNode);
                count++;
                bNewStartNodeValid = IsNewStartNodeValid(newStartNode, startNode);
                bNewEndNodeValid = IsNewEndNodeValid(newStopNode, stopNode);
            }
        }
        /// <summary>
        /// A shared start point is enough, except for a region directive, which must start strictly
        /// before startNode.
        /// </summary>
        bool IsNewStartNodeValid(LanguageElement newStartNode, LanguageElement startNode) {
            if (newStartNode.SameStartPoint(startNode) && !(newStartNode is DevExpress.SolriNex.StructuralParser.RegionDirective)) {
                return true;
            }
            return newStartNode.StartsBefore(startNode);
        }
        /// <summary>
        /// Valid when the new stop ends at or after stopNode's end.
        /// </summary>
        bool IsNewEndNodeValid(LanguageElement newStopNode, LanguageElement stopNode) {
            if (newStopNode.SameEndPoint(stopNode))
                return true;
            return newStopNode.EndsAfter(stopNode);
        }
        /// <summary>
        /// Climbs one level. A region directive maps to the node at its top or bottom; any other
        /// start moves to the head of its parent's chain. The stop is derived from the new start,
        /// not from the old stop.
        /// </summary>
        void DefineNewStartStopNodes(ref LanguageElement newStartNode, ref LanguageElement newStopNode) {
            if (newStartNode is DevExpress.SolriNex.StructuralParser.RegionDirective)
                newStartNode = SolriNex.Source.GetNodeAt(((DevExpress.SolriNex.StructuralParser.RegionDirective)newStartNode).Range.Top);
            else
                newStartNode = FirstCompletedNode(newStartNode.Parent, false);
            if (newStopNode is DevExpress.SolriNex.StructuralParser.RegionDirective)
                newStopNode = SolriNex.Source.GetNodeAt(((DevExpress.SolriNex.StructuralParser.RegionDirective)newStopNode).Range.Bottom);
            else
                newStopNode = LastCompletedNode(newStartNode);
        }
        /// <summary>
        /// When the selected siblings are already the whole list, the parent's chain is selected. A
        /// same-type run widens through IncreaseSiblingExpansion, and mixed types jump to all of
        /// stopNode's siblings.
        /// </summary>
        private void ExpandSelectionAroundSiblings(LanguageElement startNode, LanguageElement stopNode, ref LanguageElement newStartNode, ref LanguageElement newStopNode) {
            if (startNode.FirstSibling == startNode && stopNode.LastSibling == stopNode) {
                newStartNode = FirstCompletedNode(startNode.Parent, false);
                newStopNode = LastCompletedNode(newStartNode);
                return;
            }
            if (ChildNodesInRangeAreSimilar(startNode, stopNode)) {
                IncreaseSiblingExpansion(startNode, stopNode, ref newStartNode, ref newStopNode);
                return;
            }
            newStartNode = stopNode.FirstSibling;
            newStopNode = stopNode.LastSibling;
        }
        /// <summary>
        /// Climbs from testNode while each parent neither starts before startNode nor ends after
        /// endNode. It returns the outermost ancestor that stays inside that span, or testNode
        /// itself when its parent already sticks out.
        /// </summary>
        private LanguageElement GetParentInRange(LanguageElement testNode, LanguageElement startNode, LanguageElement endNode) {
            if (testNode == null)
                return null;
            for (LanguageElement parent = testNode.Parent; parent != null; parent = parent.Parent) {
                if (parent.StartsBefore(startNode) || parent.EndsAfter(endNode) == true)
                    break;
                testNode = parent;
            }
            return testNode;
        }
        /// <summary>
        /// When the selection covers exactly stopNode, and stopNode completes the code sibling
        /// found at the top point, both nodes become stopNode. The selection is then treated as
        /// that single element.
        /// </summary>
        private void CorrectNodesWithSelectedStopNode(TextSelection textSelection, ref LanguageElement startNode, ref LanguageElement stopNode)
        {
            if (startNode == null || stopNode == null)
                return;

            SourceRange selRange = textSelection.Range.LogicalRange;
            if (selRange != stopNode.Range)
                return;
            if (stopNode.CompletesPrevious == false)
                return;
            if (stopNode.PreviousCodeSibling != startNode)
                return;
            startNode = stopNode;
        }
        /// <summary>
        /// Null nodes on return tell ExpandSelection that there is no selection and the caret
        /// position must be used instead.
        /// </summary>
        private void GetNodesInSelection(TextSelection textSelection, ref LanguageElement startNode, ref LanguageElement stopNode) {
            if (textSelection == null)
                return;
            if (SolriNex.Selection.Exists == false) {
                startNode = null;
                stopNode = null;
                return;
            }
            startNode = SolriNex.Source.GetNodeAt(textSelection.TopPoint.Line, textSelection.TopPoint.LineCharOffset);
            stopNode = SolriNex.Source.GetNodeAt(textSelection.BottomPoint.Line, textSelection.BottomPoint.LineCharOffset);

            CorrectNodesWithSelectedStopNode(textSelection, ref startNode, ref stopNode);
            // Qualified nodes where the stop is nested under the start are returned as found,
            // before region and parent adjustments.
            if (startNode is DevExpress.SolriNex.StructuralParser.IHasQualifier && stopNode is DevExpress.SolriNex.StructuralParser.IHasQualifier) {
                if (stopNode.Parents(startNode))
                    return;
            }

            DevExpress.SolriNex.StructuralParser.RegionDirective startRegion = SolriNex.Source.GetRegionAt(textSelection.TopPoint.Line, textSelection.TopPoint.LineCharOffset);
            DevExpress.SolriNex.StructuralParser.RegionDirective endRegion = SolriNex.Source.GetRegionAt(textSelection.BottomPoint.Line, textSelection.BottomPoint.LineCharOffset);
            // When the node at the top or bottom point contains the region found at that point,
            // the region directive replaces it.
            if (startRegion != null) {
                if (startNode.Contains(startRegion.Range))
                    startNode = startRegion;
            }
            if (endRegion != null) {
                if (stopNode.Contains(endRegion.Range))
                    stopNode = endRegion;
            }

            // startNode is lifted first, and its lifted value bounds stopNode's climb.
            startNode = GetParentInRange(startNode, startNode, stopNode);
            stopNode = GetParentInRange(stopNode, startNode, stopNode);
            if (startNode != null && stopNode != null) {
                // The stop climbs while it is deeper than the start and ends where its parent
                // ends. A selection ending at the end of a block's last statement therefore
                // reaches the enclosing element.
                while (stopNode.Parent != null && stopNode.IsDeeperThan(startNode) == true && stopNode.SameEndPoint(stopNode.Parent))
                    stopNode = stopNode.Parent;
            }
        }
        /// <summary>
        /// Returns the outermost ancestor of elementType that starts exactly where startNode
        /// starts. It is null when the nearest such ancestor starts elsewhere, and the outward
        /// climb is capped at 1000 steps.
        /// </summary>
        private LanguageElement GetParentWithMatchingStartPoint(LanguageElementType elementType, LanguageElement startNode) {
            LanguageElement parent = startNode.GetParent(elementType);
            if (parent != null) {
                if (startNode.SameStartPoint(parent) == false)
                    return null;

                LanguageElement nextParent = parent.GetParent(elementType);
                int count = 0;
                while (nextParent != null && startNode.SameStartPoint(nextParent) == true && count < 1000) {
                    parent = nextParent;
                    nextParent = nextParent.GetParent(elementType);
                    count++;
                }
            }
            return parent;
        }
        /// <summary>
        /// When the start is not already an expression, both bounds become the first ancestor
        /// found, trying Assignment, Expression, Statement, InitializedValue and Parameter in that
        /// order, that starts where startNode starts. stopNode is replaced as well, whatever it
        /// was.
        /// </summary>
        private void ExpandToAssignmentOrExpressionIfAppropriate(ref LanguageElement startNode, ref LanguageElement stopNode) {
            if (startNode == null)
                return;

            if (stopNode == null)
                return;
            if (startNode is DevExpress.SolriNex.StructuralParser.Expression)
                return;

            LanguageElement parentNode = GetParentWithMatchingStartPoint(LanguageElementType.Assignment, startNode);

            if (parentNode == null) {
                parentNode = GetParentWithMatchingStartPoint(LanguageElementType.Expression, startNode);
                if (parentNode == null) {
                    parentNode = GetParentWithMatchingStartPoint(LanguageElementType.Statement, startNode);
                }
                if (parentNode == null) {
                    parentNode = GetParentWithMatchingStartPoint(LanguageElementType.InitializedValue, startNode);
                }
                if (parentNode == null) {
                    parentNode = GetParentWithMatchingStartPoint(LanguageElementType.Parameter, startNode);
                }
                if (parentNode == null) {
                    return;
                }
            }
            startNode = parentNode;
            stopNode = parentNode;
        }
        /// <summary>
        /// A single qualified expression is extended to its end element.
        /// </summary>
        private void ExpandToElementReferenceIfAppropriate(ref LanguageElement startNode, ref LanguageElement stopNode) {
            if (startNode == null)
                return;

            if (stopNode == null)
                return;

            if (startNode == stopNode && startNode is DevExpress.SolriNex.StructuralParser.IHasQualifier && startNode is DevExpress.SolriNex.StructuralParser.Expression) {
                stopNode = (startNode as DevExpress.SolriNex.StructuralParser.Expression).GetEndElement();
            }
        }
        /// <summary>
        /// Converts nodes to points from start's start to end's end.
        /// </summary>
        private void SelectAppropriateRange(TextView view, LanguageElement start, LanguageElement end) {
            if (view == null || start == null || end == null)
                return;

            SourcePoint startPoint = start.Range.Start.Clone();
            SourcePoint endPoint = end.Range.End.Clone();
            if (end is DevExpress.SolriNex.StructuralParser.RegionDirective)
                endPoint = ((DevExpress.SolriNex.StructuralParser.RegionDirective)end).Range.End.Clone();

            if ((start is DevExpress.SolriNex.StructuralParser.IHasQualifier) && (end is DevExpress.SolriNex.StructuralParser.IHasQualifier) && CanBeReached(end as DevExpress.SolriNex.StructuralParser.IHasQualifier, start)) {
                endPoint = end.Range.End.Clone();
            }
            // When the last parameter of a method is selected from a start that is not a
            // parameter, the end moves to the end of ParamCloseRange so the closing part of the
            // parameter list is included.
            if (start.Parent is DevExpress.SolriNex.StructuralParser.Method && end is DevExpress.SolriNex.StructuralParser.Param && end.LastSibling == end && (start is DevExpress.SolriNex.StructuralParser.Param) == false) {
                DevExpress.SolriNex.StructuralParser.Method method = (DevExpress.SolriNex.StructuralParser.Method)start.Parent;
                endPoint = method.ParamCloseRange.End.Clone();
            }
            view.Selection.Set(startPoint, endPoint, true);
        }
        private bool HasDocComment(CodeElement element) {
            return element != null && element.DocComment != null;
        }
        private bool HasAttributeSections(CodeElement element) {
            return element != null && element.AttributeSectionsCount > 0;
        }
        private bool HasAttachedComments(CodeElement element) {
            return element != null && element.CommentCount > 0;
        }
        /// <summary>
        /// Counts only the doc comment and attached comments; attribute sections are checked
        /// separately by HasAttributeSections.
        /// </summary>
        private bool HasSupportElements(CodeElement element) {
            return HasDocComment(element) || HasAttachedComments(element);
        }
        /// <summary>
        /// True when supportElement is codeElement's doc comment or one of its attached comments;
        /// false when either argument is null or the element has no such support.
        /// </summary>
        private bool IsSupportedBy(CodeElement codeElement, SupportElement supportElement) {
            if (codeElement == null || supportElement == null)
                return false;

            if (HasSupportElements(codeElement) == false)
                return false;

            bool docCommentSupport = false;
            if (HasDocComment(codeElement))
                docCommentSupport = codeElement.DocComment == supportElement;

            bool attachedSupport = false;

            if (HasAttachedComments(codeElement))
                attachedSupport = codeElement.Comments.Contains(supportElement);

            if (docCommentSupport) {
                return true;
            }
            return attachedSupport;
        }
        /// <summary>
        /// Returns the first attached comment, or null when the element is null or has none.
        /// </summary>
        private Comment GetTopComment(CodeElement element) {
            if (element == null)
                return null;
            if (element.CommentCount == 0)
                return null;

            return element.Comments[0];
        }
        /// <summary>
        /// Returns the last attached comment, or null when the element is null or has none.
        /// </summary>
        private Comment GetBottomComment(CodeElement element) {
            if (element == null)
                return null;
            if (element.CommentCount == 0)
                return null;
            return element.Comments[element.CommentCount - 1];
        }
        /// <summary>
        /// Returns the element's own Top-to-Bottom range, and SourceRange.Empty for null.
        /// </summary>
        private SourceRange GetFullRange(CodeElement element) {
            if (element == null)
                return SourceRange.Empty;
            LanguageElement start;
            LanguageElement stop;
            GetFullRangeNodes(element, out start, out stop);
            return new SourceRange(element.Range.Top, element.Range.Bottom);
        }
        /// <summary>
        /// Like GetFullRangeNodes, but the start moves to the doc comment when there is one, while
        /// attached comments count only when they lie inside range and extend beyond the current
        /// bounds.
        /// </summary>
        private void GetFullRangeNodesInRange(CodeElement element, SourceRange range, out LanguageElement startNode, out LanguageElement stopNode) {
            startNode = element;
            stopNode = element;
            if (element == null)
                return;
            if (HasDocComment(element)) {
                startNode = element.DocComment;
            }
            if (HasAttachedComments(element)) {
                Comment topComment = GetTopComment(element);
                if (topComment.Range.Top < startNode.Range.Top && range.Contains(topComment.Range))
                    startNode = topComment;

                Comment lastComment = GetBottomComment(element);

                if (lastComment.Range.Bottom > stopNode.Range.Bottom && range.Contains(lastComment.Range))
                    stopNode = lastComment;
            }
        }
        /// <summary>
        /// Widens a code element to its support: attached comments first, then the doc comment,
        /// then the first attribute section. Each moves the start only if it lies higher, or
        /// whenever the element sits inside a region. Example: with a doc comment above an
        /// attribute above a method, the start ends on the doc comment, but inside a region the
        /// later attribute step wins. Only attached comments can move the stop.
        /// </summary>
        private void GetFullRangeNodes(CodeElement element, out LanguageElement startNode, out LanguageElement stopNode) {
            startNode = element;
            stopNode = element;
            if (element == null)
                return;
            DevExpress.SolriNex.StructuralParser.RegionDirective region = element.ParentRegion;
            GetCommentFullRangeNodes(element, out startNode, out stopNode);
            if (HasDocComment(element)) {
                DevExpress.SolriNex.StructuralParser.XmlDocComment docComment = element.DocComment;
                if (docComment.Range.Top < startNode.Range.Top || region != null)
                    startNode = docComment;
            }
            if (HasAttributeSections(element)) {
                DevExpress.SolriNex.StructuralParser.LanguageElement attributeSection = element.AttributeSections[0] as DevExpress.SolriNex.StructuralParser.LanguageElement;
                if (attributeSection.Range.Top < startNode.Range.Top || region != null)
                    startNode = attributeSection;
            }
        }
        /// <summary>
        /// Bounds from the doc comment, when present, to the element.
        /// </summary>
        private void GetXmlFullRangeNodes(CodeElement element, out LanguageElement startNode, out LanguageElement stopNode) {
            startNode = element;
            stopNode = element;
            if (element == null)
                return;
            if (HasDocComment(element)) {
                startNode = element.DocComment;
            }
        }
        /// <summary>
        /// Bounds covering the element's attributes, used to test whether a region would hold them.
        /// </summary>
        private void GetAttributeSectionFullRangeNodes(CodeElement element, out LanguageElement startNode, out LanguageElement stopNode) {
            startNode = element;
            stopNode = element;
            if (element == null)
                return;
            if (HasAttributeSections(element)) {
                startNode = element.Attributes[0] as DevExpress.SolriNex.StructuralParser.LanguageElement;
                stopNode = element.Attributes[element.AttributeSectionsCount - 1] as DevExpress.SolriNex.StructuralParser.LanguageElement;
            }
        }
        /// <summary>
        /// The top or bottom attached comment moves a bound only when it lies outside the element's
        /// own range.
        /// </summary>
        private void GetCommentFullRangeNodes(CodeElement element, out LanguageElement startNode, out LanguageElement stopNode) {
            startNode = element;
            stopNode = element;
            if (element == null)
                return;
            if (HasAttachedComments(element)) {
                Comment topComment = GetTopComment(element);
                if (topComment.Range.Top < startNode.Range.Top)
                    startNode = topComment;

                Comment bottomComment = GetBottomComment(element);

                if (bottomComment.Range.Bottom > stopNode.Range.Bottom)
                    stopNode = bottomComment;
            }
        }
        /// <summary>
        /// For an element at top level or directly in a file, the region only has to contain it.
        /// For a nested element, the region must also not contain the parent, so it sits inside the
        /// parent around this element.
        /// </summary>
        private bool IsRegionAroundNode(DevExpress.SolriNex.StructuralParser.RegionDirective region, CodeElement element) {
            if (region == null || element == null)
                return false;

            LanguageElement parent = element.Parent;
            if (parent == null || parent is SourceFile) {
                return region.Contains(GetFullRange(element));
            }
            return region.Contains(GetFullRange(element)) && !region.Contains(parent.Range);
        }
        private bool IsRegionAroundNode(DevExpress.SolriNex.StructuralParser.RegionDirective region, LanguageElement element) {
            if (region == null || element == null)
                return false;
            if (element is CodeElement) {
                return IsRegionAroundNode(region, (CodeElement)element);
            }
            return region.StartLine == element.StartLine - 1 && region.EndLine == element.EndLine + 1;
        }
        /// <summary>
        /// True for a single code element with a doc comment when there is no region or the region
        /// holds the doc comment too. ExpandSelection uses this to take the doc comment before the
        /// region.
        /// </summary>
        private bool SupportXmlElementsCanBeSelected(DevExpress.SolriNex.StructuralParser.RegionDirective region, LanguageElement start, LanguageElement stop) {
            if (start == null && stop == null)
                return false;
            if (start == stop && start is CodeElement && HasDocComment((CodeElement)start)) {
                if (region == null)
                    return true;

                LanguageElement docCommentStart, docCommentEnd;
                GetXmlFullRangeNodes((CodeElement)start, out docCommentStart, out docCommentEnd);
                return region.Contains(docCommentStart) && region.Contains(docCommentEnd);
            }
            return false;
        }
        /// <summary>
        /// Same test as the doc-comment variant, for attribute sections.
        /// </summary>
        private bool SupportAttributeElementsCanBeSelected(DevExpress.SolriNex.StructuralParser.RegionDirective region, LanguageElement start, LanguageElement stop) {
            if (start == null && stop == null)
                return false;
            if (start == stop && start is CodeElement && HasAttributeSections((CodeElement)start)) {
                if (region == null)
                    return true;

                LanguageElement attributeStart, attributeEnd;
                GetAttributeSectionFullRangeNodes((CodeElement)start, out attributeStart, out attributeEnd);
                return region.Contains(attributeStart) && region.Contains(attributeEnd);
            }
            return false;
        }
        /// <summary>
        /// Same test for doc and attached comments, checked against the comment bounds.
        /// </summary>
        private bool SupportCommentElementsCanBeSelected(DevExpress.SolriNex.StructuralParser.RegionDirective region, LanguageElement start, LanguageElement stop) {
            if (start == null && stop == null)
                return false;
            if (start == stop && start is CodeElement && HasSupportElements((CodeElement)start)) {
                if (region == null)
                    return true;

                LanguageElement commentStart, commentEnd;
                GetCommentFullRangeNodes((CodeElement)start, out commentStart, out commentEnd);
                return region.Contains(commentStart) && region.Contains(commentEnd);
            }
            return false;
        }
        /// <summary>
        /// Same test against the element's full range from GetFullRangeNodes.
        /// </summary>
        private bool SupportElementsCanBeSelected(DevExpress.SolriNex.StructuralParser.RegionDirective region, LanguageElement start, LanguageElement stop) {
            if (start == null && stop == null)
                return false;
            if (start == stop && start is CodeElement && HasSupportElements((CodeElement)start)) {
                if (region == null)
                    return true;

                LanguageElement elementStart, elementEnd;
                GetFullRangeNodes((CodeElement)start, out elementStart, out elementEnd);
                return region.Contains(elementStart) && region.Contains(elementEnd);
            }
            return false;
        }
        /// <summary>
        /// When the caret sits exactly at the start of the active node's next sibling, that sibling
        /// is returned. A caret between two adjacent elements thus picks the one that begins there.
        /// </summary>
        private LanguageElement GetActiveNode() {
            LanguageElement activeNode = SolriNex.Source.Active;
            if (activeNode == null)
                return null;
            LanguageElement nextSibling = activeNode.NextSibling;
            if (nextSibling == null) {
                return activeNode;
            }
            SourcePoint caretLocation = SolriNex.Caret.SourcePoint;
            if (nextSibling.Range.Start == caretLocation)
                return nextSibling;
            return activeNode;
        }
        /// <summary>
        /// Prefers the linked identifier that contains the caret and falls back to the first one
        /// found; null when there is no document or no match.
        /// </summary>
        private DevExpress.SolriNex.Core.ILinkedIdentifier GetActiveLinkedIdentifier(SourceRange range) {
            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            if (doc == null)
                return null;

            ILinkedIdentifier[] identifiers = SolriNex.LinkedIdentifiers.Find(doc, range);
            if (identifiers == null || identifiers.Length < 1)
                return null;
            foreach (ILinkedIdentifier idef in identifiers) {
                if (idef.Range.Contains(SolriNex.Caret.SourcePoint))
                    return idef;
            }
            return identifiers[0];
        }
        /// <summary>
        /// Selects the field or link only when its logical range contains the selection and is not
        /// identical to it. A selection inside a field therefore grows to the field, while an
        /// already matching one returns false so the caller continues.
        /// </summary>
        private bool ExpandSelectionAtActiveLinkOrField(TextView view, TextSelection selection, SourceRange elementRange) {
            if (view == null || selection == null)
                return false;

            SourceRange logicalFieldRange = elementRange.LogicalRange;
            SourceRange logicalSelectionRange = selection.Range.LogicalRange;

            if (logicalFieldRange.Start <= logicalSelectionRange.Start && logicalFieldRange.End >= logicalSelectionRange.End) {
                if (!(logicalFieldRange.Start == logicalSelectionRange.Start && logicalFieldRange.End == logicalSelectionRange.End)) {
                    view.Selection.Set(elementRange, true);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Expects a non-null directive. It is true when start and stop are siblings and the
        /// neighbor just outside them (the previous one, or the next one when start is first) lies
        /// inside the region and has the same type, so sibling expansion can still happen inside
        /// the region.
        /// </summary>
        private bool SiblingsCanBeSelected(DevExpress.SolriNex.StructuralParser.RegionDirective directive, LanguageElement start, LanguageElement stop) {
            if (start.IsSibling(stop) == false)
                return false;
            LanguageElementType elementType = start.ElementType;
            LanguageElement previousSibling = start.PreviousSibling;
            LanguageElement nextSibling = stop.NextSibling;
            if (previousSibling == null && nextSibling == null)
                return false;
            if (previousSibling == null)
                return directive.Contains(nextSibling) && TypesMatch(elementType, nextSibling);
            return directive.Contains(previousSibling) && TypesMatch(elementType, previousSibling);
        }
        /// <summary>
        /// An above-text comment whose parent is the delimiter-capable block it targets, and which
        /// lies outside the block's BlockRange, moves the start to the block. The stop moves to the
        /// block too when the block contains it.
        /// </summary>
        private void ExpandStartSupportElement(ref LanguageElement newStartNode, ref LanguageElement newStopNode) {
            Comment aCommentNode = newStartNode as Comment;
            if (aCommentNode == null)
                return;
            if (aCommentNode.Position != SupportElementPosition.AboveText)
                return;

            DelimiterCapableBlock block = aCommentNode.Parent as DelimiterCapableBlock;
            if (block == null)
                return;
            if (block != aCommentNode.TargetNode)
                return;

            SourceRange code = block.BlockRange;
            if (code.Contains(aCommentNode.Range))
                return;

            newStartNode = block;
            if (block.Contains(newStopNode))
                newStopNode = block;
        }
        /// <summary>
        /// Computes and applies the next larger selection. Node search, strategy choice, the
        /// really-expands check, parent widening, region and support adjustments, and link or field
        /// handling run in that order before the range is set.
        /// </summary>
        public void ExpandSelection() {
            TextSelection selection = SolriNex.Selection.Active;
            // Nothing can grow past a selection that already spans the whole file.
            if (selection == null || EntireFileIsSelected(selection))
                return;

            LanguageElement startNode = null, endNode = null;
            LanguageElement newStartNode = null, newStopNode = null;
            GetNodesInSelection(selection, ref startNode, ref endNode);
            // No selection: the source is reparsed if the text changed, and the caret's
            // surroundings are used. A region, then a non-empty string, then a comment replace the
            // candidate when it contains them, so the innermost of these wins.
            if (startNode == null && endNode == null) {
                SolriNex.Source.ParseIfTextChanged();
                newStopNode = GetActiveNode();
                DevExpress.SolriNex.StructuralParser.RegionDirective activeRegion = SolriNex.Source.ActiveRegion;
                if (activeRegion != null) {
                    if (newStopNode == null || newStopNode.Contains(activeRegion)) {
                        newStopNode = activeRegion;
                    }
                }
                DevExpress.SolriNex.StructuralParser.TextString activeString = SolriNex.Source.ActiveString;
                if (activeString != null) {
                    if (newStopNode == null || newStopNode.Contains(activeString)) {
                        if (!SolriNex.StrUtil.IsNullOrEmpty(activeString.EscapedValue))
                            newStopNode = activeString;
                    }
                }
                DevExpress.SolriNex.StructuralParser.Comment activeComment = SolriNex.Source.ActiveComment;
                if (activeComment != null) {
                    if (newStopNode == null || newStopNode.Contains(activeComment)) {
                        newStopNode = activeComment;
                    }
                }
                newStartNode = newStopNode;
            }
            else if(startNode != null && endNode != null) {
                // The start is preferred as the code element that decides which region applies.
                CodeElement coreNode = null;
                if (startNode is CodeElement)
                    coreNode = (CodeElement)startNode;
                else if (endNode is CodeElement)
                    coreNode = (CodeElement)endNode;
                DevExpress.SolriNex.StructuralParser.RegionDirective region = null;
                if (coreNode != null) {
                    region = coreNode.ParentRegion;
                    // A region directly around the element is used only when no doc comment,
                    // comments, attributes or similar siblings can still be added inside it; any
                    // of these clears the region so that smaller step comes first.
                    if (region != null && IsRegionAroundNode(region, coreNode)) {
                        if (SupportXmlElementsCanBeSelected(region, startNode, endNode) ||
                            SupportCommentElementsCanBeSelected(region, startNode, endNode) ||
                            SupportAttributeElementsCanBeSelected(region, startNode, endNode) ||
                            SiblingsCanBeSelected(region, startNode, endNode)) {
                            region = null;
                        }
                    }
                    else
                        region = null;
                }
                if (region != null && region.Contains(startNode) && region.Contains(endNode)) {
                    newStartNode = region;
                    newStopNode = region;
                }
                else if (startNode == endNode) {
                    ExpandSelectionAroundNode(startNode, ref newStartNode, ref newStopNode);
                }
                else if (startNode.IsSibling(endNode)) {
                    // Two support elements sharing one target expand to that target.
                    if (startNode is SupportElement && endNode is SupportElement)
                    {
                        SupportElement supportStartNode = (SupportElement)startNode;
                        SupportElement supportEndNode = (SupportElement)endNode;
                        if (supportStartNode.TargetNode == supportEndNode.TargetNode)
                        {
                            newStartNode = supportStartNode.TargetNode;
                            newStopNode = supportEndNode.TargetNode;
                        }
                        else
                        {
                            ExpandSelectionAroundSiblings(startNode, endNode, ref newStartNode, ref newStopNode);
                        }
                    }
                    else
                    {
                        ExpandSelectionAroundSiblings(startNode, endNode, ref newStartNode, ref newStopNode);
                    }

                }
                else if (startNode is DevExpress.SolriNex.StructuralParser.RegionDirective || endNode is DevExpress.SolriNex.StructuralParser.RegionDirective) {
                    if (startNode is DevExpress.SolriNex.StructuralParser.RegionDirective) {
                        newStopNode = endNode.Parent;
                        newStartNode = newStopNode;
                    }
                    else if (endNode is DevExpress.SolriNex.StructuralParser.RegionDirective) {
                        newStartNode = startNode.Parent;
                        newStopNode = newStartNode;
                    }
                }
                else {
                    ExpandSelectionAroundNonSiblings(startNode, endNode, ref newStartNode, ref newStopNode);
                }
                // Qualifier results that are one node, or whose stop reaches the start through its
                // qualifier chain, are kept as computed; every other result goes through
                // MakeSureExpandedNodesReallyExpandSelection.
                if (!(newStartNode is DevExpress.SolriNex.StructuralParser.IHasQualifier && newStopNode is DevExpress.SolriNex.StructuralParser.IHasQualifier
                    && (newStartNode == newStopNode || CanBeReached((DevExpress.SolriNex.StructuralParser.IHasQualifier)newStopNode, newStartNode))))
                    MakeSureExpandedNodesReallyExpandSelection(selection.Range, startNode, endNode, ref newStartNode, ref newStopNode);
            }
            // When no bounds could be found, the whole document is selected.
            if (newStartNode == null || newStopNode == null) {
                selection.SelectAll();
                return;
            }
            ExpandToAssignmentOrExpressionIfAppropriate(ref newStartNode, ref newStopNode);
            ExpandToElementReferenceIfAppropriate(ref newStartNode, ref newStopNode);

            // For two different non-region bounds inside a class, a region starting within the new
            // span moves the stop to that region. The start moves to its region only if the stop
            // moved, so both ends land on regions together.
            if (!(newStartNode is DevExpress.SolriNex.StructuralParser.RegionDirective) && !(newStopNode is DevExpress.SolriNex.StructuralParser.RegionDirective) && newStartNode != newStopNode) {
                bool matchedNested = false;
                if (newStopNode.ParentRegion != null && newStopNode.Parent is DevExpress.SolriNex.StructuralParser.Class) {
                    LanguageElement parent = newStopNode.ParentRegion;
                    SourcePoint parentStartPoint = parent.Range.Start;
                    if (newStartNode.Range.Start <= parentStartPoint && newStopNode.Range.End >= parentStartPoint && parent is DevExpress.SolriNex.StructuralParser.RegionDirective) {
                        newStopNode = parent;
                        matchedNested = true;
                    }
                }
                if (newStartNode.ParentRegion != null && newStartNode.Parent is DevExpress.SolriNex.StructuralParser.Class) {
                    LanguageElement parent = newStartNode.ParentRegion;
                    SourcePoint parentStartPoint = parent.Range.Start;
                    if (newStartNode.Range.Start >= parentStartPoint && newStartNode.Range.End >= parentStartPoint && parent is DevExpress.SolriNex.StructuralParser.RegionDirective) {
                        if (matchedNested)
                            newStartNode = parent;
                    }
                }
            }

            ExpandStartSupportElement(ref newStartNode, ref newStopNode);
            TextView activeView = TextView.Active;
            // Linked identifiers take priority; text fields are checked only when linked
            // identifiers are not active. Either one ends the command when it can enlarge the
            // selection.
            if (SolriNex.LinkedIdentifiers.Active) {
                ILinkedIdentifier identifier = GetActiveLinkedIdentifier(new SourceRange(newStartNode.Range.Start, newStopNode.Range.End));
                if (identifier != null && ExpandSelectionAtActiveLinkOrField(activeView, selection, identifier.Range))
                    return;
            }
            else {
                TextField field = activeView.TextDocument.TextFields.GetActiveField();
                if (field != null) {
                    if (ExpandSelectionAtActiveLinkOrField(activeView, selection, field.Range))
                        return;
                }
            }

            SelectAppropriateRange(activeView, newStartNode, newStopNode);
            EventNexus.OnFeatureInvoked("Selection Tools", "Selection Increase");
        }
        /// <summary>
        /// True when the anchor and active points are at opposite ends of the document, in either
        /// direction.
        /// </summary>
        public bool EntireFileIsSelected(TextSelection textSelection) {
            if (textSelection == null)
                return false;
            EnvDTE.EditPoint activeEditPoint = textSelection.ActivePoint.CreateEditPoint();
            EnvDTE.EditPoint anchorEditPoint = textSelection.AnchorPoint.CreateEditPoint();
            return activeEditPoint.AtEndOfDocument && anchorEditPoint.AtStartOfDocument || activeEditPoint.AtStartOfDocument && anchorEditPoint.AtEndOfDocument;
        }
        /// <summary>
        /// Pushes a new SelectionMarker; RestorePreviousSelection pops markers in last-in-first-out
        /// order and calls Restore.
        /// </summary>
        public void SaveSelection() {
            SelectionStack.Push(new SelectionMarker());
        }
        public void RestorePreviousSelection() {
            if (_SelectionStack == null || _SelectionStack.Count == 0)
                return;
            // An entry that is not a SelectionMarker is dropped without restoring anything.
            SelectionMarker marker = _SelectionStack.Pop() as SelectionMarker;
            if (marker != null)
                marker.Restore();
        }
        /// <summary>
        /// The marker is pushed before expanding, so a Reduce after an expansion that changed
        /// nothing spends one step restoring the same selection.
        /// </summary>
        private void cmdSelectionExpand_Execute(ExecuteEventArgs ea) {
            _ChangingSelectionInternally = true;
            try {
                SaveSelection();
                ExpandSelection();
            }
            finally {
                _ChangingSelectionInternally = false;
            }
        }
        /// <summary>
        /// Any caret move the plug-in did not cause, other than the ControlCharacters reason, drops
        /// the history, so Reduce then does nothing until the next expansion.
        /// </summary>
        private void AdvancedSelectionsPlugIn_CaretMoved(CaretMovedEventArgs ea) {
            if (_ChangingSelectionInternally)
                return;
            if (ea.Reason == CaretMovedReason.ControlCharacters)
                return;
            // Clear the selection stack
            _SelectionStack = null;
        }
        /// <summary>
        /// Restoring sets the flag so the caret movement it causes keeps the rest of the history.
        /// </summary>
        private void cmdSelectionReduce_Execute(ExecuteEventArgs ea) {
            _ChangingSelectionInternally = true;
            try {
                RestorePreviousSelection();
            }
            finally {
                _ChangingSelectionInternally = false;
            }
            EventNexus.OnFeatureInvoked("Selection Tools", "Selection Reduce");
        }

        /// <summary>
        /// Extends the selection upward to the start of the previous language element, keeping the
        /// bottom point where it is.
        /// </summary>
        private void actSelectionIncludePreviousElement_Execute(ExecuteEventArgs ea) {
            TextSelection selection = SolriNex.Selection.Active;
            if (selection == null)
                return;

            int lineChar = selection.TopPoint.LineCharOffset;
            int line = selection.TopPoint.Line;

            LanguageElement node = SolriNex.Source.GetNodeAt(line, lineChar);
            if (node == null)
                return;

            LanguageElement previousNode = null;
            // Example: with the top point at the start of a block's second statement, that
            // statement does not start before the point, so its previous sibling, the first
            // statement, becomes the target.
            if (node.StartsBefore(line, lineChar)) {
                previousNode = node;
            } else {
                previousNode = node.PreviousSibling;
                if (previousNode == null) {
                    previousNode = node.Parent;

                    SourcePoint sourcePoint = new SourcePoint(line, lineChar);
                    int count = 0;
                    // Climbs through previous siblings and parents until an element starts before
                    // the top point; after 5000 steps the search gives up with null.
                    while (previousNode != null && previousNode.Range.Start >= sourcePoint) {
                        LanguageElement sibling = previousNode.PreviousSibling;
                        if (sibling != null) {
                            previousNode = sibling;
                        } else {
                            previousNode = previousNode.Parent;
                        }
                        count++;
                        if (count > 5000) {
                            previousNode = null;
                            break;
                        }
                    }
                }
            }

            if (previousNode == null)
                return;

            SaveSelection();

            // The bottom point is read from the selection before SelectRange changes it.
            int currentBottomChar = selection.BottomPoint.LineCharOffset;
            int currentBottomLine = selection.BottomPoint.Line;

            _ChangingSelectionInternally = true;
            try {
                SolriNex.Selection.SelectRange(currentBottomLine, currentBottomChar, previousNode.StartLine, previousNode.StartOffset, selection);
            }
            finally {
                _ChangingSelectionInternally = false;
            }

            EventNexus.OnFeatureInvoked("Selection Tools", "Select/Include Previous Element");
        }

        /// <summary>
        /// Extends the selection downward to the end of the next element, keeping the top point
        /// where it is.
        /// </summary>
        private void actSelectionIncludeNextElement_Execute(ExecuteEventArgs ea) {
            TextSelection selection = SolriNex.Selection.Active;
            if (selection == null)
                return;

            int lineChar = selection.BottomPoint.LineCharOffset;
            int line = selection.BottomPoint.Line;

            LanguageElement node = SolriNex.Source.GetNodeAt(line, lineChar);
            if (node == null)
                return;

            LanguageElement nextNode = null;

            nextNode = node;
            // Moves to the next sibling, or to the parent when there is none, until an element
            // ends after the bottom point. Reaching the root leaves the selection unchanged and
            // pushes no marker.
            while (nextNode.EndsAfter(line, lineChar) == false) {
                LanguageElement sibling = nextNode.NextSibling;
                if (sibling == null) {
                    nextNode = nextNode.Parent;
                    if (nextNode == null)
                        return;
                } else
                    nextNode = sibling;
            }

            SaveSelection();

            // The top point is read before SelectRange, which is given the current selection
            // together with the new end point.
            int currentTopChar = selection.TopPoint.LineCharOffset;
            int currentTopLine = selection.TopPoint.Line;

            _ChangingSelectionInternally = true;
            try {
                SolriNex.Selection.SelectRange(currentTopLine, currentTopChar, nextNode.EndLine, nextNode.EndOffset, selection);
            }
            finally {
                _ChangingSelectionInternally = false;
            }

            EventNexus.OnFeatureInvoked("Selection Tools", "Select/Include Next Element");
        }
    }
}
