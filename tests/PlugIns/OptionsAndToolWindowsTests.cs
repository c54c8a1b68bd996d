using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Loader;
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
		// The plug-in, window or page being created or opened, which the message loop's exceptions are told under.
		static string Current = "start";

		static int NextLogIndex()
		{
			int count = MasterLog.Items.Count;
			return count == 0 ? 0 : MasterLog.Items[count - 1].Index + 1;
		}

		// What the IDE stand-in lacks, not the add-in: the IDE's own command bars and its command of a bar's control.
		static readonly string[] HostLimits = { "There was a problem getting the CommandBar with the name", "Could not retrieve command for MenuControl" };

		// The errors the log took from the index on (those with the text given alone), and the exceptions the message
		// loop met meanwhile.
		static void Check(string name, int first, string text = "")
		{
			foreach (LogItem item in MasterLog.Items)
				if (item.Index >= first && item.ImageIndex == 3 && item.Message.Contains(text) && !Array.Exists(HostLimits, item.Message.Contains))
					Failures.Add(name + ": " + item.Message + (item.HasData ? "\n" + String.Join("\n", item.Data) : ""));
		}

		static void Run(System.Action each)
		{
			Failures.Clear();
			Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e) { Failures.Add(Current + ": " + e.Exception); };
			each();
			if (Failures.Count > 0)
				throw new Exception(Failures.Count + " failed:\n" + String.Join("\n\n", Failures));
		}

		// Every plug-in assembly the build deploys where the loader reads it: its types load; the loader's plug-ins
		// and tool windows registered whole at start, and those of a product without a licence are created as the
		// loader creates them (it only constructs them; their designer code's EndInit initializes them) and their
		// options pages filed as it files them. Every tool window then shows from its button, in the host's tool
		// window, every other window of theirs is built, Check for Update shows its window, the Options command
		// opens the dialog on its first page and, once the user picked another, on that one, and it opens the
		// dialog on each registered page (at the expert level, which
		// lists them all): the page is created, prepared with its settings and shown; its defaults are restored,
		// then OK commits it and closes the dialog, which disposes it.
		[Fact]
		public void EveryPlugInIsCreatedAndEveryOptionsPageAndToolWindowOpens()
		{
			HostSession.Run("Options.cs", "class A\n{\n}\n", OpenPages);
		}
		static void OpenPages()
		{
			List<IDisposable> created = new List<IDisposable>();
			try
			{
				Run(delegate
				{
					Check("start", 0, "Exception raised while registering");
					CreateRefusedPlugIns(created);
					ShowEveryToolWindow();
					CreateEveryWindow();
					ReopenOnLastPage();
					OpenEveryPage();
				});
			}
			finally
			{
				foreach (IDisposable plugIn in created)
				{
					if (plugIn is IPlugIn)
						((IPlugIn)plugIn).FinalizePlugIn();
					plugIn.Dispose();
				}
			}
		}

		static void CreateRefusedPlugIns(List<IDisposable> created)
		{
			string core = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../core/bin/Debug");
			HashSet<string> registered = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (IPlugInAssemblyCollection collection in Nex.LoaderEngine.GetPlugInsCollections())
				foreach (PlugInAssembly assembly in collection)
					if (assembly.PlugIns != null)
						registered.Add(Path.GetFileName(assembly.FileName));
			Windows.AddRange(WindowsOf(typeof(Nex).Assembly.GetTypes()));
			Windows.Add(typeof(DevExpress.ZenmeRix.VersionTool.frmMain));
			foreach (string folder in new[] { "System", "ProductModules", "PlugIns" })
				foreach (string path in Directory.GetFiles(Path.Combine(core, folder), "*.dll"))
				{
					string name = Path.GetFileName(path);
					Type[] types;
					try
					{
						types = Assembly.LoadFrom(path).GetTypes();
					}
					catch (ReflectionTypeLoadException ex)
					{
						Failures.Add(name + ": its types do not load: " + ex.LoaderExceptions[0]);
						continue;
					}
					Windows.AddRange(WindowsOf(types));
					if (registered.Contains(name))
						continue;
					foreach (Type type in types)
					{
						if (type.IsAbstract)
							continue;
						int first = NextLogIndex();
						Current = name + ": " + type.FullName;
						try
						{
							if (typeof(IToolWindowPlugIn).IsAssignableFrom(type))
								RefusedToolWindows.Add(type);
							else if (type.IsSubclassOf(typeof(OptionsPage)))
							{
								if (type.GetMethod("GetCategory", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase) != null)
									Nex.Options.Register(type);
							}
							else if (typeof(IPlugIn).IsAssignableFrom(type))
								created.Add((IDisposable)Activator.CreateInstance(type));
						}
						catch (Exception ex)
						{
							Failures.Add(name + ": " + type.FullName + ": " + (ex.InnerException ?? ex));
						}
						Check(name + ": " + type.FullName, first);
					}
				}
		}
		static readonly List<Type> RefusedToolWindows = new List<Type>();
		static readonly List<Type> Windows = new List<Type>();

		// The forms and controls that their designer code builds, tool windows and options pages aside (they open as
		// the user opens them).
		static IEnumerable<Type> WindowsOf(Type[] types)
		{
			foreach (Type type in types)
				if (!type.IsAbstract && !type.ContainsGenericParameters && (type.IsSubclassOf(typeof(Form)) || type.IsSubclassOf(typeof(UserControl)))
					&& !typeof(IToolWindowPlugIn).IsAssignableFrom(type) && !type.IsSubclassOf(typeof(OptionsPage)) && type.GetConstructor(Type.EmptyTypes) != null)
					yield return type;
		}

		// Each window is built with the resources its designer code reads; Check for Update shows the evaluation window.
		static void CreateEveryWindow()
		{
			foreach (Type type in Windows)
			{
				int first = NextLogIndex();
				Current = type.FullName;
				try
				{
					((IDisposable)Activator.CreateInstance(type)).Dispose();
				}
				catch (Exception ex)
				{
					Failures.Add(type.FullName + ": " + (ex.InnerException ?? ex));
				}
				Check(type.FullName, first);
			}
			int start = NextLogIndex();
			Current = "CheckForUpdate";
			Nex.Actions.Get("CheckForUpdate").DoExecute();
			Form update = null;
			foreach (Form form in Application.OpenForms)
				if (form.GetType().Name == "FrmEvaluation" && form.Visible)
					update = form;
			if (update == null)
				Failures.Add("CheckForUpdate: the evaluation window is not shown");
			else
				update.Close();
			Check("CheckForUpdate", start);
		}

		// A registered window shows from its button as the host shows it; one of a product without a licence is
		// created and shown in a form of its own.
		static void ShowEveryToolWindow()
		{
			foreach (ToolWindow window in Nex.ToolWindows)
			{
				int first = NextLogIndex();
				Current = window.Type.FullName;
				window.Show();
				UserControl control = Nex.ToolWindows.GetPlugInControl(window.Guid);
				if (control == null || !control.Visible)
					Failures.Add(window.Type.FullName + ": the tool window is not shown");
				Check(window.Type.FullName, first);
				Nex.ToolWindows.Hide(window.Guid);
			}
			foreach (Type type in RefusedToolWindows)
			{
				int first = NextLogIndex();
				Current = type.FullName;
				try
				{
					using (Form form = new Form())
					{
						form.Controls.Add((Control)Activator.CreateInstance(type));
						form.Show();
					}
				}
				catch (Exception ex)
				{
					Failures.Add(type.FullName + ": " + (ex.InnerException ?? ex));
				}
				Check(type.FullName, first);
			}
		}
		// With no dialog settings stored yet, the dialog opens on the first page of its tree; the user picks the
		// last page, closes the dialog and opens it again on that page.
		static void ReopenOnLastPage()
		{
			int first = NextLogIndex();
			Current = "Options";
			File.Delete(Path.Combine(DevExpress.SolriNex.Core.Settings.SettingsManager.SettingsPath, "OptionsDialog.xml"));
			string picked = null;
			ShowOptions(String.Empty, delegate(Form dialog, TreeList tree, OptionsPage page)
			{
				TreeListNode node = tree.Nodes.FirstNode;
				while (node.HasChildren)
					node = node.Nodes.FirstNode;
				if (page == null || page.PageName != (string)node.GetValue(0))
					Failures.Add("Options: the dialog opens on " + (page == null ? "no page" : Nex.Options.GetFullName(page)) + ", not its first page " + node.GetValue(0));
				for (node = tree.Nodes.LastNode; node.HasChildren; )
					node = node.Nodes.LastNode;
				tree.FocusedNode = node;
				picked = Nex.Options.GetFullName(ShownPage(dialog));
			});
			ShowOptions(String.Empty, delegate(Form dialog, TreeList tree, OptionsPage page)
			{
				if (page == null || Nex.Options.GetFullName(page) != picked)
					Failures.Add("Options: the dialog opens again on " + (page == null ? "no page" : Nex.Options.GetFullName(page)) + ", not " + picked);
			});
			Check("Options", first);
		}
		static OptionsPage ShownPage(Form dialog)
		{
			Control panel = dialog.Controls.Find("pnlOptionsPageContainer", true)[0];
			return panel.Controls.Count == 1 ? panel.Controls[0] as OptionsPage : null;
		}
		static void OpenEveryPage()
		{
			foreach (string fullName in Nex.Options.CollectFullNames(UserLevel.Expert))
			{
				int first = NextLogIndex();
				Current = fullName;
				ShowOptions(fullName, delegate(Form dialog, TreeList tree, OptionsPage page)
				{
					if (page == null || !String.Equals(Nex.Options.GetFullName(page), fullName, StringComparison.OrdinalIgnoreCase))
						Failures.Add(fullName + ": the dialog shows " + (page == null ? "no page" : Nex.Options.GetFullName(page)));
					else
						page.OnRestoreDefaults();
				});
				Check(fullName, first);
			}
		}
		// Runs the Options command as the user does, on the page it names (empty: the page the dialog chooses); once the
		// dialog shows, the step is done on it and OK closes it.
		static void ShowOptions(string fullName, Action<Form, TreeList, OptionsPage> step)
		{
			string name = fullName.Length > 0 ? fullName : "Options";
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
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
					step(dialog, (TreeList)dialog.Controls.Find("tlCategories", true)[0], ShownPage(dialog));
					((Button)dialog.Controls.Find("btnOK", true)[0]).PerformClick();
				}
				catch (Exception ex)
				{
					Failures.Add(name + ": " + ex);
				}
				finally
				{
					if (dialog.Visible)
					{
						Failures.Add(name + ": OK did not close the dialog");
						dialog.Close();
					}
				}
			};
			timer.Start();
			try
			{
				Nex.Command.Execute("Options", fullName);
			}
			catch (Exception ex)
			{
				Failures.Add(name + ": " + ex);
			}
			if (timer.Enabled)
				Failures.Add(name + ": the dialog did not show");
			timer.Dispose();
		}
	}
}
