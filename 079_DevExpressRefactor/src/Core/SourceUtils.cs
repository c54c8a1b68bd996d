using System;
using System.Collections;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core
{
	/// <summary>
	/// What the extractions ask of a selection in the source tree: the expression it covers,
	/// whether it covers it all, and whether code in it jumps out of it.
	/// </summary>
	public sealed class SourceUtils
	{
		private SourceUtils()
		{
		}

		public static bool IsAssignmentLeftSide(Expression expression)
		{
			if (expression == null)
				return false;
			Assignment assignment = expression.Parent as Assignment;
			if (assignment != null)
				return assignment.LeftSide == expression;
			AssignmentExpression assignmentExpression = expression.Parent as AssignmentExpression;
			return assignmentExpression != null && assignmentExpression.LeftSide == expression;
		}

		/// <summary>
		/// Whether the range holds a yield, or a break, continue or goto that leaves it: its
		/// loop, switch or label stands outside the range.
		/// </summary>
		public static bool ContainsOutSideFlowBreaksOrYields(LanguageElement target, SourceRange range)
		{
			if (target == null)
				return false;
			foreach (LanguageElement element in new ElementEnumerable(target, typeof(FlowBreak), true))
			{
				if (!range.Contains(element.Range))
					continue;
				if (element is Yield)
					return true;
				LanguageElement scope = null;
				if (element is Break)
					scope = element.GetParent(LanguageElementType.For, LanguageElementType.ForEach, LanguageElementType.While, LanguageElementType.Do, LanguageElementType.Switch);
				else if (element is Continue)
					scope = element.ParentLoop;
				else if (element is Goto)
					scope = FindLabel(target, ((Goto)element).Label);
				else
					continue;
				if (scope == null || !range.Contains(scope.Range))
					return true;
			}
			return false;
		}

		static LanguageElement FindLabel(LanguageElement target, string name)
		{
			foreach (LanguageElement label in new ElementEnumerable(target, typeof(Label), true))
				if (label.Name == name)
					return label;
			return null;
		}

		/// <summary>
		/// The innermost expression whose range is the selected range; null when the range
		/// covers no expression whole.
		/// </summary>
		public static Expression GetSelectedExpression(LanguageElement target, SourceRange range)
		{
			if (target == null || range.IsEmpty)
				return null;
			for (LanguageElement element = target.GetNodeAt(range.Start); element != null && element != target; element = element.Parent)
			{
				if (!element.Range.Contains(range))
					continue;
				if (element.Range != range)
					return null;
				if (element is Expression)
					return (Expression)element;
			}
			return null;
		}

		/// <summary>
		/// A reference to the expression's type as code in its file writes it; null when it does not resolve.
		/// </summary>
		public static TypeReferenceExpression GetExpressionTypeReference(Expression expression)
		{
			TypeReferenceExpression type = SourceModelUtils.CreateTypeReferenceExpression(DevExpress.SolriNex.Core.SolriNex.Refactoring.GetExpressionType(expression));
			if (type == null)
				return null;
			type.SetParent(expression);
			return SourceModelUtils.SimplifyTypeReference(expression.FileNode, type);
		}

		/// <summary>
		/// The local variables and parameters that the expression reads, one for each reference.
		/// </summary>
		public static LanguageElementCollection GetUsedLocalDeclarations(Expression expression)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (expression == null)
				return result;
			ArrayList references = new ArrayList();
			if (expression is ElementReferenceExpression)
				references.Add(expression);
			foreach (LanguageElement reference in new ElementEnumerable(expression, typeof(ElementReferenceExpression), true))
				references.Add(reference);
			foreach (LanguageElement reference in references)
			{
				LanguageElement declaration = DevExpress.SolriNex.Core.SolriNex.Refactoring.FindLocalDeclaration(reference);
				if (declaration != null)
					result.Add(declaration);
			}
			return result;
		}

		/// <summary>
		/// The type as its code is written.
		/// </summary>
		public static string GetMemberType(TypeReferenceExpression type)
		{
			if (type == null)
				return string.Empty;
			return DevExpress.SolriNex.Core.SolriNex.Language.GenerateElement(type);
		}

		/// <summary>
		/// Whether code at the point gives back a value: in a function, or in a property's getter.
		/// </summary>
		public static bool HasReturnValue(Member member, SourcePoint point)
		{
			Property property = member as Property;
			if (property != null)
				return property.Getter != null && property.Getter.Range.Contains(point);
			Method method = member as Method;
			return method != null && method.MethodType == MethodTypeEnum.Function;
		}

		/// <summary>
		/// Whether the range selects one return statement and nothing else.
		/// </summary>
		public static bool SelectionContainsOnlyReturn(LanguageElement target, SourceRange range)
		{
			LanguageElement[] statements = SourceModelUtils.GetRootStatementsInsideRange(target, range);
			return statements.Length == 1 && statements[0] is Return;
		}

		/// <summary>
		/// The statements of the target that jump out of where they stand (return, break,
		/// continue, goto, exit, throw, yield), in the order of the code.
		/// </summary>
		public static ArrayList GetFlowBreaks(LanguageElement target)
		{
			ArrayList result = new ArrayList();
			foreach (LanguageElement element in new ElementEnumerable(target, typeof(FlowBreak), true))
				result.Add(element);
			return result;
		}

		/// <summary>
		/// Whether the jump leaves the member: a return, or Visual Basic's Exit Sub, Function or
		/// Property.
		/// </summary>
		public static bool IsReturnFlowBreak(LanguageElement element)
		{
			if (element is Return)
				return true;
			Exit exit = element as Exit;
			return exit != null && (exit.ExitKind == ExitKind.Sub || exit.ExitKind == ExitKind.Function || exit.ExitKind == ExitKind.Property);
		}

		/// <summary>
		/// Whether the element stands in a loop.
		/// </summary>
		public static bool IsEnclosedInLoop(LanguageElement element)
		{
			return element != null && element.ParentLoop != null;
		}

		/// <summary>
		/// The prototype of the method (a C++ class declares its methods apart from their
		/// bodies): its name, type, visibility, staticness and parameters, with no body.
		/// </summary>
		public static MethodPrototype BuildPrototype(Method method)
		{
			if (method == null)
				return null;
			MethodPrototype prototype = new MethodPrototype(method.MemberType, method.Name);
			if (method.MemberTypeReference != null)
				prototype.MemberTypeReference = (TypeReferenceExpression)method.MemberTypeReference.Clone();
			prototype.Visibility = method.Visibility;
			prototype.IsStatic = method.IsStatic;
			prototype.MethodType = method.MethodType;
			foreach (Param parameter in method.Parameters)
				prototype.AddParameter((Param)parameter.Clone());
			return prototype;
		}

		public static bool IsLoopStatement(LanguageElement element)
		{
			return element != null && element.IsLoop;
		}

		/// <summary>
		/// The full name of the expression's type; empty when it does not resolve.
		/// </summary>
		public static string GetExpressionTypeName(Expression expression)
		{
			return DevExpress.SolriNex.Core.SolriNex.Refactoring.GetExpressionTypeName(expression);
		}

		/// <summary>
		/// The expressions GetSelectedExpression gives stand in the source tree, their parents
		/// set, so the checks that read their parents run on them as they are.
		/// </summary>
		public static void AttachToSourceTree(Expression expression)
		{
		}

		public static void DetachFromSourceTree(Expression expression)
		{
		}

		/// <summary>
		/// Whether the selected text (the text of range) is the expression with nothing but white
		/// space around it, and a statement terminator after it when that is allowed.
		/// </summary>
		public static bool IsFullySelected(string selectionText, Expression expression, SourceRange range, bool allowStatementTerminator)
		{
			if (selectionText == null || expression == null || !range.Contains(expression.Range))
				return false;
			int start = IndexOf(selectionText, range.Start, expression.Range.Start);
			int end = IndexOf(selectionText, range.Start, expression.Range.End);
			if (start < 0 || end < start || end > selectionText.Length)
				return false;
			string after = selectionText.Substring(end).Trim();
			return selectionText.Substring(0, start).Trim().Length == 0 && (after.Length == 0 || (allowStatementTerminator && after == ";"));
		}

		/// <summary>
		/// Where point falls in text that starts at start; -1 when text has too few lines.
		/// </summary>
		static int IndexOf(string text, SourcePoint start, SourcePoint point)
		{
			int index = 0;
			for (int line = start.Line; line < point.Line; line++)
			{
				int lineEnd = text.IndexOf('\n', index);
				if (lineEnd < 0)
					return -1;
				index = lineEnd + 1;
			}
			return index + point.Offset - (point.Line == start.Line ? start.Offset : 1);
		}

		/// <summary>
		/// The target picker's start for a place an options page stores: above or before the source
		/// member is right before the picker's target, below or after it right after; the rest as is.
		/// </summary>
		public static InsertCode GetInsertCodeOption(InsertCode option)
		{
			switch (option)
			{
				case InsertCode.AboveSourceMethod:
				case InsertCode.BeforeMember:
					return InsertCode.BeforeTarget;
				case InsertCode.BelowSourceMethod:
				case InsertCode.AfterMember:
					return InsertCode.AfterTarget;
			}
			return option;
		}

		/// <summary>
		/// Keeps the picker, where its iteration mode asks, within the target and the selection.
		/// </summary>
		public static void SetConstraintRange(BlockTargetPicker picker, LanguageElement target, SourceRange selection)
		{
			if (picker == null)
				return;
			picker.ConstraintRange = target == null ? selection : SourceRange.Union(target.Range, selection);
		}
	}
}
