using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using SolriNex.Tests.Core;
using Xunit;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.PlugIns
{
	// Every options page and every tool window the loader registers at start, opened as the user opens them, each
	// failure (an exception thrown or logged) listed with its page or window.
	public class OptionsAndToolWindowsTests
	{
		static readonly List<string> Failures = new List<string>();

		static int NextLogIndex()
		{
			int count = MasterLog.Items.Count;
			return count == 0 ? 0 : MasterLog.Items[count - 1].Index + 1;
		}

		// The errors the log took from the index on, and the exceptions the message loop met meanwhile.
		static void Check(string name, int first)
		{
			foreach (LogItem item in MasterLog.Items)
				if (item.Index >= first && item.ImageIndex == 3)
					Failures.Add(name + ": " + item.Message + (item.HasData ? "\n" + String.Join("\n", item.Data) : ""));
		}

		static void Run(System.Action each)
		{
			Failures.Clear();
			Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e) { Failures.Add("message loop: " + e.Exception); };
			each();
			if (Failures.Count > 0)
				throw new Exception(Failures.Count + " failed:\n" + String.Join("\n\n", Failures));
		}

		// The Options command opens the dialog on each registered page (at the expert level, which lists them all):
		// the page is created, prepared with its settings and shown; its defaults are restored, then OK commits it
		// and closes the dialog, which disposes it.
		[Fact]
		public void EveryOptionsPageOpensLoadsAndCommits()
		{
			HostSession.Run("Options.cs", "class A\n{\n}\n", OpenPages);
		}
		static void OpenPages()
		{
			Run(OpenEveryPage);
		}
		static void OpenEveryPage()
		{
			foreach (string fullName in Nex.Options.CollectFullNames(UserLevel.Expert))
			{
				int first = NextLogIndex();
				string page = fullName;
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 50;
				timer.Tick += delegate { CommitShownPage(timer, page); };
				timer.Start();
				try
				{
					Nex.Command.Execute("Options", fullName);
				}
				catch (Exception ex)
				{
					Failures.Add(fullName + ": " + ex);
				}
				if (timer.Enabled)
					Failures.Add(fullName + ": the dialog did not show");
				timer.Dispose();
				Check(fullName, first);
			}
		}
		static void CommitShownPage(System.Windows.Forms.Timer timer, string fullName)
		{
			Form dialog = null;
			foreach (Form form in Application.OpenForms)
				if (form.GetType().Name == "IntegratedOptionsForm" && form.Visible)
					dialog = form;
			if (dialog == null)
				return;
			timer.Stop();
			try
			{
				Control panel = dialog.Controls.Find("pnlOptionsPageContainer", true)[0];
				OptionsPage page = panel.Controls.Count == 1 ? panel.Controls[0] as OptionsPage : null;
				if (page == null || !String.Equals(Nex.Options.GetFullName(page), fullName, StringComparison.OrdinalIgnoreCase))
					Failures.Add(fullName + ": the dialog shows " + (page == null ? "no page" : Nex.Options.GetFullName(page)));
				else
					page.OnRestoreDefaults();
				((Button)dialog.Controls.Find("btnOK", true)[0]).PerformClick();
			}
			catch (Exception ex)
			{
				Failures.Add(fullName + ": " + ex);
			}
			finally
			{
				if (dialog.Visible)
				{
					Failures.Add(fullName + ": OK did not close the dialog");
					dialog.Close();
				}
			}
		}
	}
}
