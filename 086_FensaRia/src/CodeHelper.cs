/*
 * Static comparison helpers over parsed code elements: one matches the argument lists of two
 * indexer expressions, one matches two qualifier chains name by name, and one tells whether a
 * collection holds anything besides comments.
 */
using DevExpress.SolriNex.StructuralParser;
namespace FensaRia {
	// Helper class contains static methods for different reasons
    internal sealed class CodeHelper {

		/// <summary>
		/// Compares only the argument lists, not the indexed objects, so a[i] and b[i] match. Each
		/// argument pair must share ElementType and Name. Primitives must also agree by the
		/// ToString of their values, and two null values match. Any other argument must be an
		/// element reference on both sides.
		/// </summary>
		public static bool CheckIndexerExpressions(IIndexerExpression first, IIndexerExpression second) {
			if (first == null || second == null)
				return false;
			IExpressionCollection reference = first.Arguments;
			IExpressionCollection candidate = second.Arguments;
			if (reference == null || candidate == null)
				return false;
			if (reference.Count != candidate.Count)
				return false;
			for (int i = 0; i < reference.Count; ++i) {
				IExpression expression = reference[i];
				IExpression expression2 = candidate[i];
				if (expression.ElementType != expression2.ElementType)
					return false;
				if (expression.Name != expression2.Name)
					return false;
				if (expression is IPrimitiveExpression && expression2 is IPrimitiveExpression) {
					object value = (expression as IPrimitiveExpression).Value;
					object value2 = (expression2 as IPrimitiveExpression).Value;
					if (value != null || value2 != null) {
						if (value == null || value2 == null)
							return false;
						if (value.ToString() != value2.ToString())
							return false;
					}
				} else if (!(expression is IElementReferenceExpression) || !(expression2 is IElementReferenceExpression))
					return false;
			}
			return true;
		}
		public static bool CheckQualifiers(IWithSource ifQualifier, IWithSource elseQualifier) {
			// Walks both Source chains in step, so a.b.c matches a.b.c but not a.c. A chain that
			// ends first fails, and after 100 matching levels the walk stops and reports a match.
			for (int i = 0; i < 100; i++) {
				if (ifQualifier == null && elseQualifier == null)
					return true;
				if (ifQualifier != null && elseQualifier == null)
					return false;
				if (ifQualifier == null && elseQualifier != null)
					return false;
				if (ifQualifier.Name != elseQualifier.Name)
					return false;
				ifQualifier = ifQualifier.Source as IWithSource;
				elseQualifier = elseQualifier.Source as IWithSource;
			}
			return true;
		}
		public static bool HasNonCommentElements(IElementCollection elements) {
			if (elements == null)
				return false;
			bool result = false;
			// A null or empty collection, or one holding only comments, gives false.
			foreach (IElement current in elements)
				if (!(current is Comment)) {
					result = true;
					break;
				}
			return result;
		}
	}
}
