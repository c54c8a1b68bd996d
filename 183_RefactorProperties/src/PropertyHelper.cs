using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Properties
{
	/// <summary>
	/// The property refactorings' shared look-ups: the property at the caret, where the caret may
	/// stand for them, the setter's assignment of value to the backing store, and the guard clause
	/// that already returns early when value matches it.
	/// </summary>
	internal sealed class PropertyHelper
	{
		PropertyHelper() { }

		static bool IsValueReference(Expression expression)
		{
			ElementReferenceExpression reference = expression as ElementReferenceExpression;
			return reference != null && string.Compare(reference.Name, "value", true) == 0;
		}
		static bool IsReferenceTo(Expression expression, string referenceName)
		{
			return expression != null && expression.Name == referenceName;
		}

		public static Property GetActiveProperty(LanguageElement element)
		{
			if (element == null)
				return null;
			Property result = element as Property;
			if (result == null)
				result = element.GetParent(LanguageElementType.Property) as Property;
			return result;
		}
		/// <summary>
		/// Any existing selection disqualifies. The caret must be on the name, the start word, the
		/// first accessor's start or end, or the read-only or write-only range.
		/// </summary>
		public static bool IsValidSelection(Property property, TextViewSelection selection, SourcePoint caret)
		{
			if (property == null || selection == null)
				return false;
			if (selection.Exists)
				return false;
			if (property.NameRange.Contains(caret))
				return true;
			if (SolriNex.Source.GetStartWordRange(property).Contains(caret))
				return true;
			PropertyAccessor accessor = property.Getter;
			if (accessor == null)
				accessor = property.Setter;
			if (accessor == null)
				return false;
			if (accessor.Range.Start == caret || accessor.Range.End == caret)
				return true;
			SourceRange readOnlyRange = property.ReadOnlyRange;
			if (!readOnlyRange.IsEmpty && readOnlyRange.Contains(caret))
				return true;
			SourceRange writeOnlyRange = property.WriteOnlyRange;
			return !writeOnlyRange.IsEmpty && writeOnlyRange.Contains(caret);
		}
		/// <summary>
		/// The setter's statement that stores value: the first assignment among its statements
		/// whose right side is value.
		/// </summary>
		public static Assignment GetSetterAssignment(Set setter)
		{
			if (setter == null)
				return null;
			foreach (LanguageElement node in setter.Nodes)
			{
				Assignment assignment = node as Assignment;
				if (assignment != null && IsValueReference(assignment.Expression))
					return assignment;
			}
			return null;
		}
		/// <summary>
		/// The If among the setter's statements that compares referenceName with value for equality
		/// and returns.
		/// </summary>
		public static If GetSetterGuardClause(Set setter, string referenceName)
		{
			if (setter == null || referenceName == null)
				return null;
			foreach (LanguageElement node in setter.Nodes)
			{
				If guard = node as If;
				if (guard == null || guard.NodeCount == 0 || !(guard.Nodes[0] is Return))
					continue;
				BinaryOperatorExpression condition = guard.Condition as BinaryOperatorExpression;
				if (condition == null)
					continue;
				RelationalOperation relation = condition as RelationalOperation;
				if (relation != null && relation.RelationalOperator != RelationalOperator.Equality)
					continue;
				if (relation == null && !(condition is Is))
					continue;
				if ((IsReferenceTo(condition.LeftSide, referenceName) && IsValueReference(condition.RightSide))
					|| (IsValueReference(condition.LeftSide) && IsReferenceTo(condition.RightSide, referenceName)))
					return guard;
			}
			return null;
		}
	}
}
