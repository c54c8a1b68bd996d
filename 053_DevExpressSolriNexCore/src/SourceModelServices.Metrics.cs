using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public sealed partial class SourceModelServices
	{
		const string STR_CodeMetrics = "Code Metrics";

		/// <summary>
		/// The code metric providers the plug-ins have registered.
		/// </summary>
		public ICodeMetricProvider[] GetAllCodeMetricProviders()
		{
			List<ICodeMetricProvider> result = new List<ICodeMetricProvider>();
			PlugInExtension[] extensions = SolriNex.PlugInExtensions[STR_CodeMetrics];
			if (extensions != null)
				foreach (PlugInExtension extension in extensions)
				{
					ICodeMetricProvider provider = extension as ICodeMetricProvider;
					if (provider != null)
						result.Add(provider);
				}
			return result.ToArray();
		}

		/// <summary>
		/// The value of the named metric for the element; 0 when no provider has that name or the
		/// metric has no meaning for the element.
		/// </summary>
		public int GetCodeMetricValue(string metricName, LanguageElement element)
		{
			if (element == null)
				return 0;
			foreach (ICodeMetricProvider provider in GetAllCodeMetricProviders())
				if (provider.Name == metricName)
					return provider.IsValidMetric(element) ? provider.GetValue(element) : 0;
			return 0;
		}
	}
}
