/*
 * Offers an editor refactoring that rewrites a ternary conditional expression, or a call named iif
 * or if with three arguments, into an explicit if/else statement. On each availability check, the
 * stored fields are reset, the target is located from the element under the caret, and the
 * selection or caret position is validated. On apply, the nearest non-parenthesis parent of the
 * conditional is found. Code is then generated to match that parent's kind, and the document text
 * is replaced inside one undo unit. The preview keeps a clone of the conditional and paints
 * highlights over its condition and branches until the preview is hidden.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.Refactor.Core.UI;
using System.Drawing;

namespace Refactor_Statements {
    using ZenmeRix = DevExpress.ZenmeRix;
    /// <summary>
    /// Behavior is driven by the four RefactoringProvider events wired in InitializeComponent. The
    /// fields below carry state between those events, so handler order matters: CheckAvailability
    /// resets state, Apply generates and inserts code, and PreparePreview and HidePreview bracket
    /// the paint subscription.
    /// </summary>
    public class ConditionalToIfPlugIn : StandardPlugIn {
        /// <summary>
        /// Type name used for the generated variable when neither branch of the conditional
        /// resolves to a type.
        /// </summary>
        private const string STR_Object = "object";
        /// <summary>
        /// Base name for a generated variable. It is formatted as a local name and then made unique
        /// in GetVariableName.
        /// </summary>
        private const string STR_DefauldVariableName = "condition";

        private IContainer components;
        /// <summary>
        /// Created lazily by the Resolver property. Cleared on every availability check, so each
        /// check after that builds a fresh resolver.
        /// </summary>
        private SourceTreeResolver _Resolver;
        /// <summary>
        /// Text put back where the conditional was deleted in the fallback case. Only
        /// GetIfStatementFromOthers sets it, and ReplaceOtherConditions reads it afterwards.
        /// </summary>
        private string _NewVariableName;
        /// <summary>
        /// Clone of the conditional taken when the preview starts. Painting and invalidation read
        /// it, and HidePreview sets it back to null.
        /// </summary>
        private ConditionalExpression _Conditional;
        private RefactoringProvider rpConditionalToIf;
        /// <summary>
        /// Tracks whether the paint handler is attached, so it is added at most once and removed
        /// only if it was added.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;

        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText writes to
        /// rpConditionalToIf, which is created there.
        /// </summary>
        public ConditionalToIfPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        private void LoadUserInterfaceText() {
            // Replaces the placeholder texts assigned in InitializeComponent with the values held
            // by ExpandTernaryExpression.
            rpConditionalToIf.Description = ExpandTernaryExpression.Description;
            rpConditionalToIf.DisplayName = ExpandTernaryExpression.Name;
            rpConditionalToIf.ActionHintText = ExpandTernaryExpression.ActionHintText;
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Creates the provider and attaches the availability, preview, hide and apply handlers.
        /// AutoUndo is off because the Apply handler opens and commits its own parent undo unit.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            rpConditionalToIf = new RefactoringProvider(components);
            ((ISupportInitialize)rpConditionalToIf).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            rpConditionalToIf.ActionHintText = "$Expand Ternary";
            rpConditionalToIf.AutoActivate = true;
            rpConditionalToIf.AutoUndo = false;
            rpConditionalToIf.Description = "$Expands active ternary expression to the if statement.";
            rpConditionalToIf.ProviderName = "Expand Ternary Expression";
            rpConditionalToIf.Register = true;
            rpConditionalToIf.CheckAvailability += new CheckAvailabilityEventHandler(rpConditionalToIfStatement_CheckAvailability);
            rpConditionalToIf.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpConditionalToIfStatement_PreparePreview);
            rpConditionalToIf.HidePreview += new HideRefactoringPreviewEventHandler(rpConditionalToIfStatement_HidePreview);
            rpConditionalToIf.Apply += new ApplyRefactoringEventHandler(rpConditionalToIfStatement_Apply);
            ((ISupportInitialize)rpConditionalToIf).EndInit();
            ((ISupportInitialize)this).EndInit();
        }

        /// <summary>
        /// With a selection, the selection must cover exactly the call's range. Without one, the
        /// caret must sit inside the called name. For example, a caret on "IIf" in IIf(a, b, c)
        /// qualifies, but a caret on b does not.
        /// </summary>
        private bool IsValidIIfSelection(LanguageElement iifMethodCall, TextViewSelection selection, SourcePoint caretPos) {
            if (iifMethodCall == null || selection == null)
                return false;

            if (selection.Exists) {
                if (iifMethodCall.Range == selection.LogicalRange)
                    return true;
            }
            else if (iifMethodCall.NameRange.Contains(caretPos))
                return true;

            return false;
        }

        /// <summary>
        /// Rejects a null target, a null selection or an empty caret point. With a selection, only
        /// an exact match counts. Without one, the caret is tested against GetAvailableRange
        /// instead of the conditional's full range.
        /// </summary>
        private bool IsValidSelection(ConditionalExpression conditional, TextViewSelection selection, SourcePoint caretPos) {
            if (conditional == null || selection == null || caretPos == SourcePoint.Empty)
                return false;

            SourceRange conditionalRange = conditional.Range;

            if (selection.Exists) {
                SourceRange selectionRange = selection.LogicalRange;

                if (selectionRange == conditionalRange)
                    return true;

                // Climbs only while the parent is a parenthesized expression, so selecting ((a ? b
                // : c)) offers two extra ranges to match: one for each pair of parentheses.
                for (LanguageElement parent = conditional.Parent; parent is ParenthesizedExpression; parent = parent.Parent) {
                    if (parent.Range == selectionRange)
                        return true;
                }
            }
            else if (GetAvailableRange(conditional).Contains(caretPos))
                return true;

            return false;
        }

        /// <summary>
        /// Returns the caret zone, which ends at the end of the condition. It starts at the
        /// assignment's left side, the return statement, or the declared variable's name, checked
        /// in that order. For x = c ? a : b, the zone covers "x = c" but not the branches. With no
        /// such ancestor, the whole conditional range is used.
        /// </summary>
        private SourceRange GetAvailableRange(ConditionalExpression conditional) {
            if (conditional == null)
                return SourceRange.Empty;

            Expression condition = conditional.Condition;

            if (condition == null)
                return SourceRange.Empty;

            SourcePoint limit = condition.Range.End;
            Assignment assignmentParent = conditional.GetParent(LanguageElementType.Assignment) as Assignment;

            if (assignmentParent != null)
                return new SourceRange(assignmentParent.LeftSide.Range.Start, limit);

            Return returnParent = conditional.GetParent(LanguageElementType.Return) as Return;

            if (returnParent != null)
                return new SourceRange(returnParent.Range.Start, limit);

            InitializedVariable variable = conditional.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;

            if (variable != null)
                return new SourceRange(variable.NameRange.Start, limit);

            return conditional.Range;
        }

        /// <summary>
        /// Depth-first search. Each element is tested first, then its Nodes, then its DetailNodes,
        /// and the first conditional found in that order wins. Null or empty lists yield null.
        /// </summary>
        private ConditionalExpression GetConditionalExpressionFromNodes(NodeList nodes) {
            if (nodes == null || nodes.Count == 0)
                return null;

            for(int i = 0; i < nodes.Count; i ++) {
                LanguageElement element = (LanguageElement)nodes[i];

                if (element == null)
                    continue;

                if (element is ConditionalExpression)
                    return (ConditionalExpression)element;

                ConditionalExpression conditional = GetConditionalExpressionFromNodes(element);

                if (conditional != null)
                    return conditional;
            }

            return null;
        }

        /// <summary>
        /// Child nodes are searched before detail nodes, so a conditional in the body takes
        /// priority over one in the element's details.
        /// </summary>
        private ConditionalExpression GetConditionalExpressionFromNodes(LanguageElement element) {
            if (element == null)
                return null;

            ConditionalExpression conditional = GetConditionalExpressionFromNodes(element.Nodes);

            if (conditional != null)
                return conditional;

            return GetConditionalExpressionFromNodes(element.DetailNodes);
        }

        /// <summary>
        /// Checks three places in turn: the element itself, then an enclosing conditional, then a
        /// downward search. The downward search starts from the parent when that parent is an
        /// assignment, method call, variable or return, and from the element otherwise. For
        /// example, a caret on x in x = c ? a : b finds the conditional through the assignment's
        /// children.
        /// </summary>
        private ConditionalExpression GetConditionalExpression(LanguageElement element) {
            if (element == null)
                return null;

            if (element is ConditionalExpression)
                return (ConditionalExpression)element;

            ConditionalExpression result = element.GetParent(LanguageElementType.ConditionalExpression) as ConditionalExpression;

            if (result != null)
                return result;

            LanguageElement parent = element.Parent;
            LanguageElement parentStatement = (parent is Assignment
                || parent is MethodCall
                || parent is Variable
                || parent is Return
                ) ? parent : element;

            return GetConditionalExpressionFromNodes(parentStatement);
        }

        /// <summary>
        /// Accepts the call expression itself or a method reference whose parent is a call.
        /// Anything else yields null.
        /// </summary>
        private MethodCallExpression GetMethodCallExpression(LanguageElement element) {
            if (element == null)
                return null;

            if (element is MethodCallExpression)
                return (MethodCallExpression)element;

            if (element is MethodReferenceExpression)
                return element.Parent as MethodCallExpression;

            return null;
        }

        /// <summary>
        /// The name check ignores case. Exactly three detail nodes are required, because the
        /// getters read the condition, the true value and the false value from detail indexes 0, 1
        /// and 2.
        /// </summary>
        private bool AvailableOnIIfMethodCall(LanguageElement element, TextViewSelection selection, SourcePoint caretPos) {
            if (element == null || selection == null)
                return false;

            MethodCallExpression methodCallExpression = GetMethodCallExpression(element);

            if (methodCallExpression == null)
                return false;

            string name = methodCallExpression.Name.ToLower();

            if (name != "iif" && name != "if")
                return false;

            if (methodCallExpression.DetailNodeCount != 3)
                return false;

            return IsValidIIfSelection(methodCallExpression, selection, caretPos);
        }

        /// <summary>
        /// The conditional path is tried first. The iif/if call path is considered only when no
        /// conditional is found around or under the element.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if (ea == null)
                return RefactoringAvailability.Unavailable;

            ConditionalExpression conditional = GetConditionalExpression(ea.Element);

            if (conditional == null) {
                if (AvailableOnIIfMethodCall(ea.Element, ea.TextView.Selection, ea.Caret))
                    return RefactoringAvailability.FullyAvailable;

                return RefactoringAvailability.Unavailable;
            }

            if (!IsValidSelection(conditional, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.Unavailable;

            // A conditional anywhere inside a lambda expression is refused, even when the
            // selection is valid.
            if (conditional.GetParent(LanguageElementType.LambdaExpression) != null)
                return RefactoringAvailability.Unavailable;

            return RefactoringAvailability.FullyAvailable;
        }

        /// <summary>
        /// A null or empty type produces an implicit variable declaration. A null name adds
        /// nothing.
        /// </summary>
        private void AddVariableToConditional(ElementBuilder elementBuilder, string memberType, string name) {
            if (elementBuilder == null || name == null)
                return;

            if (SolriNex.StrUtil.IsNullOrEmpty(memberType)) {
                elementBuilder.AddImplicitVariable(null, name, null);
                return;
            }

            elementBuilder.AddVariable(null, memberType, name);
        }

        /// <summary>
        /// Builds an if whose body assigns the true value with the original operator. For example,
        /// x += c ? a : b yields if (c) x += a.
        /// </summary>
        private void AddIfStatement(ElementBuilder elementBuilder, LanguageElement conditional, Expression expression, AssignmentOperatorType operatorType) {
            Expression condition = GetConditionExpression(conditional);
            If ifStatement = elementBuilder.AddIf(null, condition);
            ifStatement.AddNode(elementBuilder.BuildAssignment(expression, GetTrueExpression(conditional), operatorType));
        }

        private void AddElseStatement(ElementBuilder elementBuilder, LanguageElement conditional, Expression expression, AssignmentOperatorType operatorType) {
            Else elseStatement = elementBuilder.AddElse(null);
            elseStatement.AddNode(elementBuilder.BuildAssignment(expression, GetFalseExpression(conditional), operatorType));
        }

        /// <summary>
        /// The if must be added before the else, because the builder appends statements in call
        /// order and the else belongs to the preceding if.
        /// </summary>
        private void CreateIfStatement(ElementBuilder elementBuilder, LanguageElement conditional, Expression expression, AssignmentOperatorType operatorType) {
            AddIfStatement(elementBuilder, conditional, expression, operatorType);
            AddElseStatement(elementBuilder, conditional, expression, operatorType);
        }

        /// <summary>
        /// Dispatch on the first non-parenthesis parent. The four named kinds must stay in step
        /// with ReplaceConditional: those kinds replace the whole parent statement, while every
        /// other parent takes the variable-based path.
        /// </summary>
        private string ConditionalToIfStatement(LanguageElement conditional, LanguageElement parent) {
            if (conditional == null || parent == null)
                return string.Empty;

            if (parent is Assignment)
                return GetIfStatementFromAssignment(conditional, (Assignment)parent);

            if (parent is InitializedVariable)
                return GetIfStatementFromVariable(conditional, (InitializedVariable)parent);

            if (parent is Return)
                return GetIfStatementFromReturn(conditional, (Return)parent);

            if (parent is MethodCall)
                return GetIfStatementFromMethodCall(conditional, (MethodCall)parent);

            return GetIfStatementFromOthers(conditional);
        }

        /// <summary>
        /// Widens the range outward through each parenthesized wrapper. Deleting (c ? a : b)
        /// therefore also removes its parentheses, so no empty "()" is left behind.
        /// </summary>
        SourceRange GetConditionalDeletionRange(LanguageElement conditional) {
            SourceRange result = SourceRange.Empty;

            if (conditional == null)
                return result;

            result = conditional.Range;

            for (LanguageElement element = conditional.Parent; element is ParenthesizedExpression; element = element.Parent)
                result = element.Range;

            return result;
        }

        /// <summary>
        /// When the conditional has only two detail nodes, the test becomes a not-null comparison
        /// built on a clone of the condition. In that case GetTrueExpression uses the condition
        /// itself as the true value when TrueExpression is null. For the call form, detail node 0
        /// is the test.
        /// </summary>
        private Expression GetExpression(LanguageElement conditional) {
            Expression result = null;

            if (conditional is ConditionalExpression) {
                ConditionalExpression expression = conditional as ConditionalExpression;

                if (expression.DetailNodeCount == 2)
                    result = new IsNot(expression.Condition.Clone() as Expression, SolriNex.Language.GetNullReferenceExpression());
                else
                    result = expression.Condition;
            }
            else if (conditional is MethodCallExpression)
                result = conditional.DetailNodes[0] as Expression;

            return result;
        }

        /// <summary>
        /// Falls back to the condition when TrueExpression is null, which pairs with the not-null
        /// test built in GetExpression.
        /// </summary>
        private Expression GetTrueExpression(LanguageElement conditional) {
            if (conditional == null)
                return null;

            if (conditional is ConditionalExpression) {
                Expression expresion = ((ConditionalExpression)conditional).TrueExpression;

                if (expresion == null)
                    expresion = ((ConditionalExpression)conditional).Condition;

                return expresion;
            }
            else if (conditional is MethodCallExpression)
                return conditional.DetailNodes[1] as Expression;
            else
                return null;
        }

        /// <summary>
        /// For the call form, detail node 2 is the false value. This matches the three-argument
        /// requirement checked in AvailableOnIIfMethodCall.
        /// </summary>
        private Expression GetFalseExpression(LanguageElement conditional) {
            if (conditional == null)
                return null;

            if (conditional is ConditionalExpression)
                return ((ConditionalExpression)conditional).FalseExpression;
            else if (conditional is MethodCallExpression)
                return conditional.DetailNodes[2] as Expression;
            else
                return null;
        }

        /// <summary>
        /// Strips every layer of parentheses before cloning, so ((a &gt; b)) becomes a &gt; b in
        /// the generated if. The clone keeps the built statement apart from the original tree.
        /// </summary>
        private Expression GetConditionExpression(LanguageElement conditional) {
            if (conditional == null)
                return null;

            Expression result = GetExpression(conditional);

            if (result is ParenthesizedExpression) {
                for (; result is ParenthesizedExpression; result = ((ParenthesizedExpression)result).Expression) ;
            }

            return result.Clone() as Expression;
        }

        /// <summary>
        /// The base name is formatted through the "FormatLocalName" string and then made unique
        /// within the enclosing method, property or event. It is finally wrapped by the Link text
        /// command.
        /// </summary>
        private string GetVariableName(LanguageElement conditional) {
            if (conditional == null)
                return string.Empty;

            string result = STR_DefauldVariableName;
            result = SolriNex.Strings.Get("FormatLocalName", result);
            LanguageElement container = conditional.GetParentMethodOrPropertyOrEvent();
            result = NameCollision.GetUniqueNameInsideScope(container, result);
            return ZenmeRix.Constants.TextCommands.Link(result);
        }

        /// <summary>
        /// The true branch is resolved first and the false branch only if that fails. Either branch
        /// being null, or neither resolving, gives "object". Otherwise, the simple type name taken
        /// from the resolved element's full name is returned.
        /// </summary>
        private string GetVariableType(Expression trueExpression, Expression falseExpression) {

            if (trueExpression == null || falseExpression == null)
                return STR_Object;

            IElement element = null;

            element = trueExpression.Resolve(this.Resolver);

            if (element == null)
                element = falseExpression.Resolve(this.Resolver);

            if (element == null)
                return STR_Object;

            return SolriNex.Language.GetSimpleTypeName(element.FullName);
        }

        /// <summary>
        /// Walks the qualifier chain outward and prepends each name with the language's type access
        /// operator, skipping method-reference qualifiers. For A.B.Foo(...) with "." as the
        /// operator, the steps give "Foo", then "B.Foo", then "A.B.Foo".
        /// </summary>
        private string GetMethodCallName(MethodCall parent) {
            string result = string.Empty;

            if (parent == null)
                return result;

            result = parent.Name;

            ReferenceExpressionBase expression = parent.Qualifier as ReferenceExpressionBase;

            while (expression != null) {
                if (!(expression is IMethodReferenceExpression))
                    result = expression.Name + SolriNex.Language.TypeAccessOperator + result;

                expression = expression.Qualifier as ReferenceExpressionBase;
            }

            return result;
        }

        /// <summary>
        /// The if/else assigns to the original left side with the original operator. The Caret text
        /// command is prepended, so the caret lands at the start of the inserted code.
        /// </summary>
        private string GetIfStatementFromAssignment(LanguageElement conditional, Assignment assignment) {
            if (conditional == null || assignment == null)
                return string.Empty;

            ElementBuilder elementBuilder = ElementBuilder;
            CreateIfStatement(elementBuilder, conditional, assignment.LeftSide, assignment.AssignmentOperator);
            return ZenmeRix.Constants.TextCommands.Caret + elementBuilder.GenerateCode();
        }

        /// <summary>
        /// The initializer is split off: a bare declaration comes first, then a caret marker, then
        /// the if/else assigning to the variable by name. For example, int x = c ? a : b; becomes
        /// int x; followed by the if/else.
        /// </summary>
        private string GetIfStatementFromVariable(LanguageElement conditional, InitializedVariable variable) {
            if (conditional == null || variable == null)
                return string.Empty;

            ElementBuilder elementBuilder = ElementBuilder;
            AddVariableToConditional(elementBuilder, variable.MemberType, variable.Name);
            elementBuilder.AddNode(null, new SnippetCodeElement(ZenmeRix.Constants.TextCommands.Caret));
            CreateIfStatement(elementBuilder, conditional, new ElementReferenceExpression(variable.Name), AssignmentOperatorType.Assignment);
            return elementBuilder.GenerateCode();
        }

        /// <summary>
        /// Fallback for conditionals used in any other position. It declares a new variable of the
        /// resolved type and assigns it in both branches. It also sets _NewVariableName, with caret
        /// and block anchor markers, for ReplaceOtherConditions to insert where the conditional
        /// stood.
        /// </summary>
        private string GetIfStatementFromOthers(LanguageElement conditional) {
            if (conditional == null)
                return string.Empty;

            ElementBuilder elementBuilder = ElementBuilder;
            string variableType = GetVariableType(GetTrueExpression(conditional), GetFalseExpression(conditional));
            string variableName = GetVariableName(conditional);
            _NewVariableName = ZenmeRix.Constants.TextCommands.Caret + variableName + ZenmeRix.Constants.TextCommands.BlockAnchor;
            AddVariableToConditional(elementBuilder, variableType, variableName);
            CreateIfStatement(elementBuilder, conditional, new ElementReferenceExpression(variableName), AssignmentOperatorType.Assignment);
            return elementBuilder.GenerateCode();
        }

        /// <summary>
        /// Each branch returns its own value, giving if (c) return a; else return b. The test comes
        /// from GetExpression, so parentheses are not stripped here.
        /// </summary>
        private string GetIfStatementFromReturn(LanguageElement conditional, Return returnStatement) {
            if (conditional == null || returnStatement == null)
                return string.Empty;

            ElementBuilder elementBuilder = ElementBuilder;

            If ifStatement = elementBuilder.AddIf(null, GetExpression(conditional));
            ifStatement.AddNode(elementBuilder.BuildReturn(GetTrueExpression(conditional)));

            Else elseStatement = elementBuilder.AddElse(null);

            elseStatement.AddNode(elementBuilder.BuildReturn(GetFalseExpression(conditional)));

            return ZenmeRix.Constants.TextCommands.Caret + elementBuilder.GenerateCode();
        }

        /// <summary>
        /// Copies every argument and records the index of the one that is the conditional, after
        /// climbing out of any parentheses around it. Two clones of the call are then built: one
        /// with the true value at that index and one with the false value. For example, Foo(1, c ?
        /// a : b) becomes if (c) Foo(1, a); else Foo(1, b).
        /// </summary>
        private string GetIfStatementFromMethodCall(LanguageElement conditional, MethodCall parent) {
            if (conditional == null || parent == null)
                return string.Empty;

            string parentName = GetMethodCallName(parent);
            ElementBuilder elementBuilder = ElementBuilder;
            ExpressionCollection arguments = new ExpressionCollection();
            int argumentIndex = 0;
            LanguageElement argument = conditional;

            for (; argument.Parent is ParenthesizedExpression; argument = argument.Parent) ;

            for (int i = 0; i < parent.ArgumentsCount; i++) {
                Expression expression = parent.Arguments[i];

                if (expression == argument)
                    argumentIndex = i;

                arguments.Add(expression.Clone() as Expression);
            }

            If ifStatement = elementBuilder.AddIf(null, GetExpression(conditional));
            Expression trueExpression = GetTrueExpression(conditional);
            // The same argument list is edited twice at the same index. The second swap below
            // replaces the true value with the false one and leaves the other arguments as they
            // were.
            arguments.RemoveAt(argumentIndex);
            arguments.Insert(argumentIndex, trueExpression);

            // The clone's arguments are cleared before the edited list is added, so the original
            // conditional argument does not also appear in the new call.
            MethodCall trueStatement = parent.Clone() as MethodCall;
            trueStatement.Arguments.Clear();
            trueStatement.Arguments.AddRange(arguments);
            ifStatement.AddNode(trueStatement);

            Else elseStatement = elementBuilder.AddElse(null);
            Expression falseExpression = GetFalseExpression(conditional);
            arguments.RemoveAt(argumentIndex);
            arguments.Insert(argumentIndex, falseExpression);

            MethodCall falseStatement = parent.Clone() as MethodCall;
            falseStatement.Arguments.Clear();
            falseStatement.Arguments.AddRange(arguments);
            elseStatement.AddNode(falseStatement);

            return ZenmeRix.Constants.TextCommands.Caret + elementBuilder.GenerateCode();
        }

        private LanguageElement GetParentStatement(LanguageElement conditional) {
            if (conditional == null)
                return null;

            return conditional.GetParentStatementOrVariable();
        }

        /// <summary>
        /// A copy of the parent's range is taken before deletion, and its start becomes the
        /// insertion point. The trailing line terminator is removed so the text that followed the
        /// statement keeps its line.
        /// </summary>
        private void ReplaceStatement(TextDocument document, string ifStatement, LanguageElement parent) {
            if (document == null || ifStatement == null || parent == null)
                return;

            SourceRange range = parent.Range.Clone();

            document.DeleteText(range);

            string code = SolriNex.StrUtil.RemoveLastLineTerminator(ifStatement);

            SolriNex.TextExpansions.Insert(document, range.Start, code, false, true);
        }

        /// <summary>
        /// Deletes the conditional together with its parentheses. A single Insert call then places
        /// the new variable name at the deletion start and the if statement at the top of the
        /// enclosing statement or variable. This relies on _NewVariableName having been set by
        /// GetIfStatementFromOthers.
        /// </summary>
        private void ReplaceOtherConditions(TextDocument document, LanguageElement conditional, string ifStatement) {
            if (document == null || conditional == null || ifStatement == null)
                return;

            LanguageElement parentStatement = GetParentStatement(conditional);

            if (parentStatement == null)
                return;

            SourceRange delRange = GetConditionalDeletionRange(conditional);

            document.DeleteText(delRange);
            SourcePoint[] pts = { delRange.Start, parentStatement.Range.Top };
            string[] code = { _NewVariableName, ifStatement };

            SolriNex.TextExpansions.Insert(document, pts, code, false, true);
        }

        /// <summary>
        /// Uses the same four parent kinds as ConditionalToIfStatement, so the generated text
        /// always matches the replacement strategy.
        /// </summary>
        private void ReplaceConditional(TextDocument document, LanguageElement conditional, string ifStatement, LanguageElement parent) {
            if (document == null || conditional == null || ifStatement == null || parent == null)
                return;

            if (parent is Assignment || parent is InitializedVariable
                || parent is Return || parent is MethodCall)
                ReplaceStatement(document, ifStatement, parent);
            else
                ReplaceOtherConditions(document, conditional, ifStatement);
        }

        /// <summary>
        /// Skips parenthesized wrappers, so (c ? a : b) inside an assignment still reports the
        /// assignment as its parent.
        /// </summary>
        private LanguageElement GetConditionalParent(LanguageElement conditional) {
            if (conditional == null)
                return null;

            LanguageElement conditionalParent = conditional.Parent;

            for (; conditionalParent is ParenthesizedExpression; conditionalParent = conditionalParent.Parent) ;

            return conditionalParent;
        }


        /// <summary>
        /// Generates the code before touching the document. In the fallback case, generation also
        /// fills _NewVariableName, which the replacement step then reads.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement conditional) {
            if (document == null || conditional == null)
                return;

            LanguageElement parent = GetConditionalParent(conditional);
            string ifStatement = ConditionalToIfStatement(conditional, parent);

            ReplaceConditional(document, conditional, ifStatement, parent);
        }

        /// <summary>
        /// Runs at the start of every availability check, so a resolver or name from an earlier run
        /// is not reused.
        /// </summary>
        private void InitializeFields() {
            _Resolver = null;
            _NewVariableName = string.Empty;
        }

        private void rpConditionalToIfStatement_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// A conditional is preferred, with a method call as the fallback. All edits are grouped
        /// under one parent undo unit named after the provider. The finally block commits that unit
        /// even if applying throws.
        /// </summary>
        private void rpConditionalToIfStatement_Apply(object sender, ApplyRefactoringEventArgs ea) {
            LanguageElement conditional = GetConditionalExpression(ea.Element);

            if (conditional == null)
                conditional = GetMethodCallExpression(ea.Element);

            if (conditional == null)
                return;

            ParentUndoUnit undoUnit = SolriNex.UndoStack.OpenParentUnit(rpConditionalToIf.DisplayName, true);

            try {
                ApplyRefactoring(ea.TextDocument, conditional);
            }
            finally {
                SolriNex.UndoStack.CommitParentUnit(undoUnit);
            }
        }

        /// <summary>
        /// Only the first call captures a clone, and only ternary conditionals are previewed, not
        /// the call form. Later calls just ensure the paint handler is attached and repaint.
        /// </summary>
        private void rpConditionalToIfStatement_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            if (_Conditional == null) {
                ConditionalExpression conditional = GetConditionalExpression(ea.Element);

                if (conditional == null)
                    return;

                _Conditional = conditional.Clone() as ConditionalExpression;
            }

            if (_Conditional == null)
                return;

            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(ea);
        }

        /// <summary>
        /// Invalidation must run before _Conditional is cleared, because InvalidatePreviews does
        /// nothing when it is null.
        /// </summary>
        private void rpConditionalToIfStatement_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(ea);
            _Conditional = null;
        }

        /// <summary>
        /// Pads the repaint area by two space widths horizontally and one line height vertically.
        /// For example, with a space width of 7 and a line height of 16, Inflate grows the
        /// rectangle by 14 pixels on the left and right and by 16 on the top and bottom.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            if (_Conditional == null)
                return;

            int hSpace = ea.TextView.SpaceWidth * 2;
            int vSpace = ea.TextView.LineHeight;
            Rectangle r = ea.TextView.GetRectangleFromLanguageElement(_Conditional);
            r.Inflate(hSpace, vSpace);
            ea.TextView.Invalidate(r);
        }

        /// <summary>
        /// One highlighter is reused for up to three ranges: the condition, the true expression
        /// when present, and the false expression. Each is painted in the move-code color.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            if (_Conditional == null)
                return;

            using (BrushStrokeHighlighter previewHighlighter = new BrushStrokeHighlighter()) {
                previewHighlighter.TextView = ea.TextView;
                previewHighlighter.FillColor = RefactorColors.MoveCode;
                previewHighlighter.Range = _Conditional.Condition.Range;
                previewHighlighter.Paint(ea.Graphics);
                if (_Conditional.TrueExpression != null) {
                    previewHighlighter.Range = _Conditional.TrueExpression.Range;
                    previewHighlighter.Paint(ea.Graphics);
                }
                previewHighlighter.Range = _Conditional.FalseExpression.Range;
                previewHighlighter.Paint(ea.Graphics);
            }
        }

        /// <summary>
        /// Builds the resolver on first use with default options and reuses it until
        /// InitializeFields clears it.
        /// </summary>
        private SourceTreeResolver Resolver {
            get {
                if (_Resolver == null) {
                    _Resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
                }

                return _Resolver;
            }
        }

        /// <summary>
        /// Fetched on every access. Each generating method reads it once into a local, so all nodes
        /// added there go to the same builder before GenerateCode is called.
        /// </summary>
        ElementBuilder ElementBuilder {
            get { return SolriNex.Language.GetActiveElementBuilder(); }
        }
    }
}
