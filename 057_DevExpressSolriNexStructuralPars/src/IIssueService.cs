/*
 * Issue service reporting whether calculation is currently active.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IIssueService {
		bool CalculationIsActive { get; }
	}
}
