using System.ComponentModel;
using CR_ShowMetrics;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.StructuralParser;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Painting
{
	public class ShowMetricsTests
	{
		// Show Metrics shows beside a member the value of the metric picked on its menu, as that metric's
		// provider computes it for the member.
		[Fact]
		public void TheMetricPickedOnTheMenuGivesTheValueShown()
		{
			HostSession.Run("Metrics.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tint a = 1;\n\t}\n}\n", PickAndRead);
		}
		static void PickAndRead()
		{
			using (Container components = new Container())
			{
				CodeMetricProvider lines = new CodeMetricProvider(components);
				((ISupportInitialize)lines).BeginInit();
				lines.ProviderName = "Line Count";
				lines.IsValidMetric += delegate(object sender, ValidMetricEventArgs ea) { ea.IsValid = ea.LanguageElement is Method; };
				lines.GetMetricValue += delegate(object sender, GetMetricValueEventArgs ea) { ea.Value = ea.LanguageElement.Range.LineCount; };
				((ISupportInitialize)lines).EndInit();
				new MetricMenuItem(lines).PerformClick();
				LanguageElement method = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument.FileNode.GetNodeAt(new SourcePoint(3, 8));
				Assert.IsAssignableFrom<Method>(method);
				Assert.Equal(4, Metric.GetValue(method, method.Range));
			}
		}
	}
}
