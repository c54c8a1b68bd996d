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
		/// <summary>The host's document, in the session's domain.</summary>
		public static DocumentObject Document { get; private set; }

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

		public static void Run(string fileName, string text, Action check)
		{
			AppDomain domain = AppDomain.CreateDomain(fileName, null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				HostSession session = (HostSession)domain.CreateInstanceAndUnwrap(typeof(HostSession).Assembly.FullName, typeof(HostSession).FullName);
				session.RunHere(fileName, text, check);
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		void RunHere(string fileName, string text, Action check)
		{
			string path = Path.Combine(Path.GetTempPath(), "HostSession", fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			string registryRoot = new ZenmeRixPaths().RegistryRoot;
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryRoot))
				key.SetValue("InstallFolder", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../core/bin/Debug")));
			DteObject dte = new DteObject();
			try
			{
				// The assemblies the check uses are bound first, from this build: the loader would otherwise load a
				// plug-in of the same name from the folder another checkout's session has registered meanwhile.
				foreach (System.Reflection.AssemblyName name in check.Method.DeclaringType.Assembly.GetReferencedAssemblies())
					System.Reflection.Assembly.Load(name);
				Document = Program.Open(dte, new[] { path });
				AddInObject addIn = Program.Connect(dte, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DevExpress.SolriNex.Shell.dll"), "SolriNex");
				try
				{
					// As the user does, the check waits for the parser thread to read the project's references.
					while (ParseWorkerThread.Instance.IsParsing || ParseWorkerThread.Instance.HasFilesToParse)
						System.Threading.Thread.Sleep(10);
					check();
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
