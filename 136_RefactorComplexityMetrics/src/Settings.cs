/*
 * Holds a static flag, true by default, shared by all instances.
 */
namespace Refactor_ComplexityMetrics {
	public class Settings {
		public static bool IgnoreInitializeComponentMethod = true;
		
		public Settings() {
		}
	}
}
