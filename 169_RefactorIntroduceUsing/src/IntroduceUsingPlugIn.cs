using System;
using System.ComponentModel;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_IntroduceUsing {
    public partial class IntroduceUsingPlugIn : StandardPlugIn {
        private const string STR_SystemIDisposable = "System.IDisposable";

        /// <summary>
        /// Refactoring provider for creating a new using statement for init disposable object.
        /// </summary>
        private RefactoringProvider rpIntroduceUsing;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Indicates that active document is a Windows Form.
        /// </summary>
        private bool _IsWindowsForm;
        #region Availability

        public IntroduceUsingPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
            rpIntroduceUsing.CodeIssueMessage = "Undisposed local";
        }
        /// <summary>
        /// LoadUserInterfaceText method loads the text resources for the plug-in's UI
        /// </summary>
        public void LoadUserInterfaceText() {
            rpIntroduceUsing.DisplayName = Refactor_IntroduceUsing.IntroduceUsing.Name;
            rpIntroduceUsing.Description = Refactor_IntroduceUsing.IntroduceUsing.Description;
            rpIntroduceUsing.ActionHintText = Refactor_IntroduceUsing.IntroduceUsing.Name;
        }
        /// <summary>
        /// InitializePlugIn performs the necessary initializations for this PlugIn.
        /// </summary>
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        /// <summary>
        /// FinalizePlugIn performs the necessary finalizations for this PlugIn.
        /// </summary>
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            rpIntroduceUsing = new DevExpress.Refactor.Core.RefactoringProvider(components);
            ((System.ComponentModel.ISupportInitialize)(rpIntroduceUsing)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            rpIntroduceUsing.ActionHintText = "$Introduce Using";
            rpIntroduceUsing.AutoActivate = true;
            rpIntroduceUsing.AutoUndo = true;
            rpIntroduceUsing.Description = "$Create a new using statement for IDisposable object.";
            rpIntroduceUsing.ProviderName = "Introduce Using Statement";
            rpIntroduceUsing.Register = true;
            rpIntroduceUsing.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpIntroduceUsing_CheckAvailability);
            rpIntroduceUsing.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpIntroduceUsing_PreparePreview);
            rpIntroduceUsing.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpIntroduceUsing_Apply);
            ((System.ComponentModel.ISupportInitialize)(rpIntroduceUsing)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #region Helper methods for Availability

        /// <summary>
        /// Returns an InitializedVariable to refactor
        /// </summary>
        private InitializedVariable GetInitializedVariable(LanguageElement active, SourceRange selectionRange, LanguageElementCollection selectedNodes) {
            // A real multi-character selection with parsed nodes takes the first selected node as
            // the variable, so the declaration must be the first selected statement; otherwise the
            // variable is looked up from the caret element.
            if (!selectionRange.IsEmpty && !selectionRange.IsPoint && selectedNodes != null && selectedNodes.Count > 0)
                return selectedNodes[0] as InitializedVariable;

            return GetActiveVariable(active);
        }

        /// <summary>
        /// Checks whether the variable has references out of a selected text range
        /// 'else' case that selection equals hotspot element include in references!
        /// </summary>
        private bool ReferencesExistOutsideOfSelection(InitializedVariable variable, LanguageElementCollection selectedNodes) {
            if (variable == null || selectedNodes == null || selectedNodes.Count == 0)
                return false;

            LanguageElementCollection references = GetVariableReferences(variable);
            if (references == null) 
                return false;

            // Get the range of all selected nodes together
            SourceRange selectionRange = GetSelectedNodesRange(selectedNodes);
            foreach (LanguageElement reference in references)
                if (!selectionRange.Contains(reference.Range))
                    return true;

            return false;
        }


        /// <summary>
        /// Checks whether the variable has reassignments after its declaration or at declaration sentence
        /// </summary>
        private bool VariableIsReassigned(InitializedVariable variable, IElementCollection references) {
            if (variable == null || references == null)
                return false;

            foreach (IElement reference in references) {
                // Check reference is assignment statement
                IAssignmentStatement assignment = reference.Parent as IAssignmentStatement;
                if (assignment == null)
                    continue;

                // Check reference is left side in assignment
                IExpression leftSide = assignment.LeftSide;
                // Comparing FirstRange as well as Name makes sure the reference itself is the
                // assignment target, not just another identifier with the same name on the left
                // side.
                if (leftSide == null || leftSide.Name != variable.Name || leftSide.FirstRange != reference.FirstRange)
                    continue;

                return true;
            }

            return false;
        }


        /// <summary>
        /// Checks whether the variable has assignments trough out of a parenting statement in scope where variable declared
        /// </summary>
        private bool HasAssignmentsOutsideParentingStatement(InitializedVariable variable, IElementCollection references) {
            if (variable == null || references == null)
                return false;

            LanguageElement parentingStatement = variable.GetParentParentingStatement();
            if (parentingStatement == null)
                return false;

            // A variable declared directly in a member or accessor body has no enclosing block to
            // escape from, so assignments there cannot leak outside it.
            if (parentingStatement is Member || parentingStatement is Accessor)
                return false;

            LanguageElement memberScope = variable.GetParentMethodOrAccessor();
            foreach (IElement reference in references) {
                // Skip a non-assignment
                IAssignmentStatement assignmentStatement = reference.GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
                if (assignmentStatement == null) {
                    continue;
                }

                // Skip a non-assignment
                Assignment assignmentElement = assignmentStatement.ToLanguageElement() as Assignment;
                if (assignmentElement == null) {
                    continue;
                }
                // Check reference is in right part of assignment
                if (!assignmentElement.Expression.Range.Contains(reference.FirstNameRange) ) {
                    continue;
                }

                // Check reference is an assignment
                Expression assignment = assignmentElement.LeftSide;
                // Qualified targets such as obj.Field are skipped; only plain local targets are
                // followed to their declaration.
                if (assignment is IHasQualifier && (assignment as IHasQualifier).Qualifier != null)
                    continue;

                // Get declaration of reference
                LanguageElement declaration = assignment.GetDeclaration(true) as LanguageElement;
                if (declaration == null)
                    continue;

                // Check that this declaration is using in out of parenting statement
                if (HasReferencesOutsideParentingStatement(memberScope, parentingStatement, declaration))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether a declaration has references out parenting statement how it placed on method scope
        /// </summary>
        private bool HasReferencesOutsideParentingStatement(LanguageElement memberScope, LanguageElement parentingStatement, LanguageElement declaration) {
            if (memberScope == null || parentingStatement == null || declaration == null)
                return false;

            IElementCollection references = declaration.FindAllReferences(memberScope);
            if (references == null || references.Count == 0)
                return false;

            foreach (IElement reference in references)
                if (!parentingStatement.Range.Contains(reference.FirstNameRange))
                    return true;

            return false;
        }


        /// <summary>
        /// Checks whether the variable assignments to a field or a property where it is placed.
        /// </summary>
        private bool IsStoredInAFieldOrProperty(IElementCollection references) {
            foreach (IElement reference in references) {
                // Check reference is assignment statement
                IAssignmentStatement assignment = reference.Parent as IAssignmentStatement;
                if (assignment == null)
                    continue;

                // Check reference is left side in assignment
                IExpression leftSide = assignment.LeftSide;
                if (leftSide == null)
                    continue;

                IElement declaration = leftSide.GetDeclaration(false);
                // Storing the object in a field or property hands its lifetime to the type, so
                // disposing it at the end of a using block would be wrong.
                if (declaration is IFieldElement || declaration is IPropertyElement)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Check method Show for form
        /// </summary>
        private bool IsWindowsFormShowMethodCalled(IElementCollection references) {
            if (!_IsWindowsForm)
                return false;

            foreach (IElement reference in references) {
                IElement element = reference.Parent;
                // Only reached when _IsWindowsForm is set; the availability handler resets it to
                // false before every check, so this test returns false unless something sets the
                // flag after that reset.
                if ((element is IMethodReferenceExpression || element is IMethodCallStatement || element is IMethodCallExpression) && element.Name == "Show")
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Check that ShowDialog method if it exist is called on the modal dialog
        /// </summary>
        private bool ShowMethodIsCalledOnTheLastReference(IElementCollection references) {
            if (references == null || references.Count == 0)
                return false;

            int count = references.Count;
            // Only the last reference is checked, so a Show call earlier in the body does not
            // block the refactoring; a Show/ShowDialog as the final use would leave the object
            // disposed right after it.
            IElement lastItem = references[count - 1];
            IElement element = lastItem.Parent;
            if ((element is IMethodCallExpression || element is IMethodCallStatement || element is IMethodReferenceExpression) && element.Name.StartsWith("Show"))
                return true;

            return false;
        }
        #endregion

        #region Helper methods for code construction

        /// <summary>
        /// Returns an availability for the refactoring
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            LanguageElement active = ea.Element;
            if (active == null)
                return RefactoringAvailability.NotAvailable;

            // Check selection
            bool selectionExists = ea.SelectionExists;
            SourceRange selectionRange = ea.SelectionRange;
            LanguageElementCollection selectedNodes = GetSelectedNodes(active, selectionRange);

            InitializedVariable variable = GetInitializedVariable(active, selectionRange, selectedNodes);
            if (variable == null)
                return RefactoringAvailability.NotAvailable;

            // Only support local vars for now
            if (!variable.IsLocal)
                return RefactoringAvailability.NotAvailable;

            // Disable on declaration lists
            if (variable.IsInDeclarationList)
                return RefactoringAvailability.NotAvailable;

            // Check project features
            if (SolriNex.Language.IsBasic && SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2003))
                return RefactoringAvailability.NotAvailable;

            // Don't apply to using statements
            LanguageElement parent = variable.Parent;
            // A variable already declared in a using statement's header is already disposed by it.
            if (parent is UsingStatement && parent.HasInDetails(variable))
                return RefactoringAvailability.NotAvailable;

            // Check selection where variable is located & refactoring availability
            if (!selectionExists) {
                // Refactoring is enabled only when the cursor is located on variable' name
                // Also check when the variable is new line. 
                if (!variable.NameRange.Contains(ea.Caret) && ea.Caret != variable.Range.Start )
                    return RefactoringAvailability.NotAvailable;
            } else {
                // Check selection use all statements and include whole using statement
                if (variable.NameRange != selectionRange && (selectedNodes == null || selectedNodes.Count < 1))
                    return RefactoringAvailability.NotAvailable;
            }

            // Check that variable has IDisposable type
            if (!IsDisposableVariable(variable))
                return RefactoringAvailability.NotAvailable;

            // Check selected statements are not uses references out of variable's parenting statement
            if (selectionExists && ReferencesExistOutsideOfSelection(variable, selectedNodes)) {
                return RefactoringAvailability.NotAvailable;
            }

            LanguageElement memberScope = variable.GetParentMethodOrPropertyOrEvent();
            IElementCollection references = variable.FindAllReferences(memberScope);

            // Check form show method isn't already exist
            if (IsWindowsFormShowMethodCalled(references)) {
                return RefactoringAvailability.NotAvailable;
            }

            // Check that variable hasn't reassignments
            // Check that variable hasn't assignments elsewhere where it is placed
            if (VariableIsReassigned(variable, references) ||
                HasAssignmentsOutsideParentingStatement(variable, references) ||
                IsStoredInAFieldOrProperty(references) ||
                ShowMethodIsCalledOnTheLastReference(references)) {
                return RefactoringAvailability.NotAvailable;
            }

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Add references to variable outside parenting statement and contain variableRangeEnd after its end
        /// </summary>
        private void AddNodesFromSelectedVariables(LanguageElementCollection result, LanguageElement scope, SourcePoint variableRangeEnd) {
            if (result == null || scope == null)
                return;

            foreach (LanguageElement node in result) {
                Variable variable = null;
                
                // The list grows while being enumerated here, since AddNodesFromVariableReferences
                // adds to result; each collected variable or plain local assignment target pulls
                // in the statements that use it, so those values stay inside the block.
                if (node is Variable)
                    variable = node as Variable;
                else if (node is Assignment) {
                    Expression assignment = (node as Assignment).LeftSide;
                    // Only unqualified left sides are followed; the declaration found is the local
                    // that receives a value derived inside the block.
                    if (assignment is IHasQualifier && (assignment as IHasQualifier).Qualifier == null)
                        variable = assignment.GetDeclaration(true) as Variable;
                }

                if (variable != null)
                    AddNodesFromVariableReferences(result, scope, variable, variableRangeEnd);
            }
        }

        /// <summary>
        /// Add all references to nodes outside parenting statement
        /// </summary>
        private void AddNodesFromVariableReferences(LanguageElementCollection result, LanguageElement scope, Variable variable, SourcePoint sourceVariableEnd) {
            if (result == null || scope == null || variable == null)
                return;

            LanguageElementCollection references = GetVariableReferences(scope, variable);
            if (references == null || references.Count == 0)
                return;

            // The last reference marks how far the block must reach; every later statement is left
            // after the using block.
            LanguageElement lastReferenceElement = references[references.Count - 1];
            SourceRange lastReferenceRange = lastReferenceElement.Range;

            // Visit all nodes in scope and place them in the output collection
            int count = scope.NodeCount;
            for (int i = 0; i < count; i++) {
                LanguageElement child = (LanguageElement)scope.Nodes[i];
                SourceRange range = child.Range;

                // Skip nodes started before source variable name
                if (range.Start <= sourceVariableEnd)
                    continue;

                // Visited nodes are included in algoritm due to hotspot variable properties
                if (result.Contains(child))
                    continue;

                // Add when all last reference node is placed in the code
                if (range.End <= lastReferenceRange.End || range.Contains(lastReferenceRange.End))
                    result.Add(child);
                else {
                    // Past the last reference, only nodes marked CompletesPrevious (for example an
                    // else or catch belonging to an included statement) are still taken; the first
                    // other node stops the scan.
                    if (!child.CompletesPrevious)
                        break;
                    
                    result.Add(child);
                }
            }
        }

        /// <summary>
        /// Returns the list of nodes to embed in using statement
        /// </summary>
        private LanguageElementCollection GetEmbeddingNodes(LanguageElement active, SourceRange selectionRange) {
            if (active == null)
                return LanguageElementCollection.Empty;

            // Get selected nodes
            if (!selectionRange.IsEmpty && !selectionRange.IsPoint && !active.NameRange.Equals(selectionRange))
                return GetSelectedNodes(active, selectionRange);

            return GetVariableWithReferencesNodes(active);
        }

        /// <summary>
        /// Returns a close parent statement where is located the active element
        /// </summary> 
        private LanguageElement GetParentingStatementParent(LanguageElement active, SourceRange selectionRange) {
            if (active == null)
                return null;

            // Check active element is a parenting statement
            LanguageElement active0 = active;
            // The active element is taken as the container only when the selection holds nothing
            // beyond it; otherwise its enclosing statement or member is used, as in a selection
            // covering text before a for keyword.
            if ((active0 is ParentingStatement || active0 is Method || active0 is Property || active0 is PropertyAccessor) && !SelectionContainsOtherElements(active, selectionRange))
                return active0;

            // Get parent parenting statement
            do {
                active0 = active0.Parent;
                if (active0 == null || active0 is SourceFile)
                    return null;
            }
            while (!(active0 is ParentingStatement || active0 is Method || active0 is Property || active0 is PropertyAccessor));

            return active0;
        }

        /// <summary>
        /// Get selected nodes on current element
        /// </summary>
        private LanguageElementCollection GetSelectedNodes(LanguageElement active, SourceRange selectionRange) {
            LanguageElementCollection result = new LanguageElementCollection();
            if (active == null)
                return result;

            // Check that a selection is not empty
            if (selectionRange.IsEmpty || selectionRange.IsPoint)
                return result;

            // Get a parent parenting statement where selection is located
            LanguageElement statement = GetParentingStatementParent(active, selectionRange);
            if (statement == null)
                return null;

            // Find nodes inside selection
            int count = statement.NodeCount;
            for (int i = 0; i < count; ++i) {
                LanguageElement node = statement.Nodes[i] as LanguageElement;
                if (node == null)
                    continue;

                SourcePoint start = node.Range.Start;
                SourcePoint end = node.Range.End;

                // Check segment entering
                if (selectionRange.Contains(start) && selectionRange.Contains(end))
                    result.Add(node);

                // Skip incorrect node / selection
                if((selectionRange.Contains(start) && !selectionRange.Contains(end)) ||
                    (!selectionRange.Contains(start) && selectionRange.Contains(end)))
                    return null;
            }

            return result;
        }

        /// <summary>
        /// Returns a union selected nodes range
        /// </summary>
        private SourceRange GetSelectedNodesRange(LanguageElementCollection selectedNodes) {
            if (selectedNodes == null || selectedNodes.Count == 0)
                return SourceRange.Empty;

            // Get the first node of selection
            LanguageElement firstNode = selectedNodes[0];

            // Get the last node of selection
            LanguageElement lastNode = selectedNodes[selectedNodes.Count - 1];
            if (firstNode == null || lastNode == null)
                return SourceRange.Empty;

            // Set the range of selected nodes
            return new SourceRange(firstNode.Range.Start, lastNode.Range.End);
        }

        /// <summary>
        /// Create a string code for using statement with initialize part and whole block with selected statements
        /// </summary>
        private string GetUsingStatementCode(InitializedVariable variable, LanguageElementCollection embedNodes, bool isPreview) {
            if (variable == null || embedNodes == null)
                return string.Empty;

            // Create 'using' statement
            UsingStatement usingStatement = new UsingStatement();

            // Add init part
            LanguageElement init = (LanguageElement)embedNodes[0].Clone();
            usingStatement.Initializers.Add(init);
            usingStatement.AddDetailNode(init);

            // Add selected only element list
            AddUsingStatementNodes(usingStatement, embedNodes, init.Name, true);

            // If dispose method exists remove it from body
            RemoveIDisposableCall(usingStatement.Nodes, variable.Name);

            RemoveEmptyFinallyBlock(usingStatement);

            // For preview mode add a comment instead of an empty block "/* Code goes here... */"
            if (isPreview && usingStatement.NodeCount > 3) {
                usingStatement.RemoveAllNodes();
                Comment comment = new Comment();
                comment.Name = "Code goes here...";
                usingStatement.AddNode(comment);
            }

            string code = SolriNex.Language.GenerateElement(usingStatement);
            // The caret marker at the start places the editor caret at the beginning of the
            // inserted using statement after expansion.
            return TextCommands.Caret + SolriNex.StrUtil.RemoveLastLineTerminator(code);
        }

        /// <summary>
        /// Get references to variable in variable scope.
        /// </summary>
        private LanguageElementCollection GetVariableReferences(Variable variable) {
            if (variable == null)
                return LanguageElementCollection.Empty;

            LanguageElement scope = variable.GetParentMethodOrPropertyOrEvent();
            return GetVariableReferences(scope, variable);
        }

        /// <summary>
        /// Get references of checked variable which are placed in scope
        /// All references includes initialization at declaration sentence
        /// </summary>
        private LanguageElementCollection GetVariableReferences(LanguageElement scope, Variable variable) {
            if (scope == null || variable == null)
                return LanguageElementCollection.Empty;

            ReferenceSearcher searcher = new ReferenceSearcher();
            return searcher.FindReferences(scope, variable);
        }

        /// <summary>
        /// Get the full nodes collection of a method scope with a variable and its references
        /// </summary>
        private LanguageElementCollection GetVariableWithReferencesNodes(LanguageElement active) {
            LanguageElementCollection nodes = new LanguageElementCollection();
            if (active == null)
                return nodes;

            // Get an active variable
            InitializedVariable variable = GetActiveVariable(active);
            if (variable == null)
                return nodes;
            
            // "Introduce using" issue with "for" loop and generics used thouth it!
            nodes.Add(variable);

            // Get nodes with references to variable after initialization
            LanguageElement scope = variable.GetParentParentingStatement();
            // Falls back to the enclosing member when the variable has no enclosing block
            // statement.
            if (scope == null)
                scope = variable.GetParentMethodOrPropertyOrEvent();

            SourcePoint variableEnd = variable.Range.End;
            AddNodesFromVariableReferences(nodes, scope, variable, variableEnd);

            // Get other nodes outside parenting statement with references to nodes at previos steps
            AddNodesFromSelectedVariables(nodes, scope, variableEnd);
            return nodes;
        }

        /// <summary>
        /// Check the statement which contain dispose call
        /// </summary> 
        private bool IsDisposeCallExistsInNodes(NodeList nodes, string varName, out LanguageElement statement) {
            statement = null;
            if (nodes == null || nodes.Count == 0)
                return false;

            foreach (LanguageElement node in nodes) {
                // Check element is a method reference with Dispose name
                if (node is MethodReferenceExpression && node.Name == "Dispose" && IsValidQualifier((node as IHasQualifier).Qualifier, varName)) {
                    statement = node.GetParentStatementOrVariable();
                    // If the Dispose call is the only statement of its parent block, the whole
                    // parent is removed so no empty statement remains.
                    if (statement.Parent is ParentingStatement && (statement.Parent as ParentingStatement).NodeCount == 1)
                        statement = statement.Parent;

                    return true;
                }

                // Find dispose call in nodes recursively
                if (IsElementContainDisposeCall(node, varName, out statement))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Check element contains dispose node inside itself
        /// </summary>
        private bool IsElementContainDisposeCall(LanguageElement element, string varName, out LanguageElement statement) {
            statement = null;
            if (element == null)
                return false;

            // Check statement
            if (!IsDisposeCallExistsInNodes(element.Nodes, varName, out statement) && !IsDisposeCallExistsInNodes(element.DetailNodes, varName, out statement))
                return false;

            return true;
        }


        /// <summary>
        /// Check element contains valid qualifier for variableName
        /// </summary>
        private bool IsValidQualifier(LanguageElement element, string varName) {
            if (element == null || SolriNex.StrUtil.IsNullOrEmpty(varName))
                return false;
            
            // Hotspot qualifier
            if (element.Name == varName)
                return true;

            // Check hotspot qualifier in inner nodes
            if (IsValidQualifierExist(element.Nodes, varName))
                return true;

            // Check hotspot qualifier in inner detail nodes
            if (IsValidQualifierExist(element.DetailNodes, varName))
                return true;

            return false;
        }

        /// <summary>
        /// Helper to find qualifier name in nodes
        /// </summary>
        private bool IsValidQualifierExist(NodeList nodes, string varName) {
            if (nodes == null)
                return false;

            for (int i = 0; i < nodes.Count; i++) {
                LanguageElement element = (LanguageElement)nodes[i];

                // Hotspot qualifier
                if (element.Name == varName)
                    return true;

                // Check hotspot qualifier in inner nodes
                if (IsValidQualifierExist(element.Nodes, varName))
                    return true;

                // Check hotspot qualifier in inner detail nodes
                if (IsValidQualifierExist(element.DetailNodes, varName))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The initialized variable the element is, or the one whose declaration holds it.
        /// </summary>
        private InitializedVariable GetActiveVariable(LanguageElement element) {
            if (element == null)
                return null;
            if (element is InitializedVariable)
                return (InitializedVariable)element;
            return element.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
        }

        /// <summary>
        /// Whether the variable's type implements IDisposable; notes as well whether it is a form.
        /// An implicitly typed local takes its type from the creation in its initializer.
        /// </summary>
        private bool IsDisposableVariable(InitializedVariable variable) {
            if (variable == null)
                return false;
            ITypeReferenceExpression type = variable.MemberTypeReference;
            if (variable is ImplicitVariable) {
                ObjectCreationExpression creation = variable.Expression as ObjectCreationExpression;
                type = creation == null ? null : creation.ObjectType;
            }
            if (type == null)
                return false;
            ITypeElement typeElement = type.GetElementType().GetDeclaration(false) as ITypeElement;
            if (typeElement == null)
                return false;
            _IsWindowsForm = typeElement.Is("System.Windows.Forms.Form");
            return typeElement.Is(STR_SystemIDisposable);
        }

        /// <summary>
        /// Adds clones of the nodes to the using statement's body; with skipDeclaration the
        /// declaration of the variable, which the using statement's header holds, is left out.
        /// </summary>
        private void AddUsingStatementNodes(UsingStatement usingStatement, LanguageElementCollection nodes, string varName, bool skipDeclaration) {
            foreach (LanguageElement node in nodes) {
                if (skipDeclaration && node is Variable && node.Name == varName)
                    continue;
                usingStatement.AddNode((LanguageElement)node.Clone());
            }
        }

        /// <summary>
        /// Removes the finally blocks of the body that the removed Dispose call leaves empty; a try
        /// left with no catch and no finally gives way to its own statements.
        /// </summary>
        private void RemoveEmptyFinallyBlock(UsingStatement usingStatement) {
            for (int i = usingStatement.NodeCount - 1; i >= 0; i--) {
                Finally finallyBlock = usingStatement.Nodes[i] as Finally;
                if (finallyBlock != null && finallyBlock.NodeCount == 0)
                    usingStatement.RemoveNode(finallyBlock);
            }
            for (int i = usingStatement.NodeCount - 1; i >= 0; i--) {
                Try tryBlock = usingStatement.Nodes[i] as Try;
                if (tryBlock == null || tryBlock.CatchBlocks.Count > 0 || tryBlock.FinallyBlock != null)
                    continue;
                usingStatement.RemoveNode(tryBlock);
                for (int j = tryBlock.NodeCount - 1; j >= 0; j--)
                    usingStatement.InsertNode(i, (LanguageElement)tryBlock.Nodes[j]);
            }
        }

        /// <summary>
        /// Remove Dispose call for checked variable
        /// </summary>
        private void RemoveIDisposableCall(NodeList nodes, string varName) {
            if (nodes == null)
                return;

            // Removal acts on a node's descendants while indexing the list; a Dispose found as a
            // direct item is handled by its parent's search.
            for (int i = 0; i < nodes.Count; i++) {
                LanguageElement node = (LanguageElement)nodes[i];

                // Find statement with dispose call
                LanguageElement statement;
                if (IsElementContainDisposeCall(node, varName, out statement) && statement != null) {
                    LanguageElement parent = statement.Parent;
                    parent.RemoveNode(statement);
                }
            }
        }


        /// <summary>
        /// Replace selected statements with the string of generated using statement code
        /// </summary>
        private void ReplaceSelectionWithUsing(TextDocument document, LanguageElementCollection selectedNodes, string usingCode) {
            if (document == null || selectedNodes == null || usingCode == null)
                return;

            // Get the range of all selected nodes together
            SourceRange range = GetSelectedNodesRange(selectedNodes);
            if (range.IsEmpty) {
                Log.SendErrorWithStackTrace("SelectedNodes range is empty.");
                return;
            }

            // Replace selected statements with using statement
            document.DeleteText(range);
            SolriNex.TextExpansions.Insert(document, range.Start, usingCode, false, true);
        }

        /// <summary>
        /// Check that the selection era contains some other elements.
        /// This check is needed to resolve an issue with selection similar to "{selected}for()" case
        /// </summary>
        private bool SelectionContainsOtherElements(LanguageElement active, SourceRange selectionRange) {
            if (active == null)
                return false;

            // Get the Document
            TextDocument document = active.Document as TextDocument;
            if (document == null)
                return false;

            // Can not introduce using if have abandon variable between "{"
            // Get start & end source points of element
            SourceRange elementRange = active.Range;
            SourceRange rangeStart = new SourceRange(selectionRange.Start, elementRange.Start);
            SourceRange rangeEnd = new SourceRange(elementRange.End, selectionRange.End);

            // Can not introduce using if have abandon variable to paste using selection
            if (elementRange.Start < selectionRange.Start && elementRange.End > selectionRange.End)
                return false;

            // Check that selection start to element is empty or do not contains a code
            string start = document.GetText(rangeStart);
            string end = document.GetText(rangeEnd);

            // Any non-whitespace text between the selection edges and the element means the
            // selection covers more than this element.
            if (start.Trim() != string.Empty || end.Trim() != string.Empty)
                return true;

            return false;
        }
        #endregion

        /// <summary>
        /// Introduce using refactoring
        /// </summary>
        private void IntroduceUsing(TextDocument document, InitializedVariable variable, LanguageElementCollection nodesToEmbed) {
            if (document == null || variable == null || nodesToEmbed == null)
                return;

            string code = GetUsingStatementCode(variable, nodesToEmbed, false);
            ReplaceSelectionWithUsing(document, nodesToEmbed, code);
        }
        private void ApplyRefactoring(LanguageElement active, TextDocument document, SourceRange selectionRange) {
            if (active == null) {
                Log.SendErrorWithStackTrace("Active element is null.");
                return;
            }

            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            // Get all nodes to embed inside using statement
            LanguageElementCollection nodesToEmbed = GetEmbeddingNodes(active, selectionRange);
            if (nodesToEmbed == null || nodesToEmbed.Count == 0) {
                Log.SendErrorWithStackTrace("Can't get nodes to embed inside using.");
                return;
            }

            // "Introduce Using" for disposable variable declaration not workablc
            InitializedVariable variable = GetInitializedVariable(active, selectionRange, nodesToEmbed);

            // Introduce using
            IntroduceUsing(document, variable, nodesToEmbed);
        }

        private void rpIntroduceUsing_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            // The flag is reset on every check; nothing shown here sets it to true.
            _IsWindowsForm = false;
            ea.Availability = GetAvailability(ea);
        }
        private void rpIntroduceUsing_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ApplyRefactoring(ea.Element, ea.TextDocument, ea.SelectionRange);
        }
        private void rpIntroduceUsing_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            // Get all nodes to embed inside using statement
            LanguageElementCollection nodesToEmbed = GetEmbeddingNodes(ea.Element, ea.SelectionRange);
            if (nodesToEmbed == null || nodesToEmbed.Count == 0)
                return;

            // "Introduce Using" for disposable variable declaration not workablc
            InitializedVariable variable = GetInitializedVariable(ea.Element, ea.SelectionRange, nodesToEmbed);
            if (variable == null)
                return;

            // Set preview for nodes to be embedded inside using statement
            foreach (LanguageElement nodeToEmbed in nodesToEmbed)
                ea.AddStrikethrough(nodeToEmbed.Range);

            string code = GetUsingStatementCode(variable, nodesToEmbed, true);

            // Preview result code
            SolriNex.StrUtil.RemoveTagsForPreview(ref code);
            // The preview is anchored at the declaration's start, where the using statement will
            // begin.
            ea.AddCodePreview(variable.Range.Start, code);
        }
    }
}
