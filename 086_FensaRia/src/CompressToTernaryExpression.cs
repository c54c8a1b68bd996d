/*
 * Decides whether an if/else can be collapsed into one conditional expression. IsAvailable accepts
 * only an if statement that has an else branch and is not itself an else-if.
 * AreValidStatementNodes then takes the single non-comment statement from each branch, and
 * AreValidNodesContent compares the two by kind: assignments to the same target, returns that both
 * carry a value, or same-named one-argument calls. For assignments, the right sides are then
 * screened so that null is not paired with a nullable target or with a non-nullable primitive, and
 * targets that resolve to events are refused.
 */
using System;
using System.Collections.Generic;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace FensaRia {
	#region class CompressToTernaryExpression
	internal class CompressToTernaryExpression : ContentAvailabilityHelperBase
	{
		#region IsAvailable
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
		{
			IIfStatement ifStatement = element as IIfStatement;
			if (ifStatement == null)
				return false;
			// The else branch is required because a conditional expression needs a value for both
			// outcomes.
			if (!ifStatement.HasElseStatement)
				return false;

			// An else-if element is also seen as an if statement, so it is refused here; only the
			// head of a chain can qualify.
			if (ifStatement.ElementType == LanguageElementType.ElseIf)
				return false;

			return AreValidStatementNodes(resolveResult, ifStatement);
		}
		#endregion

		#region AreNullableAssignmentExpressions
		private bool AreNullableAssignmentExpressions(IExpression leftSide, IExpression expression)
		{
			if (leftSide == null || expression == null)
				return false;

			// Example: with `int? x`, the pair `x = null` / `x = 5` makes this true for the null
			// side, and the caller then refuses the whole if/else.
			if (IsNullExpression(expression) && HasNullableType(leftSide))
				return true;

			return false;
		}
		#endregion
		#region AreNullExpressionAndBuiltInType
		private bool AreNullExpressionAndBuiltInType(IExpression ifExpr, IExpression elseExpr)
		{
			if (ifExpr == null || elseExpr == null)
				return false;

			// For Basic, this check never refuses a pair.
			if (ParserServices.LanguageService.IsBasic)
				return false;

			// Example: `null` against `5`, which resolves to a primitive type, gives true and the
			// caller refuses. Two nulls also give true.
			if (IsNullExpression(ifExpr))
			{
				if (IsNullExpression(elseExpr) || IsNotNullablePrimitiveType(elseExpr))
					return true;
			}
			if (IsNullExpression(elseExpr))
			{
				if (IsNullExpression(ifExpr) || IsNotNullablePrimitiveType(ifExpr))
					return true;
			}

			return false;
		}
		#endregion
		#region AreValidAssignments
		/// <summary>
		/// Returns true if the left sides of the assignments are evaluated to the same and the right parts of assignments are not null
		/// </summary>
		private bool AreValidAssignments(ScopeResolveResult resolveResult, IElement ifAssignment, IElement elseAssignment)
		{
			if (ifAssignment == null || elseAssignment == null)
				return false;

			if (!AreValidAssignmentsNames(ifAssignment, elseAssignment))
				return false;

			if (!AreValidAssignmentsExpressions(ifAssignment, elseAssignment))
				return false;
			
			IAssignmentStatement ifAssignmentStatement = ifAssignment as IAssignmentStatement;
			IAssignmentStatement elseAssignmentStatement = elseAssignment as IAssignmentStatement;

			if (ifAssignmentStatement != null && elseAssignmentStatement != null)
			{
				IExpression ifLeft = ifAssignmentStatement.LeftSide;
				IExpression elseLeft = elseAssignmentStatement.LeftSide;
				IIndexerExpression ifLeftExpr = ifLeft as IIndexerExpression;
				IIndexerExpression elseLeftExpr = elseLeft as IIndexerExpression;
				// When either target is an indexer, the result comes only from the indexer
				// comparison, and the event check below is skipped.
				if (ifLeftExpr != null || elseLeftExpr != null)
				{	// Indexer expression
					return CodeHelper.CheckIndexerExpressions(ifLeftExpr, elseLeftExpr);
				}
				IElement ifLeftDeclaration = null;
				IElement elseLeftDeclaration = null;

				// With a resolve result, declarations come from its mapping. If that mapping is
				// null, both stay null and the event check passes.
				if (resolveResult != null)
				{ 
					ReferenceDeclarationMapping map = resolveResult.GetReferenceDeclarationMapping();
					if (map != null)
					{
						ifLeftDeclaration = map[ifLeft];
						elseLeftDeclaration = map[elseLeft];
					}		
				}
				else
				{ 
					ifLeftDeclaration = ifLeft.GetDeclaration(false);
					elseLeftDeclaration = elseLeft.GetDeclaration(false);
				}

				// An assignment whose target resolves to an event ends the check with false, even
				// when names and values matched.
				if (ifLeftDeclaration is IEventElement || elseLeftDeclaration is IEventElement)
					return false;
			}
			return true;
		}
		#endregion
		#region AreValidAssignmentsExpressions
		/// <summary>
		/// Returns true if the right parts of the assignments are not null and can be combined
		/// </summary>
		private bool AreValidAssignmentsExpressions(IElement ifAssignment, IElement elseAssignment)
		{
			// Increment or decrement statements have no right side, so they pass this step, and
			// only the name check applies to them.
			if (!(ifAssignment is IAssignmentStatement) || !(elseAssignment is IAssignmentStatement))
				return true;

			IExpression ifExpr = GetAssignmentExpression(ifAssignment);
			IExpression elseExpr = GetAssignmentExpression(elseAssignment);
			if (ifExpr == null || elseExpr == null)
				return false;

			// The if-branch target is used for both right sides, because AreValidAssignmentsNames
			// has already required the two targets to share a name.
			IExpression leftSide = ((IAssignmentStatement)ifAssignment).LeftSide;
			if (AreNullableAssignmentExpressions(leftSide, ifExpr))
				return false;
			if (AreNullableAssignmentExpressions(leftSide, elseExpr))
				return false;
			if (AreNullExpressionAndBuiltInType(ifExpr, elseExpr))
				return false;

			return true;
		}
		#endregion
		#region AreValidAssignmentsNames
		/// <summary>
		/// Returns true if the left sides of the assignments are evaluated to the same
		/// </summary>
		private bool AreValidAssignmentsNames(IElement ifAssignment, IElement elseAssignment)
		{
			if (ifAssignment == null || elseAssignment == null)
				return false;

			IExpression ifLeft = GetAssignmentLeftExpression(ifAssignment);
			IExpression elseLeft = GetAssignmentLeftExpression(elseAssignment);
			if (ifLeft == null || elseLeft == null)
				return false;

			// Equal names alone are not enough; the qualifier comparison in CodeHelper decides the
			// rest.
			if (ifLeft.Name != elseLeft.Name)
				return false;

			return CodeHelper.CheckQualifiers(ifLeft as IWithSource, elseLeft as IWithSource);
		}
		#endregion
		#region AreValidNodesContent
		/// <summary>
		/// Determines what kind of syntax constructions these nodes refer to and compares them 
		/// </summary>
		private bool AreValidNodesContent(ScopeResolveResult resolveResult, IElement ifNode, IElement elseNode)
		{
			if (ifNode == null || elseNode == null)
				return false;

			// Assignments are tried first. Returns and method calls follow, and any other pairing
			// of statement kinds falls through to false.
			if (NodeIsAssignment(ifNode) && NodeIsAssignment(elseNode))
				return AreValidAssignments(resolveResult, ifNode, elseNode);
			else if (ifNode is IReturnStatement && elseNode is IReturnStatement)
			{
				// Two bare `return;` statements fail, since there is no value to put in either
				// arm.
				if (((IReturnStatement)ifNode).Expression != null && ((IReturnStatement)elseNode).Expression != null)
					return true;
			}
			else if (ifNode is IMethodCallStatement && elseNode is IMethodCallStatement)
			{
				IMethodCallStatement ifMethodCall = (IMethodCallStatement)ifNode;
				IMethodCallStatement elseMethodCall = (IMethodCallStatement)elseNode;
				string ifName = GetMethodCallName(ifMethodCall);
				string elseName = GetMethodCallName(elseMethodCall);
				// Example: `Log(a)` / `Log(b)` goes on to the qualifier check, while `Log(a, b)`
				// or calls with no arguments fail.
				if (ifName == elseName && ifMethodCall.Arguments.Count == elseMethodCall.Arguments.Count && ifMethodCall.Arguments.Count == 1)
					return CodeHelper.CheckQualifiers(ifMethodCall, elseMethodCall);
			}
			return false;
		}
		#endregion
		#region AreValidStatementNodes
		/// <summary>
		/// Returns true if the statements that are inside the "if" and "else" operators refer to the same syntax constructions that can be converted
		/// </summary>
		private bool AreValidStatementNodes(ScopeResolveResult resolveResult, IIfStatement ifStatement)
		{
			if (ifStatement == null)
				return false;

			IElseStatement elseStatement = ifStatement.ElseStatement as IElseStatement;
			if (elseStatement == null)
				return false;

			IElementCollection ifCodeChildren = GetCodeChildren(ifStatement);
			IElementCollection elseCodeChildren = GetCodeChildren(elseStatement);

			// Comments were removed before counting, so a branch holding a comment plus one
			// statement still counts as one. Two statements in a branch fail.
			if (ifCodeChildren.Count != 1 || elseCodeChildren.Count != 1)
				return false;

			IElement ifNode = ifCodeChildren[0];
			IElement elseNode = elseCodeChildren[0];

			return AreValidNodesContent(resolveResult, ifNode, elseNode);
		}
		#endregion

		#region GetAssignmentExpression
		private IExpression GetAssignmentExpression(IElement assignment)
		{
			if (assignment == null)
				return null;
			if (assignment is IAssignmentStatement)
				return ((IAssignmentStatement)assignment).Expression;
			if (assignment is IUnaryOperatorExpression)
				return ((IUnaryOperatorExpression)assignment).Expression;
			return null;
		}
		#endregion
		#region GetAssignmentLeftExpression
		private IExpression GetAssignmentLeftExpression(IElement assignment)
		{
			if (assignment == null)
				return null;

			if (assignment is IAssignmentStatement)
				return ((IAssignmentStatement)assignment).LeftSide;
			if (assignment is IStatement)
			{
				// For a statement wrapper such as `i++;`, the target is the operand of its first
				// child, here `i`.
				IElement statement = assignment.Children[0];
				if (statement is IUnaryOperatorExpression)
					return ((IUnaryOperatorExpression)statement).Expression;
			}
			else if (assignment is IUnaryOperatorExpression)
				return ((IUnaryOperatorExpression)assignment).Expression;
			return null;
		}
		#endregion
		#region GetCodeChildren
		/// <summary>
		///  Returns only those children elements of the current element that are not comments
		/// </summary>
		private IElementCollection GetCodeChildren(IElement element)
		{
			if (element == null)
				return IElementCollection.Empty;

			// The filtered collection holds only non-comment code children, so a null element
			// yields an empty collection and the count check in AreValidStatementNodes fails.
			IElementCollection codeChildren = new IElementCollection();
			// Non-comment items are copied into a separate collection, leaving the element's own children intact.
			foreach (IElement e in element.CodeChildren)
			{
				if (!(e is Comment))
					codeChildren.Add(e);
			}
			return codeChildren;
		}
		#endregion
		#region GetMethodCallName
		private string GetMethodCallName(IMethodCallStatement methodCall)
		{
			string methodCallName = string.Empty;
			if (methodCall == null)
				return methodCallName;
			methodCallName = methodCall.Name;
			if (string.IsNullOrEmpty(methodCallName))
			{
				// When the call has no name of its own, the first child's name is used. If there
				// are no children, the empty name is kept.
				if (methodCall.Children.Count > 0)
					methodCallName = methodCall.Children[0].Name;
			}

			return methodCallName;
		}
		#endregion

		#region HasNullableType
		private bool HasNullableType(IExpression exp)
		{
			if (exp == null)
				return false;

			IElement declaration = exp.GetDeclaration(false);
			if (declaration != null && (declaration is IHasType))
			{
				ITypeReferenceExpression typeExpression = ((IHasType)declaration).Type;
				if (typeExpression != null)
				{
					if (typeExpression.IsNullable)
						return true;
				}
				// A type written out as the generic structure rather than with `?` shorthand is
				// caught by resolving it and checking the full name.
				ITypeElement expTypeElement = typeExpression == null ? null : typeExpression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
				if (expTypeElement != null)
				{
					// "System.Nullable`1" is the metadata name of the generic Nullable<T>.
					if (expTypeElement.FullName == "System.Nullable" || expTypeElement.FullName == "System.Nullable`1")
						return true;
				}
			}
			return false;
		}
		#endregion
		#region IsNullExpression
		private bool IsNullExpression(IExpression expression)
		{
			if (expression == null)
				return false;
			// The null literal is represented as a primitive expression whose primitive type is
			// Void.
			return expression is IPrimitiveExpression && ((IPrimitiveExpression)expression).PrimitiveType == PrimitiveType.Void;
		}
		#endregion
		#region IsNotNullablePrimitiveType
		private bool IsNotNullablePrimitiveType(IExpression expression)
		{
			if (expression == null)
				return false;

			// An expression that does not resolve to a type element is treated as not primitive,
			// so it cannot trigger a refusal.
			ITypeElement expTypeElement = expression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			if (expTypeElement == null)
				return false;

			PrimitiveType expressionType = PrimitiveTypeUtils.ToPrimitiveType(expTypeElement);

			// Void (the null literal) and Object are excluded. Any other resolved type counts as a
			// non-nullable primitive here.
			if (expressionType == PrimitiveType.Void || expressionType == PrimitiveType.Object || expressionType == PrimitiveType.Object)
				return false;

			return true;
		}
		#endregion
		#region NodeIsAssignment
		private bool NodeIsAssignment(IElement node)
		{
			if (node == null)
				return false;

			if (node is IAssignmentStatement)
				return true;

			// A statement with exactly one child that is an increment or decrement, such as
			// `i++;`, counts as an assignment. A statement with any other number of children does
			// not.
			if (node is IStatement && node.Children.Count == 1)
			{	// "Basic" like statement
				IElement child = node.Children[0];
				if (child is IUnaryIncrementExpression || child is IUnaryDecrementExpression)
					return true;
			}
			else
				return false;

			return false;
		}
		#endregion
	}
	#endregion
}
