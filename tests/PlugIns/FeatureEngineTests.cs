using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraGrid;
using ObmeLin;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.PlugIns
{
	// 094, the feature engine: the first-run window and the features' statistics.
	public class FeatureEngineTests
	{
		// With no feature engine settings (a user's first start) the add-in asks the user's experience level in its
		// first-run window at start; its OK writes the answer, and the next start does not ask again.
		[Fact]
		public void TheFirstRunWindowAsksOnceAndItsAnswerIsKept()
		{
			HostSession.Run("FirstRun.cs", "class A\n{\n}\n", ForgetTheAnswer);
			HostSession.Run("FirstRun.cs", "class A\n{\n}\n", Asked);
			HostSession.Run("FirstRun.cs", "class A\n{\n}\n", NotAsked);
		}
		static void ForgetTheAnswer()
		{
			System.IO.File.Delete(OptFeatureEngine.Storage.FileName);
		}
		static void Asked()
		{
			Assert.True(HostSession.FirstRunAnswered);
			Assert.False(FirstRunWindow.NeedToShow());
		}
		static void NotAsked()
		{
			Assert.False(HostSession.FirstRunAnswered);
		}

		// With statistics on (the Features Statistics page's Enable, committed with OK) each provider the user applies
		// is counted: applied once more, Reverse Conditional stands on the page with one more execution (then Enable is
		// turned off again).
		[Fact]
		public void TheStatisticsPageCountsAnAppliedProvider()
		{
			HostSession.Run("Statistics.cs", "class A\n{\n\tint N(int c)\n\t{\n\t\tif (c > 0)\n\t\t\tc--;\n\t\telse\n\t\t\tc++;\n\t\treturn c;\n\t}\n}\n", CountReverseConditional);
		}
		static void CountReverseConditional()
		{
			OnStatisticsPage(page => ((CheckBox)page.Controls.Find("cbEnable", true)[0]).Checked = true);
			ReverseConditional("if (c > 0)");
			int count = FeatureEnginePlugIn.FeatureSettings["Reverse Conditional"].QueryCount;
			ReverseConditional("if (c <= 0)");
			OnStatisticsPage(delegate(Control page)
			{
				List<FeatureSettings> rows = (List<FeatureSettings>)((GridControl)page.Controls.Find("gcFeatures", true)[0]).DataSource;
				Assert.Equal(count + 1, rows.Find(row => row.Name == "Reverse Conditional").QueryCount);
				((CheckBox)page.Controls.Find("cbEnable", true)[0]).Checked = false;
			});
		}
		static void ReverseConditional(string at)
		{
			HostSession.CaretAt(at);
			Nex.Refactoring.Get("Reverse Conditional").Execute();
			Assert.DoesNotContain(at, HostSession.Document.Buffer.Text);
		}

		// The Embed actions of 013 ask the feature engine before they run (their product has no licence here: its
		// plug-in is created as the loader creates it): at its first use Embed (...) tells the user in the engine's
		// window what it does, and the selection is put in parentheses.
		[Fact]
		public void AnEmbedActionAsksThroughTheFeatureWindowAndEmbedsTheSelection()
		{
			HostSession.Run("Embed.cs", "class A\n{\n\tbool M(int a, int b)\n\t{\n\t\treturn a > b;\n\t}\n}\n", EmbedParentheses);
		}
		static void EmbedParentheses()
		{
			string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../core/bin/Debug/PlugIns/CR_Embedding.dll");
			IPlugIn plugIn = (IPlugIn)System.Activator.CreateInstance(System.Reflection.Assembly.LoadFrom(path).GetType("CR_Embedding.EmbeddingsPlugIn"));
			try
			{
				// Its first use: the engine keeps no state for it yet (an earlier run's use recorded it).
				FeatureEnginePlugIn.FeatureSettings.Remove("EmbedParentheses");
				HostSession.SelectAt("a > b");
				Nex.Actions.Get("EmbedParentheses").DoExecute();
				Assert.Contains("return (a > b);", HostSession.Document.Buffer.Text);
				// The window shows once the host's message loop runs.
				bool asked = false;
				for (int waited = 0; !asked && waited < 2000; waited += 10)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(10);
					foreach (Form form in Application.OpenForms)
						asked |= form is ActionWindowHint && form.Visible;
				}
				Assert.True(asked, "the feature window did not show");
			}
			finally
			{
				plugIn.FinalizePlugIn();
				((System.IDisposable)plugIn).Dispose();
			}
		}

		// Opens the Options dialog on the statistics page, as the user does, acts on the page and commits it with OK.
		static void OnStatisticsPage(System.Action<Control> act)
		{
			System.Exception failure = null;
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form dialog in Application.OpenForms)
					if (dialog.GetType().Name == "IntegratedOptionsForm" && dialog.Visible)
					{
						timer.Stop();
						try
						{
							act(dialog.Controls.Find("pnlOptionsPageContainer", true)[0].Controls[0]);
						}
						catch (System.Exception e)
						{
							failure = e;
						}
						((Button)dialog.Controls.Find("btnOK", true)[0]).PerformClick();
						return;
					}
			};
			timer.Start();
			Nex.Command.Execute("Options", OptFeaturesStatistic.FullPath);
			timer.Dispose();
			if (failure != null)
				throw new System.Exception("on the statistics page: " + failure);
		}
	}
}
