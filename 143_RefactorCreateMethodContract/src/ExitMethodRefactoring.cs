/*
 * Builds the text edits for an "exit" method contract: an if statement at the caret that returns
 * early when any checkable parameter of the active method or property accessor fails its check.
 * GetChanges drives the work. InitializeExpansions fills the expansion fields in order: the result
 * name, then the condition, then the optional result-variable declaration and trailing return.
 * GetChanges turns the non-empty ones into insertions in the active document. The declaration and
 * condition go in together at the caret, moved past any top-level out-parameter assignments, while
 * the return goes to the end of the body; after the edit ExecutePostChanges puts the caret on the
 * declared result variable.
 */
#region Imports
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using Replacements = DevExpress.SolriNex.Core.Replacement;
using System.Collections;
using UI = DevExpress.Refactor.Core.UI;
#endregion
namespace Refactor_CreateMethodContract
{
    public class ExitMethodRefactoring : MethodContractRefactoring
    {
        /// <summary>
        /// Name of the local that holds the member's return value; the generated return statements
        /// use it, and ExecutePostChanges uses it to find the variable again after the edit.
        /// </summary>
        string _ResultName;
        /// <summary>
        /// Generated source texts for the three insertions, where an empty string means nothing to
        /// insert for that part; only InitializeExpansions assigns them.
        /// </summary>
        string _DeclarationExpansion;
        string _ConditionExpansion;
        string _ReturnExpansion;
        public ExitMethodRefactoring()
            : base()
        {
        }

        /// <summary>
        /// Starts from "result" passed through the FormatLocalName string format, then, when a
        /// member is active, lets NameCollision replace it with a name not already used in that
        /// member's scope.
        /// </summary>
        private void GetDeclarationName()
        {
            string name = "result";
            name = SolriNex.Strings.Get("FormatLocalName", name);
            if (_ActiveMember != null)
                name = NameCollision.GetUniqueNameInsideScope(_ActiveMember, name);
            _ResultName = name;
        }

        /// <summary>
        /// A result variable is needed only when there is a value to return: false for methods
        /// whose MethodType is not Function and for set accessors, true for everything else,
        /// including get accessors.
        /// </summary>
        private bool GetReturnDeclarationNecessity()
        {
            if (_ActiveMember is Method)
            {
                Method targetMethod = (Method)_ActiveMember;
                if (targetMethod.MethodType != MethodTypeEnum.Function)
                    return false;
            }
            else if (_PropertyAccessor != null && _PropertyAccessor is Set)
                return false;

            return true;
        }

        /// <summary>
        /// Declares the result local with the member's type (InfoUtils falls back to object when
        /// the member has none) and that type's default initializer from DefaultValueGenerator.
        /// </summary>
        private InitializedVariable GetDeclarationStatement()
        {
            InitializedVariable variable = new InitializedVariable();
            TypeReferenceExpression typeReference = InfoUtils.GetTypeReference(_ActiveMember);
            variable.Name = _ResultName;
            variable.MemberTypeReference = typeReference;
            variable.Expression = DefaultValueGenerator.GetDefaultInitializerForType(typeReference);
            return variable;
        }

        /// <summary>
        /// Returns the declaration as source text, or an empty string when no result variable is
        /// needed.
        /// </summary>
        private string GetDeclarationExpansion()
        {
            if (!GetReturnDeclarationNecessity())
                return string.Empty;

            InitializedVariable variable = GetDeclarationStatement();
            if (variable == null)
                return string.Empty;

            return SolriNex.Language.GenerateElement(variable);
        }

        /// <summary>
        /// For property accessors the parameters come from the accessor rather than the member.
        /// Only parameters that InfoUtils reports as still lacking an exit check become check
        /// expressions, and a parameter whose check comes back null is dropped.
        /// </summary>
        private ArrayList ParametersToExpressions()
        {
            ArrayList expressions = new ArrayList();
            IHasParameters destination = _ActiveMember;
            if (_PropertyAccessor != null)
                destination = _PropertyAccessor;

            ArrayList parameters = InfoUtils.GetReferenceTypeParameters(destination, CheckType.Exit);
            if ((parameters == null) || (parameters.Count == 0))
                return expressions;

            for (int i = 0; i < parameters.Count; i++)
            {
                Param param = parameters[i] as Param;
                if (param != null)
                {
                    bool ignored;
                    Expression check = GetCheckForParameter(param, out ignored);
                    if (check != null)
                        expressions.Add(check);
                }
            }
            return expressions;
        }

        /// <summary>
        /// Joins the check expressions left to right with short-circuit OR, so checks c1, c2, c3
        /// become (c1 || c2) || c3 and the early exit fires when any one holds. Returns null when
        /// there are no checks, which stops InitializeExpansions before the declaration and return
        /// are built.
        /// </summary>
        private Expression GetLogicalExpression()
        {
            ArrayList expressions = ParametersToExpressions();
            if ((expressions == null) || (expressions.Count == 0))
                return null;

            Expression result = expressions[0] as Expression;
            if (result == null)
                return null;

            for (int i = 1; i < expressions.Count; i++)
            {
                Expression expr2 = expressions[i] as Expression;
                if (result != null)
                    result = new LogicalOperation(result, LogicalOperator.ShortCircuitOr, expr2);
            }

            return result;
        }

        /// <summary>
        /// Wraps the combined check in an if whose body is the return from GetReturnStatement, so a
        /// function returns the result variable and a void method or setter returns without a
        /// value.
        /// </summary>
        private string GetConditionExpansion()
        {
            Expression check = GetLogicalExpression();
            if (check == null)
                return string.Empty;

            If statement = _Builder.BuildIf(check);
            Return ret = GetReturnStatement();
            if (ret != null)
                statement.AddNode(ret);

            return SolriNex.Language.GenerateElement(statement);
        }

        /// <summary>
        /// Null gives false; otherwise the answer comes only from FlowBreakAnalysis over the
        /// element's direct child nodes, not nested blocks.
        /// </summary>
        public bool ElementHasFlowBreak(LanguageElement element)
        {
            if (element == null)
                return false;

            // True when the direct child nodes leave the flow (return, throw or similar) on every path.
            FlowBreakAnalysisResult res = FlowBreakAnalysis.Detect(element.Nodes);
            return (res == FlowBreakAnalysisResult.None);
        }

        private bool NeedAddReturnStatement()
        {
            // do not add return statement for property setter 
            if ((_PropertyAccessor != null) && (_PropertyAccessor is Set))
                return false;

            // do not insert return if the method is not a function
            if ((_ActiveMember is Method) && ((Method)_ActiveMember).MethodType != MethodTypeEnum.Function)
                return false;

            // check if element already has return, continue, throw...  
            LanguageElement target = _ActiveMember;
            if (_PropertyAccessor != null)
                target = _PropertyAccessor;
            // When ElementHasFlowBreak reports true for the method or accessor, no trailing return
            // is generated.
            if (ElementHasFlowBreak(target))
                return false;

            return true;
        }

        /// <summary>
        /// The return carries a value only for get accessors and Function methods, and only once
        /// GetDeclarationName has set a non-empty result name.
        /// </summary>
        private bool ReturnHasExpression()
        {
            if ((_ResultName == null) || (_ResultName.Length == 0))
                return false;

            // get-accessor
            if ((_PropertyAccessor != null) && (_PropertyAccessor is Get))
                return true;

            // non-void methods
            if ((_ActiveMember is Method) && (((Method)_ActiveMember).MethodType == MethodTypeEnum.Function))
                return true;

            return false;
        }

        /// <summary>
        /// Null only when neither a member nor an accessor is active. A bare return is built first
        /// and replaced by one returning the result name when ReturnHasExpression allows.
        /// </summary>
        private Return GetReturnStatement()
        {
            if ((_ActiveMember == null) && (_PropertyAccessor == null))
                return null;

            Return ret = _Builder.BuildReturn();
            if (ReturnHasExpression())
                ret = _Builder.BuildReturn(_ResultName);

            return ret;
        }

        private string GetReturnExpansion()
        {
            if (!NeedAddReturnStatement())
                return string.Empty;

            Return ret = GetReturnStatement();
            if (ret == null)
                return string.Empty;

            return SolriNex.Language.GenerateElement(ret);
        }

        /// <summary>
        /// Finds the assignment to param that comes last in the order the searcher returns
        /// references, looking only in the param's parent scope. If any assignment to it sits in a
        /// nested statement rather than directly in that scope, the result is null, so one
        /// conditional assignment turns off the position correction for that parameter. A null or
        /// parentless param, or no references, also gives null.
        /// </summary>
        private Assignment GetLastRootAssignment(Param param)
        {
            if (param == null)
                return null;
            LanguageElement scope = param.Parent;
            if (scope == null)
                return null;
            ReferenceSearcher searcher = new ReferenceSearcher();
            LanguageElementCollection refs = searcher.FindReferences(scope, param);
            if (refs == null)
                return null;
            Assignment result = null;
            for (int i = 0, count = refs.Count; i < count; i++)
            {
                LanguageElement reference = refs[i];
                if (reference == null)
                    continue;
                Assignment asgn = reference.Parent as Assignment;
                if ((asgn == null) || (asgn.LeftSide != reference))
                    continue;
                if (asgn.Parent != scope)
                    return null;
                result = asgn;
            }
            return result;
        }

        private Assignment GetLastRootOutParamAssignment(NodeList parameters)
        {
            if (parameters == null)
                return null;
            Assignment result = null;
            for (int i = 0, count = parameters.Count; i < count; i++)
            {
                Param param = parameters[i] as Param;
                if ((param == null) || (!param.IsOutParam))
                    continue;
                Assignment tmp = GetLastRootAssignment(param);
                if (tmp == null)
                    continue;
                if ((result == null) || (tmp.Range.End > result.Range.End))
                    result = tmp;
            }
            return result;
        }

        /// <summary>
        /// C# requires out parameters to be assigned before a method returns, so the inserted early
        /// return has to follow those assignments. When a top-level one exists directly in the
        /// active member, the insertion point moves to its end; otherwise the caret position stays.
        /// </summary>
        private void CorrectInsertPositionIfNeeded(ref SourcePoint pos)
        {
            MemberWithParameters member = _ActiveMember;
            if (member == null)
                return;
            Assignment asgn = GetLastRootOutParamAssignment(member.Parameters);
            if ((asgn != null) && (asgn.Parent == member))
                pos = asgn.Range.End;
        }

        /// <summary>
        /// Where the trailing return is inserted: for Basic the first column of the member's or
        /// accessor's end line, which puts it before that closing line; for C# and C/C++ the start
        /// of the closing brace. Any other active language gets SourcePoint.Empty.
        /// </summary>
        private SourcePoint GetMethodCodeEndSourcePoint()
        {
            SourcePoint result = SourcePoint.Empty;
            switch (SolriNex.Language.Active)
            {
                case "Basic":
                    if (_PropertyAccessor != null)
                        return new SourcePoint(_PropertyAccessor.EndLine, 1);
                    else
                        return new SourcePoint(_ActiveMember.EndLine, 1);
                case "CSharp":
                case "C/C++":
                    if (_PropertyAccessor != null)
                        return new SourcePoint(_PropertyAccessor.BlockEnd.Start.Line, _PropertyAccessor.BlockEnd.Start.Offset);
                    else
                        return new SourcePoint(_ActiveMember.BlockEnd.Start.Line, _ActiveMember.BlockEnd.Start.Offset);
            }

            return result;
        }

        private bool NeedToInsertExpansions()
        {
            return (!SolriNex.StrUtil.IsNullOrEmpty(_DeclarationExpansion)) || (!SolriNex.StrUtil.IsNullOrEmpty(_ConditionExpansion)) || (!SolriNex.StrUtil.IsNullOrEmpty(_ReturnExpansion));
        }

        /// <summary>
        /// The name must exist before the condition is built, since the condition's return
        /// statement uses it. When there is no condition, the declaration and return are not built.
        /// </summary>
        private void InitializeExpansions()
        {
            GetDeclarationName();
            _ConditionExpansion = GetConditionExpansion();
            if (SolriNex.StrUtil.IsNullOrEmpty(_ConditionExpansion))
                return;
            _DeclarationExpansion = GetDeclarationExpansion();
            _ReturnExpansion = GetReturnExpansion();
        }

        protected override void ExecuteBeforeChanges(RefactoringContext context)
        {
        }

        /// <summary>
        /// Reparses the changed text, looks up the result variable by name in the method or
        /// accessor around the active element, and moves the caret to its name. It stops quietly at
        /// any step that finds nothing, for example when no declaration was inserted.
        /// </summary>
        protected override void ExecutePostChanges(RefactoringContext context)
        {
            SolriNex.Source.ParseIfTextChanged();
            LanguageElement element = SolriNex.Source.Active;
            if (element == null)
                return;
            LanguageElement memberOrAccessor = InfoUtils.GetActiveMethodOrPropertyAccessor(element);
            if (memberOrAccessor == null)
                return;
            Variable variable = memberOrAccessor.FindChildByName(_ResultName) as Variable;
            if (variable == null)
                return;
            context.Caret.MoveTo(variable.NameRange.Start);
        }

        /// <summary>
        /// Returns null when there is nothing to insert. The declaration and the condition are
        /// joined into one insertion so the variable precedes the if, and the return is a second
        /// insertion.
        /// </summary>
        protected override Replacements.FileChangeCollection GetChanges(out string namespaceReference)
        {
            namespaceReference = null;
            InitializeExpansions();
            if (!NeedToInsertExpansions())
                return null;
            SourcePoint pos = _ActiveView.Caret.SourcePoint;
            CorrectInsertPositionIfNeeded(ref pos);
            string docPath = _ActiveDocument.FullName;
            Replacements.FileChangeCollection result = new Replacements.FileChangeCollection();
            Replacements.FileChange change = null;
            if (!SolriNex.StrUtil.IsNullOrEmpty(_DeclarationExpansion))
            {
                change = new Replacements.FileChange(docPath, new SourceRange(pos, pos), _DeclarationExpansion + _ConditionExpansion);
                result.Add(change);
            }
            else if (!SolriNex.StrUtil.IsNullOrEmpty(_ConditionExpansion))
            {
                change = new Replacements.FileChange(docPath, new SourceRange(pos, pos), _ConditionExpansion);
                result.Add(change);
            }
            if (!SolriNex.StrUtil.IsNullOrEmpty(_ReturnExpansion))
            {
                SourcePoint returnPos = GetMethodCodeEndSourcePoint();
                // Keeps the return from being placed ahead of the check's insertion point when the
                // end point found lies before the corrected position.
                if (pos > returnPos)
                    returnPos = pos;
                change = new Replacements.FileChange(docPath, new SourceRange(returnPos, returnPos), _ReturnExpansion);
                result.Add(change);
            }

            return result;
        }

        /// <summary>
        /// Offered only where AvailabilityHelper finds reference parameters for the exit check
        /// type.
        /// </summary>
        protected override bool IsAvailable(RefactoringContext context)
        {
            return AvailabilityHelper.IsAvailableForRefParameters(context, CheckType.Exit);
        }

        public override string Name
        {
            get
            {
                return UI.ExitMethodContract.Name;
            }
        }

        /// <summary>
        /// The caption reuses the Name text.
        /// </summary>
        public override string Caption
        {
            get
            {
                return UI.ExitMethodContract.Name;
            }
        }

        public override string Description
        {
            get
            {
                return UI.ExitMethodContract.Description;
            }
        }
    }
}
