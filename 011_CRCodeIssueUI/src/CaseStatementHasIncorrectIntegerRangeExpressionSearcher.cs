/*
 * Flags each explicit case whose label is a binary expression using the Range operator. It adds an
 * Error, "Case statement has incorrect range of integers expression", at that expression's first
 * name range. GetExplicitCases leaves default cases out, and a switch without explicit cases is
 * skipped.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI
{
    public class CaseStatementHasIncorrectIntegerRangeExpressionSearcher : BaseSwitchCodeIssueSearcher
    {
        protected override void CheckSwitchStatement(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt)
        {
            List<ICaseStatement> explicitCases = GetExplicitCases(switchStmt);
            if ((explicitCases == null) || (explicitCases.Count == 0))
                return;
            foreach (ICaseStatement caseStmt in explicitCases)
            {
                // When the case expression itself is not binary, a case with exactly one clause
                // has that clause's start expression examined instead. Cases with several clauses
                // are not checked this way.
                IBinaryOperatorExpression binaryOp = caseStmt.Expression as IBinaryOperatorExpression;
                if ((binaryOp == null)  && (caseStmt.CaseClauses != null))
                {
                    ICaseClauseCollection clauseList = caseStmt.CaseClauses.Clauses;
                    if ((clauseList != null) && (clauseList.Count == 1))
                        binaryOp = clauseList[0].StartExpression as IBinaryOperatorExpression;
                }
                if ((binaryOp != null) && (binaryOp.BinaryOperator == BinaryOperatorType.Range))
                    ea.AddIssue(CodeIssueType.Error, binaryOp.FirstNameRange, "Case statement has incorrect range of integers expression");
            }
        }
    }
}
