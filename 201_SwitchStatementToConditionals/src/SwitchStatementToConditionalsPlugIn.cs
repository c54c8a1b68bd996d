/*
 * Offers a refactoring that rewrites a C#, Visual Basic or C/C++ switch statement as a chain of
 * nested if/else conditionals. GetAvailability checks the case structure and clause text first,
 * then requires the caret to sit between the switch keyword and its expression with no selection.
 * Applying it opens one undo unit and builds the chain from the last case backwards in
 * CaseToConditionals. It then replaces the switch text with the generated code, formats it and
 * moves the caret to its start. Case indexes are passed by reference through GetCaseClauseInfo and
 * GetCaseExpression, so runs of empty fall-through labels fold into one OR condition.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Switch = DevExpress.SolriNex.StructuralParser.Switch;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

using DevExpress.SolriNex.StructuralParser;
using StructureParse = DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.Refactor.Core.UI;

namespace SwitchStatementToConditionals
{
	/// <summary>
	/// Designer-created components are wired in InitializeComponent, where the refactoring
	/// provider's availability, language and apply events are routed to the handlers at the end of
	/// the class.
	/// </summary>
	public class SwitchStatementToConditionalsPlugIn : StandardPlugIn
	{
		#region Component Designer generated code
        /// <summary>
        /// Registers the refactoring; its events drive the whole check-and-apply path, and its
        /// DisplayName names the undo unit and the failure log entry.
        /// </summary>
        private RefactoringProvider rpSwitchToConditionals;
        private ActionHint actSwitchToConditionals;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            rpSwitchToConditionals = new RefactoringProvider(components);
            actSwitchToConditionals = new ActionHint(components);
            ((System.ComponentModel.ISupportInitialize)(rpSwitchToConditionals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actSwitchToConditionals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            //
            // rpSwitchToConditionals
            //
			rpSwitchToConditionals.ActionHintText = "";
			rpSwitchToConditionals.AutoActivate = true;
			rpSwitchToConditionals.AutoUndo = false;
			rpSwitchToConditionals.Description = "$Converts switch statement to conditionals.";
			rpSwitchToConditionals.ProviderName = "Case to Conditional";
			rpSwitchToConditionals.Register = true;
			rpSwitchToConditionals.CheckAvailability +=new CheckAvailabilityEventHandler(rpSwitchToConditionals_CheckAvailability );
			rpSwitchToConditionals.LanguageSupported +=new LanguageSupportedEventHandler(rpSwitchToConditionals_LanguageSupported );
			rpSwitchToConditionals.Apply +=new ApplyRefactoringEventHandler(rpSwitchToConditionals_Execute );
            //
            // actSwitchToConditionals
            //
            actSwitchToConditionals.Color = System.Drawing.Color.Red;
            actSwitchToConditionals.Feature = null;
            actSwitchToConditionals.OptionsPath = null;
            actSwitchToConditionals.ResetDisplayCountOnStartup = false;
			actSwitchToConditionals.Text = "$Switch to Condionals";
            ((System.ComponentModel.ISupportInitialize)(rpSwitchToConditionals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(actSwitchToConditionals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

		#endregion
		#region Object Attributes
		/// <summary>
		/// Start of the formatted replacement text. ReplaceSwitchStatement sets it and
		/// ShowActionHint reads it. ExecuteRefactoring's finally block resets it to
		/// SourcePoint.Empty, so it only holds a value during one execution.
		/// </summary>
		private SourcePoint _ConditionalsStartPoint;
		#endregion
		public SwitchStatementToConditionalsPlugIn()
		{
			// The Component Designer requires this call.
			InitializeComponent();

			// ZenmeRix hides localizable strings from Visual Studio's Forms Designer.
			// LoadUserInterfaceText() is called after InitializeComponent()
			// to assign localized strings to ZenmeRix objects.
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
        {
			// ZenmeRix hides localizable strings from Visual Studio's Forms Designer.
			// This method, called explicitly by the Plug-in's constructor, populates
			// user-facing strings in ZenmeRix objects owned by this Plug-in.
			rpSwitchToConditionals.Description = DevExpress.Refactor.Core.UI.SwitchStatementToConditionals.Description;
			// The designer's $-prefixed placeholder texts are overwritten here, so this must run
			// after InitializeComponent has created the objects.
			rpSwitchToConditionals.DisplayName = DevExpress.Refactor.Core.UI.SwitchStatementToConditionals.Name;
            actSwitchToConditionals.Feature = DevExpress.Refactor.Core.SharedText.Refactoring;
			actSwitchToConditionals.Text = DevExpress.Refactor.Core.UI.SwitchStatementToConditionals.Name;
        }

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		/// <summary>
		/// Returns true only when nothing is selected and the caret lies from the switch start up
		/// to, but not at, the start of its expression, e.g. on the switch keyword itself.
		/// </summary>
		bool IsValidSelection(RefactoringContext context, Switch activeSwitch)
		{
			if (context == null || activeSwitch == null || activeSwitch.Expression == null)
				return false;

			TextViewSelection selection = context.Selection;
			if (selection == null)
				return false;

			// Ignore when a selection is made.
			if (selection.Exists)
				return false;

			// Ensure the caret in located between the start of the Switch
			// and the start of its expression.
			SourcePoint caretLocation = context.Caret.SourcePoint;
			SourcePoint switchStart  = activeSwitch.Range.Start;
			SourcePoint exprStart    = activeSwitch.Expression.Range.Start;
			SourceRange range = new SourceRange(switchStart, exprStart);
			if ((range.Contains(caretLocation)) && (caretLocation != exprStart))
				return true;

			return false;
		}

		bool BreakExistInNodes (LanguageElement element)
		{
			if(element == null)
				return false;

			int nodeCount = element.NodeCount;
			if (nodeCount == 0)
				return false;

			// Children are scanned from last to first. The first Break or Return found returns
			// true, but the first Block met decides the answer by recursion, so siblings before
			// that Block are not examined.
			for (int i = nodeCount - 1; i >= 0; i--)
			{
				LanguageElement childElement = element.Nodes[i] as LanguageElement;
				if(childElement is Break || childElement is Return)
					return true;
				else if (childElement is Block)
					return BreakExistInNodes(childElement);
			}
			return false;
		}
		
		/// <summary>
		/// isLastCase comes from the case's position in the switch, so the empty-statement check
		/// applies to whichever case is last, whether or not it is a default.
		/// </summary>
		bool IsValidCaseNode(Case caseNode, bool isLastCase)
		{
			if (caseNode == null)
				return false;

			// case statement that contains a comment with no other statements
			// in the node is treated as invalid
			if (caseNode.NodeCount == 1 && caseNode.Nodes[0] is Comment)
				return false;

			// a default case that has no statements is treated as invalid
			if (isLastCase && caseNode.NodeCount == 0)
				return false;

			// C++ can "fall through" cases. 
			// Case statements can be missing a 'break' statement.
			// For this reason, we must check that a 'break' statement
			// exists in a case that contains statements.
			if (SolriNex.Language.IsCPlusPlus && !isLastCase && caseNode.NodeCount > 0 && !BreakExistInNodes(caseNode))
				return false;

			return true;
		}

		bool AreValidNodeExpressions(Switch activeSwitch)
		{
			if (activeSwitch == null)
				return false;

			// Every node must be a Case; any other node makes the whole switch invalid.
			for (int i = 0; i < activeSwitch.NodeCount; i++) 
			{
				Case caseNode = activeSwitch.Nodes[i] as Case; 
				if (caseNode == null)
					return false;
				// A default case has no case expression
				if (caseNode.IsDefault)
					continue;
				// C++/Csharp parse trees contain the case expression within 'Case' statements
				// VB.NET parse trees contain the case expression(s) within 'DetailNodes' of the 'Case' statement
				// or within its 'CaseClauses' (the first clause's expression is then the 'Case' expression too)
				if (caseNode.Expression != null && caseNode.CaseClauses == null) 
					continue;

				// VB.NET expression validation
				NodeList clauses = caseNode.CaseClauses != null ? caseNode.CaseClauses.Clauses : caseNode.DetailNodes;
				
				// case statement without case expressions is treated as invalid
				if (clauses.Count == 0)
					return false;

				// A non-CaseClause entry fails the check only in the first position; later ones
				// are skipped. Clause text is scanned literally, so a Visual Basic clause like 'Is
				// < 5' or '1 To 5' rejects the switch, the latter matched case-insensitively.
				for (int j = 0; j < clauses.Count; j++)
				{
					// Ensure at least one case expression exists
					LanguageElement clause = clauses[j] as CaseClause;
					if (clause == null)
					{
						if (j == 0)
							return false;
						continue;
					}
					// Search for invalid case expression
					string clauseStr = SolriNex.Documents.ActiveTextDocument.GetText(clause.Range);
					// Relational operators not supported
					if (clauseStr.IndexOfAny(new char[] {'<','>'}) != -1)
						return false;
					// Ranges are not supported 
					if (clauseStr.ToLower().IndexOf(" to ") != -1)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The early return on zero nodes also keeps LastCaseIsDefault, called next, from reading
		/// an index in an empty node list.
		/// </summary>
		bool AreValidSwitchNodes(Switch activeSwitch)
		{
			if (activeSwitch == null)
				return false;
			int nodeCount = activeSwitch.NodeCount;
			if (nodeCount == 0)
				return false;

			// Check if last case is a default
			bool lastDefault = LastCaseIsDefault(activeSwitch);

			for (int i = 0; i < nodeCount; i++)
			{
				Case caseNode = activeSwitch.Nodes[i] as Case;
				if (!IsValidCaseNode(caseNode, i == nodeCount-1))
					return false;

				// Case statements that only contain a default case are treated as invalid
				if (caseNode.IsDefault && nodeCount == 1)
					return false;
				// 4744 Switch Statements: CR throws an exception
				if(lastDefault && nodeCount > 2)
				{
					// With a trailing default and more than two nodes, the case just before the
					// default becomes the final If in GetLastConditional, so it must have
					// statements. This test does not depend on i and gives the same answer on
					// every pass.
					LanguageElement befDefaultNode = activeSwitch.Nodes[nodeCount - 2] as LanguageElement;
					if(befDefaultNode.NodeCount == 0)
						return false;
				}
			}
			return AreValidNodeExpressions(activeSwitch);
		}

		/// <summary>
		/// Structure checks run before the caret check, and any failure makes the refactoring
		/// unavailable.
		/// </summary>
		private RefactoringAvailability GetAvailability(RefactoringContext context)
		{
			if (context == null)
				return RefactoringAvailability.Unavailable;
			Switch activeSwitch = context.Element as Switch;
			if (activeSwitch == null)
				return RefactoringAvailability.Unavailable;
			if(!AreValidSwitchNodes(activeSwitch))
				return RefactoringAvailability.Unavailable;
			if(!IsValidSelection(context, activeSwitch))
				return RefactoringAvailability.Unavailable;

			return RefactoringAvailability.Available;
		}

		/// <summary>
		/// Reads Nodes[NodeCount - 1] without checking the count, so the switch must have at least
		/// one node.
		/// </summary>
		private bool LastCaseIsDefault(Switch activeSwitch)
		{
			if (activeSwitch == null)
				return false;
			int lastCaseIndex = activeSwitch.NodeCount - 1;
			Case caseNode = activeSwitch.Nodes[lastCaseIndex] as Case;
			if (caseNode == null)
				return false;
			return caseNode.IsDefault;
		}

		/// <summary>
		/// Used when a case has no Expression, the Visual Basic shape. One detail clause returns
		/// its text, with a leading 'Is = ' stripped, so 'Is = 5' yields '5'. Several clauses
		/// return a complete OR'd comparison from GetCaseExpressionVB rather than a bare value;
		/// anything else yields an empty string.
		/// </summary>
		private string GetVBCaseExpression(Switch activeSwitch,string switchExpression, Case caseExpression, ref int caseIndex)
		{
			if(caseExpression == null)
				return string.Empty;
			if(caseExpression.DetailNodeCount == 0)
				return string.Empty;
			if(caseExpression.DetailNodeCount == 1)
			{
				CaseClause caseClause = caseExpression.DetailNodes[0] as CaseClause;
				if(caseClause == null)
					return string.Empty;
				// Handle 'Is = ' clause
				string caseClauseText = SolriNex.Documents.ActiveTextDocument.GetText(caseClause.Range);
				int isEquals = caseClauseText.ToLower().IndexOf("is = ");
				if (isEquals == -1) // Simple equality
					return caseClauseText;
				// Strip 'Is = ' 
				int extraChars = "is = ".Length;
				if(caseClauseText.Length >= isEquals + extraChars)
					return caseClauseText.Substring(isEquals + extraChars);
			}
			else if (IsMultiCaseExpression(caseExpression)) // Multi clauses (comma seperated)
				return GetCaseExpressionVB(activeSwitch,new SnippetExpression(switchExpression), ref caseExpression, ref caseIndex);
			return string.Empty;
		}
		private string GetNextCaseExpression(Switch activeSwitch, string switchExpression, Case caseStatement, ref int caseIndex)
		{
			if(caseStatement == null)
				return string.Empty;
			string caseExpression;
			Expression expr = caseStatement.Expression;
			// Case statements are split into different language nodes
			if(expr != null)
				caseExpression = SolriNex.Documents.ActiveTextDocument.GetText(expr.Range);
			else // VB Parse trees only contain Case statements:
				caseExpression = GetVBCaseExpression(activeSwitch,switchExpression, caseStatement,ref caseIndex);
			return caseExpression;
		}

		/// <summary>
		/// True only for a CaseClauses list with more than one clause, as in Visual Basic 'Case 1,
		/// 2'.
		/// </summary>
		private bool IsMultiCaseExpression(Case caseStatement)
		{
			if(caseStatement == null)
				return false;
			CaseClausesList caseClies = caseStatement.CaseClauses;
			if(caseClies == null)
				return false;
			return caseClies.Clauses.Count > 1;
		}

		private string GetCaseExpressionVB(Switch activeSwitch, Expression switchExpression, ref Case caseStatement,ref int caseIndex)
		{
			if(activeSwitch == null || switchExpression == null)
				return string.Empty;
			CaseClausesList caseClies = caseStatement.CaseClauses;
			if(caseClies == null)
				return string.Empty;
			string binaryStr = string.Empty;
			int maxClauses = caseClies.Clauses.Count - 1;
			// Walks clauses from last to first, putting each new comparison in front with a
			// short-circuit OR. Clauses a, b, c with switch expression x become (x = a) OR ((x =
			// b) OR (x = c)) in the active language, keeping source order. Only each clause's
			// StartExpression is used.
			for(int i = maxClauses; i >=0; i--)
			{
				CaseClause clause = caseClies.Clauses[i] as CaseClause;
				if(clause == null)
					continue;
				Expression expr = clause.StartExpression;
				if(expr == null)
					continue;
				
				if(i == maxClauses)
					binaryStr = GetBinaryExpression(switchExpression, expr);
				else
				{
					// Handle multiple clauses
					string caseStr = GetBinaryExpression(switchExpression,expr);
					LogicalOperation op = new LogicalOperation(new SnippetExpression(caseStr), LogicalOperator.ShortCircuitOr, new SnippetExpression(binaryStr));
					binaryStr = SolriNex.Language.GenerateExpressionCode(op);
				}
			}
			// As in GetCaseExpression, the index steps back one when it points at the last node;
			// GetLastConditional adds one back.
			if(caseIndex == activeSwitch.NodeCount - 1 )
				caseIndex = caseIndex - 1;
			return binaryStr;

		}

		/// <summary>
		/// Returns the condition for the case at caseIndex. Through the refs, it leaves caseIndex
		/// where the caller's backward walk should continue, and caseStatement on a neighbouring
		/// case that the caller only tests for null. Earlier cases without statements, stacked
		/// labels as in 'case 1: case 2: body', are put in front of the condition with OR.
		/// </summary>
		private string GetCaseExpression(Switch activeSwitch, ref Case caseStatement, ref int caseIndex)
		{
			if(activeSwitch == null || caseStatement == null)
				return string.Empty;

			string switchExpression = GetSwitchExpression(activeSwitch);
			string caseExpression = GetNextCaseExpression(activeSwitch,switchExpression,caseStatement,ref caseIndex);
			if(SolriNex.Language.IsBasic && IsMultiCaseExpression(caseStatement))
				return GetCaseExpressionVB(activeSwitch,new SnippetExpression(switchExpression),ref caseStatement,ref caseIndex);
			string binaryStr = GetBinaryExpression(switchExpression,caseExpression);
			bool caseStmntFound  = false;
			bool lastCase = caseIndex == activeSwitch.NodeCount - 1;
			// caseStatement now refers to the previous case; if that case is empty, the loop below
			// consumes it and any further empty cases before it.
			if(caseIndex > 0)
				caseStatement = activeSwitch.Nodes[caseIndex - 1] as Case;
			// Handle C++ , if multiple case clauses exist and there are case statements that do not contain nodes
			if(caseStatement.NodeCount == 0)
			{
				caseIndex = caseIndex - 1;
				while(caseIndex >= 0)
				{
					caseStatement  = activeSwitch.Nodes[caseIndex] as Case;
					if(caseStatement.NodeCount != 0)
						break;
					caseStmntFound = true;
					caseExpression = GetNextCaseExpression(activeSwitch,switchExpression,caseStatement,ref caseIndex);
					string tmpCaseStr;
					if(!IsMultiCaseExpression(caseStatement))
						tmpCaseStr = GetBinaryExpression(switchExpression,caseExpression);
					else
						tmpCaseStr = caseExpression;
					LogicalOperation op = new LogicalOperation(new SnippetExpression(tmpCaseStr), LogicalOperator.ShortCircuitOr, new SnippetExpression(binaryStr));
					binaryStr = SolriNex.StrUtil.RemoveLastLineTerminator(SolriNex.Language.GenerateElement(op));
					caseIndex = caseIndex - 1;
				}
				// The loop leaves caseIndex on the first earlier case with statements, or -1. For
				// a non-last case, moving it up one leaves it on the lowest consumed label, so the
				// caller's next step down reaches real statements. E.g. cases [1:(empty), 2:A,
				// 3:B] at index 1 fold to '1 OR 2' and end at 0, so CaseToConditionals stops.
				if(!lastCase)
				{
					if(caseStmntFound)
						caseIndex = caseIndex + 1;
				}
			}

			// For the last case the index is lowered by one. GetLastConditional's non-default
			// branch adds one back, so with no folded labels the outer loop resumes at the case
			// before the last.
			if(caseIndex == activeSwitch.NodeCount - 1 )
				caseIndex = caseIndex - 1;
			return binaryStr;
		}
		/// <summary>
		/// caseNodes is captured before GetCaseExpression can move caseStatement to another case,
		/// so the statements added are those of the case at the original index.
		/// </summary>
		private void GetCaseClauseInfo(Switch activeSwitch, ref int caseIndex, out string caseExpression, out LanguageElementCollection nodes)
		{
			caseExpression = string.Empty;
			nodes = new LanguageElementCollection();
			if (activeSwitch == null)
				return;
			if (caseIndex >= activeSwitch.NodeCount || caseIndex < 0)
				return;

			Case caseStatement = activeSwitch.Nodes[caseIndex] as Case;
			NodeList caseNodes = caseStatement.Nodes;
			caseExpression = GetCaseExpression(activeSwitch, ref caseStatement, ref caseIndex);

			if (caseStatement == null)
				return;
			AddCaseNodes(nodes,caseNodes);
		}

		/// <summary>
		/// Flattens the case body: Break nodes are dropped and Block contents are inlined
		/// recursively. Every other node, including Return, is added as is.
		/// </summary>
		private void AddCaseNodes(LanguageElementCollection nodes, NodeList caseNodes)
		{
			if(nodes == null || caseNodes == null)
				return;
			for (int i = 0; i < caseNodes.Count; i++)
			{
				LanguageElement element = caseNodes[i] as LanguageElement;
				if (element is Break)
					continue;
				else if (element is Block)
				{
					AddCaseNodes(nodes,element.Nodes);
					continue;
				}
				nodes.Add(element);
			}
		}

		private string GetBinaryExpression(string switchExpression, string caseExpression)
		{
			return GetBinaryExpression(new SnippetExpression(switchExpression), new SnippetExpression(caseExpression));
		}
		/// <summary>
		/// Builds a value-equality node and renders it in the active language, e.g. switch text 'x'
		/// and case text '1' give the comparison of x with 1. A null input yields an empty string.
		/// </summary>
		private string GetBinaryExpression(Expression switchExpression, Expression caseExpression)
		{
			if(switchExpression == null || caseExpression == null)
				return string.Empty;
			BinaryOperatorExpression boe = new BinaryOperatorExpression();
			boe.LeftSide = switchExpression;
			boe.BinaryOperator = BinaryOperatorType.ValueEquality;
			boe.RightSide = caseExpression;

			return SolriNex.Language.GenerateElement(boe);
		}
		/// <summary>
		/// Builds the innermost part of the chain and reports, through beforeLastCaseCount, where
		/// the outer loop starts; it begins at that value minus one. With a trailing default it
		/// returns an If for the case before the default plus an Else holding the default body;
		/// otherwise a lone If for the last case.
		/// </summary>
		private LanguageElement GetLastConditional(Switch activeSwitch,ref int beforeLastCaseCount, string switchExpression)
		{
			if (activeSwitch == null || switchExpression == string.Empty)
				return null;
			string caseExpression;
			int lastCaseIndex = activeSwitch.NodeCount - 1;

			ElementList list = new ElementList();
			LanguageElementCollection caseNodes;
			If conditionals = new If();
			// if the last case is default, it becomes the conditional.else code
			if (LastCaseIsDefault(activeSwitch))
			{
				Else elseCode = new Else();
				// Get If conditional information
				int beforeDefaultCaseIndex = lastCaseIndex - 1;
				GetCaseClauseInfo(activeSwitch, ref beforeDefaultCaseIndex, out caseExpression, out caseNodes);
				int caseIndex = beforeDefaultCaseIndex;
				conditionals.Expression = new SnippetExpression(caseExpression);
				conditionals.AddNodes(caseNodes);

				// Get Else code information
				caseIndex = lastCaseIndex;
				// The default's condition is computed but discarded; only its statements go into
				// the Else.
				GetCaseClauseInfo(activeSwitch, ref caseIndex, out caseExpression, out caseNodes);
				elseCode.AddNodes(caseNodes);
				list.AddNode(conditionals);
				list.AddNode(elseCode);

				// set count before generating last If conditional
				beforeLastCaseCount = beforeDefaultCaseIndex;
			}
			else // create the last If conitional
			{
				int caseIndex = lastCaseIndex;
				GetCaseClauseInfo(activeSwitch, ref caseIndex, out caseExpression, out caseNodes);
				conditionals.Expression = new SnippetExpression(caseExpression);
				conditionals.AddNodes(caseNodes);
				list.AddNode(conditionals);
				beforeLastCaseCount = caseIndex + 1;
			}
			return list;
		}

		private string GetSwitchExpression(Switch activeSwitch)
		{
			if (activeSwitch == null)
				return string.Empty;
			Expression switchExpression = activeSwitch.Expression;
			if (switchExpression == null)
				return string.Empty;
			return DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument.GetText(switchExpression.Range);
		}

		private string CaseToConditionals(Switch activeSwitch)
		{
			if(activeSwitch == null)
				return string.Empty;
			string switchExpression = GetSwitchExpression(activeSwitch);
			bool lastCaseIsDefault = LastCaseIsDefault(activeSwitch);
			int nodeCount = activeSwitch.NodeCount;
			int end = nodeCount - 1;
			if(lastCaseIsDefault)
				end--;
			LanguageElement lastConditional = GetLastConditional(activeSwitch,ref end,switchExpression);
			// Walks backwards so each earlier case wraps the chain built so far in its Else. E.g.
			// cases 1, 2 and default give if (x==1) A else { if (x==2) B else C }.
			// GetCaseClauseInfo may lower i past folded empty labels.
			for (int i = end - 1; i >= 0; i--)
			{
				string caseExpression;
				LanguageElementCollection caseNodes;

				GetCaseClauseInfo(activeSwitch, ref i, out caseExpression, out caseNodes);
				
				ElementList current = new ElementList();
				If conditionals = new If();
				conditionals.Expression = new SnippetExpression(caseExpression);
				conditionals.AddNodes(caseNodes);
				Else elseCode = new Else();
				elseCode.AddNode(lastConditional);
				current.AddNode(conditionals);
				current.AddNode(elseCode);
				lastConditional = current;

			}
			string ifState = SolriNex.Language.GenerateElement(lastConditional);
			return SolriNex.StrUtil.RemoveLastLineTerminator(ifState);
		}

		private void ReplaceSwitchStatement(Switch activeSwitch, string ifConditionals)
		{
			if (activeSwitch == null || SolriNex.StrUtil.IsNullOrEmpty(ifConditionals))
				return;

			TextDocument textDocument = SolriNex.Documents.ActiveTextDocument;
			if (textDocument == null)
				return;

			SourceRange switchRange = activeSwitch.Range;
			// The saved start comes from the range Format returns, not from the range SetText
			// returned.
			SourceRange range = textDocument.SetText(switchRange, ifConditionals);
			SourceRange undoRange = textDocument.Format(range);
			_ConditionalsStartPoint = undoRange.Start;
		}

		private void ApplyRefactoring(Switch activeSwitch)
		{
			if (activeSwitch == null)
				return;
			// Convert to conditional 
			string ifConditionals = CaseToConditionals(activeSwitch);
            // Replace Switch statement with conditional
			ReplaceSwitchStatement(activeSwitch, ifConditionals);
		}
		private void InitializeFields()
		{
			_ConditionalsStartPoint = SourcePoint.Empty;
		}
		/// <summary>
		/// Moves the caret to the start of the new conditionals, and does nothing when
		/// ReplaceSwitchStatement made no replacement.
		/// </summary>
		private	void ShowActionHint()
		{
			if(_ConditionalsStartPoint == SourcePoint.Empty)
				return;
			int line = _ConditionalsStartPoint.Line;
			int offset = _ConditionalsStartPoint.Offset;
			SolriNex.Caret.MoveTo(line,offset);	
		}

		private void ExecuteRefactoring(Switch activeSwitch)
		{
			if(activeSwitch == null)
				return;
			// The edit and the caret move share one parent undo unit, committed in finally even on
			// failure. Exceptions are logged, not rethrown, and the saved start point is cleared
			// for the next run.
			ParentUndoUnit parentUndo = SolriNex.UndoStack.OpenParentUnit(rpSwitchToConditionals.DisplayName, true);
			try
			{
				ApplyRefactoring(activeSwitch);
				ShowActionHint();
			}
			catch (Exception ex)
			{
				Log.SendException(string.Format("{0} has failed", rpSwitchToConditionals.DisplayName), ex);
			}
			finally
			{
				SolriNex.UndoStack.CommitParentUnit(parentUndo);
				InitializeFields();
			}
		}
		#region Refactoring event handlers
		private void rpSwitchToConditionals_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// Only these three language IDs are handled, matching the C++ and Basic branches in
			// the validation and expression code.
			ea.Handled = (ea.LanguageID == "CSharp") ||
						(ea.LanguageID == "Basic") ||
						(ea.LanguageID == "C/C++");
		}
		private void rpSwitchToConditionals_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			// Availability is recomputed from the current element and caret on every check.
			RefactoringContext context = new RefactoringContext(ea);
			ea.Availability = GetAvailability(context);
		}
		private void rpSwitchToConditionals_Execute(object sender, ApplyRefactoringEventArgs ea)
		{
			// A non-switch element casts to null, and ExecuteRefactoring then returns without
			// changes.
			ExecuteRefactoring(ea.Element as Switch);
		}
		#endregion
	}
}
