using System;
using System.IO;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using IdeStandIn;
using Microsoft.Win32;

namespace SolriNex.Tests.Core
{
	/// <summary>
	/// Runs a check in the IDE stand-in with one file open and the add-in connected, as the program starts:
	/// installed where the build puts the core and its plug-ins, in an application domain of its own (the
	/// IDE's process), so that nothing the add-in loads or starts outlives it.
	/// </summary>
	class HostSession : MarshalByRefObject
	{
		/// <summary>The host's document, in the session's domain (a check may turn to the other file's).</summary>
		public static DocumentObject Document { get; set; }

		/// <summary>Places the caret where <paramref name="text"/> first stands in the document, <paramref name="offset"/>
		/// characters into it, as the user clicks there, and lets the smart tag read the new context.</summary>
		public static void CaretAt(string text, int offset = 0)
		{
			int index = Document.Buffer.Text.IndexOf(text, StringComparison.Ordinal);
			if (index < 0)
				throw new ArgumentException("not in the document: " + text);
			int line = Document.Buffer.LineOf(index + offset), column = Document.Buffer.ColumnOf(index + offset);
			Document.View.SetCaretPos(line, column);
			WaitForCaret(line, column);
		}

		/// <summary>Selects where <paramref name="text"/> first stands in the document, the caret at its end, and
		/// lets the smart tag read the new context.</summary>
		public static void SelectAt(string text)
		{
			int index = Document.Buffer.Text.IndexOf(text, StringComparison.Ordinal);
			if (index < 0)
				throw new ArgumentException("not in the document: " + text);
			int line = Document.Buffer.LineOf(index + text.Length), column = Document.Buffer.ColumnOf(index + text.Length);
			Document.View.SetSelection(Document.Buffer.LineOf(index), Document.Buffer.ColumnOf(index), line, column);
			WaitForCaret(line, column);
		}

		static void WaitForCaret(int line, int column)
		{
			// The core sees the caret move on the editor's next idle tick, as the host's message loop runs.
			SourcePoint target = new SourcePoint(line + 1, column + 1);
			for (int waited = 0; DevExpress.SolriNex.Core.SolriNex.Caret.SourcePoint != target && waited < 2000; waited += 10)
			{
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
		}

		/// <summary>Runs the host's message loop, as the user waits, until <paramref name="done"/> or the seconds have passed.</summary>
		public static void WaitFor(Func<bool> done, int seconds = 60)
		{
			for (DateTime deadline = DateTime.Now.AddSeconds(seconds); !done() && DateTime.Now < deadline; )
			{
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>Whether the add-in showed its first-run window at this session's start (the session answered it).</summary>
		public static bool FirstRunAnswered { get; private set; }

		static void AnswerFirstRun()
		{
			foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
				if (form.GetType().FullName == "ObmeLin.FirstRunWindow" && form.Visible)
				{
					FirstRunAnswered = true;
					((System.Windows.Forms.Button)form.Controls.Find("btnRight", true)[0]).PerformClick();
					return;
				}
		}

		/// <summary>Runs the check with the file open and active, the other file (a name and its text), if given, open
		/// beside it in its project.</summary>
		public static void Run(string fileName, string text, Action check, params string[] otherFile)
		{
			RunIn("9.0", fileName, text, check, otherFile);
		}

		/// <summary>Leaves the sessions' domains loaded until the process ends: Mono fails to unload a domain that does not
		/// shadow-copy its assemblies, as those of a SessionHost process (RunApart) do not.</summary>
		public static bool KeepDomain;

		/// <summary>Runs the static check in a process of its own, SessionHost, whose domains do not shadow-copy the
		/// assemblies: for a job that starts a program from beside a plug-in's file (the unit test runner's external
		/// runner), which shadow copying moves. The check keeps its session's domain (KeepDomain).</summary>
		public static void RunApart(Type type, string check)
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("mono", String.Format("\"{0}\" \"{1}\" {2} {3}",
				Path.Combine(folder, "SessionHost.exe"), type.Assembly.Location, type.FullName, check));
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(start))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new Exception("the session failed (" + process.ExitCode + "): " + output);
			}
		}

		/// <summary>Runs the check as <see cref="Run"/> does, in the IDE of that version (9.0 or 10.0).</summary>
		public static void RunIn(string version, string fileName, string text, Action check, params string[] otherFile)
		{
			AppDomain domain = AppDomain.CreateDomain(fileName, null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				HostSession session = (HostSession)domain.CreateInstanceAndUnwrap(typeof(HostSession).Assembly.FullName, typeof(HostSession).FullName);
				session.RunHere(version, fileName, text, check, otherFile);
			}
			finally
			{
				if (!KeepDomain)
					AppDomain.Unload(domain);
			}
		}

		void RunHere(string version, string fileName, string text, Action check, string[] otherFile)
		{
			string path = Path.Combine(Path.GetTempPath(), "HostSession", fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			string other = otherFile.Length == 2 ? Path.Combine(Path.GetDirectoryName(path), otherFile[0]) : null;
			if (other != null)
				File.WriteAllText(other, otherFile[1]);
			string registryRoot = new ZenmeRixPaths().RegistryRoot;
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryRoot))
				key.SetValue("InstallFolder", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../core/bin/Debug")));
			DteObject dte = new DteObject();
			dte.Version = version;
			try
			{
				// The assemblies the check uses are bound first, from this build: the loader would otherwise load a
				// plug-in of the same name from the folder another checkout's session has registered meanwhile.
				foreach (System.Reflection.AssemblyName name in check.Method.DeclaringType.Assembly.GetReferencedAssemblies())
					System.Reflection.Assembly.Load(name);
				Document = other == null ? Program.Open(dte, new[] { path }) : Program.Open(dte, new[] { other, path });
				if (other != null)
					Document = (DocumentObject)dte.ItemOperations.OpenFile(path).Document;
				// At its first start (no feature engine settings yet) the add-in asks the user's experience level in a
				// modal window: the session answers it as the user does, with its OK button.
				System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
				answer.Interval = 50;
				answer.Tick += delegate { AnswerFirstRun(); };
				answer.Start();
				AddInObject addIn = Program.Connect(dte, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DevExpress.SolriNex.Shell.dll"), "SolriNex");
				answer.Dispose();
				try
				{
					// As the user does, the check waits for the parser thread to read the project's references.
					while (ParseWorkerThread.Instance.IsParsing || ParseWorkerThread.Instance.HasFilesToParse)
						System.Threading.Thread.Sleep(10);
					check();
				}
				catch (Exception e) when (!e.GetType().IsSerializable)
				{
					// A failed assertion would not cross back to the test's domain: its message does.
					throw new Exception(e.ToString());
				}
				finally
				{
					Program.Disconnect(dte, addIn);
				}
			}
			finally
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryRoot))
					key.DeleteValue("InstallFolder", false);
			}
		}
	}
}
