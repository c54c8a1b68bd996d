/*
 * Rewrites an object creation that carries an object initializer into a plain construction
 * followed by one assignment per initialized member, optionally grouped inside a With block. The
 * provider's CheckAvailability event runs a chain of filters that locate the creation expression
 * from the element under the caret and reject unsupported selections, contexts and initializer
 * contents. Apply first gathers everything it needs from the unedited tree: whether a temporary
 * variable is required, the text range to remove and the existing references to the target
 * variable. It then builds the new statements through one ElementBuilder, deletes the old text,
 * inserts the generated code as a text expansion and adds the old references to its linked
 * identifiers. Options are loaded on first use and reloaded when their page changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Constants;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_Initializers
{
    /// <summary>
    /// Plug-in that hosts a single refactoring provider; its constructor builds the components and
    /// then replaces the provider's literal texts with the values from UI.ConvertToCreateSet.
    /// </summary>
    public class ConvertToCreateSetPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Provider whose CheckAvailability, PreparePreview and Apply events drive all of the
        /// plug-in's behaviour; created in InitializeComponent.
        /// </summary>
        private RefactoringProvider rpConverToCreate;
        /// <summary>
        /// Container passed to the provider's constructor in InitializeComponent.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Cached options; null until Options is first read, and replaced whenever LoadOptions
        /// runs.
        /// </summary>
        private ConvertToCreateSetOptions _Options;

        public ConvertToCreateSetPlugIn()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because rpConverToCreate is null until that method
            // creates it.
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // Overwrites the literal texts assigned in InitializeComponent, so the values from
            // UI.ConvertToCreateSet are the ones the provider ends up with.
            rpConverToCreate.DisplayName = UI.ConvertToCreateSet.Name;
            rpConverToCreate.Description = UI.ConvertToCreateSet.Description;
            rpConverToCreate.ActionHintText = UI.ConvertToCreateSet.ActionHintText;
        }

        // Plug-In Methods

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Creates the provider, sets its descriptor properties and hooks the three provider events
        /// plus OptionsChanged, all between BeginInit and EndInit on both the provider and the
        /// plug-in.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.rpConverToCreate = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpConverToCreate)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // Plug-In descriptor
            // 
            this.rpConverToCreate.ActionHintText = "$Convert to Create & Set";
            this.rpConverToCreate.AutoActivate = true;
            this.rpConverToCreate.AutoUndo = true;
            this.rpConverToCreate.Description = "$Converts an object initializer to a default construction followed by a With-bl" +
                "ock containing property initialization.";
            this.rpConverToCreate.ProviderName = "Decompose Initializer";
            this.rpConverToCreate.Register = true;

            // 
            // Wire up events
            // 
            this.rpConverToCreate.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConverToCreate_CheckAvailability);
            this.rpConverToCreate.PreparePreview +=new PrepareRefactoringPreviewEventHandler(rpConverToCreate_PreparePreview);
            this.rpConverToCreate.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConverToCreate_Apply);
            this.OptionsChanged +=new OptionsChangedEventHandler(ConvertToCreateSetPlugIn_OptionsChanged);

            ((ISupportInitialize)(this.rpConverToCreate)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// Accepts the initializer only when an enclosing statement exists and every entry is a
        /// member initializer with a value; an empty initializer list passes.
        /// </summary>
        private bool HasValidInitializers(ObjectInitializerExpression initializer)
        {
            if (initializer == null)
                return false;

            // Local function variables cannot be referenced in their own initialization
            LanguageElement parentStatement = GetParentStatement(initializer);
            if (parentStatement == null)
                return false;

            // GetAvailability relies on this loop: AddPropertyInitializer and GetAssignment later
            // cast each entry to MemberInitializerExpression without checking for null.
            foreach (Expression expression in initializer.Initializers)
            {
                MemberInitializerExpression memberInitializer = expression as MemberInitializerExpression;
                if (memberInitializer == null)
                    return false;
                Expression value = memberInitializer.Value;
                if (value == null)
                    return false;
                IElement declaration = value.GetDeclaration();
                // A value whose declaration starts inside the enclosing statement is rejected,
                // e.g. in Foo a = new Foo { Next = a }, the value a is declared by the statement
                // being split.
                if (declaration != null && parentStatement.Range.Contains(declaration.FirstRange.Start))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Rejects creations nested anywhere under an ElseIf or a With, and creations that are not
        /// inside a method, property or event body.
        /// </summary>
        private bool HasValidParent(ObjectCreationExpression active)
        {
            if (active == null)
                return false;

            if (active.GetParent(LanguageElementType.ElseIf) != null)
                return false;

            if (active.GetParent(LanguageElementType.With) != null)
                return false;

            // GetVariableName and GetTempVarName look up unique names within this enclosing
            // member.
            if (active.GetParentMethodOrPropertyOrEvent() == null)
                return false;

            return true;
        }

        /// <summary>
        /// With a selection, it must cover exactly the creation expression. Without one, the caret
        /// must be inside the creation, or, when the creation initializes a variable, inside that
        /// variable's name or its declared type. For Foo f = new Foo { A = 1 }, a caret on f or on
        /// Foo qualifies.
        /// </summary>
        private bool IsValidSelection(ObjectCreationExpression active, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
        {
            if (active == null)
                return false;

            if (selectionExists)
                return selectionRange == active.Range;

            SourceRange range = active.Range;
            if (range.Contains(caret))
                return true;

            Variable variable = active.Parent as Variable;
            if (variable != null)
            {
                if (variable.NameRange.Contains(caret))
                    return true;

                SourceRange typeRange = variable.TypeRange;
                // Implicitly typed declarations have an empty type range, which is skipped.
                if (typeRange.IsEmpty == false && typeRange.Contains(caret))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Each check returns None as soon as one fails; the creation must have a non-empty name
        /// and an object initializer before the selection, context and initializer tests run.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            ObjectCreationExpression active = GetActiveObjectExpression(ea.Element);
            if (active == null)
                return RefactoringAvailability.None;

            if (active.Name == string.Empty)
                return RefactoringAvailability.None;

            if (active.ObjectInitializer == null)
                return RefactoringAvailability.None;

            if (IsValidSelection(active, ea.SelectionExists, ea.SelectionRange, ea.Caret) == false)
                return RefactoringAvailability.None;

            if (HasValidParent(active) == false)
                return RefactoringAvailability.None;

            if (HasValidInitializers(active.ObjectInitializer) == false)
                return RefactoringAvailability.None;

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Emits the construction itself, with the initializer removed, in one of three shapes. If
        /// a temporary is needed, it declares a new variable of the created type. If the creation
        /// initializes an explicitly typed variable (not implicit and not a Let), it redeclares
        /// that variable with its original type. If the creation is the right side of an
        /// assignment, it emits an assignment to the same left side. Otherwise it declares an
        /// implicit variable named varName.
        /// </summary>
        private void AddInitializedVariable(ElementBuilder builder, ObjectCreationExpression active, string varName, bool tempVarIsNeeded)
        {
            if (builder == null || active == null || varName == null)
                return;

            LanguageElement resultingVariable = null;
            // Caret and BlockAnchor are placed around the name, so the generated variable name
            // carries these text commands.
            varName = TextCommands.Caret + varName + TextCommands.BlockAnchor;
            ObjectCreationExpression elementCopy = active.Clone() as ObjectCreationExpression;
            // The clone's initializer is cleared so the construction is generated without the
            // member list; the members are emitted separately by AddPropertyInitializer.
            elementCopy.ObjectInitializer = null;

            LanguageElement parentOfActive = active.Parent;
            if (tempVarIsNeeded || ((parentOfActive as InitializedVariable) != null &&
                                    (parentOfActive is ImplicitVariable) == false &&
                                    (parentOfActive is LetExpression) == false))
            {
                resultingVariable = new InitializedVariable();
                // The temporary name is produced by its own call to GetTempVarName, separately
                // from the calls in GetAssignment and AddSourceStatement.
                resultingVariable.Name = tempVarIsNeeded ? TextCommands.Caret + GetTempVarName(active) + TextCommands.BlockAnchor
                                                         : varName;
                if (tempVarIsNeeded)
                    ((InitializedVariable) resultingVariable).MemberTypeReference = active.ObjectType.Clone() as TypeReferenceExpression;
                else
                    ((InitializedVariable) resultingVariable).MemberTypeReference = (parentOfActive as InitializedVariable).MemberTypeReference;
                ((InitializedVariable) resultingVariable).Expression = elementCopy;
            }
            else if ((parentOfActive as Assignment) != null)
            {
                resultingVariable = builder.BuildAssignment((parentOfActive as Assignment).LeftSide, elementCopy);
            }
            else 
            {
                resultingVariable = new ImplicitVariable(varName);
                ((ImplicitVariable)resultingVariable).Expression = elementCopy;
            }
            builder.AddNode(null, resultingVariable);
        }

        /// <summary>
        /// Emits one assignment per initializer entry, in source order. With CreateWithBlock they
        /// are collected in a With whose expression is varName, and the With is added after the
        /// loop; without it, each assignment becomes a top-level statement.
        /// </summary>
        private void AddPropertyInitializer(ElementBuilder builder, ObjectCreationExpression active, string varName, bool tempVarIsNeeded)
        {
            if (builder == null || active == null || varName == null)
                return;

            ObjectInitializerExpression objectInitializer = active.ObjectInitializer;
            With with = new With();
            with.Expression = new SnippetExpression(varName);
            foreach (Expression expression in objectInitializer.Initializers)
            {
                MemberInitializerExpression memberInitializer = expression as MemberInitializerExpression;
                Assignment assignment = GetAssignment(builder, active, objectInitializer, memberInitializer, varName, tempVarIsNeeded);
                if (Options.CreateWithBlock)
                    with.AddNode(assignment);
                else
                    builder.AddNode(null, assignment);
            }

            if (Options.CreateWithBlock)
                builder.AddNode(null, with);
        }

        /// <summary>
        /// Emits whatever must follow the assignments so the surrounding code still receives the
        /// object. For an assignment, this happens only when a temporary was used: the original
        /// left side is then assigned the temporary. For a return, it returns varName. For a
        /// standalone declaration statement, nothing is emitted.
        /// </summary>
        private void AddSourceStatement(ElementBuilder builder, ObjectCreationExpression active, string varName, bool tempVarIsNeeded)
        {
            if (builder == null || active == null || varName == null)
                return;


            LanguageElement parentOfActive = active.Parent;
            if (parentOfActive as Assignment != null)
            {
                if (tempVarIsNeeded)
                {
                    string temporaryVarName = GetTempVarName(active);
                    Expression leftSide = (((parentOfActive as Assignment).LeftSide).Clone() as Expression);
                    Assignment newValue = builder.BuildAssignment(leftSide, temporaryVarName);
                    builder.AddNode(null, newValue);                    
                }
                return;
            }
          
            if (parentOfActive as Return != null)
            {
                Return parentReturn = new Return(new SnippetExpression(varName));
                builder.AddNode(null, parentReturn);
                return;
            }

            // Any other context is handled here: the enclosing statement is cloned and the
            // creation inside it is replaced by a reference to varName, so Use(new Foo { A = 1 })
            // becomes a Use call that takes the new variable.
            if (IsStatementVariable(parentOfActive) == false)
            {
                LanguageElement parentStatement = GetParentStatement(active);
                if (parentStatement != null)
                {
                    LanguageElement parentStatementClone = parentStatement.Clone() as LanguageElement;
                    ObjectCreationExpression activeClone = active.Clone() as ObjectCreationExpression;
                    ReplaceOldNode(parentStatementClone, activeClone, varName);
                    builder.AddNode(null, parentStatementClone);
                }
            }
        }
        
        /// <summary>
        /// Structural equality: two elements match when their names, node counts and detail-node
        /// counts agree and both child lists match recursively through NodesAreEqual; source ranges
        /// are not compared.
        /// </summary>
        private bool ElementsAreEqual(LanguageElement x, LanguageElement y)
        {
            if (x == null || y == null)
                return false;
            if (x.Name != y.Name)
                return false;
            if (x.NodeCount != y.NodeCount)
                return false;
            if (x.DetailNodeCount != y.DetailNodeCount)
                return false;
            if (NodesAreEqual(x.Nodes, y.Nodes) == false)
                return false;
            if (NodesAreEqual(x.DetailNodes, y.DetailNodes) == false)
                return false;
            return true;
        }

        /// <summary>
        /// Looks for an initializer entry whose name matches rightSide and returns that entry's
        /// value, using the first match; when there is no match or an argument is null, rightSide
        /// is returned unchanged.
        /// </summary>
        private Expression FindInitializer(ExpressionCollection initializers, Expression rightSide)
        {
            if (initializers == null || rightSide == null)
                return rightSide;

            foreach (Expression element in initializers)
            {
                if ((element is MemberInitializerExpression) && (element.Name == rightSide.Name))
                    return ((MemberInitializerExpression) element).Value;
            }
            return rightSide;
        }

        /// <summary>
        /// Depth-first search: each child is tested before its own subtree, and the first
        /// structural match found is returned.
        /// </summary>
        private LanguageElement FindReplaceNode(NodeList nodes, LanguageElement searchNode)
        {
            if (nodes == null || searchNode == null)
                return null;

            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement childNode = nodes[i] as LanguageElement;
                if (ElementsAreEqual(childNode, searchNode))
                    return childNode;

                LanguageElement foundChildNode = FindReplaceNode(childNode, searchNode);
                if (foundChildNode != null)
                    return foundChildNode;
            }
            return null;
        }

        /// <summary>
        /// Searches the ordinary nodes before the detail nodes, so a match among Nodes takes
        /// precedence.
        /// </summary>
        private LanguageElement FindReplaceNode(LanguageElement parent, LanguageElement searchNode)
        {
            if (parent == null || searchNode == null)
                return null;

            LanguageElement result = FindReplaceNode(parent.Nodes, searchNode);
            if (result != null)
                return result;

            result = FindReplaceNode(parent.DetailNodes, searchNode);
            if (result != null)
                return result;            
            return null;
        }

        /// <summary>
        /// For a variable that is a statement on its own, only that declaration is removed.
        /// Otherwise the whole enclosing statement is removed, because AddSourceStatement re-emits
        /// a rewritten copy of it. The parent's range is the fallback when no statement is found.
        /// </summary>
        private SourceRange GetActiveElementDeletionRange(ObjectCreationExpression active)
        {
            if (active == null)
                return SourceRange.Empty;

            if (IsStatementVariable(active.Parent) == false)
            {
                LanguageElement parentStatement = GetParentStatement(active);
                if (parentStatement != null)
                {
                    SourceRange parentStatementRange = parentStatement.Range;
                    return parentStatementRange.Clone();
                }
            }
            return active.Parent.Range.Clone();
        }

        /// <summary>
        /// Accepts the creation itself, any element nested inside a creation, or a variable whose
        /// initial value is a creation; this is how a caret on a declaration's name is resolved.
        /// </summary>
        private ObjectCreationExpression GetActiveObjectExpression(LanguageElement element)
        {
            if (element == null)
                return null;

            ObjectCreationExpression result = element as ObjectCreationExpression;
            if (result == null)
                result = element.GetParent(LanguageElementType.ObjectCreationExpression) as ObjectCreationExpression;
            if (result == null)
            {
                InitializedVariable variable = element as InitializedVariable;
                if (variable != null)
                    result = variable.Expression as ObjectCreationExpression;
            }
            return result;
        }

        /// <summary>
        /// Builds one member assignment. The left side is tempVar.Member when a temporary is used,
        /// a dot-qualified member reference with an empty qualifier inside a With block, and
        /// otherwise either the code of the assignment's left side or varName, followed by the
        /// member.
        /// </summary>
        private Assignment GetAssignment(ElementBuilder builder, ObjectCreationExpression active, ObjectInitializerExpression initilizer, MemberInitializerExpression init, string varName, bool tempVarIsNeeded)
        {
            if (builder == null || initilizer == null || init == null)
                return null;

            object leftSide;
            string name = init.Name;
            Expression rightSide = init.Value;
            
            // A value that is a reference qualified by a member access is looked up among the
            // other initializer entries by name, and the matching entry's value is substituted
            // when one is found.
            if ( (rightSide is ElementReferenceExpression) &&
                 (rightSide is IHasQualifier) &&
                 (((IHasQualifier)rightSide).Qualifier is MemberAccessExpression)
               )
                rightSide = FindInitializer(initilizer.Initializers, rightSide);

            if (tempVarIsNeeded)
                leftSide = GetTempVarName(active) + SolriNex.Language.TypeAccessOperator + name;
            else if (Options.CreateWithBlock)
                leftSide = new QualifiedElementReference(new MemberAccessExpression(), name, SourceRange.Empty);
            else
            {
                if ((active.Parent as Assignment) != null)
                {
                    Expression elementCopy = (((Assignment) active.Parent).LeftSide.Clone() as Expression);
                    leftSide = SolriNex.Language.GenerateExpressionCode(elementCopy) + 
                               SolriNex.Language.TypeAccessOperator + name;
                } else 
                    leftSide = varName + SolriNex.Language.TypeAccessOperator + name;
            }
            Assignment result = builder.BuildAssignment(leftSide, rightSide);
            // Each comment on the initializer entry is cloned as a preceding line comment attached
            // to the new assignment, so comments move with their members.
            if (init.CommentCount > 0)
            {
                foreach (Comment comment in init.Comments)
                {
                    Comment commentCopy = comment.Clone() as Comment;
                    commentCopy.CommentType = CommentType.Line;
                    commentCopy.IsDetailNode = true;
                    commentCopy.Position = SupportElementPosition.Preceding;
                    commentCopy.SetTarget(result);
                    result.AddComment(commentCopy);
                }
            }
            return result;
        }

        /// <summary>
        /// Walks up from the element's parent to the first non-detail node that implements
        /// IStatement; it returns null if the parent chain ends first and examines at most 100
        /// ancestors.
        /// </summary>
        private LanguageElement GetParentStatement(LanguageElement element)
        {
            if (element == null)
                return null;

            LanguageElement result = element.Parent;
            for (int safety = 0; safety < 100; safety++)
            {
                if (result == null)
                    break;
                if ((result as IStatement) != null && (result.IsDetailNode == false))
                    break;
                result = result.Parent;
            }
            return result;
        }

        /// <summary>
        /// Reuses the declared variable's name or the assignment target's name. Otherwise it forms
        /// "new" plus the creation's name, made unique within the enclosing member, so a name Foo
        /// yields newFoo unless that name is already taken. The result is passed through
        /// TextCommands.Link.
        /// </summary>
        private string GetVariableName(ObjectCreationExpression active)
        {
            string result = string.Empty;
            if (active == null)
                return result;

            Variable variable = active.Parent as Variable;
            if (variable != null)
                result = variable.Name;
            else if (active.Parent as Assignment != null)
                  result = (active.Parent as Assignment).LeftSide.Name;
            else
            {
                result = "new" + active.Name;
                LanguageElement methodSource = active.GetParentMethodOrPropertyOrEvent();
                result = NameCollision.GetUniqueNameInsideScope(methodSource, result);
            }
            return TextCommands.Link(result);
        }

        /// <summary>
        /// Collects the ranges of existing references to the variable that receives the object,
        /// bound to the document. For an assignment, the variable is found from the left side's
        /// declaration, and its declaration name is added as well.
        /// </summary>
        private SourceRangeCollection GetVariableReferencesRanges(TextDocument document, ObjectCreationExpression active)
        {
            SourceRangeCollection result = new SourceRangeCollection();
            if (document == null || active == null)
                return result;

            Variable variable = active.Parent as Variable;
            Assignment assignment = null;
            if (variable == null)
            {
                assignment = active.Parent as Assignment;
                if (assignment != null)
                    variable = assignment.LeftSide.GetDeclaration(true) as Variable;
                if (variable != null)
                {
                    SourceRange localVariableRange = variable.NameRange;
                    localVariableRange.BindToCode(document);
                    result.Add(localVariableRange);
                }
            }
            if (variable == null)
                return result;

            ReferenceSearcher searcher = new ReferenceSearcher();
            LanguageElement scopeElement = variable.GetParentMethodOrAccessor();
            LanguageElementCollection referencesList = searcher.FindReferences(scopeElement, variable);
            // A null result from the searcher makes this method return null rather than an empty
            // collection; SetupReferencesLinks treats both the same way.
            if (referencesList == null)
                return null;
            foreach (LanguageElement reference in referencesList)
            {
                // The assignment's own left side is skipped because that text is deleted and
                // regenerated.
                if (assignment != null && assignment.LeftSide.Range == reference.Range)
                    continue;
                SourceRange referenceRange = reference.Range.Clone();
                referenceRange.BindToCode(document);
                result.Add(referenceRange);
            }
            return result;
        }

        /// <summary>
        /// Produces "tempVar", or a variant that is unique inside the enclosing method or accessor,
        /// wrapped with TextCommands.MultiLink.
        /// </summary>
        private string GetTempVarName(ObjectCreationExpression active)
        {
            string result = string.Empty;
            if (active == null)
                return result;

            result = "tempVar";
            LanguageElement methodSource = active.GetParentMethodOrAccessor();
            return TextCommands.MultiLink(NameCollision.GetUniqueNameInsideScope(methodSource, result));
        }

        /// <summary>
        /// Returns true when the assignment target and the created object resolve to types with
        /// different full names, e.g. Base b; b = new Derived { X = 1 }. In that case the members
        /// are set through a temporary of the created type. Unresolved types give false.
        /// </summary>
        private bool IsBaseTypeUsedInAssignment(ObjectCreationExpression active)
        {
            Assignment assignment = active.Parent as Assignment;
            if (assignment == null)
                return false;

            Expression leftSide = assignment.LeftSide;
            ITypeElement leftType = leftSide.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            ITypeElement rightType = active.ObjectType.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (leftType == null || rightType == null)
                return false;

            return leftType.FullName != rightType.FullName;
        }

        /// <summary>
        /// A variable counts as a statement only when it is not a detail node of another element.
        /// </summary>
        private bool IsStatementVariable(LanguageElement parent)
        {
            if (parent == null)
                return false;
            return ((parent as Variable != null) && (parent.IsDetailNode == false));
        }

        /// <summary>
        /// Compares the lists pairwise by position, checking only names and recursing into both
        /// node lists; a null list on either side, or a null child, fails the comparison.
        /// </summary>
        private bool NodesAreEqual(NodeList x, NodeList y)
        {
            if (x == null || y == null)
                return false;
            if (x.Count != y.Count)
                return false;
            for (int i = 0; i < x.Count; i++)
            {
                LanguageElement xChild = x[i] as LanguageElement;
                LanguageElement yChild = y[i] as LanguageElement;
                if (xChild == null || yChild == null)
                    return false;
                if (xChild.Name != yChild.Name)
                    return false;
                if (NodesAreEqual(xChild.Nodes, yChild.Nodes) == false)
                    return false;
                if (NodesAreEqual(xChild.DetailNodes, yChild.DetailNodes) == false)
                    return false;

            }
            return true;
        }

        /// <summary>
        /// Swaps the copy of the creation inside the cloned statement for a reference to varName,
        /// using the detail-node or normal-node replacement that matches where the old node sits.
        /// </summary>
        private void ReplaceOldNode(LanguageElement parentStatementClone, ObjectCreationExpression activeClone, string varName)
        {
            if (parentStatementClone == null || activeClone == null || string.IsNullOrEmpty(varName))
                return;

            LanguageElement oldNode = FindReplaceNode(parentStatementClone, activeClone);
            if (oldNode == null)
                return;

            LanguageElement newNode = new ElementReferenceExpression(varName);
            LanguageElement parent = oldNode.Parent;
            if (oldNode.IsDetailNode)
            {
                parent.ReplaceDetailNode(oldNode, newNode);
                return;
            }
            parent.ReplaceNode(oldNode, newNode);
        }

        /// <summary>
        /// Takes the first linked identifier found in the inserted expansion and adds every
        /// non-point reference range to its list, then invalidates the list so the added ranges
        /// take effect.
        /// </summary>
        private void SetupReferencesLinks(TextDocument document, SourceRange expansionRange, SourceRangeCollection varReferencesRanges)
        {
            if (document == null || varReferencesRanges == null || varReferencesRanges.Count == 0)
                return;

            ILinkedIdentifier[] identifiers = SolriNex.LinkedIdentifiers.Find(document, expansionRange);
            if (identifiers == null || identifiers.Length == 0)
                return;

            ILinkedIdentifierList referencesList = identifiers[0].List;
            if (referencesList == null)
                return;
            foreach (SourceRange referenceRange in varReferencesRanges)
            {
                if (referenceRange.IsPoint)
                    continue;
                referencesList.Add(referenceRange);
            }
            referencesList.Invalidate(); 
        }
        
        /// <summary>
        /// The order of the three Add calls fixes the output order: construction, then member
        /// assignments, then the trailing statement. The final line terminator is removed before
        /// the code is inserted at the start of the deleted range.
        /// </summary>
        private string ConvertToCreateSet(ObjectCreationExpression active, bool tempVarIsNeeded)
        {
            if (active == null)
                return string.Empty;

            string varName = GetVariableName(active);
            ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
            AddInitializedVariable(builder, active, varName, tempVarIsNeeded);
            AddPropertyInitializer(builder, active, varName, tempVarIsNeeded);
            AddSourceStatement(builder, active, varName, tempVarIsNeeded);
            string resultCode = builder.GenerateCode();
            return SolriNex.StrUtil.RemoveLastLineTerminator(resultCode);
        }

        /// <summary>
        /// Every decision, range and piece of generated code is computed from the unedited tree
        /// before DeleteText runs; the insertion then starts where the deleted text began.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, ObjectCreationExpression active)
        {
            if (document == null || active == null)
                return;

            bool tempVarIsNeeded = IsBaseTypeUsedInAssignment(active);
            SourceRange activeElementDeletionRange = GetActiveElementDeletionRange(active);
            SourceRangeCollection varReferencesRanges = GetVariableReferencesRanges(document, active);
            string convertedCode = ConvertToCreateSet(active, tempVarIsNeeded);
            document.DeleteText(activeElementDeletionRange);

            SourceRange expansionRange = SolriNex.TextExpansions.Insert(document,
                                                                        activeElementDeletionRange.Start,
                                                                        convertedCode,
                                                                        false,
                                                                        true);
            // Runs last because it needs the range returned by the insertion.
            SetupReferencesLinks(document, expansionRange, varReferencesRanges);
        }

        /// <summary>
        /// Reloads from OptConvertToCreateSet, replacing the cached instance.
        /// </summary>
        private ConvertToCreateSetOptions LoadOptions()
        {
            _Options = OptConvertToCreateSet.LoadOptions();
            return _Options;
        }

        /// <summary>
        /// Lazily loads the options on first access; CreateWithBlock is read from here by both
        /// AddPropertyInitializer and GetAssignment.
        /// </summary>
        public ConvertToCreateSetOptions Options
        {
            get
            {
                if (_Options == null)
                    _Options = LoadOptions();
                return _Options;
            }
        }
            
        //Event Handlers

        private void rpConverToCreate_CheckAvailability(
            object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            // Availability is recomputed from scratch on each event; nothing is cached between
            // checks.
            ea.Availability = GetAvailability(ea);
        }

        private void rpConverToCreate_Apply(
            object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            // Resolves the creation the same way availability does; a null result makes
            // ApplyRefactoring return without changes.
            ObjectCreationExpression active = GetActiveObjectExpression(ea.Element);
            ApplyRefactoring(ea.TextDocument, active);
        }

        private void ConvertToCreateSetPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Reloads only when the changed pages include this plug-in's options page.
            if (ea.OptionsPages.Contains(typeof(OptConvertToCreateSet)))
                LoadOptions();
        }

        private void rpConverToCreate_PreparePreview(
            object sender, DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea)
        {
            ObjectCreationExpression active = GetActiveObjectExpression(ea.Element);
            if (active == null)
                return;

            SourceRange deletionRange;
            // The preview strikes out the whole declaration for a statement variable, but only the
            // creation expression in other contexts, even though applying the refactoring removes
            // the whole enclosing statement there.
            if (IsStatementVariable(active.Parent))
            {
                SourceRange parentRange = active.Parent.Range;
                deletionRange = parentRange.Clone();
            }
            else
                deletionRange = active.Range.Clone();
            ea.AddStrikethrough(deletionRange);
        }
        
    }
}
