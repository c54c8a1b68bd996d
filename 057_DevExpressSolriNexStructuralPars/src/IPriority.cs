/*
 * Priority with a start priority, an update call and a reset to its default.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IPriority {
		IPriority StartPriority { get; }
		void UpdatePriority();
		void ResetToDefault();
	}
}
