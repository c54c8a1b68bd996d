/*
 * Adds an editor refactoring that turns an if/else pair into a single statement built around a
 * conditional (ternary) expression. The provider's CheckAvailability handler decides whether the
 * refactoring is offered, Apply replaces the whole if/else text with generated code, and
 * PreparePreview/HidePreview show a preview window and strike through the original if and else
 * while the preview is open. Code generation tries three shapes in order: both branches start with
 * an assignment or increment/decrement, both start with a return, or both start with a method
 * call. Instance fields cache the active document and hold the preview ranges, window and paint
 * subscription between the preview events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;

namespace Refactor_Statements
{
    /// <summary>
    /// Owns one refactoring provider and routes its four events to the handlers below. The preview
    /// fields hold one if/else at a time, so a new PreparePreview overwrites the ranges of the
    /// previous one.
    /// </summary>
    public class CreateTernaryIfPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Container that owns the provider created in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created and configured in InitializeComponent; it is null until that method has run.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpCreateTernaryIf;

        public CreateTernaryIfPlugIn()
        {
            // This call is required by the Designer.
            InitializeComponent();

            // Must run after InitializeComponent because it writes to rpCreateTernaryIf. The texts
            // it sets replace the designer-set Description and ActionHintText.
            LoadUserInterfaceText();
        }

        void LoadUserInterfaceText()
        {
            // Description, display name and hint text come from UI resource strings; the code
            // issue message is a literal.
            rpCreateTernaryIf.Description = DevExpress.Refactor.Core.UI.CompressToTernaryExpression.Description;
            rpCreateTernaryIf.DisplayName = DevExpress.Refactor.Core.UI.CompressToTernaryExpression.Name;
            rpCreateTernaryIf.ActionHintText = DevExpress.Refactor.Core.UI.CompressToTernaryExpression.ActionHintText;
            rpCreateTernaryIf.CodeIssueMessage = "Ternary expression can be used";
        }

        /// <summary>
        /// Only defers to the base class; the provider is already wired in the constructor, so
        /// nothing else is set up here or torn down in FinalizePlugIn.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpCreateTernaryIf = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateTernaryIf)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpCreateTernaryIf
            // 
            this.rpCreateTernaryIf.ActionHintText = "$Compress to Ternary";
            this.rpCreateTernaryIf.AutoActivate = true;
            this.rpCreateTernaryIf.AutoUndo = true;
            this.rpCreateTernaryIf.Description = "$Compresses active if statement to ternary conditional expression.";
            this.rpCreateTernaryIf.ProviderName = "Compress to Ternary Expression";
            this.rpCreateTernaryIf.Register = true;
            this.rpCreateTernaryIf.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpCreateTernaryIf_CheckAvailability);
            this.rpCreateTernaryIf.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpCreateTernaryIf_PreparePreview);
            this.rpCreateTernaryIf.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(rpCreateTernaryIf_HidePreview);
            this.rpCreateTernaryIf.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpCreateTernaryIf_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateTernaryIf)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        /// <summary>
        /// Returns true when any compiler directive of the file lies inside the span from the if
        /// keyword to the end of the else. ReplaceCurrentIf deletes exactly that span, so such a
        /// directive would be lost. With no if, no else or no file node the answer is false.
        /// </summary>
        private bool BreaksCompilerDirectives(If activeIf) {
            if (activeIf == null)
                return false;
            Statement activeElse = activeIf.ElseStatement;
            if (activeElse == null)
                return false;
            SourceFile file = activeIf.FileNode;
            if (file == null)
                return false;

            SourceRange ifElseRange = new SourceRange(activeIf.Range.Start, activeElse.Range.End);
            foreach (CompilerDirective directive in file.CompilerDirectives) {
                if (ifElseRange.Contains(directive.Range))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Offers the refactoring only when there is no text selection and the caret lies between
        /// the start of the if statement and the start of its condition. A caret inside the
        /// condition itself or inside a branch is past that range, so it gives false.
        /// </summary>
        private bool IsValidSelection(If activeIf, TextViewSelection selection, SourcePoint caretPos) {
            if((activeIf == null) || (activeIf.Expression == null) || (selection == null))
                return false;
            if(selection.Exists)
                return false;
            SourceRange ifRange = new SourceRange(activeIf.Range.Start, activeIf.Expression.Range.Start);
            if(ifRange.Contains(caretPos))
                return true;
            return false;
        }
        /// <summary>
        /// Checks run in this order and the first failure gives None: the element must be an If,
        /// the caret and selection must pass IsValidSelection, the host's availability check for
        /// this provider must agree, and no compiler directive may sit inside the if/else span.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            If activeIf = ea.Element as If;
            if(activeIf == null)
                return RefactoringAvailability.None;
            if(!IsValidSelection(activeIf, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.None;
            if(!SolriNex.Content.IsAvailable(rpCreateTernaryIf, activeIf))
                return RefactoringAvailability.None;
            if(BreaksCompilerDirectives(activeIf))
                return RefactoringAvailability.None;
            return RefactoringAvailability.Available;
        }
        /// <summary>
        /// Finds the variable being assigned so it can become the target of the new assignment. For
        /// an Assignment it is LeftSide; for an increment or decrement it is the operand. For
        /// example, `i++` yields `i`, whether it arrives as the unary expression itself or as a
        /// statement wrapping it.
        /// </summary>
        Expression GetAssignmentLeftExpression(LanguageElement assignment) {
            if (assignment == null)
                return null;
            if (assignment is Assignment)
                return (assignment as Assignment).LeftSide;
            // A statement holding an increment or decrement keeps that expression in its first
            // detail node.
            if (assignment is Statement && assignment.DetailNodeCount > 0) {
                LanguageElement expression = assignment.DetailNodes[0] as LanguageElement;
                if (expression is UnaryOperatorExpression)
                    return (expression as UnaryOperatorExpression).Expression;
            }
            else if (assignment is UnaryOperatorExpression)
                return (assignment as UnaryOperatorExpression).Expression;

            return null;
        }
        /// <summary>
        /// Inspects only the first code statement of a branch, stepping over one leading comment.
        /// It returns that statement if it is an Assignment. Otherwise, for a non-return statement,
        /// it returns its first detail node when that node is a unary operator expression, and null
        /// in every other case.
        /// </summary>
        LanguageElement GetAssignmentNode(LanguageElement element) {
            if (element == null || element.NodeCount < 1)
                return null;
            LanguageElement assignment = element.Nodes[0] as LanguageElement;
            if (assignment is Comment)
                assignment = assignment.NextCodeSibling;
            if (assignment is Assignment)
                return assignment as Assignment;
            else if (assignment is Statement && !(assignment is Return) && assignment.DetailNodeCount > 0)
                return assignment.DetailNodes[0] as UnaryOperatorExpression;
            return null;
        }
        /// <summary>
        /// Returns the branch's first code statement when it is a Return, stepping over one leading
        /// comment, and null otherwise.
        /// </summary>
        Return GetReturnNode(LanguageElement element) {
            if (element == null || element.NodeCount < 1)
                return null;
            // Like GetAssignmentNode, this checks NodeCount first so an empty branch yields null.
            LanguageElement returnStatement = element.Nodes[0] as LanguageElement;
            if (returnStatement is Comment)
                returnStatement = returnStatement.NextCodeSibling;
            if (returnStatement is Return)
                return returnStatement as Return;
            return null;
        }
        /// <summary>
        /// Returns the branch's first code statement when it is a MethodCall, stepping over one
        /// leading comment, and null otherwise.
        /// </summary>
        MethodCall GetMethodCallNode(LanguageElement element) {
            if (element == null || element.NodeCount < 1)
                return null;
            // As in GetReturnNode, an empty branch yields null.
            LanguageElement methodCall = element.Nodes[0] as LanguageElement;
            if (methodCall is Comment)
                methodCall = methodCall.NextCodeSibling;
            if (methodCall is MethodCall)
                return methodCall as MethodCall;
            return null;
        }
        /// <summary>
        /// Renders a tree node as source in the active language and strips one trailing line
        /// terminator, so the text can be embedded inside a larger expression. A null node gives an
        /// empty string.
        /// </summary>
        string GenerateElement(LanguageElement element) {
            if (element == null)
                return string.Empty;
            string result = SolriNex.Language.GenerateElement(element);
            return SolriNex.StrUtil.RemoveLastLineTerminator(result);
        }
        /// <summary>
        /// Gives the right-hand side of an Assignment, or the operand of an increment or decrement.
        /// For example, `i++` gives `i`, which GetAssignmentExpressionCode then turns into `i + 1`.
        /// </summary>
        Expression GetAssignmentExpression(LanguageElement assignment) {
            if (assignment == null)
                return null;
            if (assignment is Assignment)
                return (assignment as Assignment).Expression;
            else if (assignment is UnaryOperatorExpression)
                return (assignment as UnaryOperatorExpression).Expression;
            return null;
        }
        /// <summary>
        /// Produces the text for one arm of the conditional. When both branches use the same
        /// operator, or this branch is a plain `=`, the right-hand text is used verbatim. A
        /// compound assignment is expanded: `x += 5` trims "+=" to "+" and yields `x + 5`. An
        /// increment yields `i + 1` and a decrement yields `i - 1`.
        /// </summary>
        string GetAssignmentExpressionCode(LanguageElement assignment, bool equalAssignmentType) {
            if (assignment == null)
                return string.Empty;

            Expression assignmentExpression = GetAssignmentExpression(assignment);
            if (assignmentExpression == null)
                return string.Empty;

            // Reads through the cached TextDocument property, not the document passed to Apply, so
            // the text comes from the document that was active at the last availability check.
            string expressionCode = this.TextDocument.GetText(assignmentExpression.Range);
            if (assignment is Assignment) {
                if (equalAssignmentType || (assignment as Assignment).AssignmentOperator == AssignmentOperatorType.Assignment)
                    return expressionCode;
                else {
                    SourceTextRange binaryOperator = (assignment as Assignment).Operator;
                    string operatorText = binaryOperator.Text;
                    // An operator needs at least two characters before its trailing '=' can be
                    // trimmed off to leave the binary operator.
                    if ((operatorText != null) && (operatorText.Length > 1)) {
                        operatorText = operatorText.Substring(0, operatorText.Length - 1);
                        BinaryOperatorExpression newExpression = new BinaryOperatorExpression((assignment as Assignment).LeftSide, operatorText, new SnippetExpression(expressionCode));
                        expressionCode = GenerateElement(newExpression);
                    }
                }
            }
            else if (assignment is UnaryOperatorExpression) {
                // Any unary expression that is not an increment is treated as a decrement.
                BinaryOperatorType operatorType = (assignment is UnaryIncrement) ? BinaryOperatorType.Add : BinaryOperatorType.Subtract;
                BinaryOperatorExpression newExpression = new BinaryOperatorExpression(assignmentExpression, operatorType, new PrimitiveExpression("1"));
                expressionCode = GenerateElement(newExpression);
            }
            return expressionCode;
        }
        /// <summary>
        /// Finds the declared type of the assigned variable by resolving its declaration to
        /// something that has a type. It returns null when the left side or its declaration cannot
        /// be resolved, and that null leaves the expression uncast.
        /// </summary>
        TypeReferenceExpression GetAssignmentType(Assignment assignment) {
            if (assignment == null)
                return null;
            Expression leftExpression = assignment.LeftSide;
            if (leftExpression == null)
                return null;

            IHasType hasType = leftExpression.GetDeclaration() as IHasType;
            if (hasType == null)
                return null;

            return hasType.Type as TypeReferenceExpression;
        }

        /// <summary>
        /// Builds the if arm of an assignment conditional. When casting is needed in a non-Basic
        /// language, the right-hand side is wrapped in a cast to the target's declared type and
        /// regenerated. Otherwise it falls back to GetAssignmentExpressionCode. Only this arm is
        /// cast; giving one operand an explicit type lets the conditional take its type from it.
        /// </summary>
        string GetFirstConditionalExpression(LanguageElement ifAssignment, bool equalAssignmentType, bool needCasting) {
            if (ifAssignment == null)
                return string.Empty;
            if (ifAssignment is Assignment) {
                Expression expression = (ifAssignment as Assignment).Expression;
                if (expression == null)
                    return string.Empty;
                // Basic languages get no explicit cast; instead, IsNeededResultsCasting is set on
                // the conditional node by the caller.
                if (needCasting && !SolriNex.Language.IsBasic) {
                    expression = AddCastToObjectToExpression(GetAssignmentType(ifAssignment as Assignment), expression);
                    return GenerateElement(expression);
                }
            }
            return GetAssignmentExpressionCode(ifAssignment, equalAssignmentType);
        }

        /// <summary>
        /// True only when both branches are Assignment nodes with the same operator. For example,
        /// `x += a` and `x += b` keep `+=` and give `x += c ? a : b`. In contrast, `x += a` and `x
        /// = b` give `x = c ? x + a : b`. Increments and decrements always give false.
        /// </summary>
        bool EqualAssignmentType(LanguageElement ifAssignment, LanguageElement elseAssignment) {
            if (ifAssignment == null || elseAssignment == null)
                return false;

            return (ifAssignment is Assignment) && (elseAssignment is Assignment) && 
                ((ifAssignment as Assignment).AssignmentOperator == (elseAssignment as Assignment).AssignmentOperator);
        }
        /// <summary>
        /// Builds the qualified call name by walking the qualifier chain outward and prefixing each
        /// name with the language's type access operator. Qualifiers that are method references are
        /// skipped. For example, in C#, `a.b.Set(x)` grows from "Set" to "b.Set" to "a.b.Set".
        /// </summary>
        string GetMethodCallName(MethodCall parent) {
            string name = string.Empty;
            if (parent == null)
                return name; 

            name = parent.Name;

            ReferenceExpressionBase setter = parent.Qualifier as ReferenceExpressionBase;
            while (setter != null) {
                if (!(setter is IMethodReferenceExpression))
                    name = setter.Name + SolriNex.Language.TypeAccessOperator + name;
                setter = setter.Qualifier as ReferenceExpressionBase;
            }
            return name;
        }

        /// <summary>
        /// Returns the if condition. In languages without multi-line comments, it strips comments
        /// first, since a line comment inside a condition would swallow the rest of a one-line
        /// ternary. The stripping edits the condition's own node lists, not a copy.
        /// </summary>
        Expression GetIfExpression(If activeIf) {
            if (activeIf == null)
                return null;
            Expression exp = activeIf.Expression;
            if (exp == null)
                return null;

            if (!SolriNex.Language.SupportsMultiLineComments())
                RemoveComments(exp);
            return exp;
        }
        void RemoveComments(LanguageElement element) {
            if (element == null)
                return;
            RemoveCommentsFromNodes(element.Nodes);
            RemoveCommentsFromNodes(element.DetailNodes);
        }
        /// <summary>
        /// Walks nodes recursively and removes Comment nodes. After a removal, decrementing i and
        /// count re-examines the slot the next node shifted into. For example, with [Comment, A],
        /// RemoveAt(0) leaves [A]; i goes to -1 and then back to 0, so A is still visited.
        /// </summary>
        void RemoveCommentsFromNodes(NodeList nodes) {
            if (nodes == null)
                return;
            int count = nodes.Count;
            for (int i = 0; i < count; i++) {
                LanguageElement expression = nodes[i] as LanguageElement;
                if (expression is Comment) {
                    nodes.RemoveAt(i);
                    i--;
                    count--;
                }
                else
                    RemoveComments(expression);
            }
        }
        /// <summary>
        /// Computes both arm texts and wraps them as snippet expressions in a conditional built
        /// around a clone of the condition. It then adds one assignment to the builder and returns
        /// its code. The target comes from the if branch. The operator is kept when both branches
        /// share it and becomes plain `=` otherwise.
        /// </summary>
        string GenerateTernaryIfFromAssignments(ElementBuilder elementBuilder, Expression activeIfExpression, LanguageElement ifAssignment, LanguageElement elseAssignment) {
            if (elementBuilder == null || activeIfExpression == null ||
                ifAssignment == null || elseAssignment == null)
                return string.Empty;
            bool equalAssignmentType = EqualAssignmentType(ifAssignment, elseAssignment);
            // Casting is considered only for two Assignment nodes; increments and decrements never
            // trigger it.
            bool needCasting = (ifAssignment is Assignment) && (elseAssignment is Assignment) && IsNeededResultsCasting((ifAssignment as Assignment).Expression, (elseAssignment as Assignment).Expression);
            string firstConditionalExpression = GetFirstConditionalExpression(ifAssignment, equalAssignmentType, needCasting);
            string secondConditionalExpression = GetAssignmentExpressionCode(elseAssignment, equalAssignmentType);
            // The condition is cloned so the new conditional does not reuse the node that still
            // belongs to the if statement.
            ConditionalExpression condExpression = new ConditionalExpression(activeIfExpression.Clone() as Expression, new SnippetExpression(firstConditionalExpression), new SnippetExpression(secondConditionalExpression));
            if (SolriNex.Language.IsBasic)
                condExpression.IsNeededResultsCasting = needCasting;
            // The cast to Assignment is reached only when equalAssignmentType is true, and that
            // already guarantees the if branch is an Assignment.
            elementBuilder.AddAssignment(null, GetAssignmentLeftExpression(ifAssignment), condExpression, (equalAssignmentType ? (ifAssignment as Assignment).AssignmentOperator : AssignmentOperatorType.Assignment));
            return elementBuilder.GenerateCode();
        }
        /// <summary>
        /// Supplies the active language's element builder and the possibly comment-stripped
        /// condition to the builder-based overload.
        /// </summary>
        string GenerateTernaryIfFromAssignments(If activeIf, LanguageElement ifAssignment, LanguageElement elseAssignment) {
            if (activeIf == null || ifAssignment == null || elseAssignment == null)
                return string.Empty;
            ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();
            return GenerateTernaryIfFromAssignments(elementBuilder, GetIfExpression(activeIf), ifAssignment, elseAssignment);
        }
        /// <summary>
        /// Wraps a clone of the expression in a cast to a clone of the given type. When the type or
        /// the expression is null, the expression comes back unchanged and uncast.
        /// </summary>
        Expression AddCastToObjectToExpression(TypeReferenceExpression type, Expression expression) {
            if (type == null || expression == null)
                return expression;
            TypeReferenceExpression typeRefExp = type.Clone() as TypeReferenceExpression;
            Expression expRef = expression.Clone() as Expression;
            if (typeRefExp == null && expRef == null)
                return expression;
            
            return new TypeCastExpression(typeRefExp, expRef);
        }
        /// <summary>
        /// Gives the return type of the method containing the element, but only when that method is
        /// a function. For anything else it gives null, which leaves the return arm uncast.
        /// </summary>
        TypeReferenceExpression GetMethodType(LanguageElement element) {
            if (element == null)
                return null;
            Method method = element.GetParentMethod();
            if (method == null || method.MethodType != MethodTypeEnum.Function)
                return null;
            return method.MemberTypeReference;
        }
        /// <summary>
        /// Builds the conditional from clones of all three parts so the original nodes stay with
        /// the if statement. It returns null if any input or clone is missing, and callers then
        /// return an empty string.
        /// </summary>
        ConditionalExpression CreateConditionalExpression(Expression condition, Expression firstExpression, Expression secondExpression) {
            if (condition == null || firstExpression == null || secondExpression == null)
                return null;
            Expression conditionRef = condition.Clone() as Expression;
            Expression firstExpRef = firstExpression.Clone() as Expression;
            Expression secondExpRef = secondExpression.Clone() as Expression;
            if (conditionRef == null || firstExpRef == null || secondExpRef == null)
                return null;
            return new ConditionalExpression(conditionRef, firstExpRef, secondExpRef);
        }

        /// <summary>
        /// Emits `return cond ? a : b;`. When the arms need casting in a non-Basic language, the if
        /// arm is cast to the enclosing method's return type, which is found from the condition's
        /// parent method.
        /// </summary>
        string GenerateTernaryIfFromReturnStatements(ElementBuilder elementBuilder, Expression activeIfExpression, Expression ifReturnExpression, Expression elseReturnExpression) {
            if (elementBuilder == null || activeIfExpression == null || ifReturnExpression == null || elseReturnExpression == null)
                return string.Empty;
            bool needCasting = IsNeededResultsCasting(ifReturnExpression, elseReturnExpression);
            if (needCasting && !SolriNex.Language.IsBasic)
                ifReturnExpression = AddCastToObjectToExpression(GetMethodType(activeIfExpression), ifReturnExpression);
            ConditionalExpression condExpression = CreateConditionalExpression(activeIfExpression, ifReturnExpression, elseReturnExpression);
            if (condExpression == null)
                return string.Empty;
            if (SolriNex.Language.IsBasic)
                condExpression.IsNeededResultsCasting = needCasting;
            elementBuilder.AddReturn(null, condExpression);
            return elementBuilder.GenerateCode();
        }
        /// <summary>
        /// Supplies the element builder, the condition and the two returned expressions to the
        /// builder-based overload. A return with no expression reaches it as null and yields an
        /// empty string.
        /// </summary>
        string GenerateTernaryIfFromReturnStatements(If activeIf, Return ifReturn, Return elseReturn) {
            if (activeIf == null || ifReturn == null || elseReturn == null)
                return string.Empty;
            ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();
            return GenerateTernaryIfFromReturnStatements(elementBuilder, GetIfExpression(activeIf), ifReturn.Expression, elseReturn.Expression);
        }

        /// <summary>
        /// Resolves the call's qualifier to a method declaration and returns the type of its first
        /// parameter, to be used as the cast target for the single argument. It gives null when the
        /// declaration is not a method or has no parameters.
        /// </summary>
        TypeReferenceExpression GetMethodCallType(MethodCall methodCall) {
            if (methodCall == null)
                return null;
            Expression exp = methodCall.Qualifier;
            if (exp == null)
                return null;
            Method method = exp.GetDeclaration() as Method;
            if (method == null || method.Parameters == null || method.ParameterCount == 0)
                return null;
            Param param = method.Parameters[0] as Param;
            if (param == null)
                return null;
            return param.MemberTypeReference;
        }

        /// <summary>
        /// Rewrites `if (c) F(a); else F(b);` as `F(c ? a : b);`.
        /// </summary>
        string GenerateTernaryIfFromMethodCalls(If activeIf, MethodCall ifCall, MethodCall elseCall) {
            if (activeIf == null || ifCall == null || elseCall == null)
                return string.Empty;
            // Only calls with exactly one argument are handled; the call is rebuilt from the if
            // branch's name, so the else call's name is not compared.
            if (ifCall.Arguments == null || elseCall.Arguments == null || ifCall.Arguments.Count != 1 || elseCall.Arguments.Count != 1)
                return string.Empty;
            Expression ifArgument = ifCall.Arguments[0];
            Expression elseArgument = elseCall.Arguments[0];

            ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();
            bool needCasting = IsNeededResultsCasting(ifArgument, elseArgument);
            // As with the other shapes, only the if argument receives an explicit cast in
            // non-Basic languages.
            if (needCasting && !SolriNex.Language.IsBasic)
                ifArgument = AddCastToObjectToExpression(GetMethodCallType(ifCall), ifArgument);
            ConditionalExpression condExpression = CreateConditionalExpression(GetIfExpression(activeIf), ifArgument, elseArgument);
            if (condExpression == null)
                return string.Empty;
            if (SolriNex.Language.IsBasic)
                condExpression.IsNeededResultsCasting = needCasting;
            ExpressionCollection arguments = new ExpressionCollection();
            arguments.Add(condExpression);
            // The call is emitted by name string, so its qualifier chain comes from
            // GetMethodCallName.
            elementBuilder.AddMethodCall(null, GetMethodCallName(ifCall), arguments, null);
            return elementBuilder.GenerateCode();
        }
        /// <summary>
        /// True when both branches start with an assignment or increment/decrement. CreateTernaryIf
        /// tests this shape before returns and method calls.
        /// </summary>
        bool AreNodesAssignments(If activeIf, Else activeElse) {
            if (activeIf == null || activeElse == null)
                return false;
            if (GetAssignmentNode(activeIf) != null && GetAssignmentNode(activeElse) != null)
                return true;
            return false;
        }
        bool AreNodesReturnStatements(If activeIf, Else activeElse) {
            if (activeIf == null || activeElse == null)
                return false;
            return GetReturnNode(activeIf) != null && GetReturnNode(activeElse) != null;
        }
        bool AreNodesMethodCalls(If activeIf, Else activeElse) {
            if (activeIf == null || activeElse == null)
                return false;
            return GetMethodCallNode(activeIf) != null && GetMethodCallNode(activeElse) != null;
        }
        string GetTernaryIfFromAssignments(If activeIf, Else activeElse) {
            if (activeIf == null || activeElse == null)
                return string.Empty;
            LanguageElement ifAssignment = GetAssignmentNode(activeIf);
            LanguageElement elseAssignment = GetAssignmentNode(activeElse);
            return GenerateTernaryIfFromAssignments(activeIf, ifAssignment, elseAssignment);
        }
        string GetTernaryIfFromReturnStatements(If activeIf, Else activeElse) {
            if (activeIf == null || activeElse == null)
                return string.Empty;
            Return ifReturn = GetReturnNode(activeIf);
            Return elseReturn = GetReturnNode(activeElse);
            return GenerateTernaryIfFromReturnStatements(activeIf, ifReturn, elseReturn);
        }
        string GetTernaryIfFromMethodCalls(If activeIf, Else activeElse) {
            if (activeIf == null || activeElse == null)
                return string.Empty;
            MethodCall ifCall = GetMethodCallNode(activeIf);
            MethodCall elseCall = GetMethodCallNode(activeElse);
            return GenerateTernaryIfFromMethodCalls(activeIf, ifCall, elseCall);
        }
        /// <summary>
        /// Null literals are excluded from casting, since a null arm gives no type to compare
        /// against.
        /// </summary>
        bool IsNullPrimitiveExpression(Expression exp) {
            return (exp is PrimitiveExpression) && (exp as PrimitiveExpression).IsNullLiteral;
        }
        /// <summary>
        /// True only when both arms resolve to types with different full names and neither type has
        /// a widening conversion to the other. For example, int and long give false because int
        /// widens to long. A null literal or an arm that does not resolve also gives false.
        /// </summary>
        bool IsNeededResultsCasting(Expression ifExpression, Expression elseExpression) {
            if (ifExpression == null || elseExpression == null)
                return false;
            if (IsNullPrimitiveExpression(ifExpression))
                return false;
            if (IsNullPrimitiveExpression(elseExpression))
                return false;

            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            ITypeElement ifType = ifExpression.Resolve(resolver) as ITypeElement;
            ITypeElement elseType = elseExpression.Resolve(resolver) as ITypeElement;

            if (ifType != null && elseType != null && ifType.FullName != elseType.FullName)
                if (!DevExpress.SolriNex.StructuralParser.CodeAnalysis.TypeComparer.HasWideningConversion(resolver, ifType, elseType))
                    if (!DevExpress.SolriNex.StructuralParser.CodeAnalysis.TypeComparer.HasWideningConversion(resolver, elseType, ifType))
                        return true;

            return false;
        }
        /// <summary>
        /// Picks the first shape that matches, tested in the order assignments, returns, method
        /// calls. When no shape matches it returns an empty string. The trailing line terminator is
        /// stripped so the inserted text does not add a blank line.
        /// </summary>
        string CreateTernaryIf(If activeIf, Else activeElse) {
            string ternaryIf = string.Empty;
            if (activeIf == null || activeElse == null)
                return ternaryIf;

            if (AreNodesAssignments(activeIf, activeElse))
                ternaryIf = GetTernaryIfFromAssignments(activeIf, activeElse);
            else if (AreNodesReturnStatements(activeIf, activeElse))
                ternaryIf = GetTernaryIfFromReturnStatements(activeIf, activeElse);
            else if (AreNodesMethodCalls(activeIf, activeElse))
                ternaryIf = GetTernaryIfFromMethodCalls(activeIf, activeElse);
            return SolriNex.StrUtil.RemoveLastLineTerminator(ternaryIf);
        }
        /// <summary>
        /// Deletes the text from the if keyword to the end of the else and inserts the generated
        /// code at that start point. It then formats the inserted range and moves the caret to its
        /// start. An empty ternaryIf returns early, so the document is left untouched.
        /// </summary>
        void ReplaceCurrentIf(TextDocument document, If activeIf, Else activeElse, string ternaryIf) {
            if (document == null || activeIf == null || activeElse == null || string.IsNullOrEmpty(ternaryIf))
                return;
            SourceRange ifElseRange = new SourceRange(activeIf.Range.Start, activeElse.Range.End);
            document.DeleteText(ifElseRange);
            // The start point stays valid after the deletion because the deletion begins exactly
            // there.
            SourceRange previewRange = document.InsertText(ifElseRange.Start, ternaryIf);
            SourceRange replaceRange = document.Format(previewRange);
            SolriNex.Caret.MoveTo(replaceRange.Start);
        }
        /// <summary>
        /// Runs only for an If with an else; it generates the replacement and hands it to
        /// ReplaceCurrentIf.
        /// </summary>
        void ApplyRefactoring(TextDocument document, LanguageElement element) {
            if (document == null || element == null)
                return;
            If activeIf = element as If;
            if (activeIf == null || activeIf.ElseStatement == null)
                return;
            string ternaryIf = CreateTernaryIf(activeIf, activeIf.ElseStatement as Else);
            ReplaceCurrentIf(document, activeIf, activeIf.ElseStatement as Else, ternaryIf);
        }

        #region Refactoring provider, apply and preview codes
        /// <summary>
        /// Cached active document, filled lazily by the TextDocument property.
        /// </summary>
        TextDocument _TextDocument;

        /// <summary>
        /// Clears the cache so the next read picks up whichever document is active at that time.
        /// </summary>
        void InitializeFields() {
            _TextDocument = null;
        }

        /// <summary>
        /// Lazily caches the active document on first read after InitializeFields.
        /// </summary>
        TextDocument TextDocument {
            get {
                if (_TextDocument == null)
                    _TextDocument = SolriNex.Documents.ActiveTextDocument;
                return _TextDocument;
            }
        }

        /// <summary>
        /// Resets the document cache before every availability check, so a later Apply reads text
        /// from the document active at that check.
        /// </summary>
        private void rpCreateTernaryIf_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// Edits go to the document from the event args, while branch text is read through the
        /// cached TextDocument property.
        /// </summary>
        private void rpCreateTernaryIf_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ApplyRefactoring(ea.TextDocument, ea.Element);
        }

        /// <summary>
        /// Copies of the if and else ranges taken in PreparePreview. They are used both for
        /// invalidating the view and for painting the strike-through.
        /// </summary>
        SourceRange _ActiveIfRange;
        SourceRange _ActiveElseRange;
        /// <summary>
        /// Keeps the paint handler from being subscribed more than once while a preview is open.
        /// </summary>
        bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Open preview window; it is null when no preview is shown.
        /// </summary>
        CodePreviewWindow _CodePreviewWindow;


        /// <summary>
        /// Places the window at the top of _ActiveIfRange, so PreparePreview must store that range
        /// before calling this.
        /// </summary>
        private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea, If activeIf) {
            if (activeIf == null || activeIf.ElseStatement == null)
                return;

            string ternaryIf = CreateTernaryIf(activeIf, (Else)activeIf.ElseStatement);
            _CodePreviewWindow = new CodePreviewWindow(ea.TextView, _ActiveIfRange.Top);
            _CodePreviewWindow.AddHighlightedCode(ternaryIf);
            _CodePreviewWindow.ShowPreview();
        }
        /// <summary>
        /// Stores the ranges, subscribes to foreground painting once, invalidates the area so the
        /// strike-through appears, and finally opens the preview window. The ranges must be set
        /// first, because both the paint handler and the window position read them.
        /// </summary>
        private void rpCreateTernaryIf_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            If activeIf = ea.Element as If;
            if (activeIf == null || activeIf.ElseStatement == null)
                return;
            _ActiveIfRange = activeIf.Range.Clone();
            _ActiveElseRange = activeIf.ElseStatement.Range.Clone();
            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
            CreateCodePreviewWindow(ea, activeIf);
        }

        /// <summary>
        /// Closes the window and unsubscribes the paint handler. A new delegate instance still
        /// removes the earlier one, since C# delegate equality compares target and method. The same
        /// ranges are then invalidated to erase the strike-through.
        /// </summary>
        private void rpCreateTernaryIf_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if (_CodePreviewWindow != null) {
                _CodePreviewWindow.HidePreview();
                _CodePreviewWindow = null;
            }
            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
        }

        /// <summary>
        /// Repaints both stored ranges with a margin of two space widths left and right and one
        /// line height above and below. For example, with a 7-pixel space and a 16-pixel line,
        /// Inflate grows each rectangle by 14 pixels on each side horizontally and 16 pixels on
        /// each side vertically.
        /// </summary>
        void InvalidatePreviews(RefactoringPreviewEventArgs ea){
            int horizontalMargin = ea.TextView.SpaceWidth * 2;
            int verticalMargin = ea.TextView.LineHeight;
            Rectangle invalidRect = ea.TextView.GetRectangleFromRange(this._ActiveIfRange);
            invalidRect.Inflate(horizontalMargin, verticalMargin);
            ea.TextView.Invalidate(invalidRect);

            invalidRect = ea.TextView.GetRectangleFromRange(this._ActiveElseRange);
            invalidRect.Inflate(horizontalMargin, verticalMargin);
            ea.TextView.Invalidate(invalidRect);
        }
        /// <summary>
        /// Runs on every foreground paint while subscribed and strikes through both stored ranges,
        /// reusing one painter by switching its Range.
        /// </summary>
        void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            StrikeThrough painter = new StrikeThrough();
            painter.TextView = ea.TextView;
            painter.FillColor = RefactorColors.StrikeThrough;
            painter.Range = this._ActiveIfRange;
            painter.Paint(ea.Graphics);

            painter.Range = this._ActiveElseRange;
            painter.Paint(ea.Graphics);
        }
        #endregion
    }
}
