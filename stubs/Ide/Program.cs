// IDE stand-in (stubs/Ide): the host program. It plays the IDE's part for the add-in: opens the given files as a
// solution of one project, shows the first in a text window with the caret or selection given, loads the registered
// packages (Packages.cs), creates the add-in by its ProgId (as a .NET object: there is no COM here), connects it as
// the IDE does at startup, runs the command the user picks, prints the document's text, disconnects the add-in and
// closes the packages.
//
//   IdeStandIn FILE [PROJECT FILES...] [--caret LINE,COLUMN] [--select LINE,COLUMN,LINE,COLUMN]
//              [--command NAME [ARGUMENTS] | --menu TEXT | --keys KEYS] [--addin ASSEMBLY] [--progid PROGID] [--version 9.0|10.0]
//
// Lines and columns are 1-based. --command runs a named command ("SolriNex.Name") with its arguments, as the IDE's
// command window passes them; --menu runs the command whose menu text is TEXT; --keys types KEYS into the editor
// through the window system (Windows Forms' SendKeys notation: ^+k is Ctrl+Shift+K). The add-in assembly defaults to the
// core's build output. --version is the IDE's version that the stand-in reports (9.0 unless given).
namespace IdeStandIn {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using Extensibility;

	public class Program {
		const string STR_DefaultProgID = "SolriNex";

		[STAThread]
		public static int Main(string[] args) {
			try {
				return Run(args, Console.Out);
			}
			catch (Exception e) {
				Console.Error.WriteLine(e);
				return 1;
			}
		}

		/// <summary>Finds the add-in class by its ProgId, as the IDE finds it through the registry.</summary>
		public static Type FindAddInType(Assembly assembly, string progID) {
			foreach (Type type in assembly.GetTypes()) {
				ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
				if (attribute != null && attribute.Value == progID)
					return type;
			}
			throw new ArgumentException(String.Format("No class with the ProgId {0} in {1}.", progID, assembly.Location));
		}

		static string DefaultAddInPath() {
			string here = Path.GetDirectoryName(typeof(Program).Assembly.Location);
			return Path.GetFullPath(Path.Combine(here, "../../../../core/bin/Debug/DevExpress.SolriNex.Shell.dll"));
		}

		static int[] Numbers(string text) {
			string[] parts = text.Split(',');
			int[] result = new int[parts.Length];
			for (int i = 0; i < parts.Length; i++)
				result[i] = Int32.Parse(parts[i].Trim());
			return result;
		}

		public static int Run(string[] args, TextWriter output) {
			List<string> files = new List<string>();
			int[] caret = null, selection = null;
			string command = null, commandArgs = String.Empty, menu = null, keys = null, version = null, addInPath = DefaultAddInPath(), progID = STR_DefaultProgID;
			for (int i = 0; i < args.Length; i++) {
				switch (args[i]) {
					case "--caret":
						caret = Numbers(args[++i]);
						break;
					case "--select":
						selection = Numbers(args[++i]);
						break;
					case "--command":
						command = args[++i];
						if (i + 1 < args.Length && !args[i + 1].StartsWith("--"))
							commandArgs = args[++i];
						break;
					case "--menu":
						menu = args[++i];
						break;
					case "--keys":
						keys = args[++i];
						break;
					case "--addin":
						addInPath = Path.GetFullPath(args[++i]);
						break;
					case "--progid":
						progID = args[++i];
						break;
					case "--version":
						version = args[++i];
						break;
					default:
						files.Add(args[i]);
						break;
				}
			}
			if (files.Count == 0) {
				Console.Error.WriteLine("IdeStandIn FILE [PROJECT FILES...] [--caret LINE,COLUMN] [--select LINE,COLUMN,LINE,COLUMN] [--command NAME [ARGUMENTS] | --menu TEXT | --keys KEYS] [--addin ASSEMBLY] [--progid PROGID] [--version 9.0|10.0]");
				return 2;
			}

			DteObject dte = new DteObject();
			if (version != null)
				dte.Version = version;
			DocumentObject document = Open(dte, files);
			if (selection != null)
				document.View.SetSelection(selection[0] - 1, selection[1] - 1, selection[2] - 1, selection[3] - 1);
			else if (caret != null)
				document.View.SetCaretPos(caret[0] - 1, caret[1] - 1);

			AddInObject addIn = Connect(dte, addInPath, progID);
			try {
				// The user runs the command once the startup has ended.
				System.Windows.Forms.Application.DoEvents();
				if (menu != null)
					RunMenuItem(dte, menu);
				else if (command != null)
					dte.ExecuteCommand(command, commandArgs);
				else if (keys != null)
					System.Windows.Forms.SendKeys.SendWait(keys);
				output.Write(document.Buffer.Text);
			}
			finally {
				Disconnect(dte, addIn);
			}
			return 0;
		}

		/// <summary>
		/// Shows the IDE's main window, opens the files as a solution of one project and the first in a text window, as
		/// the IDE does.
		/// </summary>
		public static DocumentObject Open(DteObject dte, IList<string> files) {
			dte.ShowMainWindow();
			dte.SolutionObject.OpenProject(ProjectFileFor(files[0]), files);
			dte.EventsObject.Solution.RaiseOpened();
			return dte.OpenDocument(files[0]);
		}

		/// <summary>
		/// Loads the registered packages, then creates the add-in by its ProgId and connects it, as the IDE does at its
		/// startup.
		/// </summary>
		public static AddInObject Connect(DteObject dte, string addInPath, string progID) {
			Assembly assembly = Assembly.LoadFrom(addInPath);
			Packages.Load(dte, Path.GetDirectoryName(addInPath));
			object instance = Activator.CreateInstance(FindAddInType(assembly, progID));
			AddInObject addIn = new AddInObject(dte, progID, instance);
			dte.AddInList.Add(addIn);
			IDTExtensibility2 extensibility = (IDTExtensibility2)instance;
			Array custom = new object[0];
			dte.LeaveEditor();
			extensibility.OnConnection(dte, ext_ConnectMode.ext_cm_Startup, addIn, ref custom);
			addIn.Connected = true;
			extensibility.OnStartupComplete(ref custom);
			dte.EventsObject.DTE.RaiseStartupComplete();
			dte.FocusEditorLater();
			return addIn;
		}

		/// <summary>Shuts down as the IDE does: quits, disconnects the add-in, closes the packages, then its main window.</summary>
		public static void Disconnect(DteObject dte, AddInObject addIn) {
			IDTExtensibility2 extensibility = (IDTExtensibility2)addIn.Object;
			Array custom = new object[0];
			dte.Quit();
			extensibility.OnBeginShutdown(ref custom);
			extensibility.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			addIn.Connected = false;
			Packages.Close(dte);
			dte.CloseMainWindow();
		}

		/// <summary>The project of a file: the project file in its folder, else one named after the folder.</summary>
		static string ProjectFileFor(string file) {
			string folder = Path.GetDirectoryName(Path.GetFullPath(file));
			string[] projects = Directory.GetFiles(folder, "*.??proj");
			if (projects.Length > 0)
				return projects[0];
			string extension = String.Equals(Path.GetExtension(file), ".vb", StringComparison.OrdinalIgnoreCase) ? ".vbproj" : ".csproj";
			return Path.Combine(folder, Path.GetFileName(folder) + extension);
		}

		/// <summary>
		/// Runs the menu item with this text: a control on a command bar (its click, then its command), else a named
		/// command whose menu text it is.
		/// </summary>
		static void RunMenuItem(DteObject dte, string text) {
			foreach (CommandBarControlObject control in dte.CommandBarsObject.AllControls())
				if (String.Equals(control.Caption.Replace("&", String.Empty), text, StringComparison.OrdinalIgnoreCase) && control.Enabled) {
					control.Execute();
					return;
				}
			foreach (CommandObject command in dte.CommandsObject.List)
				if (String.Equals(command.LocalizedName.Replace("&", String.Empty), text, StringComparison.OrdinalIgnoreCase)) {
					dte.ExecuteCommand(command.Name);
					return;
				}
			throw new ArgumentException("No menu item " + text);
		}
	}
}
