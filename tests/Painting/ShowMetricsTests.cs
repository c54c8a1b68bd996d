using System;
using System.Linq;
using System.Reflection;
using CR_ShowMetrics;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using Refactor_ComplexityMetrics;
using SolriNex.Tests.Core;
using SolriNex.Tests.Refactorings;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Painting
{
	public class ShowMetricsTests
	{
		// The code metrics of the Complexity Metrics plug-in (136), created as the loader creates it: Show Metrics (036)
		// lists them on its options page and shows beside a member the value of the one picked; the Metrics window opens
		// from its command and lists the members of the type at the caret by the metric, the most complex first.
		[Fact]
		public void TheProgramsMetricsAreListedShownAndRankTheMembers()
		{
			HostSession.Run("Metrics.cs", "class C\n{\n\tvoid Plain()\n\t{\n\t}\n\tvoid Zed()\n\t{\n\t\tint a = 1;\n\t\tif (a > 0)\n\t\t\ta = 2;\n\t}\n}\n", Jobs);
		}
		static void Jobs()
		{
			CodeProviderJobs.With(delegate
			{
				Nex.Options.Register(typeof(OptShowMetrics));
				using (OptionsPage page = Nex.Options.GetPage(OptShowMetrics.FullPath))
				{
					page.OnPreparePage(null);
					ListBoxControl metrics = (ListBoxControl)page.Controls.Find("lstMetrics", true)[0];
					Assert.Equal(new[] { "Maintenance Complexity", "Cyclomatic Complexity", "Line Count" }, metrics.Items.Cast<ICodeMetricProvider>().Select(m => m.Name));
					new MetricMenuItem((ICodeMetricProvider)metrics.Items[1]).PerformClick();
				}
				LanguageElement zed = Nex.Documents.ActiveTextDocument.FileNode.GetNodeAt(new SourcePoint(6, 8));
				Assert.Equal(1, Metric.GetValue(zed, zed.Range));

				// The window is registered as the loader registers a licensed product's tool windows.
				HostSession.CaretAt("void Plain");
				typeof(ToolWindowsServices).GetMethod("Register", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Type) }, null).Invoke(Nex.ToolWindows, new object[] { typeof(ComplexityMetricsWindow) });
				Nex.Actions.Get("ShowMetrics").DoExecute();
				ListBoxControl members = (ListBoxControl)Nex.ToolWindows.GetPlugInControl(typeof(ComplexityMetricsWindow)).Controls.Find("lstComplexMembers", true)[0];
				Assert.Equal(new[] { "Zed", "Plain" }, members.Items.Cast<LanguageElement>().Select(m => m.Name));
			}, new ComplexityMetricsPlugIn(), new ShowMetricPlugIn());
		}
	}
}
