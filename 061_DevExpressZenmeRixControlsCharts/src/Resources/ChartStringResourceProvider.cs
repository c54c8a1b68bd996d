/*
 * Holds one process-wide string provider behind a lock on the type object; GetString returns an
 * empty string until a provider is registered, and registering null returns it to that state.
 */
using System.Runtime.CompilerServices;
using DevExpress.ZenmeRix.Controls.Charts.Native;
using DevExpress.ZenmeRix.Controls.Charts.Resources;

namespace DevExpress.ZenmeRix.Controls.Charts.Resources {
	public static class ChartStringResourceProvider {
		private static IChartStringResourceProvider provider;

		public static void Register(IChartStringResourceProvider provider) {
			lock(typeof(ChartStringResourceProvider)) {
				ChartStringResourceProvider.provider = provider;
			}
		}

		public static string GetString(CommonChartStringId id) {
			string result;
			lock(typeof(ChartStringResourceProvider)) {
				result = provider == null ? string.Empty : provider.GetString(id);
			}
			return result;
		}
	}
}
