/*
 * Leaf node wrapping one statement, expression or variable declaration, or nothing for the Empty
 * branches the builders insert. It answers assignment questions about a named reference by
 * collecting every matching ElementReferenceExpression in its element's subtree. Each one is
 * classified by its parent as an assignment target, an increment, a ref or out argument, or a
 * plain read, and the classifications are folded in order with the sequence rule. It reports a
 * flow break when its element is a return, break, continue or throw. Labels such as St or Expr are
 * numbered from static counters shared by all instances and reset by RefreshCounters.
 */
using System;
using System.Collections;
using DevExpress.Refactor;

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
    /// <summary>
    /// Type of acyclic graph node for analysis of simple statements.
    /// </summary>
    public class PGTermNode : PGNode
    {
        #region Statis members
        private const string STR_StatementLabel = "St";
        private const string STR_ExpressionLabel = "Expr";
        private const string STR_VariableLabel = "Var";
        private const string STR_InitializedVariableLabel = "IVar";

        /// <summary>
        /// Shared by every instance and reset to -1, so the first node of each kind after a reset
        /// is numbered 0.
        /// </summary>
        protected static int _StatementsCnt;
        protected static int _ExpressionsCnt;
        protected static int _VariableCnt;
        protected static int _InitVariableCnt;
        #endregion

        #region Memebers
        private LanguageElement _Element;
        /// <summary>
        /// Stays -1 for the element-less Empty node and for elements of none of the four kinds.
        /// </summary>
        private int _Number;
        private string _Name;
        #endregion

        #region Static Constructor
        static PGTermNode()
        {
            RefreshCounters();
        }
        #endregion

        #region Public Methods
        public PGTermNode(PGNode parent) : base(parent)
        {
            _Element = null;
            InitializeVariables(null);
        }

        public PGTermNode(PGNode parent, LanguageElement element) : base(parent)
        {
            _Element = element;
            InitializeVariables(element);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Tests run in this order and the first match wins, so an element matching several types
        /// takes the earliest label; each counter is incremented before its value is stored.
        /// </summary>
        private void InitializeVariables(LanguageElement element)
        {
            _Name = string.Empty;
            _Number = -1;
            if (element == null)
                return;
            if (element is Statement)
            {
                _StatementsCnt++;
                _Name = STR_StatementLabel;
                _Number = _StatementsCnt;
                return;
            }
            if (element is Expression)
            {
                _ExpressionsCnt++;
                _Name = STR_ExpressionLabel;
                _Number = _ExpressionsCnt;
                return;
            }
            if (element is InitializedVariable)
            {
                _InitVariableCnt++;
                _Name = STR_InitializedVariableLabel;
                _Number = _InitVariableCnt;
                return;
            }
            if (element is Variable)
            {
                _VariableCnt++;
                _Name = STR_VariableLabel;
                _Number = _VariableCnt;
                return;
            }
        }

        /// <summary>
        /// Recurses depth first through DetailNodes and then Nodes, and includes the element itself
        /// when it matches, so the list holds every matching reference at any depth in that
        /// traversal order.
        /// </summary>
        private ArrayList FindRefExpressions(LanguageElement element, string refName)
        {
            ArrayList result = new ArrayList();
            if (element == null)
                return result;

            if (element is ElementReferenceExpression && SourceModelUtils.NamesMatch(element, refName))
                result.Add(element);

            for (int i = 0; i < element.DetailNodeCount; i++)
                result.AddRange(FindRefExpressions(element.DetailNodes[i] as LanguageElement, refName));

            for (int i = 0; i < element.NodeCount; i++)
                result.AddRange(FindRefExpressions(element.Nodes[i] as LanguageElement, refName));

            return result;
        }

        /// <summary>
        /// Name matching ignores case when the current language service reports that the language
        /// is not case-sensitive.
        /// </summary>
        private IParameterElement GetParamByName(LanguageElementCollection parameters, string name)
        {
            if (parameters == null)
                return null;
            int count = parameters.Count;

            for (int i = 0; i < count; i++)
            {
                IParameterElement pe = parameters[i] as IParameterElement;
                if (pe != null && string.Compare(pe.Name, name, !ParserServices.LanguageService.IsCaseSensitive) == 0)
                    return pe;
            }
            return null;
        }

        private IParameterElement GetParamByIndex(LanguageElementCollection parameters, int index)
        {
            if (parameters == null)
                return null;

            int count = parameters.Count;
            // An out-of-range index, negative or at least the count, gives null rather than an
            // exception.
            if (index < 0 || index > count - 1)
                return null;
            return parameters[index] as IParameterElement;
        }

        /// <summary>
        /// element is the direct parent of the reference. Under an assignment, the reference counts
        /// as written unless it lies inside the right-hand side's source range. An out argument
        /// counts as written.
        /// </summary>
        private bool InAssignmentElement(LanguageElement element, ElementReferenceExpression expression)
        {
            if (element == null)
                return false;
            if (element is Assignment)
            {
                Assignment assignment = element as Assignment;
                Expression rightPart = assignment.Expression;
                if (rightPart != null)
                {
                    SourceRange range = rightPart.Range;
                    if (range.Contains(expression.Range))
                        return false;
                }
                return true;
            }

            if (element is AssignmentExpression)
            {
                AssignmentExpression assignment = element as AssignmentExpression;
                Expression rightPart = assignment.RightSide;
                if (rightPart != null)
                {
                    if (rightPart.Range.Contains(expression.Range))
                        return false;
                }
                return true;
            }
            if (element is ArgumentDirectionExpression
                && (element as ArgumentDirectionExpression).Direction == ArgumentDirection.Out)
                return true;

            return false;
        }

        /// <summary>
        /// A ref argument, or an argument whose matching parameter on the called method's
        /// declaration is out or ref, counts as both read and written. If the declaration does not
        /// resolve to something with parameters, the argument is treated as a plain read.
        /// </summary>
        private bool IsReferenceParameter(LanguageElement element, ElementReferenceExpression expression)
        {
            if (element is ArgumentDirectionExpression)
                if ((element as ArgumentDirectionExpression).Direction == ArgumentDirection.Ref)
                    return true;

            if ((element is MethodCall) || (element is MethodCallExpression))
            {
                if (expression != null)
                {
                    IHasParameters parameters = element.GetDeclaration() as IHasParameters;
                    if (parameters == null)
                        return false;

                    IParameterElement param = null;
                    // For AttributeVariableInitializer, the parameter is looked up by the
                    // reference's name; otherwise by the reference's Index.
                    if(element is AttributeVariableInitializer)
                        param = GetParamByName(parameters.Parameters, expression.Name);
                    else
                        param = GetParamByIndex(parameters.Parameters, expression.Index);

                    if (param == null)
                        return false;

                    return (param.Direction == ArgumentDirection.Out || param.Direction == ArgumentDirection.Ref);
                }
            }

            return false;
        }

        /// <summary>
        /// Order matters: increment and decrement are checked before the assignment test, and the
        /// assignment test before the ref test. As a result, an out argument is classified as
        /// AssignedOnly by InAssignmentElement before IsReferenceParameter could mark it as read.
        /// </summary>
        private AssignmentAnalysisResult GetDetectionResultForRefExpression(ElementReferenceExpression expression)
        {
            if (expression == null)
                return AssignmentAnalysisResult.NotReferencedAndNotAssigned;
            // A reference with no parent is taken as a plain read.
            if (expression.Parent == null)
                return AssignmentAnalysisResult.ReferencedOnly;
            if (expression.Parent is UnaryIncrement
                || expression.Parent is UnaryDecrement)
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;
            if (InAssignmentElement(expression.Parent, expression))
                return AssignmentAnalysisResult.AssignedOnly;
            if (IsReferenceParameter(expression.Parent, expression))
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;
            return AssignmentAnalysisResult.ReferencedOnly;
        }

        /// <summary>
        /// Folds the classifications left to right with the two-argument sequence rule, starting
        /// from NotReferencedAndNotAssigned. An empty list returns that start value, and the loop
        /// stops once the result is CanNotBeDetermined.
        /// </summary>
        private AssignmentAnalysisResult GetDetectionResultForExpressions(ArrayList exrpessions, string refName)
        {
            AssignmentAnalysisResult result = AssignmentAnalysisResult.NotReferencedAndNotAssigned;
            if (exrpessions == null || exrpessions.Count == 0)
                return result;
            for (int i = 0; i < exrpessions.Count; i++)
            {
                ElementReferenceExpression expr = exrpessions[i] as ElementReferenceExpression;
                if (expr != null)
                {
                    AssignmentAnalysisResult curResult = GetDetectionResultForRefExpression(expr);
                    result = AssignmentAnalysisRules.Sequence(result, curResult);
                    if (result == AssignmentAnalysisResult.CanNotBeDetermined)
                        break;
                }
            }
            return result;
        }

        private AssignmentAnalysisResult GetDetectionResultForAssignment(Assignment assignment, string refName)
        {
            AssignmentAnalysisResult result = AssignmentAnalysisResult.NotReferencedAndNotAssigned;

            ArrayList leftPartExpressions = FindRefExpressions(assignment.LeftSide, refName);
            ArrayList rightPartExpressions = FindRefExpressions(assignment.Expression, refName);

            // A compound operator such as += or <<= reads the target before writing it. So when
            // the left side contains a matching reference, the answer is ReferencedBeforeAssigned
            // without examining the right side.
            bool operationIsArithmeticAssignment =
                leftPartExpressions != null
                && leftPartExpressions.Count > 0
                && (
                assignment.AssignmentOperator == AssignmentOperatorType.PlusEquals
                || assignment.AssignmentOperator == AssignmentOperatorType.MinusEquals
                || assignment.AssignmentOperator == AssignmentOperatorType.BitAndEquals
                || assignment.AssignmentOperator == AssignmentOperatorType.BitOrEquals
                || assignment.AssignmentOperator == AssignmentOperatorType.PercentEquals
                || assignment.AssignmentOperator == AssignmentOperatorType.ShiftLeftEquals
                || assignment.AssignmentOperator == AssignmentOperatorType.ShiftRightEquals
                || assignment.AssignmentOperator == AssignmentOperatorType.SlashEquals
                || assignment.AssignmentOperator == AssignmentOperatorType.StarEquals
                || assignment.AssignmentOperator == AssignmentOperatorType.XorEquals
                || assignment.AssignmentOperator == AssignmentOperatorType.BackSlashEquals
                );

            if (operationIsArithmeticAssignment)
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;

            // The right side is combined before the left side because it is evaluated before the
            // store; with neither side matching, the result stays NotReferencedAndNotAssigned.
            if (rightPartExpressions != null && rightPartExpressions.Count > 0)
                result = AssignmentAnalysisRules.Sequence(result, GetDetectionResultForExpressions(rightPartExpressions, refName));

            if (leftPartExpressions != null && leftPartExpressions.Count > 0)
                result = AssignmentAnalysisRules.Sequence(result, GetDetectionResultForExpressions(leftPartExpressions, refName));
            return result;
        }

        private AssignmentAnalysisResult GetDetectionResultForStatement(LanguageElement element, string refName, out ReturnState returnState)
        {
            returnState = ReturnState.None;
            AssignmentAnalysisResult result = AssignmentAnalysisResult.NotReferencedAndNotAssigned;

            if (element == null)
                return result;
            
            // Assignments take their own path and report ReturnState.None.
            if (element is Assignment)
            {
                return GetDetectionResultForAssignment(element as Assignment, refName);
            }

            ArrayList expressions = FindRefExpressions(element, refName);
            result = GetDetectionResultForExpressions(expressions, refName);

            // A return sets the state only after its own expression was analysed, so a reference
            // in the returned value still counts as read.
            if (element is Return)
                returnState = ReturnState.Returned;

            return result;
        }

        private AssignmentAnalysisResult GetDetectionResultForInitializedVariable(InitializedVariable variable, string refName)
        {
            if (variable == null)
                return AssignmentAnalysisResult.NotReferencedAndNotAssigned;

            // A declaration whose name matches refName counts as a write; otherwise only
            // references inside the initializer expression are examined.
            if (SourceModelUtils.NamesMatch(variable, refName))
                return AssignmentAnalysisResult.AssignedOnly;

            Expression elementExpression = variable.Expression;
            ReturnState state;

            return GetDetectionResultForStatement(elementExpression, refName, out state);
        }

        /// <summary>
        /// Always reports NotReferencedAndNotAssigned, so a plain declaration neither reads nor
        /// writes the name.
        /// </summary>
        private AssignmentAnalysisResult GetDetectionResultForVariable(InitializedVariable variable, string refName)
        {
            return AssignmentAnalysisResult.NotReferencedAndNotAssigned;
        }
        #endregion

        #region Override methods
        public override string ToString()
        {
            // Element-less nodes print as "Empty"; others print as label and number, such as "St0"
            // or "Expr3".
            if (_Element == null)
                return "Empty";
            return String.Format("{0}{1}", _Name, _Number);
        }

        public override AssignmentAnalysisResult GetDetectionResult(string refName, bool considerFlowBreaks, out ReturnState returnState)
        {
            returnState = ReturnState.None;
            // Empty branch nodes neither read nor write, leaving the combined result to their
            // siblings and the rules.
            if (_Element == null)
                return AssignmentAnalysisResult.NotReferencedAndNotAssigned;

            // Statements and expressions share one path; the InitializedVariable test comes before
            // Variable, so the order of tests decides which case an element matching both takes.
            if ((_Element is Statement)
                || (_Element is Expression))
                return GetDetectionResultForStatement(_Element, refName, out returnState);

            if (_Element is InitializedVariable)
                return GetDetectionResultForInitializedVariable((_Element as InitializedVariable), refName);

            if (_Element is Variable)
                return GetDetectionResultForVariable((_Element as InitializedVariable), refName);

            return AssignmentAnalysisResult.NotReferencedAndNotAssigned;
        }

        public override FlowBreakAnalysisResult GetFlowBreakDetectionResult()
        {
            FlowBreakElementType tmp;
            return GetFlowBreakDetectionResult(out tmp);
        }

        public override FlowBreakAnalysisResult GetFlowBreakDetectionResult(out FlowBreakElementType flowBreak)
        {
            flowBreak = FlowBreakElementType.None;
            FlowBreakAnalysisResult result = FlowBreakAnalysisResult.NotBreaked;
            if (_Element == null)
                return result;


            // Only these four element types break flow, each reporting its own
            // FlowBreakElementType; every other element, and an element-less node, reports
            // NotBreaked with None.
            switch (_Element.ElementType)
            {
                case LanguageElementType.Return:
                    {
                        flowBreak = FlowBreakElementType.Return;
                        result = FlowBreakAnalysisResult.Breaked;
                    } break;
                case LanguageElementType.Break:
                    {
                        flowBreak = FlowBreakElementType.Break;
                        result = FlowBreakAnalysisResult.Breaked;
                    } break;
                case LanguageElementType.Continue:
                    {
                        flowBreak = FlowBreakElementType.Continue;
                        result = FlowBreakAnalysisResult.Breaked;
                    } break;
                case LanguageElementType.Throw:
                    {
                        flowBreak = FlowBreakElementType.Throw;
                        result = FlowBreakAnalysisResult.Breaked;
                    } break;
                default:
                    break;
            }
            return result;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Called by the static constructor and by each PGConstructor; numbering is not tied to a
        /// single tree, so trees built between resets share one sequence.
        /// </summary>
        public static void RefreshCounters()
        {
            _StatementsCnt = -1;
            _ExpressionsCnt = -1;
            _VariableCnt = -1;
            _InitVariableCnt = -1;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Null for Empty branch nodes.
        /// </summary>
        public LanguageElement Element
        {
            get { return _Element; }
        }
        #endregion
    }
}
