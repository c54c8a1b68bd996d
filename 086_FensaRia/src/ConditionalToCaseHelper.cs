using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace FensaRia
{
	/// <summary>
	/// Checks whether an if/else-if chain compares one expression to distinct constants with == and
	/// ||, so that it could become a switch. The fields keep state between steps of one check and
	/// are reset by CleanUp.
	/// </summary>
	public class ConditionalToCaseHelper : ContentAvailabilityHelperBase
	{
		private IExpression _SimilarExpressionElement = null;
		private string _SimilarExpression = null;
		private string _FirstLeftExpression = null;
		private string _FirstRightExpression = null;
		private bool _IsSingleIfStatement = false;

		#region IsAvailable
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
		{
			// This always returns false, so the refactoring is never offered through this entry
			// point.
			return false;
		}
		#endregion

		#region CleanUp
		private void CleanUp()
		{
			_SimilarExpression = null;
			_SimilarExpressionElement = null;
			_FirstLeftExpression = null;
			_FirstRightExpression = null;
			_IsSingleIfStatement = false;
		}
		#endregion

		#region AreDuplicateExpressionsExist
		/// <summary>
		/// Returns true if the same expression (or constant) exists twice. Example: "if (i == 1) ...; else if (i == 1)...;"
		/// </summary>
		private bool AreDuplicateExpressionsExist(List<IElement> ifStatements)
		{
			if (ifStatements == null)
				return false;

			StringCollection alreadyExistingExpressions = new StringCollection();
			for (int i = 0; i < ifStatements.Count; i++)
			{
				IIfStatement current = ifStatements[i] as IIfStatement;
				if (current != null)
				{
					IRelationalOperationExpression condition = current.Condition as IRelationalOperationExpression;
					if (condition != null)
					{
						// The constant is whichever side differs from the switch expression text;
						// constants are compared by text, so "1" and "0x1" count as different.
						string leftSide = condition.LeftSide.ToString();
						string rightSide = condition.RightSide.ToString();
						if (leftSide == _SimilarExpression)
						{
							if (alreadyExistingExpressions.Contains(rightSide))
								return true;
							alreadyExistingExpressions.Add(rightSide);
						}
						else
						{
							if (alreadyExistingExpressions.Contains(leftSide))
								return true;
							alreadyExistingExpressions.Add(leftSide);
						}
					}
				}
			}
			return false;
		}
		#endregion
		#region AreValidExpressionConditions
		/// <summary>
		/// Comparer function. Returns false if left and right members of relational expression doesn't refer to the same operand name.
		/// It also puts the original names from relational expression to fields (_FirstLeftExpression and _FirstRightExpression) if this is the first use of the method
		/// </summary>
		private bool AreValidExpressionConditions(IExpression leftSide, IExpression rightSide, string leftSideText, string rightSideText)
		{
			if (leftSide == null || rightSide == null || string.IsNullOrEmpty(leftSideText) || string.IsNullOrEmpty(rightSideText))
				return false;

			// The first comparison seen only records its two sides. Later comparisons must share
			// one side's text with it, and that shared side becomes the switch expression.
			if (SolriNex.StrUtil.IsNullOrEmpty(_FirstLeftExpression) || SolriNex.StrUtil.IsNullOrEmpty(_FirstRightExpression))
			{ // Save the original names from the first expression in a field to compare them with the other expression names
				_FirstLeftExpression = leftSideText;
				_FirstRightExpression = rightSideText;

				// In a chain, the switch side is not yet known from the first comparison alone and
				// is fixed by the second one.
				if (_IsSingleIfStatement)	// Save the variable type in Switch expression. If there are 2 and more IfStatements this value is saved when the next expressions are compared.
					SetSwitchExpressionValue(leftSide, leftSideText);

				return true;
			}

			if ((leftSideText == _FirstLeftExpression || leftSideText == _FirstRightExpression) && !(leftSide is IPrimitiveExpression))
			{ // Save the variable type in Switch expression
				SetSwitchExpressionValue(leftSide, leftSideText);
				return true;
			}
			
			if ((rightSideText == _FirstLeftExpression || rightSideText == _FirstRightExpression) && !(rightSide is IPrimitiveExpression))
			{ // Save the variable type in Switch expression
				SetSwitchExpressionValue(rightSide, rightSideText);
				return true;
			}

			return false;
		}
		#endregion
		#region AreValidIfStatementExpressions
		/// <summary>
		/// Return true if either the left side or the right side of each IfStatement is the same unknown expression, and the other one is a constant
		/// </summary>
		private bool AreValidIfStatementExpressions(List<IElement> ifStatements)
		{
			if (ifStatements == null || ifStatements.Count == 0)
				return false;
			for (int i = 0; i < ifStatements.Count; i++)
			{
				IIfStatement ifStatement = ifStatements[i] as IIfStatement;
				if (ifStatement == null)
					return false;

				IExpression condition = ifStatement.Condition;
				if (!IsValidIfStatementExpression(condition))
					return false;
			}
			return true;
		}
		#endregion
		#region IsValidRelationalOperationExpression
		/// <summary>
		/// Simple recursive Relational operator expression checker (find out if the whole expression is valid - could be converted to CASE...)
		/// </summary>
		private bool IsValidRelationalOperationExpression(IRelationalOperationExpression expression)
		{
			if (expression == null)
				return false;

			if (expression.RelationalOperator != RelationalOperator.Equality) // this is the only valid relational operator
				return false;
			
			IExpression leftSide = expression.LeftSide;
			IExpression rightSide = expression.RightSide;
			if (leftSide == null || rightSide == null)
				return false;
			string leftSideText = leftSide.ToString();
			string rightSideText = rightSide.ToString();

			return AreValidExpressionConditions(leftSide, rightSide, leftSideText, rightSideText);
		}
		#endregion
		#region IsValidLogicalOperationExpression
		/// <summary>
		/// Simple recursive Logical operator expression checker (find out if the whole expression is valid - could be converted to CASE...)
		/// </summary>
		private bool IsValidLogicalOperationExpression(ILogicalOperationExpression expression)
		{
			if (expression == null)
				return false;

			// Only "||" joins alternatives that can share one case; "&&" or any other operator is
			// refused.
			if (expression.LogicalOperator != LogicalOperator.ShortCircuitOr)
				return false;

			IExpression leftSide = expression.LeftSide;
			IExpression rightSide = expression.RightSide;
			if (leftSide == null || rightSide == null)
				return false;

			bool isLeftSideValidExpression = IsValidIfStatementExpression(leftSide);
			bool isRightSideValidExpression = IsValidIfStatementExpression(rightSide);

			if (isLeftSideValidExpression)
				return isRightSideValidExpression;

			return false;
		}
		#endregion
		#region IsValidIfStatementExpression
		/// <summary>
		/// Recursive function that checks the correctness of the expression. For example, variable from the first relational operator expression should refer to the same syntax element as all
		/// the other left side (or right side) variables from the nested relational operator expression. The other side(right or left) should be a constant
		/// If everything is valid the function sets _FirstLeftExpression and _FirstRightExpression (But only for the first IfStatement!).
		/// These values are used further to compare the original left and right side names in relational operator expressions
		/// </summary>
		private bool IsValidIfStatementExpression(IExpression expression)
		{
			if (expression == null)
				return false;
			
			if (expression is IRelationalOperationExpression)
				return IsValidRelationalOperationExpression((IRelationalOperationExpression)expression);
			else if (expression is ILogicalOperationExpression)
				return IsValidLogicalOperationExpression((ILogicalOperationExpression)expression);
			else if (expression is IParenthesizedExpression)
				return IsValidIfStatementExpression(((IParenthesizedExpression)expression).Expression);

			return false;
		}
		#endregion
		#region IsValidStatementsCount
		/// <summary>
		/// Returns true if the amount of ifStatements equal to the amount of elseStatements or one element is greater that an amount of another one.
		/// Otherwise returns false
		/// </summary>
		private bool IsValidStatementsCount(List<IElement> ifStatements, List<IElement> elseStatements)
		{
			if (ifStatements == null || elseStatements == null)
				return false;

			// The else list may equal the if list or be one shorter. For example, "if / else if /
			// else" gives if 2 and else 2, while a chain ending in else-if gives if 2 and else 1.
			if (ifStatements.Count != elseStatements.Count && ifStatements.Count - 1 != elseStatements.Count)
				return false;


			// A chain of fewer than two ifs passes only with exactly one if or exactly one else.
			if (ifStatements.Count < 2 && ifStatements.Count != 1 && elseStatements.Count != 1)
				return false;

			return true;
		}
		#endregion
		#region IsValidExpressionType
		/// <summary>
		/// Checks if the output type of the _SimilarExpressionElement expression is valid to be converted to "Switch" operator
		/// </summary>
		private bool IsValidExpressionType()
		{
			if (_SimilarExpressionElement == null)
				return false;
			ITypeElement expTypeElement = _SimilarExpressionElement.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			if (expTypeElement == null)
				return false;
			string expTypeElementName = expTypeElement.FullName;

			// Floating-point and void results cannot be switched on; string and char can, as can
			// other structs and enums.
			if (expTypeElementName == "System.Single" || expTypeElementName == "System.Double" || expTypeElementName == "System.Void")
				return false;
			
			if (expTypeElementName == "System.String" || expTypeElementName == "System.Char")
				return true;

			return (expTypeElement is IStructElement) || (expTypeElement is IEnumerationElement);
		}
		#endregion

		#region CaseStatementCanBeUsed
		private bool CaseStatementCanBeUsed(IIfStatement ifStatement)
		{
			if (ifStatement == null)
				return false;

			List<IElement> ifStatementsList = null;
			List<IElement> elseStatementsList = null;

			CollectIfAndElseStatements(ifStatement, out ifStatementsList, out elseStatementsList);

			if (ifStatementsList == null || elseStatementsList == null || ifStatementsList.Count == 0)
				return false;

			// The flag must be set before the expression checks so the first comparison records
			// the switch expression itself.
			if (ifStatementsList.Count == 1)
				_IsSingleIfStatement = true;

			if (!IsValidStatementsCount(ifStatementsList, elseStatementsList))
				return false;
			
			if (!AreValidIfStatementExpressions(ifStatementsList))
				return false;
			if (!IsValidExpressionType())				// The type of the resulting expression should be able to be used in Switch expression
				return false;
			IElement parent = ifStatement.Parent;
			// In Basic an ElseIf can sit on the same line as its parent If; such a layout is
			// refused.
			if (SolriNex.Language.IsBasic && parent is IIfStatement)
			{
				// Don't show the smart tag in 2 if statements on the same line e.g. "If A = 0 Or A = 1 Then ... ElseIf A = 2 Then ..."
				TextPoint elseIfFirstLineElement = parent.FirstNameRange.Start;
				int line = elseIfFirstLineElement.Line;
				TextPoint ifStatementFirstLine = ifStatement.FirstNameRange.Start;
				if (line == ifStatementFirstLine.Line)
					return false;
			}

			// A repeated constant would make two cases with the same label, so it is refused.
			return !AreDuplicateExpressionsExist(ifStatementsList);			// If two or more similar expressions exist (like "if (A == 2) || (A == 0)|| (A == "Constant") || (A == 0))" ) - return false
		}
		#endregion
		#region CollectIfAndElseStatements
		/// <summary>
		/// Recursive method that collects all IfStatements and ElseStatements from if-elseif-elseif-else statements. The parameters are out lists of IElements (IfStatements and ElseStatements)
		/// </summary>
		private void CollectIfAndElseStatements(IIfStatement activeIfStatement, out List<IElement> ifStatementsList, out List<IElement> elseStatementsList)
		{
			ifStatementsList = new List<IElement>();
			elseStatementsList = new List<IElement>();
			if (activeIfStatement == null)
				return;
			IElement ifElement = activeIfStatement;
			IElement elseElement = activeIfStatement.ElseStatement;
			if (ifElement == null || elseElement == null)
				return;
			
			ifStatementsList.Add(ifElement);
			elseStatementsList.Add(elseElement);
			// An ElseIf node is recorded both as an if and as an else, so chain counts stay
			// paired.
			if (elseElement is IElseIfStatement)
				ifStatementsList.Add(elseElement);

			IElement keyWordStatement;
			while (true)
			{
				// The next ElseIf is a sibling of the current one, while a nested if sits as the
				// first child of an else.
				keyWordStatement = (elseElement is IElseIfStatement) ? elseElement.NextSibling : (elseElement.Children.Count > 0) ? elseElement.Children[0] : null;
				
				if (keyWordStatement == null)
					break;

				if (keyWordStatement is IIfStatement || keyWordStatement is IElseIfStatement)
				{
					ifElement = keyWordStatement;
					elseElement = (keyWordStatement is IElseIfStatement) ? keyWordStatement : ((IIfStatement)ifElement).ElseStatement;

					ifStatementsList.Add(ifElement);

					// Stopping here leaves one more if than else, which the count check still
					// accepts.
					if (elseElement == null) // incorrect structure
						break;

					if (elseElement is IElseStatement || elseElement is IElseIfStatement)
					{
						elseStatementsList.Add(elseElement);
						continue;
					}
				}
				else
					break;
			} 

			// A trailing plain else is added once after the walk ends.
			if (keyWordStatement is IElseStatement)
				elseStatementsList.Add(keyWordStatement);
		}
		#endregion
		#region SetSwitchExpressionValue
		/// <summary>
		/// Recalculate the _SimilarExpression and _SimilarExpressionElement fields. These values are used to show the final expression in Switch statement. These values are set once only - for the first if/else statement
		/// </summary>
		private void SetSwitchExpressionValue(IExpression expression, string expressionText)
		{
			if (expression == null || expressionText == null)
				return;
			// Only the first value is kept; later calls with other text do not replace it.
			if (SolriNex.StrUtil.IsNullOrEmpty(_SimilarExpression))
			{
				_SimilarExpression = expressionText; // e.g. "DateTime.Now.Day"
				_SimilarExpressionElement = expression;
			}
		}
		#endregion
	}
}
