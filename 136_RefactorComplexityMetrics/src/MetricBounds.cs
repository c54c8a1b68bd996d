/*
 * Holds a metric's minimum, maximum and warning value; neither constructor sets WarningValue, so
 * it stays 0.
 */
namespace Refactor_ComplexityMetrics {
	public class MetricBounds {
		public int MaxValue;
		public int MinValue;
		public int WarningValue;

		public MetricBounds(int maxValue) {
			MinValue = 0;
			MaxValue = maxValue;
		}

		public MetricBounds(int minValue, int maxValue) {
			MinValue = minValue;
			MaxValue = maxValue;
		}
	}
}
