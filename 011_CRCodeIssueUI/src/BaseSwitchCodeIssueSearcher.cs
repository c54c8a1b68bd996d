/*
 * Abstract base for checks that inspect switch statements: CheckCodeIssues enumerates the Switch
 * elements under the event's scope and hands each one to the subclass's CheckSwitchStatement. The
 * protected helpers give subclasses shared analysis. They separate default from explicit cases,
 * flatten case clauses, and resolve the switch expression through
 * ParserServices.SourceTreeResolver to a Boolean type or an enumeration. They also test whether
 * true/false or enum members are covered, and AddSwitchMessage places a hint on the switch
 * expression. The helpers return false or null when the switch, its expression or its case data is
 * null.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI
{
    public abstract class BaseSwitchCodeIssueSearcher : BaseCodeIssueSearcher
    {
        /// <summary>
        /// switchStmt is not null here, because CheckCodeIssues skips elements that are not
        /// ISwitchStatement.
        /// </summary>
        protected abstract void CheckSwitchStatement(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt);

        /// <summary>
        /// Looks at both the start and end expression of every clause, so a range clause counts if
        /// either bound is a true or false literal. The result is true only when some clause
        /// mentions true and some clause, possibly the same one, mentions false. A null or empty
        /// list gives false.
        /// </summary>
        private bool HasTrueAndFalseCases(List<ICaseClauseStatement> caseClauses)
        {
            if ((caseClauses == null) || (caseClauses.Count == 0))
                return false;
            bool hasTrue = false;
            bool hasFalse = false;
            int l = caseClauses.Count;
            for (int i = 0; i < l; i++)
            {
                ICaseClauseStatement caseClause = caseClauses[i];
                if ((IsTruePrimitive(caseClause.StartExpression)) ||
                    (IsTruePrimitive(caseClause.EndExpression)))
                    hasTrue = true;
                if ((IsFalsePrimitive(caseClause.StartExpression)) ||
                    (IsFalsePrimitive(caseClause.EndExpression)))
                    hasFalse = true;
            }
            return (hasTrue == true) && (hasFalse == true);
        }

        /// <summary>
        /// Same test over case statements, using each case's single Expression instead of clause
        /// bounds.
        /// </summary>
        private bool HasTrueAndFalseCases(List<ICaseStatement> caseStmts)
        {
            if ((caseStmts == null) || (caseStmts.Count == 0))
                return false;
            bool hasTrue = false;
            bool hasFalse = false;
            int l = caseStmts.Count;
            for (int i = 0; i < l; i++)
            {
                ICaseStatement caseStmt = caseStmts[i];
                if (IsTruePrimitive(caseStmt.Expression))
                    hasTrue = true;
                if (IsFalsePrimitive(caseStmt.Expression))
                    hasFalse = true;
            }
            return (hasTrue == true) && (hasFalse == true);
        }

        private bool IsTruePrimitive(IExpression expression)
        {
            return IsBooleanPrimitive(expression, true);
        }

        private bool IsFalsePrimitive(IExpression expression)
        {
            return IsBooleanPrimitive(expression, false);
        }

        /// <summary>
        /// Null or non-primitive expressions are not boolean literals. The short-circuit &amp;&amp;
        /// lets the cast to bool run only after IsBooleanLiteral passes, so no non-Boolean value
        /// reaches it.
        /// </summary>
        private bool IsBooleanPrimitive(IExpression expression, bool value)
        {
            if (expression == null)
                return false;
            IPrimitiveExpression primitiveExpr = expression as IPrimitiveExpression;
            if (primitiveExpr == null)
                return false;
            return (primitiveExpr.IsBooleanLiteral && ((bool)primitiveExpr.Value == value));
        }

        /// <summary>
        /// Both resolvers return null for a null expression. IsBooleanSwitch and GetEnumeration
        /// cast ResolveExpression's result to a type or an enumeration, while ResolveDeclaration
        /// feeds the enum-member match in CaseStatementIsMissing.
        /// </summary>
        protected IElement ResolveExpression(IExpression expression)
        {
            if (expression == null)
                return null;
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            return resolver.ResolveExpression(expression);
        }

        protected IElement ResolveDeclaration(IExpression expression)
        {
            if (expression == null)
                return null;
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            return resolver.FindFirstDeclaration(expression);
        }

        protected IEnumerationElement GetEnumeration(IExpression expression)
        {
            return ResolveExpression(expression) as IEnumerationElement;
        }

        protected bool DeclarationsMatch(IElement declaration, IElement enumElement)
        {
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            return SourceModelUtils.DeclarationsMatch(resolver, declaration, enumElement);
        }

        /// <summary>
        /// Resolves each case label to its declaration and compares it with the enum member. The
        /// result is true only when no case matches: with cases Red and Green, member Blue is
        /// missing. Null inputs give false, so nothing is reported for them.
        /// </summary>
        protected bool CaseStatementIsMissing(ICaseStatementCollection caseStmtList, IEnumElement enumElement)
        {
            if ((caseStmtList == null) || (enumElement == null))
                return false;
            foreach (ICaseStatement caseStmt in caseStmtList)
            {
                IExpression expression = caseStmt.Expression;
                IElement declaration = ResolveDeclaration(expression);
                if (DeclarationsMatch(declaration, enumElement))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when the case collection exists but no case is flagged IsDefault, so an empty
        /// collection also counts as missing a default. A null switch or collection gives false.
        /// </summary>
        protected bool HasDefaultCaseMissing(ISwitchStatement switchStmt)
        {
            if (switchStmt == null)
                return false;
            ICaseStatementCollection caseStmtList = switchStmt.CaseStatements;
            if (caseStmtList == null)
                return false;
            foreach (ICaseStatement caseStmt in caseStmtList)
            {
                if (caseStmt.IsDefault)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null, not an empty list, when the switch or its case collection is null. Callers
        /// treat this apart from a switch that has only a default: HasTrueAndFalseCases returns
        /// false and MissesEnumElementCase returns true.
        /// </summary>
        protected List<ICaseStatement> GetExplicitCases(ISwitchStatement switchStmt)
        {
            if (switchStmt == null)
                return null;
            ICaseStatementCollection caseStmtList = switchStmt.CaseStatements;
            if (caseStmtList == null)
                return null;
            List<ICaseStatement> list = new List<ICaseStatement>();
            foreach (ICaseStatement caseStmt in caseStmtList)
            {
                if (!caseStmt.IsDefault)
                    list.Add(caseStmt);
            }
            return list;
        }

        /// <summary>
        /// Flattens the clause lists of all given cases into one list in case order. Cases without
        /// clauses add nothing, so the result can be empty even when cases exist, and callers then
        /// fall back to the plain case expressions.
        /// </summary>
        protected List<ICaseClauseStatement> GetCaseClauses(List<ICaseStatement> caseStmtList)
        {
            if (caseStmtList == null)
                return null;
            List<ICaseClauseStatement> list = new List<ICaseClauseStatement>();
            foreach (ICaseStatement caseStmt in caseStmtList)
            {
                ICaseClausesList caseClausesList = caseStmt.CaseClauses;
                if ((caseClausesList != null) && (caseClausesList.Clauses != null))
                {
                    ICaseClauseCollection clauses = caseClausesList.Clauses;
                    foreach (ICaseClauseStatement caseClause in clauses)
                    {
                        list.Add(caseClause);
                    }
                }
            }
            return list;
        }

        protected IEnumerationElement GetEnumeration(ISwitchStatement switchStmt)
        {
            if (switchStmt == null)
                return null;
            IExpression expression = switchStmt.Expression;
            if (expression == null)
                return null;
            return GetEnumeration(expression);
        }

        /// <summary>
        /// True only when the switch expression resolves to a type element that Is System.Boolean.
        /// An expression resolving to anything other than a type element gives false.
        /// </summary>
        protected bool IsBooleanSwitch(ISwitchStatement switchStmt)
        {
            if (switchStmt == null)
                return false;
            IExpression expression = switchStmt.Expression;
            if (expression == null)
                return false;
            ITypeElement boolType = ResolveExpression(expression) as ITypeElement;
            return ((boolType != null) && (boolType.Is("System.Boolean")));
        }

        /// <summary>
        /// Clause-based cases are checked first. The plain case expressions are used when the
        /// clauses do not cover both true and false, or when there are no clauses.
        /// </summary>
        protected bool HasTrueAndFalseCases(ISwitchStatement switchStmt)
        {
            List<ICaseStatement> explicitCaseList = GetExplicitCases(switchStmt);
            if (explicitCaseList == null)
                return false;
            List<ICaseClauseStatement> caseClauseList = GetCaseClauses(explicitCaseList);
            // With no clauses at all, only the plain case expressions decide.
            if ((caseClauseList == null) || (caseClauseList.Count == 0))
                return (HasTrueAndFalseCases(explicitCaseList));
            if (HasTrueAndFalseCases(caseClauseList))
                return true;
            return (HasTrueAndFalseCases(explicitCaseList));
        }

        protected bool MissesEnumElementCase(ISwitchStatement switchStmt)
        {
            IEnumerationElement enumElement = GetEnumeration(switchStmt);
            return MissesEnumElementCase(switchStmt, enumElement);
        }

        /// <summary>
        /// Coverage is judged by counts only. When clauses exist, their number is compared with the
        /// enum's member count; otherwise the number of explicit cases is used. For an enum of 3
        /// members with cases A and B, 2 &lt; 3 gives true, and member identity is not checked. A
        /// null case list counts as missing, and an enumeration with no members gives false.
        /// </summary>
        protected bool MissesEnumElementCase(ISwitchStatement switchStmt, IEnumerationElement enumeration)
        {
            if ((switchStmt == null) || (enumeration == null))
                return false;
            IMemberElementCollection memberList = enumeration.Members;
            if ((memberList == null) || (memberList.Count == 0))
                return false;
            List<ICaseStatement> caseStmtList = GetExplicitCases(switchStmt);
            if (caseStmtList == null)
                return true;
            List<ICaseClauseStatement> caseClauseStmtList = GetCaseClauses(caseStmtList);
            if ((caseClauseStmtList != null) && (caseClauseStmtList.Count > 0))
                return (caseClauseStmtList.Count < memberList.Count);
            else
                return (caseStmtList.Count < memberList.Count);
        }

        /// <summary>
        /// Anchors the hint at the first name range of the switch expression. Nothing is added when
        /// the switch or its expression is null.
        /// </summary>
        protected void AddSwitchMessage(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt, string hint)
        {
            if (switchStmt == null)
                return;
            IExpression expr = switchStmt.Expression;
            if (expr == null)
                return;
            ea.AddHint(expr.FirstNameRange, hint);
        }

        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            IElement scope = ea.Scope;
            if (scope == null)
                return;
            // Only elements of LanguageElementType.Switch are enumerated, and the cast check skips
            // any that do not implement ISwitchStatement.
            IEnumerable<IElement> elementEnum = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.Switch));
            foreach (IElement element in elementEnum)
            {
                ISwitchStatement switchStmt = element as ISwitchStatement;
                if (switchStmt != null)
                    CheckSwitchStatement(ea, switchStmt);
            }
        }
    }
}
