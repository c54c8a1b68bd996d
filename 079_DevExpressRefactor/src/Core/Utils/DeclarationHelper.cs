using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core.Utils {
	/// <summary>
	/// Where code that a statement needs goes in front of it.
	/// </summary>
	public class DeclarationHelper {
		private DeclarationHelper() {
		}

		private static bool IsCodeBlock(LanguageElement element) {
			return element is ParentingStatement || element is Method || element is Accessor || element is AnonymousMethodExpression;
		}
		/// <summary>
		/// The statement or local declaration that holds element among the statements of a code
		/// block; a condition, or a variable declared in a loop's head, counts as its statement.
		/// </summary>
		private static LanguageElement GetParentStatement(LanguageElement element) {
			for (LanguageElement current = element; current != null; current = current.Parent) {
				if ((current is IStatement || current is IBaseVariable) && !current.IsDetailNode && IsCodeBlock(current.Parent))
					return current;
			}
			return null;
		}
		/// <summary>
		/// The start of the statement that holds element.
		/// </summary>
		public static SourcePoint GetPointBeforeParentStatement(LanguageElement element) {
			LanguageElement statement = GetParentStatement(element);
			return statement == null ? SourcePoint.Empty : statement.Range.Start;
		}
		/// <summary>
		/// Where a local declared for element goes: before the statement that holds it, or, for
		/// the single statement of a statement without a block, before that statement, so that
		/// the local is in scope where the statement uses it.
		/// </summary>
		public static SourcePoint GetNewDeclarationPoint(LanguageElement element) {
			LanguageElement statement = GetParentStatement(element);
			while (statement != null) {
				ParentingStatement holder = statement.Parent as ParentingStatement;
				if (holder == null || holder.BlockType != DelimiterBlockType.None)
					break;
				statement = GetParentStatement(holder);
			}
			return statement == null ? SourcePoint.Empty : statement.Range.Start;
		}
	}
}
