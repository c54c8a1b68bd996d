using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;


namespace Refactor_Loops
{
    /// <summary>
    /// Describes the plug-in to the host; the fifth string matches the ProviderName set in
    /// InitializeComponent.
    /// </summary>
    [
        DevExpress.SolriNex.Core.PlugInDescription("Refactor_Loops",
        "Contains convertion features for all kinds of loops.",
        "Example Tools",
        "",
        "For to ForEach",
        "")
    ]

    public class ForToForEachPlugIn : StandardPlugIn
    {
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

        /// <summary>
        /// Used as the foreach variable name when no enclosing method or accessor is found. Also
        /// used as the suffix that makes a candidate name unique or moves it off a keyword or
        /// built-in type name.
        /// </summary>
        private const string STR_DefaultForEachVarName = "Item";
        /// <summary>
        /// Full type name that resolved collection types are compared against; a type that is, or
        /// implements, this interface is accepted as a foreach source.
        /// </summary>
        private const string STR_SystemIEnumerable = "System.Collections.IEnumerable";
        #region User Interface Method

        /// <summary>
        /// Overwrites the literal hint, description and display strings set by the designer with
        /// the ones held by UI.ForToForEach.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpForToForEach.ActionHintText = DevExpress.Refactor.Core.UI.ForToForEach.Name;
            rpForToForEach.Description = DevExpress.Refactor.Core.UI.ForToForEach.Description;
            rpForToForEach.DisplayName = DevExpress.Refactor.Core.UI.ForToForEach.Name;
        }
        #endregion


        public ForToForEachPlugIn()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates rpForToForEach; before that call the
            // field is still null.
            LoadUserInterfaceText();
        }

        #region Component Designer generated code
        /// <summary>
        /// Refactoring provider whose CheckAvailability, PreparePreview, HidePreview and Apply
        /// events lead into every other method here.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpForToForEach;

        /// Required by the Component Designer 
        private System.ComponentModel.IContainer components;

        /// NOTE: The following procedure is required by the Component Designer
        /// It can be modified using the Component Designer.  
        /// Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpForToForEach = new RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpForToForEach)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpForToForEach
            // 
            this.rpForToForEach.ActionHintText = "$For to ForEach";
            this.rpForToForEach.AutoActivate = true;
            this.rpForToForEach.AutoUndo = true;
            this.rpForToForEach.Description = "$Converts active For loop to ForEach loop.";
            this.rpForToForEach.ProviderName = "For to ForEach";
            this.rpForToForEach.Register = true;
            this.rpForToForEach.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpForToForEach_CheckAvailability);
            this.rpForToForEach.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpForToForEach_PreparePreview);
            this.rpForToForEach.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpForToForEach_HidePreview);
            this.rpForToForEach.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpForToForEach_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpForToForEach)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion

        /// <summary>
        /// Active document cached on first use; InitializeFields clears it, so each check or apply
        /// fetches the document again.
        /// </summary>
        private TextDocument _TextDocument;
        private ElementBuilder _ElementBuilder;
        /// <summary>
        /// Clone of the collection expression taken from the loop condition during validation;
        /// later naming, typing and code generation all read it, so validation must run first.
        /// </summary>
        private Expression _ForLoopExpression;
        /// <summary>
        /// Iterator name and declared type, stored only when AreValidLoopArguments succeeds; they
        /// are reused to rebuild the index counter.
        /// </summary>
        private string _ForLoopIteratorVarName;
        private string _ForLoopIteratorVarType;
        /// <summary>
        /// Base candidate name for the foreach variable, kept so later numbered candidates can
        /// extend it.
        /// </summary>
        private string _ForEachVarName;
        /// <summary>
        /// Element type computed for the preview, so paint and range collection can recognise
        /// redundant variables of that type.
        /// </summary>
        private string _ForEachVarType;

        /// <summary>
        /// Name of the last element-typed local found in an array loop; references to it are then
        /// treated like collection[i] accesses.
        /// </summary>
        private string _RedundantVariableName;
        /// <summary>
        /// Set only when the resolved collection type is an array type; only then are element-typed
        /// locals in the body treated as redundant.
        /// </summary>
        private bool _IsArrayExpressionType;

        /// <summary>
        /// Clone of the loop under preview, kept between PreparePreview and HidePreview for
        /// previews, invalidation and painting.
        /// </summary>
        private For _ActiveFor;

        /// <summary>
        /// Guards the foreground paint subscription so the handler is added once and removed once.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;

        /// <summary>
        /// Generated foreach code without the optional index preamble, saved by GenerateForEachLoop
        /// for the preview header.
        /// </summary>
        private string _CodePreviewWindowText;
        /// <summary>
        /// Preview windows currently shown, so HideCodePreviewWindows can close each one.
        /// </summary>
        private ArrayList _CodePreviews;
        /// <summary>
        /// SourceRange values of every collection[i] access (and redundant variable reference)
        /// found for the preview; painted with strike-through and insert marks.
        /// </summary>
        private ArrayList _IndexerRanges;

        /// <summary>
        /// The refactoring is offered only with no text selected and the caret on the loop's
        /// opening part, from the loop start up to (but not at) the start of its first detail.
        /// </summary>
        private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, For activeFor)
        {
            if (selection == null || caretPos == SourcePoint.Empty || activeFor == null || activeFor.FirstDetail == null)
                return false;

            // Any existing selection rules the refactoring out, even if the caret is otherwise in
            // place.
            if (selection.Exists)
                return false;

            SourcePoint start = activeFor.FirstDetail.Range.Start;
            // Range from the loop start to the first detail; the check after it excludes the
            // detail's start, so a caret on that exact point is rejected.
            SourceRange forRest = new SourceRange(activeFor.Range.Start, start);

            if (forRest.Contains(caretPos) && caretPos != start)
                return true;

            return false;
        }

        /// <summary>
        /// Handles an initializer that assigns to an already declared variable, such as "i = 0".
        /// The variable must have a local declaration, and it may only be used inside the loop body
        /// as an indexer or method call. The right side must be the literal 0. The iterator type is
        /// taken from that declaration.
        /// </summary>
        private bool AreValidLoopInitializationSides(Expression leftSide, Expression rightSide, out string iteratorVarType)
        {
            iteratorVarType = string.Empty;

            if (leftSide == null || rightSide == null)
                return false;

            BaseVariable declaration = SolriNex.Refactoring.FindLocalDeclaration(leftSide) as BaseVariable;
            if (declaration == null)
                return false;

            IForStatement forStatement = null;
            // Walks up from the left side and stops at the first ancestor whose parent is a for
            // statement, so the nearest enclosing loop is the one checked.
            for (IElement fsParent = leftSide; forStatement == null && fsParent != null; fsParent = fsParent.Parent)
                forStatement = fsParent.Parent as IForStatement;

            if (!AreValidIteratorReferences(declaration, forStatement))
                return false;

            iteratorVarType = declaration.MemberType;
            return IsValidLoopInitializationExpression(rightSide);
        }

        /// <summary>
        /// Searches the declaration's scope for references to the iterator. References starting
        /// before the loop's block code are skipped. A reference starting after that block makes
        /// the check fail, because the variable is used after the loop. A reference inside the
        /// block passes only when its parent is an indexer expression or a method call. With no
        /// references at all, the check passes.
        /// </summary>
        private bool AreValidIteratorReferences(BaseVariable declaration, IForStatement forStatement)
        {
            if (declaration == null || forStatement == null || forStatement.Ranges == null || forStatement.Ranges.Count == 0)
                return false;

            DelimiterCapableBlock forBlock = forStatement as DelimiterCapableBlock;
            if (forBlock == null || forBlock.BlockCodeRange.IsEmpty)
                return false;

            IElement declarationScope = declaration.Parent;
            if (declarationScope == null)
                return false;

            SourceRange forLoopCode = forBlock.BlockCodeRange;
            ReferenceSearcher searcher = new ReferenceSearcher();

            IElementCollection references = searcher.FindLiteReferences(declarationScope, declaration);
            if (references == null || references.Count == 0)
                return true;

            // Example: with "int i; for (i = 0; ...) { Use(items[i]); } Log(i);" the reference in
            // Log(i) starts after the block, so the loop is rejected.
            foreach (IElement element in references)
            {
                if (element == null || element.NameRanges == null || element.NameRanges.Count == 0)
                    continue;

                SourceRange nameRange = element.NameRanges[0].ToSourceRange();

                if (nameRange.StartsBefore(forLoopCode.Start.Line, forLoopCode.Start.Offset))
                    continue;

                if (nameRange.StartsAfter(forLoopCode.End.Line, forLoopCode.End.Offset))
                    return false;

                IElement parent = element.Parent;

                if (parent == null || !(parent is IIndexerExpression || parent is IMethodCallExpression || parent is IMethodCallStatement))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only the literal 0 is accepted, checked by the primitive expression's name; "i = 1" or
        /// "i = start" fail.
        /// </summary>
        private bool IsValidLoopInitializationExpression(Expression expression)
        {
            if (expression == null)
                return false;

            if (!(expression is PrimitiveExpression))
                return false;

            PrimitiveExpression primitiveExp = (PrimitiveExpression) expression;
            if (primitiveExp.Name == "0")
                return true;

            return false;
        }

        /// <summary>
        /// Declaration form, such as "int i = 0": the type comes from the declaration itself.
        /// Unlike the assignment forms, no reference search is done.
        /// </summary>
        private bool IsValidLoopInitialization(InitializedVariable initialization, out string iteratorVarType)
        {
            iteratorVarType = string.Empty;

            if (initialization == null)
                return false;

            iteratorVarType = initialization.MemberType;

            Expression varExpression = initialization.Expression;
            if (varExpression == null)
                return false;

            return IsValidLoopInitializationExpression(varExpression);
        }

        private bool IsValidLoopInitialization(AssignmentExpression initialization, out string iteratorVarName, out string iteratorVarType)
        {
            iteratorVarName = string.Empty;
            iteratorVarType = string.Empty;

            if (initialization == null || initialization.LeftSide == null)
                return false;

            Expression leftSide = initialization.LeftSide;
            iteratorVarName = leftSide.Name;

            Expression rightSide = initialization.RightSide;
            if (rightSide == null)
                return false;

            return AreValidLoopInitializationSides(leftSide, rightSide, out iteratorVarType);
        }

        private bool IsValidLoopInitialization(Assignment initialization, out string iteratorVarName, out string iteratorVarType)
        {
            iteratorVarName = string.Empty;
            iteratorVarType = string.Empty;

            if (initialization == null || initialization.LeftSide == null)
                return false;

            Expression leftSide = initialization.LeftSide;
            iteratorVarName = leftSide.Name;

            Expression rightSide = initialization.Expression;
            if (rightSide == null)
                return false;

            return AreValidLoopInitializationSides(leftSide, rightSide, out iteratorVarType);
        }

        /// <summary>
        /// Dispatches on the initializer kind. The name is first taken from the element itself; the
        /// two assignment overloads then replace it with the left side's name. Any other kind is
        /// rejected.
        /// </summary>
        private bool IsValidLoopInitialization(LanguageElement initialization, out string iteratorVarName, out string iteratorVarType)
        {
            iteratorVarName = string.Empty;
            iteratorVarType = string.Empty;

            if (initialization == null)
                return false;

            iteratorVarName = initialization.Name;

            if (initialization is InitializedVariable)
                return IsValidLoopInitialization((InitializedVariable) initialization, out iteratorVarType);
            else if (initialization is AssignmentExpression)
                return IsValidLoopInitialization((AssignmentExpression) initialization, out iteratorVarName, out iteratorVarType);
            else if (initialization is Assignment && IsValidLoopInitialization((Assignment) initialization, out iteratorVarName, out iteratorVarType))
                return true;

            return false;
        }

        /// <summary>
        /// Decides whether the expression compared against the iterator names an enumerable
        /// collection. As a side effect it stores a clone of it in _ForLoopExpression, even when
        /// the check then fails.
        /// </summary>
        private bool IsValidLoopConditionRightExpressionType(Expression rightSide)
        {
            if (rightSide == null)
                return false;

            // The first child node, when it is an Expression, is taken as the collection;
            // otherwise the whole expression is used.
            Expression rightExpression = rightSide.FirstChild as Expression;
            if (rightExpression == null)
                rightExpression = rightSide;

            _ForLoopExpression = (Expression) rightExpression.Clone();
            // The clone is reattached under the original expression so that later declaration
            // lookups can start from it.
            _ForLoopExpression.SetParent(rightSide);

            SourceTreeResolverOptions options = new SourceTreeResolverOptions();
            SourceTreeResolver resolver = new SourceTreeResolver(options);

            // Resolution order: an exact IEnumerable match is accepted. Next, a type reference is
            // accepted if it is an array (which also marks _IsArrayExpressionType) or has the
            // "array`1" signature. Otherwise its element type is resolved and checked below for
            // implementing IEnumerable.
            IElement type = rightExpression.Resolve(resolver);
            if (type == null)
                return false;

            if (type.FullName == STR_SystemIEnumerable)
                return true;
            else if (type.ElementType == LanguageElementType.TypeReferenceExpression)
            {
                ITypeReferenceExpression typeReference = (ITypeReferenceExpression) type;
                if (typeReference.IsArrayType)
                {
                    _IsArrayExpressionType = true;
                    return true;
                }
                else if (typeReference.FullSignature == "array`1")
                    return true;

                // For a type reference that is neither kind of array, its element type is
                // resolved, and that result is tested in the ITypeElement check that follows.
                ITypeReferenceExpression referenceElementType = typeReference.GetElementType();
                type = resolver.ResolveType(referenceElementType);
            }

            if (type is ITypeElement)
            {
                if (((ITypeElement) type).Is(STR_SystemIEnumerable))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The left side of the condition must be a plain reference whose name equals the iterator
        /// name, as in "i &lt; ...".
        /// </summary>
        private bool IsValidLoopConditionLeftExpression(Expression leftSide, string iteratorVarName)
        {
            if (leftSide == null || iteratorVarName == null)
                return false;

            if (!(leftSide is ElementReferenceExpression))
                return false;

            if (((ElementReferenceExpression)leftSide).Name == iteratorVarName)
                return true;

            return false;
        }

        private bool IsValidLoopConditionRightExpression(ElementReferenceExpression rightSide)
        {
            if (rightSide == null)
                return false;

            return IsValidLoopConditionRightExpressionType(rightSide);
        }

        /// <summary>
        /// Accepts only "X - 1" with a literal 1 on the right, and then checks X as the collection.
        /// Example: in "i &lt;= items.Count - 1", X is "items.Count".
        /// </summary>
        private bool IsValidLoopConditionRightExpression(BinaryOperatorExpression binaryExpression)
        {
            if (binaryExpression == null)
                return false;

            if (binaryExpression.BinaryOperator != BinaryOperatorType.Subtract)
                return false;

            Expression leftSide = binaryExpression.LeftSide;
            Expression rightSide = binaryExpression.RightSide;

            if (leftSide == null || rightSide == null)
                return false;

            if (!(rightSide is PrimitiveExpression) || rightSide.Name != "1")
                return false;

            return IsValidLoopConditionRightExpressionType(leftSide);
        }

        /// <summary>
        /// Loops that carry a ToExpression are checked only through that expression, which must
        /// have the same "X - 1" shape.
        /// </summary>
        private bool IsValidLoopConditionToExpression(For activeFor)
        {
            if (activeFor == null)
                return false;

            BinaryOperatorExpression toExpression = activeFor.ToExpression as BinaryOperatorExpression;
            if (toExpression == null)
                return false;

            return IsValidLoopConditionRightExpression(toExpression);
        }

        /// <summary>
        /// With "&lt;", the right side must be a reference or a SizeOf whose type reference is a
        /// reference. With "&lt;=", it must be "X - 1". Any other operator, such as "&gt;" or "!=",
        /// is rejected.
        /// </summary>
        private bool AreValidLoopConditionOperation(RelationalOperation relationalOperation, string iteratorVarName)
        {
            if (relationalOperation == null || SolriNex.StrUtil.IsNullOrEmpty(iteratorVarName))
                return false;

            Expression left = relationalOperation.LeftSide;
            Expression right = relationalOperation.RightSide;

            if (left == null || right == null)
                return false;

            if (!IsValidLoopConditionLeftExpression(left, iteratorVarName))
                return false;

            if (relationalOperation.RelationalOperator == RelationalOperator.LessThan)
            {
                if (right is ElementReferenceExpression)
                    return IsValidLoopConditionRightExpression((ElementReferenceExpression) right);
                else if (right is SizeOfExpression)
                    return IsValidLoopConditionRightExpression(((SizeOfExpression) right).TypeReference as ElementReferenceExpression);
            }
            else if (relationalOperation.RelationalOperator == RelationalOperator.LessOrEqual)
                return IsValidLoopConditionRightExpression(right as BinaryOperatorExpression);

            return false;
        }

        private bool IsValidLoopCondition(For activeFor, string iteratorVarName)
        {
            if (activeFor == null || SolriNex.StrUtil.IsNullOrEmpty(iteratorVarName))
                return false;

            // A ToExpression takes precedence; in that case the Condition is not examined.
            if (activeFor.ToExpression != null)
                return IsValidLoopConditionToExpression(activeFor);

            Expression condition = activeFor.Condition;
            if (condition == null)
                return false;

            if (!(condition is RelationalOperation))
                return false;

            RelationalOperation relationalOperation = (RelationalOperation) condition;
            return AreValidLoopConditionOperation(relationalOperation, iteratorVarName);
        }

        /// <summary>
        /// Accepts "i + 1" or "1 + i", matched by comparing operand names with the iterator name
        /// and "1".
        /// </summary>
        private bool IsValidLoopIncrementExpression(BinaryOperatorExpression binaryExpression, string iteratorVarName)
        {
            if (binaryExpression == null)
                return false;

            Expression leftSide = binaryExpression.LeftSide;
            Expression rightSide = binaryExpression.RightSide;

            if (leftSide == null || rightSide == null)
                return false;

            if (leftSide.Name == iteratorVarName && rightSide.Name == "1")
                return true;
            else if (leftSide.Name == "1" && rightSide.Name == iteratorVarName)
                return true;

            return false;
        }

        /// <summary>
        /// A unary increment is valid when the incremented expression has the iterator's name.
        /// </summary>
        private bool IsValidLoopIncrement(UnaryIncrement increment, string iteratorVarName)
        {
            if (increment == null || iteratorVarName == null)
                return false;

            Expression expression = increment.Expression;
            if (expression == null)
                return false;

            if (expression.Name == iteratorVarName)
                return true;

            return false;
        }

        /// <summary>
        /// Accepts "i += 1", or a plain assignment whose right side is "i + 1" or "1 + i"; the left
        /// side must be the iterator.
        /// </summary>
        private bool IsValidLoopIncrement(AssignmentExpression assignment, string iteratorVarName)
        {
            if (assignment == null || iteratorVarName == null)
                return false;

            Expression left = assignment.LeftSide;
            Expression right = assignment.RightSide;

            if (left == null || right == null)
                return false;

            if (left.Name != iteratorVarName)
                return false;

            if (assignment.AssignmentOperator == AssignmentOperatorType.PlusEquals && right.Name == "1")
                return true;
            else if (assignment.AssignmentOperator == AssignmentOperatorType.Assignment && IsValidLoopIncrementExpression(right as BinaryOperatorExpression, iteratorVarName))
                return true;

            return false;
        }

        private bool IsValidLoopIncrement(LanguageElement increment, string iteratorVarName)
        {
            if (increment == null || iteratorVarName == null)
                return false;

            if (increment is UnaryIncrement)
                return IsValidLoopIncrement((UnaryIncrement) increment, iteratorVarName);
            else if (increment is AssignmentExpression)
                return IsValidLoopIncrement((AssignmentExpression) increment, iteratorVarName);

            return false;
        }

        /// <summary>
        /// Top-level loop shape check. It requires exactly one initializer starting at 0 and a
        /// condition bounded by the collection. The step must be absent or 1 when there is a
        /// ToExpression; otherwise there must be exactly one valid incrementor when Incrementors is
        /// present. Iterator name and type are stored only after every part passes.
        /// </summary>
        private bool AreValidLoopArguments(For activeFor)
        {
            if (activeFor == null)
                return false;

            if (activeFor.Initializers == null || activeFor.Initializers.Count != 1)
                return false;

            string iteratorVarName;
            string iteratorVarType;
            if (!IsValidLoopInitialization(activeFor.Initializers[0], out iteratorVarName, out iteratorVarType))
                return false;

            if (!IsValidLoopCondition(activeFor, iteratorVarName))
                return false;

            // When neither a ToExpression nor an Incrementors list is present, no step check is
            // made.
            if (activeFor.ToExpression != null)
            {
                if (activeFor.StepExpression != null && activeFor.StepExpression.Name != "1")
                    return false;
            }
            else if (activeFor.Incrementors != null)
            {
                if (activeFor.Incrementors.Count != 1)
                    return false;

                if (!IsValidLoopIncrement(activeFor.Incrementors[0], iteratorVarName))
                    return false;
            }

            _ForLoopIteratorVarName = iteratorVarName;
            _ForLoopIteratorVarType = iteratorVarType;
            return true;
        }

        /// <summary>
        /// Recursively searches nodes for a collection[i] access (or redundant variable reference)
        /// that lies inside the left side of its nearest enclosing assignment. A matching node is
        /// not searched further down, because it counts as an element access as a whole.
        /// </summary>
        private bool AssignmentsToElementsExistInNodes(NodeList nodes)
        {
            if (nodes == null || nodes.Count == 0)
                return false;

            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement childNode = (LanguageElement) nodes[i];
                if (childNode != null)
                {
                    if (ElementInsideIndexerExpression(childNode))
                    {
                        Assignment assignment = childNode.GetParent(LanguageElementType.Assignment) as Assignment;
                        if (assignment != null)
                        {
                            Expression left = assignment.LeftSide;
                            if (left != null)
                            {
                                // Example: in "items[i].X = 5" the access items[i] lies within the
                                // left side "items[i].X", so an element write is reported.
                                if (left.Range.Contains(childNode.Range))
                                    return true;
                            }
                        }
                    }
                    else if (AssignmentsToElementsExist(childNode))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Covers both the child nodes and the detail nodes of the element, so accesses in either
        /// list are found.
        /// </summary>
        private bool AssignmentsToElementsExist(LanguageElement element)
        {
            if (element == null)
                return false;

            if (AssignmentsToElementsExistInNodes(element.Nodes))
                return true;

            return AssignmentsToElementsExistInNodes(element.DetailNodes);
        }

        /// <summary>
        /// Returns true only when the element type resolves to a struct and the loop writes through
        /// an element access. A foreach iteration variable of struct type is a read-only copy, so
        /// such writes cannot be carried over.
        /// </summary>
        private bool IsNotImmutableStruct(For activeFor, string varType)
        {
            if (activeFor == null || SolriNex.StrUtil.IsNullOrEmpty(varType))
                return false;

            ITypeElement typeStruct = SolriNex.Source.FindType(varType);
            if (typeStruct == null)
                return false;

            if (!(typeStruct is IStructElement))
                return false;

            return AssignmentsToElementsExist(activeFor);
        }

        /// <summary>
        /// Runs the shape checks first because they set _ForLoopExpression. The parameter lookup
        /// that follows reads that field to find the element type and variable name.
        /// </summary>
        private bool CanConvertForToForEach(For activeFor)
        {
            if (activeFor == null)
                return false;

            if (!AreValidLoopArguments(activeFor))
                return false;

            string varName, varType;
            Expression loopExpression;

            // A loop whose element type or variable name cannot be worked out is not offered.
            GetForEachLoopParameters(activeFor, out varName, out varType, out loopExpression);
            if (SolriNex.StrUtil.IsNullOrEmpty(varName) || SolriNex.StrUtil.IsNullOrEmpty(varType) || loopExpression == null)
                return false;

            if (IsNotImmutableStruct(activeFor, varType))
                return false;

            return true;
        }

        /// <summary>
        /// Returns Available only when the element is a For, the caret and selection fit, the
        /// language and version check passes, and the loop can be converted; any other case yields
        /// None.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;

            For activeFor = ea.Element as For;
            if (activeFor == null)
                return RefactoringAvailability.None;

            if (!IsValidSelection(ea.TextView.Selection, ea.Caret, activeFor))
                return RefactoringAvailability.None;

            // Not offered for C++ when the VSSettings version is below the VS2003 constant.
            if (SolriNex.Language.IsCPlusPlus && SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2003))
                return RefactoringAvailability.None;

            if (CanConvertForToForEach(activeFor))
                return RefactoringAvailability.Available;

            return RefactoringAvailability.None;
        }

        /// <summary>
        /// Clears the state left over from an earlier check or apply, so each availability check
        /// starts fresh. _RedundantVariableName must be cleared, since matching of element accesses
        /// compares names against it.
        /// </summary>
        private void InitializeFields()
        {
            _TextDocument = null;
            _ElementBuilder = null;

            _ForLoopExpression = null;
            _IsArrayExpressionType = false;
            _ForEachVarType = string.Empty;
            _RedundantVariableName = string.Empty;
            _ForLoopIteratorVarName = string.Empty;
            _ForLoopIteratorVarType = string.Empty;
        }

        public TextDocument TextDocument
        {
            get
            {
                if (_TextDocument == null)
                    _TextDocument = SolriNex.Documents.ActiveTextDocument;

                return _TextDocument;
            }
        }

        private string GetDocumentText(SourceRange textRange)
        {
            return TextDocument.GetText(textRange);
        }

        private void RemoveDocumentTexT(SourceRange textRange)
        {
            TextDocument.DeleteText(textRange);
        }

        private ElementBuilder ElementBuilder
        {
            get
            {
                if (_ElementBuilder == null)
                    _ElementBuilder = SolriNex.Language.GetActiveElementBuilder();

                return _ElementBuilder;
            }
        }

        /// <summary>
        /// Makes a plural collection name singular. "t" or "T" becomes "item", "Categories" becomes
        /// "Category" and "items" becomes "item". The length guards keep a bare "ies" or "s" from
        /// becoming "y" or empty, so "ies" goes to the "s" branch and becomes "ie".
        /// </summary>
        private string GetIteratorName(string name)
        {
            if (name == null || name == string.Empty)
                return string.Empty;

            string iteratorName = name;

            if (iteratorName.ToLower() == "t")
                iteratorName = "item";

            else if (iteratorName.EndsWith("ies") && iteratorName.Length > 3)
                iteratorName = iteratorName.Substring(0, iteratorName.Length - 3) + "y";

            else if (iteratorName.EndsWith("s") && iteratorName.Length > 1)
                iteratorName = iteratorName.Substring(0, iteratorName.Length - 1);

            return iteratorName;
        }

        /// <summary>
        /// Builds the first candidate from the collection expression's name through the
        /// "FormatLocalName" string and then makes it singular. A keyword or built-in type name
        /// gets "Item" appended. The result is stored as the base for later numbered candidates.
        /// </summary>
        private string GetFirstAvailableIteratorVarName(string typeName)
        {
            if (typeName == null)
                return string.Empty;

            string name = SolriNex.Strings.Get("FormatLocalName", _ForLoopExpression.Name);
            name = GetIteratorName(name);

            if (SolriNex.Language.IsKeyword(name) || (SolriNex.Language.IsBuiltInType(name)))
                name = string.Format("{0}{1}", name, STR_DefaultForEachVarName);

            _ForEachVarName = name;
            return name;
        }

        /// <summary>
        /// Candidate sequence for a base name b: index 0 gives b, 1 gives b + "Item", 2 gives b +
        /// "Item2", and so on. Square brackets around an escaped base are removed before a suffix
        /// is added.
        /// </summary>
        private string GetNextIteratorVarNameByIndex(int index, string typeName)
        {
            if (index == 0)
                return GetFirstAvailableIteratorVarName(typeName);

            if (_ForEachVarName.StartsWith("[") && _ForEachVarName.EndsWith("]"))
                _ForEachVarName = _ForEachVarName.Substring(1, _ForEachVarName.Length - 2);

            string templIndex = index == 1 ? string.Empty : index.ToString();
            return string.Format("{0}{1}{2}", _ForEachVarName, STR_DefaultForEachVarName, templIndex);
        }

        /// <summary>
        /// Tries candidates in order until one matches neither a variable nor a parameter of the
        /// scope. Each clash moves to the next index and restarts the comparison.
        /// </summary>
        private string GetForEachVariableNameInScope(AccessSpecifiedElement scope, string typeName)
        {
            if (scope == null)
                return STR_DefaultForEachVarName;

            int index = 0;
            string name;
            bool indexExists;
            bool hasArgs = scope is IHasParameters;

            do
            {
                indexExists = true;
                name = GetNextIteratorVarNameByIndex(index, typeName);

                foreach (Variable variable in scope.AllVariables)
                {
                    if (variable.Name == name)
                    {
                        indexExists = false;
                        index++;
                        break;
                    }
                }

                if (hasArgs)
                {
                    foreach (Param param in ((IHasParameters) scope).Parameters)
                    {
                        if (param.Name == name)
                        {
                            indexExists = false;
                            index++;
                            break;
                        }
                    }
                }

            } while (!indexExists);

            return name;
        }

        /// <summary>
        /// The scope is the enclosing method or accessor; without one the fixed default name is
        /// returned.
        /// </summary>
        private string GetForEachVariableName(For activeFor, string typeName)
        {
            if (activeFor == null || typeName == null)
                return STR_DefaultForEachVarName;

            AccessSpecifiedElement scope = activeFor.GetParentMethodOrAccessor() as AccessSpecifiedElement;
            if (scope == null)
                return STR_DefaultForEachVarName;

            return GetForEachVariableNameInScope(scope, typeName);
        }

        /// <summary>
        /// Follows the Qualifier chain to its end and returns that name. For a reference C
        /// qualified by B, which is qualified by A, the result is "A". Without a qualifier, the
        /// reference's own name is returned.
        /// </summary>
        private string GetResultTypeReferenceName(TypeReferenceExpression memberTypeReference)
        {
            if (memberTypeReference == null)
                return string.Empty;

            ReferenceExpressionBase clone = (ReferenceExpressionBase) memberTypeReference.Clone();
            if (clone == null)
                return string.Empty;

            ReferenceExpressionBase resultExp = clone;
            while (clone.Qualifier != null)
            {
                resultExp = (ReferenceExpressionBase) clone.Qualifier.Clone();
                clone = (ReferenceExpressionBase) clone.Qualifier;
            }

            return resultExp.Name;
        }

        /// <summary>
        /// Works out the element type name from the collection's declaration. For a generic type,
        /// the first type argument is generated as code, such as "Customer" from a list of
        /// Customer. For a non-generic type, the full signature is used, without its namespace for
        /// arrays. A declaration without a type falls back to its member type reference, or to the
        /// language's object type.
        /// </summary>
        private string GetDeclarationTypeName(IElement type)
        {
            string typeName = string.Empty;

            if (type == null)
                return typeName;

            if (type is IHasType)
            {
                ITypeReferenceExpression typeReference = ((IHasType) type).Type;

                // The element type is taken before the generic test, so an array's element type is
                // what gets tested and named.
                typeReference = typeReference.GetElementType();
                if (typeReference.IsGeneric)
                {
                    ITypeReferenceExpression genericType = typeReference.TypeArguments[0];
                    if (genericType != null)
                        return SolriNex.Language.GenerateExpressionCode(genericType.ToLanguageElement() as Expression);
                }
                else
                {
                    typeName = typeReference.FullSignature;
                    if (((IHasType) type).Type.IsArrayType)
                        return SolriNex.Source.StripNamespace(typeName);
                }
            }

            if (!SolriNex.StrUtil.IsNullOrEmpty(typeName))
            {
                // Dots are swapped for the language's type access operator before the type lookup.
                typeName = typeName.Replace(".", SolriNex.Language.TypeAccessOperator);

                ITypeElement typeElement = SolriNex.Source.FindType(typeName);
                // A found type that is not IEnumerable is used as is. Otherwise the
                // "EnumerableType" string built from the name is preferred when it is not empty.
                if (typeElement != null && !typeElement.Is(STR_SystemIEnumerable))
                    return typeName;

                string genericEnumerable = SolriNex.Strings.Get("EnumerableType", typeName);
                if (!SolriNex.StrUtil.IsNullOrEmpty(genericEnumerable))
                    return genericEnumerable;

                return typeName;
            }

            Member result = LanguageElementRestorer.ConvertToLanguageElement(type) as Member;
            if (result == null)
            {
                TypeReferenceExpression refObj = SolriNex.Language.GetObjectTypeReferenceExpression();
                return SolriNex.Language.GenerateExpressionCode(refObj);
            }

            return GetResultTypeReferenceName(result.MemberTypeReference);
        }

        /// <summary>
        /// Depends on _ForLoopExpression from validation; without a declaration for it, the type is
        /// empty and CanConvertForToForEach refuses the loop.
        /// </summary>
        private string GetForEachVariableType(For activeFor)
        {
            if (activeFor == null)
                return string.Empty;

            IElement declaration = SolriNex.Source.GetDeclaration(_ForLoopExpression);
            if (declaration == null)
                return string.Empty;

            return GetDeclarationTypeName(declaration);
        }

        /// <summary>
        /// The type is computed before the name, because the name lookup receives it. The name is
        /// wrapped by TextCommands.Link; the preview later strips the «Link( … )» tags again.
        /// </summary>
        private void GetForEachLoopParameters(For activeFor, out string varName, out string varType, out Expression loopExpression)
        {
            varName = string.Empty;
            varType = string.Empty;
            loopExpression = null;

            if (activeFor == null)
                return;

            varType = GetForEachVariableType(activeFor);
            varName = TextCommands.Link(GetForEachVariableName(activeFor, varType));
            loopExpression = _ForLoopExpression;
        }

        /// <summary>
        /// Name compared against indexer expressions: the full signature for references, otherwise
        /// the expression's source text.
        /// </summary>
        private string GetForLoopExpressionName()
        {
            if (_ForLoopExpression == null)
                return string.Empty;

            if (_ForLoopExpression is ReferenceExpressionBase)
                return ((ReferenceExpressionBase)_ForLoopExpression).FullSignature;

            return TextDocument.GetText(_ForLoopExpression.Range);
        }

        /// <summary>
        /// Swaps the node for a snippet holding the new variable name, in the parent's detail list
        /// or in its normal node list, whichever holds the node.
        /// </summary>
        private void ReplaceForLoopNode(LanguageElement node, string varName)
        {
            if (node == null || varName == null)
                return;

            LanguageElement parent = node.Parent;

            if (!node.IsDetailNode)
                parent.ReplaceNode(node, new SnippetExpression(varName));
            else
                parent.ReplaceDetailNode(node, new SnippetExpression(varName));
        }

        /// <summary>
        /// Matches "collection[i]" accesses (name equal to the collection expression, first
        /// detail is the iterator) and references to the removed array-element variable.
        /// </summary>
        private bool ElementInsideIndexerExpression(LanguageElement element)
        {
            if (element == null)
                return false;

            string varExpressionName = GetForLoopExpressionName();
            if (element is IndexerExpression && element.Name == varExpressionName &&
                element.FirstDetail != null && element.FirstDetail.Name == _ForLoopIteratorVarName)
                return true;
            else if (element is ElementReferenceExpression && element.Name == _RedundantVariableName)
                return true;

            return false;
        }

        /// <summary>
        /// Walks the loop body in order. Redundant variables are removed first, which also records
        /// their name, so later references to them are replaced like collection[i]. Element
        /// accesses are replaced with the new variable; any other node is searched recursively.
        /// </summary>
        private void ReplaceForLoopNodes(NodeList nodes, string varType, string varName)
        {
            if (nodes == null || nodes.Count == 0 || varType == null || varName == null)
                return;

            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement childNode = (LanguageElement) nodes[i];
                if (childNode != null)
                {
                    if (IsRedundantVariable(childNode, varType))
                    {
                        nodes.Remove(childNode);
                        // After the removal the next node moves into slot i, so the index steps
                        // back to avoid skipping it.
                        i--;
                    }
                    else if (ElementInsideIndexerExpression(childNode))
                        ReplaceForLoopNode(childNode, varName);
                    else
                        ReplaceForLoopReferences(childNode, varType, varName);
                }
            }
        }

        private void ReplaceForLoopReferences(LanguageElement element, string varType, string varName)
        {
            if (element == null || varType == null || varName == null)
                return;

            ReplaceForLoopNodes(element.Nodes, varType, varName);
            ReplaceForLoopNodes(element.DetailNodes, varType, varName);
        }

        /// <summary>
        /// Returns the loop's block code range, or an empty range without a loop.
        /// </summary>
        private SourceRange GetForLoopCodeRange(For activeFor)
        {
            if (activeFor == null)
                return SourceRange.Empty;

            return activeFor.BlockCodeRange;
        }

        /// <summary>
        /// Copies the body nodes for the new foreach. When the old index is still read elsewhere,
        /// "i = i + 1" is appended at the end, so the index keeps matching the current element
        /// position.
        /// </summary>
        private LanguageElementCollectionBase GetForLoopNodes(NodeList nodes, bool iteratorVariableUsesInCode)
        {
            LanguageElementCollectionBase resultNodes = new LanguageElementCollectionBase();

            if (nodes == null || nodes.Count == 0)
                return resultNodes;

            resultNodes.AddRange(nodes);

            if (iteratorVariableUsesInCode)
            {
                Expression right = new BinaryOperatorExpression(new SnippetExpression(_ForLoopIteratorVarName),
                    BinaryOperatorType.Add, new PrimitiveExpression("1"));

                Assignment idxIncrement = ElementBuilder.BuildAssignment(_ForLoopIteratorVarName, right);
                resultNodes.Add(idxIncrement);
            }

            return resultNodes;
        }

        /// <summary>
        /// Name of the first initializer, or empty when there is none.
        /// </summary>
        private string GetForLoopIteratorVarName(For forLoop)
        {
            if (forLoop == null)
                return string.Empty;

            if (forLoop.Initializers == null || forLoop.Initializers.Count == 0 || forLoop.Initializers[0] == null)
                return string.Empty;

            return forLoop.Initializers[0].Name;
        }

        /// <summary>
        /// Only array loops have redundant variables: any Variable node of the element type. Its
        /// name is recorded as a side effect, which is why callers must visit the declaration
        /// before its uses.
        /// </summary>
        private bool IsRedundantVariable(LanguageElement node, string varType)
        {
            if (node == null || varType == null)
                return false;

            if (_IsArrayExpressionType && node is Variable && ((Variable) node).MemberType == varType)
            {
                _RedundantVariableName = node.Name;
                return true;
            }

            return false;
        }

        /// <summary>
        /// A reference counts as real use when it has a parent, is not part of the loop's details,
        /// and its parent is not a collection[i] access. Example: "Log(i)" counts; "items[i]" does
        /// not.
        /// </summary>
        private bool IteratorReferencesUsesInCode(For forLoop, IElementCollection references)
        {
            if (forLoop == null || references == null || references.Count == 0)
                return false;

            foreach (IElement element in references)
            {
                LanguageElement node = element.ToLanguageElement();
                if (node != null)
                {
                    LanguageElement parent = node.Parent;
                    if (parent != null && !forLoop.HasInDetails(node) && !ElementInsideIndexerExpression(parent))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the iterator's Variable, either from a declaring initializer or through the local
        /// declaration of an assigned one, and searches for its references within the loop.
        /// </summary>
        private bool IteratorVariableUsesInCode(For forLoop)
        {
            if (forLoop == null)
                return false;

            if (forLoop.Initializers == null || forLoop.Initializers.Count == 0 || forLoop.Initializers[0] == null)
                return false;

            Variable var = forLoop.Initializers[0] as Variable;
            if (var == null)
            {
                Expression leftSide = null;
                if (forLoop.Initializers[0] is Assignment)
                    leftSide = ((Assignment) forLoop.Initializers[0]).LeftSide;
                else if (forLoop.Initializers[0] is AssignmentExpression)
                    leftSide = ((AssignmentExpression) forLoop.Initializers[0]).LeftSide;
                if (leftSide != null)
                    var = SolriNex.Refactoring.FindLocalDeclaration(leftSide) as Variable;
            }
            if (var == null)
                return false;

            IElementCollection references = var.FindAllReferences(forLoop);
            return IteratorReferencesUsesInCode(forLoop, references);
        }

        /// <summary>
        /// Generates code for the element and removes the trailing line terminator.
        /// </summary>
        private string GenerateElement(LanguageElement element)
        {
            if (element == null)
                return string.Empty;

            string result = SolriNex.Language.GenerateElement(element);
            return SolriNex.StrUtil.RemoveLastLineTerminator(result);
        }

        /// <summary>
        /// If the index is still needed, a declaration "i = 0" of the original type is put before
        /// the loop, or an assignment "i = 0" when the index was declared before the loop. The
        /// preview text is saved without that declaration.
        /// </summary>
        private string GenerateForEachLoop(For forLoop, string varType, string forEachVarName, Expression loopExpression, bool iteratorVariableUsesInCode)
        {
            // Builds the foreach from the element type, the marked-up variable name and the
            // collection, then adds the body nodes that were already rewritten in the cloned loop.
            ForEach foreachResult = ElementBuilder.BuildForEach(varType, forEachVarName, loopExpression);
            foreachResult.AddNodes(GetForLoopNodes(forLoop.Nodes, iteratorVariableUsesInCode));

            // The preview text is captured here, before the optional index preamble is put in
            // front.
            string foreachCode = _CodePreviewWindowText = GenerateElement(foreachResult);

            if (iteratorVariableUsesInCode)
            {
                LanguageElement zeroVariable;
                if (forLoop.Initializers[0] is Variable)
                    zeroVariable = new InitializedVariable(_ForLoopIteratorVarType, _ForLoopIteratorVarName, new PrimitiveExpression("0"));
                else
                    zeroVariable = ElementBuilder.BuildAssignment(_ForLoopIteratorVarName, new PrimitiveExpression("0"));
                return SolriNex.Language.GenerateElement(zeroVariable) + foreachCode;
            }
            else
                return foreachCode;
        }

        /// <summary>
        /// The iterator-use check runs on the original loop before the clone is rewritten, so
        /// references are found in the untouched tree. Caret and block anchor markers are placed
        /// around the variable name in the expansion text.
        /// </summary>
        private string GetForEachLoopFromFor(For activeFor, For forLoop, string varName, string varType, Expression loopExpression)
        {
            if (activeFor == null || forLoop == null || varName == null || varType == null || loopExpression == null)
                return string.Empty;

            string forLoopIteratorVarName = GetForLoopIteratorVarName(forLoop);
            bool iteratorVariableUsesInCode = IteratorVariableUsesInCode(activeFor);

            ReplaceForLoopReferences(forLoop, varType, varName);
            string foreachVariableIteratorVarName = TextCommands.Caret + varName + TextCommands.BlockAnchor;
            return GenerateForEachLoop(forLoop, varType, foreachVariableIteratorVarName, loopExpression, iteratorVariableUsesInCode);
        }

        /// <summary>
        /// The loop is cloned so that rewriting the body leaves the live tree unchanged. The clone
        /// is given the original's parent so that lookups walking up from it see the same context.
        /// </summary>
        private string GetForEachLoop(For activeFor)
        {
            string varName, varType;
            Expression loopExpression;

            GetForEachLoopParameters(activeFor, out varName, out varType, out loopExpression);

            For forLoop = (For) activeFor.Clone();
            forLoop.SetParent(activeFor.Parent);

            return GetForEachLoopFromFor(activeFor, forLoop, varName, varType, loopExpression);
        }

        /// <summary>
        /// Removes the old loop text, then inserts the new code at the same start point as a text
        /// expansion, so the Link, Caret and BlockAnchor commands in it are handled.
        /// </summary>
        private void ForToForEach(SourceRange forLoopRange, string forEachLoop)
        {
            if (forLoopRange == SourceRange.Empty || forEachLoop == null)
                return;

            TextDocument.DeleteText(forLoopRange);
            SolriNex.TextExpansions.Insert(TextDocument, forLoopRange.Start, forEachLoop, false, true);
        }

        /// <summary>
        /// The range is cloned before generation, because GetForEachLoop and ForToForEach work with
        /// other objects and the document is about to change.
        /// </summary>
        private void ApplyRefactoring(For activeFor)
        {
            if (activeFor == null)
                return;

            SourceRange forLoopRange = activeFor.Range.Clone();

            string forEachLoop = GetForEachLoop(activeFor);
            ForToForEach(forLoopRange, forEachLoop);
        }

        #region Event Handlers
        /// <summary>
        /// Each check starts from cleared fields and refills them through GetAvailability; Apply
        /// later reads what this step stored.
        /// </summary>
        private void rpForToForEach_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// Fields are reset in finally, so a failure during apply leaves no stale state for the
        /// next check.
        /// </summary>
        private void rpForToForEach_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            try
            {
                ApplyRefactoring(ea.Element as For);
            }
            finally
            {
                InitializeFields();
            }
        }

        /// <summary>
        /// Collects the range of each collection[i] access, or redundant variable reference, in the
        /// body, searching into other nodes recursively. Redundant variable declarations themselves
        /// are skipped; this relies on _ForEachVarType having been set by CreateCodePreviewWindows.
        /// </summary>
        private void GetIndexerExpresssionRangesInNodes (ArrayList list, NodeList nodes, string varName)
        {
            if (list == null || nodes == null || nodes.Count == 0 || varName == null)
                return;

            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement childNode = (LanguageElement) nodes[i];
                if (childNode != null && !IsRedundantVariable(childNode, _ForEachVarType))
                {
                    if (ElementInsideIndexerExpression(childNode))
                        list.Add(childNode.Range);
                    else
                        GetIndexerExpresssionRanges(list, childNode, varName);
                }
            }
        }

        /// <summary>
        /// Searches both the node and the detail node lists of the element.
        /// </summary>
        private void GetIndexerExpresssionRanges(ArrayList list, LanguageElement element, string varName)
        {
            if (list == null || element == null || varName == null)
                return;

            GetIndexerExpresssionRangesInNodes(list, element.Nodes, varName);
            GetIndexerExpresssionRangesInNodes(list, element.DetailNodes, varName);
        }

        #region Code Preview Creation
        /// <summary>
        /// Computes the element type and name, then generates the foreach only to fill
        /// _CodePreviewWindowText; the returned string is not used. Only the first line, the new
        /// header, is shown at the top of the loop, with markup removed. A further window shows the
        /// plain variable name at each element access.
        /// </summary>
        private void CreateCodePreviewWindows(RefactoringPreviewEventArgs ea)
        {
            if (_ActiveFor == null)
                return;

            _CodePreviews = new ArrayList();

            string varName, varType;
            Expression loopExpression;

            GetForEachLoopParameters(_ActiveFor, out varName, out varType, out loopExpression);
            _ForEachVarType = varType;

            GetForEachLoop(_ActiveFor);
            if (SolriNex.StrUtil.IsNullOrEmpty(_CodePreviewWindowText) )
                return;

            // Without a CRLF in the generated text, nothing is shown and the indexer ranges are
            // not rebuilt.
            int index = _CodePreviewWindowText.IndexOf("\r\n");
            if (index == -1)
                return;

            string text = _CodePreviewWindowText.Substring(0, index);
            SolriNex.StrUtil.RemoveTextTags(ref text, "«Link(", ")»");
            text = text.Replace(TextCommands.Caret, string.Empty);
            text = text.Replace(TextCommands.BlockAnchor, string.Empty);

            CodePreviewWindow preview = new CodePreviewWindow(ea.TextView, _ActiveFor.Range.Top);
            preview.AddHighlightedCode(text);
            preview.ShowPreview();
            _CodePreviews.Add(preview);

            _IndexerRanges = new ArrayList();
            GetIndexerExpresssionRanges(_IndexerRanges, _ActiveFor, varName);
            // The variable name is stripped of its Link tags here, after it has been passed on for
            // range collection.
            SolriNex.StrUtil.RemoveTextTags(ref varName, "«Link(", ")»");

            for (int i = 0 ; i < _IndexerRanges.Count; i++)
            {
                SourceRange range = (SourceRange) _IndexerRanges[i];
                CodePreviewWindow indexerPreview = new CodePreviewWindow(ea.TextView, range.Start);
                indexerPreview.AddHighlightedCode(varName);
                indexerPreview.ShowPreview();
                _CodePreviews.Add(indexerPreview);
            }
        }
        #endregion

        /// <summary>
        /// Hides each shown window and drops the list, so a second call does nothing.
        /// </summary>
        private void HideCodePreviewWindows()
        {
            if (_CodePreviews == null)
                return;

            for (int ind = 0 ; ind < _CodePreviews.Count; ind++)
            {
                CodePreviewWindow preview = _CodePreviews[ind] as CodePreviewWindow;
                if (preview != null)
                    preview.HidePreview();
            }

            _CodePreviews = null;
        }

        /// <summary>
        /// Works on a clone of the selected loop, reattached to the original parent. Subscribes to
        /// foreground painting once, invalidates the loop area so it gets repainted, and then
        /// builds the preview windows.
        /// </summary>
        private void rpForToForEach_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            _ActiveFor = ea.Element as For;
            _ActiveFor = (For) _ActiveFor.Clone();
            _ActiveFor.SetParent(ea.Element.Parent);

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);

            CreateCodePreviewWindows(ea);
        }

        /// <summary>
        /// Invalidation must come before _ActiveFor is cleared, because InvalidatePreviews returns
        /// at once when it is null. Removing a new delegate instance works because delegates
        /// compare equal by target and method.
        /// </summary>
        private void rpForToForEach_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            HideCodePreviewWindows();

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);

            _ActiveFor = null;
        }

        /// <summary>
        /// Repaints the loop's screen rectangle, enlarged on every side; with a space width of 7
        /// pixels, it grows by 14 pixels left and right and by one line height above and below.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (_ActiveFor == null)
                return;

            int horzSpace = ea.TextView.SpaceWidth * 2;
            int vertSpace = ea.TextView.LineHeight;

            Rectangle invalidRect = ea.TextView.GetRectangleFromLanguageElement(_ActiveFor);
            invalidRect.Inflate(horzSpace, vertSpace);
            ea.TextView.Invalidate(invalidRect);
        }


        /// <summary>
        /// Strikes through the loop's opening part and any redundant declarations among its direct
        /// child nodes. Each element access is struck through and marked with an insert symbol at
        /// its top.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_ActiveFor == null || _ActiveFor.LastDetail == null)
                return;

            using (InsertSymbol insert = new InsertSymbol())
            using (StrikeThrough strike = new StrikeThrough())
            {
                strike.TextView = ea.TextView;
                strike.FillColor = RefactorColors.StrikeThrough;
                SourcePoint end = _ActiveFor.LastDetail.Range.End;
                // The strike range runs from the loop start to one column past the end of the last
                // detail.
                strike.Range = new SourceRange(_ActiveFor.Range.Start, new SourcePoint(end.Line, end.Offset + 1));
                strike.Paint(ea.Graphics);

                for (int childNodeInd = 0; childNodeInd < _ActiveFor.NodeCount; childNodeInd++)
                {
                    LanguageElement childNode = (LanguageElement) _ActiveFor.Nodes[childNodeInd];
                    // Only direct children are checked here, so a redundant declaration nested
                    // deeper in the body is not struck through.
                    if (IsRedundantVariable(childNode, _ForEachVarType))
                    {
                        strike.Range = childNode.Range;
                        strike.Paint(ea.Graphics);
                    }
                }

                insert.TextView = ea.TextView;
                insert.FillColor = RefactorColors.InsertSymbol;

                if (_IndexerRanges != null)
                {
                    for (int i = 0 ; i < _IndexerRanges.Count; i++)
                    {
                        SourceRange range = (SourceRange) _IndexerRanges[i];
                        strike.Range = range;
                        strike.Paint(ea.Graphics);
                        insert.Point = range.Top;
                        insert.Paint(ea.Graphics);
                    }
                }
            }
        }
        #endregion
    }
}
