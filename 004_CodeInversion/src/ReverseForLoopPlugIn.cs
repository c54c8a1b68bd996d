/*
 * Offers a code-provider action that rewrites a counted for loop (C-style for, or For...Next when
 * the active language is Basic) so it visits the same values in the opposite order. On
 * CheckAvailability the validation methods inspect the loop under the caret and record its shape
 * in the _Is* flags: strict or inclusive bound, direction, unit step, and whether the start and
 * end are literals. Apply and PreparePreview build a new For element from those flags and the
 * original's parts, so they depend on the flags left by the latest availability check on the same
 * loop. Apply replaces the original text, while the preview shows the new header in a window and
 * strikes through the old one until HidePreview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using Constants = DevExpress.ZenmeRix.Constants;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix;

namespace Code_Inversion
{
    public partial class ReverseForLoopPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Cached builder from the active language, created on first use by the ElementBuilder
        /// property and cleared by InitializeFields so each check fetches it again.
        /// </summary>
        private ElementBuilder _ElementBuilder;

        /// <summary>
        /// True while EventNexus_EditorPaintForeground is attached to EditorPaintForeground; keeps
        /// PreparePreview from attaching it twice and lets HidePreview detach it only once.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;

        /// <summary>
        /// Window showing the reversed header; set by CreatePreviewWindow and cleared by
        /// HidePreview.
        /// </summary>
        private CodePreviewWindow _PreviewWindow;
        /// <summary>
        /// Source range of the original loop header that is struck through and invalidated; an
        /// empty range means nothing is painted.
        /// </summary>
        private SourceRange _PreviewRange;

        /// <summary>
        /// Set from the relational operator: true for &lt; and &gt;, false for &lt;= and &gt;=. For
        /// Basic loops it stays false, since a To bound is inclusive.
        /// </summary>
        private bool _IsStrictInequality;
        /// <summary>
        /// True when the loop moves by one each pass (++, --, += 1, -= 1, or a Basic Step of 1, -1
        /// or none); only then may the bounds be non-literal expressions.
        /// </summary>
        private bool _IsStepOne;
        /// <summary>
        /// Whether the start value (the initializer's value) is a literal, possibly signed; set
        /// through IsValidExpression.
        /// </summary>
        private bool _IsBeginPrimitive;
        /// <summary>
        /// The same for the end value: the condition's right side, or the Basic To expression.
        /// </summary>
        private bool _IsEndPrimitive;
        /// <summary>
        /// True when the loop counts upward: from &lt; or &lt;= in C-style loops, from a positive
        /// Step in Basic. A Basic loop with no Step leaves it false.
        /// </summary>
        private bool _IsForward;

        /// <summary>
        /// Partially transparent red (alpha 166) used to strike through the original header while
        /// the preview is shown.
        /// </summary>
        public static Color StrikeThroughColor = Color.FromArgb(166, 255, 19, 19);

        #region ReverseForLoopPlugIn()
        public ReverseForLoopPlugIn()
        {
            //<DXCOMMENT>The InitializeComponent() call is required for Windows Forms designer support</DXCOMMENT>
            InitializeComponent();
        }
        #endregion
        #region LoadUserInterfaceText()
        public void LoadUserInterfaceText()
        {
        }
        #endregion
        #region InitializePlugIn/FinalizePlugIn()
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// Resets the cached builder and the shape flags so values from a previously checked loop
        /// cannot carry over; the preview fields are not touched here.
        /// </summary>
        private void InitializeFields()
        {
            _ElementBuilder = null;
            _IsStrictInequality = false;
            _IsStepOne = false;
            _IsBeginPrimitive = false;
            _IsEndPrimitive = false;
            _IsForward = false;
        }
        /// <summary>
        /// Available only when the caret element is a For, the caret sits in its header before the
        /// first initializer with nothing selected, the loop passes IsValidElement, and, for steps
        /// other than one, both bounds are literals. Example: for (int i = 0; i &lt; n; i += 2)
        /// fails the last test because n is not a literal.
        /// </summary>
        private bool IsAvailable(LanguageElement active, TextView document, SourcePoint caret)
        {
            For activeFor = active as For;
            if (activeFor == null)
                return false;
            if (!IsValidSelection(activeFor, document, caret))
                return false;
            if (!IsValidElement(activeFor))
                return false;
            // The new start value for a non-unit step is computed numerically in
            // CalculateNewBeginValue, which needs literal begin and end values.
            if (!_IsStepOne)
                if (!_IsBeginPrimitive || !_IsEndPrimitive)
                    return false;
            return true;
        }

        /// <summary>
        /// Checks the loop in a fixed order: the initializer first (which yields the variable name
        /// and sets _IsBeginPrimitive), then the condition (which sets _IsForward) before the
        /// iteration (which reads _IsForward), and last that the body never writes the variable.
        /// </summary>
        private bool IsValidElement(For activeFor)
        {
            if (activeFor == null)
                return false;
            string nameInitializer = GetNameInitializer(activeFor);
            if (string.IsNullOrEmpty(nameInitializer))
                return false;
            if (SolriNex.Language.IsBasic) {
                if (!IsValidForNextLoop(activeFor))
                    return false;
            }
            else {
                if (!IsValidCondition(activeFor.Condition, nameInitializer))
                    return false;
                if (!IsValidIteration(activeFor.Incrementors, nameInitializer))
                    return false;
            }
            return IsValidChangeVariableInBodyFor(activeFor, nameInitializer);
        }

        /// <summary>
        /// Returns the loop variable's name if there is exactly one initializer and it is either a
        /// declaration with a value (int i = 0) or an assignment (i = 0) whose right side is an
        /// accepted integral expression; otherwise an empty string, which IsValidElement treats as
        /// rejection. Records in _IsBeginPrimitive whether that start value is a literal.
        /// </summary>
        private string GetNameInitializer(For activeFor)
        {
            if (activeFor.Initializers.Count != 1)
                return string.Empty;
            LanguageElement initializer = activeFor.Initializers[0];
            if (initializer == null)
                return string.Empty;
            if (initializer is InitializedVariable) {
                InitializedVariable variable = (InitializedVariable)initializer;
                if (!IsValidExpression(variable.Expression, ref _IsBeginPrimitive))
                    return string.Empty;
                return variable.Name;
            }
            if (initializer is AssignmentExpression) {
                AssignmentExpression assignmentExpression = (AssignmentExpression)initializer;
                if (!IsValidExpression(assignmentExpression.RightSide, ref _IsBeginPrimitive))
                    return string.Empty;
                if (assignmentExpression.LeftSide != null)
                    return assignmentExpression.LeftSide.Name;
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Basic For...Next rules: the To expression must be an accepted integral expression, and
        /// any Step must be a nonzero literal, which sets direction and unit step. Example: Step -2
        /// gives _IsForward false and _IsStepOne false, so both bounds must then be literals.
        /// </summary>
        private bool IsValidForNextLoop(For activeFor)
        {
            LanguageElement toExpression = activeFor.ToExpression;
            if (toExpression == null)
                return false;
            if (!IsValidExpression(toExpression, ref _IsEndPrimitive))
                return false;
            LanguageElement stepExpression = activeFor.StepExpression;
            if (stepExpression == null)
                _IsStepOne = true;
            else {
                long? stepValue = GetValueElement(stepExpression);
                // A zero step would never move, and a non-literal step gives no value to reverse.
                if (!stepValue.HasValue || stepValue.Value == 0)
                    return false;
                _IsForward = stepValue.Value > 0;
                _IsStepOne = Math.Abs(stepValue.Value) == 1;
            }
            // Mirrors the final test in IsAvailable: a non-unit step needs literal start and end.
            return _IsStepOne || (_IsBeginPrimitive && _IsEndPrimitive);
        }

        /// <summary>
        /// The condition must compare the loop variable on its left with an accepted end expression
        /// on its right using &lt;, &lt;=, &gt; or &gt;=. A condition written as 10 &gt; i fails
        /// because its left side is not the variable.
        /// </summary>
        private bool IsValidCondition(LanguageElement element, string nameInitializer)
        {
            RelationalOperation condition = element as RelationalOperation;
            if (condition == null)
                return false;
            if (condition.LeftSide.Name != nameInitializer)
                return false;
            if (!IsValidExpression(condition.RightSide, ref _IsEndPrimitive))
                return false;
            return IsValidRelationalOperator(condition.RelationalOperator);
        }

        /// <summary>
        /// Maps each accepted operator to strictness and direction; any other operator, such as ==
        /// or !=, is rejected.
        /// </summary>
        private bool IsValidRelationalOperator(RelationalOperator relationalOperator)
        {
            switch (relationalOperator) {
                default:
                    return false;
                case RelationalOperator.LessThan:
                    _IsStrictInequality = true;
                    _IsForward = true;
                    return true;
                case RelationalOperator.LessOrEqual:
                    _IsStrictInequality = false;
                    _IsForward = true;
                    return true;
                case RelationalOperator.GreaterThan:
                    _IsStrictInequality = true;
                    _IsForward = false;
                    return true;
                case RelationalOperator.GreaterOrEqual:
                    _IsStrictInequality = false;
                    _IsForward = false;
                    return true;
            }
        }

        /// <summary>
        /// Exactly one incrementor is allowed. A ++ or -- form is a unit step; otherwise it must be
        /// a += or -= assignment, checked in IsValidAssignmentExpression.
        /// </summary>
        private bool IsValidIteration(LanguageElementList iteration, string nameInitializer)
        {
            if (iteration == null || iteration.Count != 1)
                return false;
            LanguageElement expression = iteration[0];
            if (expression == null)
                return false;
            if (expression is UnaryOperatorExpression) {
                _IsStepOne = true;
                return IsValidUnaryIncrement((UnaryOperatorExpression)expression, nameInitializer);
            }
            return (expression is AssignmentExpression) && IsValidAssignmentExpression((AssignmentExpression)expression, nameInitializer);
        }

        /// <summary>
        /// Accepts only i += k or i -= k on the loop variable with a nonzero literal k whose signed
        /// effect matches the direction from the condition. Example: i -= 2 with condition i &gt; 0
        /// gives -2 after negation, which agrees with _IsForward false, so it passes; i += 2 with
        /// the same condition fails.
        /// </summary>
        private bool IsValidAssignmentExpression(AssignmentExpression iteration, string nameInitializer)
        {
            if (iteration == null)
                return false;
            AssignmentOperatorType operatorType = iteration.AssignmentOperator;
            if (operatorType != AssignmentOperatorType.PlusEquals
                && operatorType != AssignmentOperatorType.MinusEquals)
                return false;
            if (iteration.LeftSide.Name != nameInitializer)
                return false;
            LanguageElement right = iteration.RightSide;
            long? valueRight = GetValueElement(right);
            if (!valueRight.HasValue || valueRight.Value == 0)
                return false;
            _IsStepOne = Math.Abs(valueRight.Value) == 1;
            if (operatorType == AssignmentOperatorType.MinusEquals)
                valueRight = -valueRight;
            return ((valueRight.Value > 0 && _IsForward) || (valueRight.Value < 0 && !_IsForward));
        }
        /// <summary>
        /// ++ must pair with an upward condition and -- with a downward one, and the operand must
        /// be the loop variable; prefix and postfix forms are both accepted.
        /// </summary>
        private bool IsValidUnaryIncrement(UnaryOperatorExpression iteration, string nameInitializer)
        {
            if (iteration == null)
                return false;
            if (((iteration is UnaryIncrement) && _IsForward) || ((iteration is UnaryDecrement) && !_IsForward)) {
                LanguageElement element = iteration.Expression;
                return element != null && element.Name == nameInitializer;
            }
            return false;
        }

        /// <summary>
        /// Accepts a loop bound built only from integral literals, references or method calls that
        /// resolve to one of the types in IsValidType, unary + or -, parentheses, and binary
        /// operators over such parts. isPrimitive ends true only for a bare literal, possibly
        /// signed or parenthesized; a reference, call or binary combination leaves it false.
        /// </summary>
        private bool IsValidExpression(LanguageElement expression, ref bool isPrimitive)
        {
            string typeName = String.Empty;
            if (expression is PrimitiveExpression) {
                isPrimitive = true;
                typeName = GetTypeNamePrimitive((PrimitiveExpression)expression);
            }
            // These two cases set the type name and then fall past the unary, parenthesized and
            // binary branches to the final IsValidType check.
            if ((expression is ElementReferenceExpression)
                || (expression is MethodCallExpression)) {
                isPrimitive = false;
                typeName = GetTypeNameExpression((Expression)expression);
            }
            if (expression is UnaryOperatorExpression) {
                UnaryOperatorExpression unaryOperator = (UnaryOperatorExpression)expression;
                // Only sign operators are allowed; other unary operators such as ! or ~ reject the
                // bound.
                if ((unaryOperator.OperatorText != "+") && (unaryOperator.OperatorText != "-"))
                    return false;
                return IsValidExpression(unaryOperator.Expression, ref isPrimitive);
            }
            if (expression is ParenthesizedExpression) {
                return IsValidExpression(((ParenthesizedExpression)expression).Expression, ref isPrimitive);
            }
            // Every operand of the flattened chain must itself be valid. The flag is cleared after
            // each operand, so a sum of two literals such as 5 + 3 still counts as non-literal;
            // GetValueElement cannot evaluate it either.
            if (expression is BinaryOperatorExpression) {
                List<LanguageElement> subexpressions = DecomposeBinaryOperator(expression);
                foreach (LanguageElement subexpression in subexpressions) {
                    if (!IsValidExpression(subexpression, ref isPrimitive))
                        return false;
                    isPrimitive = false;
                }
                return true;
            }
            return IsValidType(typeName);
        }

        /// <summary>
        /// Flattens nested binary operators into their leaf operands, left to right, peeling one
        /// level of parentheses from each side. Example: a + (b * 2) - c yields a, b, 2, c. The
        /// operator kinds are not kept, and a non-binary element is returned alone in the list.
        /// </summary>
        private List<LanguageElement> DecomposeBinaryOperator(LanguageElement element)
        {
            List<LanguageElement> result = new List<LanguageElement>();
            if (element is BinaryOperatorExpression) {
                BinaryOperatorExpression binaryOperator = element as BinaryOperatorExpression;
                LanguageElement left = GetElementWithoutBrackets(binaryOperator.LeftSide);
                LanguageElement right = GetElementWithoutBrackets(binaryOperator.RightSide);

                if (left is BinaryOperatorExpression) {
                    List<LanguageElement> globalLeft = DecomposeBinaryOperator(left);
                    foreach (LanguageElement item in globalLeft) {
                        result.Add(item);
                    }
                }
                else
                    result.Add(left);
                if (right is BinaryOperatorExpression) {
                    List<LanguageElement> globalRight = DecomposeBinaryOperator(right);
                    foreach (LanguageElement item in globalRight) {
                        result.Add(item);
                    }
                }
                else
                    result.Add(right);
            }
            else
                result.Add(element);
            return result;
        }

        /// <summary>
        /// Removes one pair of parentheses only; ((x)) becomes (x).
        /// </summary>
        private LanguageElement GetElementWithoutBrackets(LanguageElement element)
        {
            if (element is ParenthesizedExpression) {
                return ((ParenthesizedExpression)element).Expression;
            }
            return element;
        }

        /// <summary>
        /// Full type name of the literal's type as the active language reports it, compared later
        /// with the System.* integral names.
        /// </summary>
        private string GetTypeNamePrimitive(PrimitiveExpression primitive)
        {
            return SolriNex.Language.GetFullTypeName(primitive.PrimitiveType);
        }

        /// <summary>
        /// Resolves the expression through the source tree resolver; anything that does not resolve
        /// to a type element yields an empty name, which IsValidType rejects.
        /// </summary>
        private string GetTypeNameExpression(Expression expression)
        {
            if (expression == null)
                return string.Empty;
            ITypeElement type = expression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (type == null)
                return string.Empty;
            return type.FullName;
        }

        /// <summary>
        /// True only for the eight integral types written with their System. prefix (System.Int32
        /// and so on); char, floating-point and decimal types and an empty name are rejected.
        /// </summary>
        public static bool IsValidType(string typeName)
        {
            string[] intTypes = new string[8] { "Byte", "SByte", "Int16", "Int32", "Int64", "UInt16", "UInt32", "UInt64" };
            foreach (string intT in intTypes) {
                string fullType = "System." + intT;
                if (typeName == fullType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Finds every reference to the loop variable inside the loop and rejects the loop if any
        /// of them, apart from those in the initializer and the single incrementor, sits in a write
        /// that IsValidParentExpression forbids. Reads in the condition and body are allowed.
        /// </summary>
        private bool IsValidChangeVariableInBodyFor(For activeFor, string nameElement)
        {
            IElement elementInitializer = GetDeclarationInitializer(activeFor);
            if (elementInitializer == null)
                return false;
            // References are searched only within the loop element passed as scope.
            IElementCollection references = elementInitializer.FindAllReferences(activeFor);
            if (references == null)
                return false;
            foreach (IElement element in references) {
                if (element == null)
                    continue;
                if (element.Name != nameElement)
                    continue;
                LanguageElement languageElement = element.ToLanguageElement();
                if (languageElement == null)
                    continue;
                // The initializer and the incrementor are the two places where the variable is
                // expected to change.
                if ((languageElement.Parent == activeFor.Initializers[0]) || (languageElement.Parent == GetActiveIteration(activeFor)))
                    continue;
                if (!IsValidParentExpression(languageElement.Parent, nameElement))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Judges the parent of one reference: a stand-alone i++ or i-- statement, an assignment
        /// statement whose left side is the variable, any assignment expression and any
        /// initialized-variable declaration are rejected. An increment inside a larger expression
        /// is not a statement and passes, as does every other parent kind.
        /// </summary>
        private bool IsValidParentExpression(LanguageElement element, string nameElement)
        {
            LanguageElementType type = element.ElementType;
            switch (type) {
                case LanguageElementType.UnaryIncrement:
                    if ((element as Expression).IsStatement)
                        return false;
                    break;
                case LanguageElementType.UnaryDecrement:
                    if ((element as Expression).IsStatement)
                        return false;
                    break;
                case LanguageElementType.Assignment:
                    Assignment assignament = element as Assignment;
                    if (assignament.LeftSide.Name == nameElement)
                        return false;
                    break;
                case LanguageElementType.AssignmentExpression:
                    return false;
                case LanguageElementType.InitializedVariable:
                    return false;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// The caret must lie between the start of the loop statement and the start of its first
        /// initializer, for example on the keyword or the opening parenthesis, with no text
        /// selected. Loops with no initializer are rejected here.
        /// </summary>
        private bool IsValidSelection(For activeFor, TextView document, SourcePoint caret)
        {
            if ((activeFor == null) || (document == null))
                return false;
            if (document.Selection.Exists)
                return false;
            if (activeFor.Initializers.Count == 0)
                return false;
            SourceRange referenceRange = new SourceRange(activeFor.Range.Start, activeFor.Initializers[0].Range.Start);
            return referenceRange.Contains(caret);
        }

        /// <summary>
        /// Builds the Basic loop. BuildFor is called with the variable name and a condition made
        /// from the new To expression; the result's initializer, To and Step are then set directly
        /// before the original body is handed over.
        /// </summary>
        private For GenerateForNextLoop(LanguageElement initializer, Expression expressionTo, Expression expressionStep,
                                        For activeFor, TextDocument document)
        {
            RelationalOperation condition = new RelationalOperation(expressionTo, RelationalOperator.LessOrEqual,
                                                                    expressionTo);
            string nameInitializer = GetNameInitializer(activeFor);
            For reversedFor = ElementBuilder.BuildFor(nameInitializer, condition);
            reversedFor.Initializers[0] = initializer;
            reversedFor.ToExpression = expressionTo;
            reversedFor.StepExpression = expressionStep;
            CopyNodes(activeFor, reversedFor);
            return reversedFor;
        }

        /// <summary>
        /// Reversed For...Next: the new start comes from GetNewInitializer, the new To is a copy of
        /// the old start, and the step takes the opposite sign. Example: For i = 1 To 10 Step 4
        /// becomes For i = 9 To 1 Step -4, since 9 is the last value the original reaches. Any part
        /// that yields null aborts the rewrite.
        /// </summary>
        private For GetReverseForNextLoop(TextDocument textDocument, For activeFor)
        {
            LanguageElement newInitializer = GetNewInitializer(activeFor);
            if (newInitializer == null)
                return null;
            Expression newExpressionTo = GetActiveBeginExpression(activeFor).Clone() as Expression;
            if (newExpressionTo == null)
                return null;
            Expression newStepExpression = GetNewStepExpressionForNext(activeFor);
            if (newStepExpression == null)
                return null;
            return GenerateForNextLoop(newInitializer, newExpressionTo, newStepExpression, activeFor, textDocument);
        }

        /// <summary>
        /// Assembles a C-style loop from the new condition, one initializer and one incrementor,
        /// then gives it the original body nodes.
        /// </summary>
        private For GenerateForLoop(RelationalOperation condition, LanguageElement initializer,
                                    LanguageElement iteration, For activeFor, TextDocument document)
        {
            For reversedFor = ElementBuilder.BuildFor(condition);
            reversedFor.Initializers.Add(initializer);
            reversedFor.Incrementors.Add(iteration);
            CopyNodes(activeFor, reversedFor);
            return reversedFor;
        }

        /// <summary>
        /// Reversed C-style loop. Example: for (i = 0; i &lt; 10; i++) becomes for (i = 9; i &gt;=
        /// 0; i--), and for (i = 10; i &gt; 0; i -= 3) becomes for (i = 1; i &lt;= 10; i += 3),
        /// visiting 1, 4, 7, 10 where the original visited 10, 7, 4, 1.
        /// </summary>
        private For GetReverseForLoop(TextDocument textDocument, For activeFor)
        {
            RelationalOperation newCondition = GetNewCondition(activeFor);
            if (newCondition == null)
                return null;
            LanguageElement newInitializer = GetNewInitializer(activeFor);
            if (newInitializer == null)
                return null;
            LanguageElement newIteration = GetNewIteration(activeFor);
            if (newIteration == null)
                return null;
            return GenerateForLoop(newCondition, newInitializer, newIteration, activeFor, textDocument);
        }

        /// <summary>
        /// Start value of the original loop: the declared value or the assignment's right side;
        /// null for any other initializer kind.
        /// </summary>
        private LanguageElement GetActiveBeginExpression(For activeFor)
        {
            LanguageElement beginExpression = null;
            LanguageElement initializer = activeFor.Initializers[0];
            if (initializer is InitializedVariable) {
                InitializedVariable variable = (InitializedVariable)initializer;
                beginExpression = variable.Expression;
            }
            if (initializer is AssignmentExpression) {
                AssignmentExpression expr = (AssignmentExpression)initializer;
                beginExpression = expr.RightSide;
            }
            return beginExpression;
        }

        /// <summary>
        /// The new initializer keeps the original's form (declaration or assignment) with only its
        /// value replaced by the computed new start.
        /// </summary>
        private LanguageElement GetNewInitializer(For activeFor)
        {
            LanguageElement newValue;
            if (SolriNex.Language.IsBasic)
                newValue = GetNewBeginExpressionForNext(activeFor);
            else
                newValue = GetNewBeginExpressionFor(activeFor);
            if (newValue == null)
                return null;
            return GetInitializer(activeFor.Initializers[0], newValue);
        }
        /// <summary>
        /// Works on a clone so the original tree is not altered; returns null if the initializer is
        /// neither a declaration nor an assignment.
        /// </summary>
        private LanguageElement GetInitializer(LanguageElement initializer, LanguageElement newValue)
        {
            BaseElement newElement = initializer.Clone();
            if (newElement is InitializedVariable) {
                InitializedVariable variable = (InitializedVariable)newElement;
                variable.Expression = (Expression)newValue;
                return variable;
            }
            if (newElement is AssignmentExpression) {
                AssignmentExpression expr = (AssignmentExpression)newElement;
                expr.RightSide = (Expression)newValue;
                return expr;
            }
            return null;
        }

        /// <summary>
        /// Builds the new condition from the loop variable (the old condition's left side) and the
        /// old start value. An upward loop becomes i &gt;= start. A downward unit-step loop becomes
        /// i &lt; start + 1, e.g. start 10 gives i &lt; 11. A downward loop with a larger step
        /// becomes i &lt;= start.
        /// </summary>
        private RelationalOperation GetNewCondition(For activeFor)
        {
            LanguageElement begin = GetActiveBeginExpression(activeFor);
            LanguageElement end = GetLeftSideCondition(activeFor);
            RelationalOperator op;
            if (_IsForward)
                op = RelationalOperator.GreaterOrEqual;
            else if (_IsStepOne) {
                op = RelationalOperator.LessThan;
                // ChangeOnOne adds one here; for a non-literal start n this yields n + 1.
                begin = ChangeOnOne(begin, true);
            }
            else
                op = RelationalOperator.LessOrEqual;
            // Both sides are cloned so the new tree shares no nodes with the original.
            RelationalOperation newCondition = ElementBuilder.BuildRelationalOperation(end.Clone(), op, begin.Clone());
            return newCondition;
        }
        /// <summary>
        /// The sole incrementor, or null when there is not exactly one.
        /// </summary>
        private LanguageElement GetActiveIteration(For activeFor)
        {
            if ((activeFor == null) || (activeFor.Incrementors.Count != 1))
                return null;
            return activeFor.Incrementors[0];
        }
        /// <summary>
        /// Flips the incrementor's direction: ++ to --, -- to ++, += k to -= k and the reverse.
        /// </summary>
        private LanguageElement GetNewIteration(For activeFor)
        {
            LanguageElement iteration = GetActiveIteration(activeFor);
            if (iteration == null)
                return null;
            if (iteration is UnaryOperatorExpression)
                return ReverseUnaryOperator(iteration);
            if (iteration is AssignmentExpression)
                return ReverseAssignmentExpression(iteration);
            return null;
        }

        /// <summary>
        /// At most one of the two helpers can succeed, because each accepts only the opposite
        /// operator.
        /// </summary>
        private LanguageElement ReverseUnaryOperator(LanguageElement iteration)
        {
            if (iteration == null)
                return null;
            UnaryIncrement incrementV = GetIterationUnaryIncrement(iteration);
            if (incrementV != null)
                return incrementV;
            UnaryDecrement decrementV = GetIterationUnaryDecrement(iteration);
            if (decrementV != null)
                return decrementV;
            return null;
        }

        /// <summary>
        /// Despite the local variable's name, this accepts a decrement and returns the matching
        /// increment on a copy of the operand, keeping prefix or postfix form.
        /// </summary>
        private UnaryIncrement GetIterationUnaryIncrement(LanguageElement iteration)
        {
            UnaryDecrement iterationIncrement = iteration as UnaryDecrement;
            if ((iterationIncrement == null) || (iterationIncrement.Expression == null))
                return null;
            Expression expression = iterationIncrement.Expression.Clone() as Expression;
            if (expression == null)
                return null;
            return new UnaryIncrement(expression, iterationIncrement.IsPostOperator);
        }

        /// <summary>
        /// The mirror case: takes an increment and returns the matching decrement.
        /// </summary>
        private UnaryDecrement GetIterationUnaryDecrement(LanguageElement iteration)
        {
            UnaryIncrement iterationDecrement = iteration as UnaryIncrement;
            if ((iterationDecrement == null) || (iterationDecrement.Expression == null))
                return null;
            Expression expression = iterationDecrement.Expression.Clone() as Expression;
            if (expression == null)
                return null;
            return new UnaryDecrement(expression, iterationDecrement.IsPostOperator);
        }

        /// <summary>
        /// Reverses a compound step. The signed step is k for += k and -k for -= k; a positive
        /// signed step becomes -= |k| and a non-positive one += |k|. Example: i -= 3 gives -3, so
        /// the result is i += 3.
        /// </summary>
        private LanguageElement ReverseAssignmentExpression(LanguageElement iteration)
        {
            AssignmentExpression iterationAssignment = iteration as AssignmentExpression;
            if (iterationAssignment == null)
                return null;
            AssignmentExpression result = new AssignmentExpression();
            result.LeftSide = iterationAssignment.LeftSide;
            long? value = GetValueElement(iterationAssignment.RightSide);
            if (!value.HasValue)
                return null;
            long valueReverse = value.Value;
            valueReverse = iterationAssignment.AssignmentOperator == AssignmentOperatorType.MinusEquals
                                ? -valueReverse
                                : valueReverse;
            result.AssignmentOperator = valueReverse > 0
                                            ? AssignmentOperatorType.MinusEquals
                                            : AssignmentOperatorType.PlusEquals;
            valueReverse = Math.Abs(valueReverse);
            result.RightSide = new PrimitiveExpression(valueReverse.ToString());
            return result;
        }

        /// <summary>
        /// The loop-variable side of the condition, or null if the condition is not a relational
        /// operation.
        /// </summary>
        private LanguageElement GetLeftSideCondition(For activeFor)
        {
            RelationalOperation condition = activeFor.Condition as RelationalOperation;
            if (condition == null)
                return null;
            return condition.LeftSide;
        }
        /// <summary>
        /// The bound side of the condition, or null under the same rule.
        /// </summary>
        private LanguageElement GetRightSideCondition(For activeFor)
        {
            RelationalOperation condition = activeFor.Condition as RelationalOperation;
            if (condition == null)
                return null;
            return condition.RightSide;
        }

        /// <summary>
        /// Right side of the single += or -= incrementor, i.e. the unsigned step as written; null
        /// for ++ and -- forms.
        /// </summary>
        private LanguageElement GetStepExpressionFor(For activeFor)
        {
            if ((activeFor == null) || (activeFor.Incrementors.Count != 1))
                return null;
            AssignmentExpression iteration = activeFor.Incrementors[0] as AssignmentExpression;
            if (iteration == null)
                return null;
            return iteration.RightSide;
        }
        /// <summary>
        /// Negates the Basic step: no Step or a positive one yields a unary minus around it (no
        /// Step gives -1, Step 2 gives -2), and a negative one yields its absolute value as a
        /// literal (Step -3 gives 3).
        /// </summary>
        private Expression GetNewStepExpressionForNext(For activeFor)
        {
            Expression stepExpression = activeFor.StepExpression;
            long? value;
            if (stepExpression == null) {
                stepExpression = new PrimitiveExpression("1");
                value = 1;
            }
            else
                value = GetValueElement(stepExpression);
            if (!value.HasValue)
                return null;
            if (value.Value > 0)
                return new UnaryOperatorExpression("-", stepExpression, false);
            return new PrimitiveExpression(Math.Abs(value.Value).ToString());
        }

        /// <summary>
        /// Computes the C-style new start. Unit step with a strict bound: the last value reached is
        /// one inside the bound, e.g. i &lt; 10 gives 9 and i &gt; 0 gives 1. Unit step with an
        /// inclusive bound: the bound itself. Other steps: computed numerically from the literals.
        /// </summary>
        private LanguageElement GetNewBeginExpressionFor(For activeFor)
        {
            LanguageElement rightSide = GetRightSideCondition(activeFor).Clone() as LanguageElement;
            if (_IsStepOne && _IsStrictInequality)
                return ChangeOnOne(rightSide, !_IsForward);
            if (_IsStepOne && !_IsStrictInequality)
                return rightSide;
            if (!_IsStepOne)
                return GetNewPrimitiveExpressionWithStep(activeFor);
            return null;
        }

        /// <summary>
        /// For...Next bounds are inclusive, so a unit step starts at the To value; otherwise the
        /// last reached value is computed from the literal start, To and Step, whose sign already
        /// gives the direction.
        /// </summary>
        private LanguageElement GetNewBeginExpressionForNext(For activeFor)
        {
            LanguageElement rightSide = activeFor.ToExpression.Clone() as LanguageElement;
            if (_IsStepOne)
                return rightSide;
            LanguageElement endExpression = activeFor.ToExpression;
            LanguageElement beginExpression = GetActiveBeginExpression(activeFor);
            LanguageElement stepExpression = activeFor.StepExpression;
            if ((endExpression == null) || (beginExpression == null))
                return null;
            return GeneratePrimitiveExpressionWithStep(beginExpression, endExpression, stepExpression, false);
        }

        /// <summary>
        /// Passes isNegativeStep for -= so the step value carries the direction, since the step
        /// expression here is the unsigned right side.
        /// </summary>
        private LanguageElement GetNewPrimitiveExpressionWithStep(For activeFor)
        {
            LanguageElement endExpression = GetRightSideCondition(activeFor);
            LanguageElement beginExpression = GetActiveBeginExpression(activeFor);
            LanguageElement stepExpression = GetStepExpressionFor(activeFor);
            if ((endExpression == null) || (beginExpression == null) || (stepExpression == null))
                return null;
            AssignmentExpression iteration = GetActiveIteration(activeFor) as AssignmentExpression;
            if (iteration == null)
                return null;
            bool isNegativeStep = (iteration.AssignmentOperator == AssignmentOperatorType.MinusEquals);
            return GeneratePrimitiveExpressionWithStep(beginExpression, endExpression, stepExpression, isNegativeStep);
        }

        /// <summary>
        /// Derives the last value the original loop reaches from literal begin, end and step. A
        /// strict bound is first pulled one unit inward (end - 1 upward, end + 1 downward).
        /// Example: begin 0, i &lt; 10, step 4: end becomes 9, and CalculateNewBeginValue gives 8.
        /// A null step expression counts as step 1.
        /// </summary>
        private LanguageElement GeneratePrimitiveExpressionWithStep(LanguageElement beginExpression, LanguageElement endExpression, LanguageElement stepExpression, bool isNegativeStep)
        {
            long? begin = GetValueElement(beginExpression);
            long? end = GetValueElement(endExpression);
            long? step = (stepExpression != null) ? GetValueElement(stepExpression) : 1;
            if (!begin.HasValue || !end.HasValue || !step.HasValue)
                return null;
            long valueBegin = begin.Value;
            long valueEnd = end.Value;
            long valueStep = step.Value;
            if (_IsStrictInequality)
                valueEnd += (_IsForward ? -1 : 1);
            valueStep = isNegativeStep ? -valueStep : valueStep;
            return new PrimitiveExpression(CalculateNewBeginValue(valueBegin, valueEnd, valueStep).ToString());
        }

        /// <summary>
        /// Furthest whole number of steps from begin that does not pass end; (end - begin) / step
        /// truncates toward zero. Example: begin 0, end 9, step 4 gives 2 steps, so 8; begin 10,
        /// end 1, step -3 gives 3 steps, so 1. When begin already lies past end in the step's
        /// direction, end is returned.
        /// </summary>
        private long CalculateNewBeginValue(long begin, long end, long step)
        {
            if ((begin > end && step > 0) || (begin < end && step < 0))
                return end;
            long value = (end - begin) / step;
            return begin + step * value;
        }

        /// <summary>
        /// Evaluates an integer literal, allowing any chain of unary + and - in front, e.g. -(-3)
        /// gives 3. Any other expression, including a reference or a sum, gives null.
        /// </summary>
        private long? GetValueElement(LanguageElement element)
        {
            if (element is UnaryOperatorExpression) {
                UnaryOperatorExpression unaryMinus = (UnaryOperatorExpression)element;
                if (unaryMinus.OperatorText == "-") {
                    long? value = GetValueElement(unaryMinus.Expression);
                    if (!value.HasValue)
                        return null;
                    return -value;
                }
                if (unaryMinus.OperatorText == "+") {
                    return GetValueElement(unaryMinus.Expression);
                }
            }
            if (element is PrimitiveExpression)
                return Convert.ToInt64((element as PrimitiveExpression).PrimitiveValue);
            return null;
        }

        /// <summary>
        /// Collects the original loop's child nodes first, then adds them to the new loop in one
        /// call through the active language's element builder, so the body carries over unchanged.
        /// </summary>
        private void CopyNodes(For startingFor, For reversedFor)
        {
            #region Copy the nodes
            LanguageElementCollection elements = new LanguageElementCollection();
            foreach (LanguageElement item in startingFor.Nodes) {
                elements.Add(item);
            }
            #endregion
            #region CopyNodes in ReversedFor
            {
                ElementBuilder elementFactory = SolriNex.Language.GetActiveElementBuilder();
                elementFactory.AddNodes(reversedFor, elements);
            }
            #endregion
        }

        /// <summary>
        /// Prefixes the generated text with the caret text command from Constants before it is
        /// inserted through TextExpansions.
        /// </summary>
        private string GetElementCode(LanguageElement element)
        {
            return Constants.TextCommands.Caret + SolriNex.Language.GenerateElement(element);
        }

        /// <summary>
        /// The range is bound to the document while the text is deleted and its bindings are
        /// removed afterwards.
        /// </summary>
        private void RemoveElement(LanguageElement element, TextDocument document)
        {
            if ((element == null) || (document == null))
                return;
            SourceRange deletingRange = element.Range;
            deletingRange.BindToCode(document);
            document.DeleteText(deletingRange);
            deletingRange.RemoveAllBindings();
        }

        /// <summary>
        /// The declaration of the loop variable: the initializer itself when it declares the
        /// variable, or the declaration the assignment target resolves to.
        /// </summary>
        private IElement GetDeclarationInitializer(For activeFor)
        {
            LanguageElement expression = activeFor.Initializers[0];
            if (expression == null)
                return null;
            if (expression is InitializedVariable)
                return expression;
            if (expression is AssignmentExpression) {
                AssignmentExpression expr = (AssignmentExpression)expression;
                return expr.LeftSide.GetDeclaration();
            }
            return null;
        }

        /// <summary>
        /// Returns the element plus one (isDoGreat true) or minus one as a new expression. Literals
        /// are folded, e.g. 0 minus one gives -1; references, calls and valueless unary forms
        /// become x + 1 or x - 1; add or subtract with a literal side is folded into that side;
        /// other binary forms become (expr) + 1; parentheses are dropped before recursing. Any
        /// other element gives null.
        /// </summary>
        private LanguageElement ChangeOnOne(LanguageElement element, bool isDoGreat)
        {
            if ((element is PrimitiveExpression) || ((element is UnaryOperatorExpression) && GetValueElement(element).HasValue))
                return ChangeOnOneValue(element, isDoGreat);
            if ((element is ElementReferenceExpression) || (element is MethodCallExpression) || (element is UnaryOperatorExpression))
                return ChangeOnOneNotValue(element, isDoGreat);
            if (element is BinaryOperatorExpression) {
                if (IsSimpleBinaryOperator((BinaryOperatorExpression)element))
                    return ChangeOnOneSimpleBinaryOperator((BinaryOperatorExpression)element, isDoGreat);
                return ChangeOnOneBinaryOperator((BinaryOperatorExpression)element, isDoGreat);
            }
            if (element is ParenthesizedExpression) {
                return ChangeOnOne(GetElementWithoutBrackets(element), isDoGreat);
            }
            return null;
        }
        /// <summary>
        /// Writes the result as a literal, wrapping the absolute value in a unary minus when
        /// negative.
        /// </summary>
        private LanguageElement ChangeOnOneValue(LanguageElement element, bool isDoGreat)
        {
            if (element == null)
                return null;
            long? valueVariable = GetValueElement(element);
            if (!valueVariable.HasValue)
                return null;
            long valuePrimitive = valueVariable.Value;
            valuePrimitive += isDoGreat ? 1 : -1;
            PrimitiveExpression result = new PrimitiveExpression(Math.Abs(valuePrimitive).ToString());
            if (valuePrimitive >= 0)
                return result;
            return new UnaryOperatorExpression("-", result, false);
        }
        /// <summary>
        /// Works on a copy so the new expression shares no node with the original tree.
        /// </summary>
        private LanguageElement ChangeOnOneNotValue(LanguageElement element, bool isDoGreat)
        {
            if (element == null)
                return null;
            Expression newElement = element.Clone() as Expression;
            if (newElement == null)
                return null;
            PrimitiveExpression oneExpression = new PrimitiveExpression("1");
            BinaryOperatorType operatorType = (isDoGreat) ? BinaryOperatorType.Add : BinaryOperatorType.Subtract;
            return new BinaryOperatorExpression(newElement, operatorType, oneExpression);
        }

        /// <summary>
        /// Simple means + or - with at least one side a literal or unary expression; if neither
        /// side then yields a value, ChangeOnOneSimpleBinaryOperator returns null.
        /// </summary>
        private bool IsSimpleBinaryOperator(BinaryOperatorExpression binaryOperator)
        {
            if (binaryOperator == null)
                return false;
            if ((binaryOperator.BinaryOperator != BinaryOperatorType.Subtract)
                && (binaryOperator.BinaryOperator != BinaryOperatorType.Add))
                return false;
            LanguageElement right = binaryOperator.RightSide;
            LanguageElement left = binaryOperator.LeftSide;
            return ((left is PrimitiveExpression) || (left is UnaryOperatorExpression) ||
                    (right is PrimitiveExpression) || (right is UnaryOperatorExpression));
        }
        /// <summary>
        /// Clones one side and, if it is a literal, reports its value with the change of one
        /// already applied. The right side of a subtraction is negated first so the value is its
        /// signed contribution: in n - 1 the right side gives -1, then 0 after adding one.
        /// </summary>
        private Expression GetPartSimpleBinary(BinaryOperatorExpression binaryOperator, bool isRight, bool isDoGreat, out bool hasValue, out long changedValue)
        {
            hasValue = false;
            changedValue = 0;
            if (binaryOperator == null)
                return null;
            Expression result = (isRight)
                                    ? binaryOperator.RightSide.Clone() as Expression
                                    : binaryOperator.LeftSide.Clone() as Expression;
            long? value = GetValueElement(result);
            if (value.HasValue) {
                changedValue = value.Value;
                if (isRight && (binaryOperator.BinaryOperator == BinaryOperatorType.Subtract))
                    changedValue = -changedValue;
                changedValue += (isDoGreat ? 1 : -1);
            }
            hasValue = value.HasValue;
            return result;
        }

        /// <summary>
        /// Folds the change of one into a literal side. Worked cases: n - 1 plus one gives right 0,
        /// so n is returned; n + 2 minus one gives right 1, so n + 1; 1 - n minus one gives left 0,
        /// so -n; 3 - n plus one gives 4 - n. With two literals the change was applied to both, so
        /// it is taken back from the right one, e.g. 2 + 3 plus one gives 3 + 3.
        /// </summary>
        private LanguageElement ChangeOnOneSimpleBinaryOperator(BinaryOperatorExpression binaryOperator, bool isDoGreat)
        {
            if (binaryOperator == null)
                return null;

            bool hasValueLeft;
            bool hasValueRight;
            long valueLeft;
            long valueRight;

            Expression right = GetPartSimpleBinary(binaryOperator, true, isDoGreat, out hasValueRight, out valueRight);
            Expression left = GetPartSimpleBinary(binaryOperator, false, isDoGreat, out hasValueLeft, out valueLeft);
            if ((left == null) || (right == null) || (!hasValueLeft && !hasValueRight))
                return null;
            if (hasValueRight && valueRight == 0)
                return left;
            if (hasValueLeft && valueLeft == 0) {
                if (binaryOperator.BinaryOperator == BinaryOperatorType.Subtract)
                    return new UnaryOperatorExpression("-", right, false);
                return right;
            }
            if (!hasValueLeft) {
                BinaryOperatorType resultOperator = (valueRight > 0) ? BinaryOperatorType.Add : BinaryOperatorType.Subtract;
                return new BinaryOperatorExpression(left, resultOperator, GenerateExpressionByValue(Math.Abs(valueRight)));
            }
            if (!hasValueRight)
                return new BinaryOperatorExpression(GenerateExpressionByValue(valueLeft), binaryOperator.BinaryOperator, right);
            // Both sides are literals, so only the left one keeps its change by one.
            valueRight -= (isDoGreat ? 1 : -1);
            // The sign of what remains on the right chooses + or -, and its absolute value is
            // written as the right operand.
            BinaryOperatorType operatorFinal = (valueRight >= 0) ? BinaryOperatorType.Add : BinaryOperatorType.Subtract;
            return new BinaryOperatorExpression(GenerateExpressionByValue(valueLeft), operatorFinal,
                                                GenerateExpressionByValue(Math.Abs(valueRight)));
        }

        /// <summary>
        /// Wraps any other binary expression in parentheses before adding or subtracting one, so
        /// precedence cannot change its meaning, e.g. a * b becomes (a * b) + 1.
        /// </summary>
        private LanguageElement ChangeOnOneBinaryOperator(BinaryOperatorExpression binaryOperator, bool isDoGreat)
        {
            if (binaryOperator == null)
                return null;
            Expression cloneBinaryOperator = binaryOperator.Clone() as Expression;
            if (cloneBinaryOperator == null)
                return null;
            ParenthesizedExpression parenthesized = new ParenthesizedExpression(cloneBinaryOperator);
            BinaryOperatorType newOperator = (isDoGreat) ? BinaryOperatorType.Add : BinaryOperatorType.Subtract;
            PrimitiveExpression oneExpression = new PrimitiveExpression("1");
            return new BinaryOperatorExpression(parenthesized, newOperator, oneExpression);
        }

        /// <summary>
        /// Literal for a signed value, using a unary minus for negatives.
        /// </summary>
        private Expression GenerateExpressionByValue(long value)
        {
            if (value >= 0)
                return new PrimitiveExpression(value.ToString());
            PrimitiveExpression operand = new PrimitiveExpression(Math.Abs(value).ToString());
            return new UnaryOperatorExpression("-", operand, false);
        }

        /// <summary>
        /// Generates the new loop's code, records the old start point before the old text is
        /// deleted, then inserts the new code at that point.
        /// </summary>
        private void ReplaceActiveForByReverse(For activeFor, For reverseFor, TextDocument document)
        {
            string code = SolriNex.StrUtil.RemoveLastLineTerminator(GetElementCode(reverseFor));
            SourcePoint start = activeFor.Range.Start;
            RemoveElement(activeFor, document);
            SolriNex.TextExpansions.Insert(document, start, code, false, true);
        }
        /// <summary>
        /// Picks the Basic or C-style generator by the active language; if generation fails nothing
        /// in the document is changed.
        /// </summary>
        private void ApplyRefactoring(For activeFor, TextDocument textDocument)
        {
            For reverseFor;
            if (SolriNex.Language.IsBasic)
                reverseFor = GetReverseForNextLoop(textDocument, activeFor);
            else
                reverseFor = GetReverseForLoop(textDocument, activeFor);
            if (reverseFor == null)
                return;
            ReplaceActiveForByReverse(activeFor, reverseFor, textDocument);
        }

        /// <summary>
        /// Lazily fetches the active language's element builder.
        /// </summary>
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
        /// Runs for each availability query: resets the shape flags first, then stores the result
        /// of IsAvailable, leaving the flags that Apply and PreparePreview read.
        /// </summary>
        private void cpReverseForLoop_CheckAvailability(object sender, DevExpress.SolriNex.Core.CheckContentAvailabilityEventArgs ea)
        {
            InitializeFields();

            ea.Available = IsAvailable(ea.Element, ea.TextView, ea.Caret);
        }

        /// <summary>
        /// Rewrites the loop using the flags left by the preceding availability check.
        /// </summary>
        private void cpReverseForLoop_Apply(object sender, DevExpress.SolriNex.Core.ApplyContentEventArgs ea)
        {

            For activeFor = ea.Element as For;
            if (activeFor == null)
                return;
            ApplyRefactoring(activeFor, ea.TextDocument);

        }

        /// <summary>
        /// Builds the one-line preview of the new header, marks the old header range, attaches the
        /// paint handler once, repaints the area and opens the preview window. The range must be
        /// set before InvalidatePreviews and CreatePreviewWindow, which both read it.
        /// </summary>
        private void cpReverseForLoop_PreparePreview(object sender, DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea)
        {
            For activeFor = ea.Element as For;
            if (activeFor == null)
                return;
            string reversedForString = GetNewForString(activeFor, ea.TextDocument);
            _PreviewRange = GetPreviewRange(activeFor);

            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
            CreatePreviewWindow(ea, reversedForString);
        }

        /// <summary>
        /// Undoes PreparePreview: closes the window, detaches the paint handler if attached,
        /// repaints the struck area while the range is still set, then empties the range so later
        /// paints draw nothing.
        /// </summary>
        private void cpReverseForLoop_HidePreview(object sender, DevExpress.SolriNex.Core.HideContentPreviewEventArgs ea)
        {
            if (_PreviewWindow != null) {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }
            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                // Removing with a new delegate instance works because delegate removal matches by
                // target and method.
                DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
            _PreviewRange = SourceRange.Empty;
        }

        /// <summary>
        /// Same generation as ApplyRefactoring, but rendered to text; an empty string when
        /// generation fails.
        /// </summary>
        private string GetNewForString(For activeFor, TextDocument textDocument)
        {
            For reversedFor;
            if (SolriNex.Language.IsBasic)
                reversedFor = GetReverseForNextLoop(textDocument, activeFor);
            else
                reversedFor = GetReverseForLoop(textDocument, activeFor);
            if (reversedFor == null)
                return string.Empty;
            return GetPreviewString(reversedFor);
        }

        /// <summary>
        /// Only the first line of the generated code is kept for the preview, without its line
        /// terminator.
        /// </summary>
        private string GetPreviewString(For reverseFor)
        {
            string code = SolriNex.Language.GenerateElement(reverseFor);
            code = SolriNex.StrUtil.GetLineText(code, 0);
            code = SolriNex.StrUtil.RemoveLastLineTerminator(code);
            return code;
        }

        /// <summary>
        /// Spans the old loop from its start to the end of its header: in Basic with a Next list,
        /// the end of the Step, or of the To expression when there is no Step; otherwise the end of
        /// the last detail node.
        /// </summary>
        private SourceRange GetPreviewRange(For activeFor)
        {
            SourcePoint start = activeFor.Range.Start;
            SourcePoint end;
            if (SolriNex.Language.IsBasic && (activeFor.NextExpressionList != NodeList.Empty)) {
                LanguageElement stepElement = activeFor.StepExpression;
                if (stepElement == null)
                    stepElement = activeFor.ToExpression;
                if (stepElement == null)
                    return SourceRange.Empty;
                end = stepElement.Range.End;
            }
            else {
                LanguageElement incrementor = activeFor.DetailNodes[activeFor.DetailNodeCount - 1] as LanguageElement;
                end = incrementor.Range.End;
            }
            return new SourceRange(start, end);
        }

        /// <summary>
        /// Places the window at the top of the previewed range in the text view and shows the given
        /// code.
        /// </summary>
        private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, string strPreview)
        {
            if (ea == null)
                return;
            _PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
            _PreviewWindow.AddCode(strPreview);
            _PreviewWindow.ShowPreview();
        }
        /// <summary>
        /// Repaints the previewed area widened by two space widths on each side and one line height
        /// above and below, so the strike-through is drawn or erased; does nothing when the range
        /// is empty.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (_PreviewRange.IsEmpty)
                return;
            int width = ea.TextView.SpaceWidth * 2;
            int height = ea.TextView.LineHeight;
            Rectangle inflatedRect = ea.TextView.GetRectangleFromRange(_PreviewRange);
            inflatedRect.Inflate(width, height);
            ea.TextView.Invalidate(inflatedRect);
        }
        /// <summary>
        /// Draws the strike-through over the previewed range on every foreground paint while a
        /// preview is active; the painter is disposed after each paint.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PreviewRange.IsEmpty)
                return;
            using (StrikeThrough painter = new StrikeThrough()) {
                painter.TextView = ea.TextView;
                painter.FillColor = StrikeThroughColor;
                painter.Range = _PreviewRange;
                painter.Paint(ea.Graphics);
            }
        }
    }
}
