/*
 * Lists the available sort orders: by complexity, name or line number.
 */
namespace Refactor_ComplexityMetrics {
	public enum SortOption {
		ByComplexity,
		ByName,
		ByLineNumber
	}
}
