// IDE stand-in (stubs/Ide): the automation model's root (DTE), the add-in's entry, the named commands, the undo
// context, the status bar and item operations, and the service provider that answers the VSIP services. It reports
// itself as the IDE's version 9.0, or 10.0 when started so. Throws NotSupportedException only in the members that no
// caller of this tree calls (macros, wizards, source control, window configurations, extenders, the find object, theme
// colors, the tool windows object) and, until the core's debugger services compile and show what they need, in Debugger.
namespace IdeStandIn {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.InteropServices;
	using EnvDTE;
	using Extensibility;
	using Microsoft.VisualStudio.Shell.Interop;
	using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

	public class DteObject : EnvDTE80.DTE2, IOleServiceProvider {
		List<DocumentObject> _Documents = new List<DocumentObject>();
		List<WindowObject> _Windows = new List<WindowObject>();
		WindowObject _ActiveWindow;
		DocumentsObject _DocumentsObject;
		SourceControlObject _SourceControl = new SourceControlObject();
		SolutionObject _Solution;
		EventsObject _Events = new EventsObject();
		CommandsObject _Commands;
		UndoContextObject _UndoContext = new UndoContextObject();
		StatusBarObject _StatusBar = new StatusBarObject();
		ItemOperationsObject _ItemOperations;
		CommandBarsObject _CommandBars;
		Services _Services;
		string _CommandLineArguments = String.Empty;

		public DteObject() {
			_DocumentsObject = new DocumentsObject(this);
			_Solution = new SolutionObject(this);
			_Commands = new CommandsObject(this);
			_ItemOperations = new ItemOperationsObject(this);
			_Services = new Services(this);
			_CommandBars = new CommandBarsObject(this);
			OutputWindow = new OutputWindowObject(this);
			new SolutionExplorerObject(this);
		}
		/// <summary>The IDE's Output window (OutputWindow.cs).</summary>
		internal OutputWindowObject OutputWindow { get; private set; }
		internal CommandBarsObject CommandBarsObject { get { return _CommandBars; } }

		internal List<DocumentObject> OpenDocuments { get { return _Documents; } }
		internal DocumentsObject DocumentsObject { get { return _DocumentsObject; } }
		internal EventsObject EventsObject { get { return _Events; } }
		internal CommandsObject CommandsObject { get { return _Commands; } }
		internal SolutionObject SolutionObject { get { return _Solution; } }
		internal Services ServiceObjects { get { return _Services; } }
		internal SolutionBuildManagerObject BuildManager { get { return _Services.BuildManager; } }
		/// <summary>The connected add-ins, whose named commands this host routes to them.</summary>
		internal List<AddInObject> AddInList = new List<AddInObject>();
		/// <summary>The tool windows that add-ins created.</summary>
		internal List<ToolWindowObject> ToolWindowList = new List<ToolWindowObject>();

		internal DocumentObject FindDocument(string path) {
			foreach (DocumentObject document in _Documents)
				if (String.Equals(document.FullName, Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase))
					return document;
			return null;
		}

		/// <summary>Opens a file in a text window (or activates its window when it is open), as the IDE does.</summary>
		internal DocumentObject OpenDocument(string path) {
			DocumentObject document = FindDocument(path);
			if (document == null) {
				_Events.RaiseDocumentOpening(Path.GetFullPath(path), false);
				document = new DocumentObject(this, path, File.ReadAllText(path));
				document.ProjectItemObject = _Solution.FindProjectItem(path) as ProjectItemObject;
				document.Buffer.Changed += delegate(TextBuffer buffer, int startLine, int startColumn, int oldEndLine, int oldEndColumn, int newEndLine, int newEndColumn) {
					_Events.RaiseLineChanged(document, new EditPointObject(document.TextDocument, buffer.LineStart(startLine)), new EditPointObject(document.TextDocument, buffer.LineEnd(newEndLine)), 0);
				};
				_Documents.Add(document);
				_Windows.Add(document.Window);
				_Services.TextManager.RegisterDocument(document);
				_Events.RaiseWindowCreated(document.Window);
				_Events.RaiseDocumentOpened(document);
			}
			ActivateWindow(document.Window);
			return document;
		}

		internal void ActivateWindow(WindowObject window) {
			if (_ActiveWindow == window)
				return;
			WindowObject lostFocus = _ActiveWindow;
			_ActiveWindow = window;
			_Services.TextManager.ActiveView = window == null ? null : window.DocumentObject.View;
			if (lostFocus != null)
				lostFocus.DocumentObject.View.RaiseFocus(false);
			if (window != null) {
				if (_MainWindow != null)
					_MainWindow.ShowEditor(window.DocumentObject.View.Pane);
				window.DocumentObject.View.RaiseFocus(true);
			}
			_Events.RaiseWindowActivated(window, lostFocus);
		}

		MainWindowForm _MainWindow;
		/// <summary>Shows the IDE's main window, active, as it is while the user works in the IDE.</summary>
		internal void ShowMainWindow() {
			if (_MainWindow == null)
				_MainWindow = new MainWindowForm();
			_MainWindow.ShowActive();
		}
		/// <summary>The IDE connects its add-ins while it starts, before the editor of its active text window takes the focus.</summary>
		internal void LeaveEditor() {
			if (_MainWindow == null || _ActiveWindow == null)
				return;
			_MainWindow.Controls.Remove(_ActiveWindow.DocumentObject.View.Pane);
			_ActiveWindow.DocumentObject.View.RaiseFocus(false);
		}
		/// <summary>
		/// The editor of the active text window takes the focus where it has it not, as the IDE's startup ends (through the
		/// message loop, once its add-ins are connected) and as the user clicks into it: its view tells OnSetFocus.
		/// </summary>
		internal void FocusEditor() {
			if (_MainWindow == null || _ActiveWindow == null || _MainWindow.ActiveControl == _ActiveWindow.DocumentObject.View.Pane)
				return;
			_MainWindow.ShowEditor(_ActiveWindow.DocumentObject.View.Pane);
			_ActiveWindow.DocumentObject.View.RaiseFocus(true);
		}
		internal void FocusEditorLater() {
			if (_MainWindow != null)
				_MainWindow.BeginInvoke(new System.Windows.Forms.MethodInvoker(FocusEditor));
		}
		internal void CloseMainWindow() {
			if (_MainWindow != null)
				_MainWindow.Close();
			_MainWindow = null;
		}

		internal void CloseDocument(DocumentObject document) {
			_Events.RaiseDocumentClosing(document);
			_Events.RaiseWindowClosing(document.Window);
			_Services.TextManager.UnregisterDocument(document);
			_Documents.Remove(document);
			_Windows.Remove(document.Window);
			document.View.CloseView();
			if (_ActiveWindow == document.Window)
				ActivateWindow(_Windows.Count > 0 ? _Windows[_Windows.Count - 1] : null);
		}

		internal void SetCommandLineArguments(string arguments) {
			_CommandLineArguments = arguments ?? String.Empty;
		}

		public void Quit() { _Events.DTE.RaiseBeginShutdown(); }
		public object GetObject(string Name) { throw new NotSupportedException(); }
		public Window OpenFile(string ViewKind, string FileName) { return OpenDocument(FileName).Window; }
		/// <summary>Runs a named command; the commands of an add-in go to its IDTCommandTarget.Exec.</summary>
		public void ExecuteCommand(string CommandName, string CommandArgs = "") {
			CommandObject command = _Commands.Find(CommandName);
			if (command == null)
				throw new ArgumentException("Command \"" + CommandName + "\" is not available.");
			object customIn = CommandArgs, customOut = null;
			_Commands.Raise(command.Guid, command.ID, ref customIn, ref customOut);
		}
		public wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams) { throw new NotSupportedException(); }
		public string SatelliteDllPath(string Path, string Name) { throw new NotSupportedException(); }
		public string Name { get { return "IDE stand-in"; } }
		public string FileName { get { return typeof(DteObject).Assembly.Location; } }
		/// <summary>The IDE's version that the stand-in plays: 9.0, or 10.0 when started so.</summary>
		public string Version { get; set; } = "9.0";
		public object CommandBars { get { return _CommandBars; } }
		public Windows Windows { get { return new WindowsObject(this, _Windows); } }
		public Events Events { get { return _Events; } }
		public AddIns AddIns { get { throw new NotSupportedException(); } }
		public Window MainWindow { get { return _MainWindow == null ? null : new MainWindowObject(this, _MainWindow); } }
		public Window ActiveWindow { get { return _ActiveWindow; } }
		public vsDisplay DisplayMode { get { return vsDisplay.vsDisplayMDITabs; } set { } }
		public Solution Solution { get { return _Solution; } }
		public Commands Commands { get { return _Commands; } }
		readonly Dictionary<string, PropertiesObject> _TextEditorPages = new Dictionary<string, PropertiesObject>();
		// The options pages the stand-in holds are the text editor's of each language (word wrap, off); for any other
		// page it answers as the IDE does for a page it does not have.
		public Properties get_Properties(string Category, string Page) {
			if (Category != "TextEditor")
				throw new System.Runtime.InteropServices.COMException("No options page " + Category + "\\" + Page + ".", unchecked((int)0x80004005));
			PropertiesObject page;
			if (!_TextEditorPages.TryGetValue(Page, out page)) {
				_TextEditorPages[Page] = page = new PropertiesObject(this, null);
				page.Add("WordWrap", false);
			}
			return page;
		}
		public SelectedItems SelectedItems { get { throw new NotSupportedException(); } }
		public string CommandLineArguments { get { return _CommandLineArguments; } }
		public bool get_IsOpenFile(string ViewKind, string FileName) { return FindDocument(FileName) != null; }
		public DTE DTE { get { return this; } }
		public int LocaleID { get { return System.Globalization.CultureInfo.CurrentUICulture.LCID; } }
		public WindowConfigurations WindowConfigurations { get { throw new NotSupportedException(); } }
		public Documents Documents { get { return _DocumentsObject; } }
		public Document ActiveDocument { get { return _ActiveWindow == null ? null : _ActiveWindow.DocumentObject; } }
		public Globals Globals { get { throw new NotSupportedException(); } }
		public StatusBar StatusBar { get { return _StatusBar; } }
		public string FullName { get { return FileName; } }
		public bool UserControl { get; set; }
		public ObjectExtenders ObjectExtenders { get { throw new NotSupportedException(); } }
		public Find Find { get { throw new NotSupportedException(); } }
		public vsIDEMode Mode { get { return vsIDEMode.vsIDEModeDesign; } }
		public ItemOperations ItemOperations { get { return _ItemOperations; } }
		public UndoContext UndoContext { get { return _UndoContext; } }
		public Macros Macros { get { throw new NotSupportedException(); } }
		public object ActiveSolutionProjects { get { return _Solution.ProjectList.ToArray(); } }
		public DTE MacrosIDE { get { throw new NotSupportedException(); } }
		public string RegistryRoot { get { return @"Software\Microsoft\VisualStudio\" + Version; } }
		public DTE Application { get { return this; } }
		public ContextAttributes ContextAttributes { get { throw new NotSupportedException(); } }
		public SourceControl SourceControl { get { return _SourceControl; } }
		public bool SuppressUI { get; set; }
		public Debugger Debugger { get { throw new NotSupportedException(); } }
		public string Edition { get { return "Stand-in"; } }
		public uint GetThemeColor(EnvDTE80.vsThemeColors Element) { throw new NotSupportedException(); }
		public EnvDTE80.ToolWindows ToolWindows { get { throw new NotSupportedException(); } }

		/// <summary>The packages loaded and sited (Packages.cs).</summary>
		internal List<IVsPackage> PackageList = new List<IVsPackage>();

		/// <summary>
		/// Hands out the host's VSIP services by their service guid, a service a package proffered through the package;
		/// a service the host lacks is E_NOINTERFACE.
		/// </summary>
		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject) {
			IOleServiceProvider proffered = _Services.ProfferService.Find(guidService);
			if (proffered != null)
				return proffered.QueryService(ref guidService, ref riid, out ppvObject);
			object service = _Services.Find(guidService);
			if (service == null) {
				ppvObject = IntPtr.Zero;
				return HResult.E_NOINTERFACE;
			}
			ppvObject = Marshal.GetIUnknownForObject(service);
			return HResult.S_OK;
		}
	}

	/// <summary>The host's source control: a read-only file counts as under source control and not checked out; check-out makes it writable.</summary>
	public class SourceControlObject : SourceControl {
		public DTE DTE { get { return null; } }
		public DTE Parent { get { return null; } }
		public bool IsItemUnderSCC(string ItemName) { return File.Exists(ItemName) && (File.GetAttributes(ItemName) & FileAttributes.ReadOnly) != 0; }
		public bool IsItemCheckedOut(string ItemName) { return File.Exists(ItemName) && (File.GetAttributes(ItemName) & FileAttributes.ReadOnly) == 0; }
		public bool CheckOutItem(string ItemName) {
			if (!File.Exists(ItemName))
				return false;
			File.SetAttributes(ItemName, File.GetAttributes(ItemName) & ~FileAttributes.ReadOnly);
			return true;
		}
		public bool CheckOutItems(ref object[] ItemNames) {
			bool result = true;
			foreach (object name in ItemNames)
				result &= CheckOutItem((string)name);
			return result;
		}
		public void ExcludeItem(string ProjectFile, string ItemName) { }
		public void ExcludeItems(string ProjectFile, ref object[] ItemNames) { }
	}

	public class AddInObject : AddIn {
		DteObject _Dte;
		string _ProgID;
		bool _Connected;
		public AddInObject(DteObject dte, string progID, object instance) {
			_Dte = dte;
			_ProgID = progID;
			Object = instance;
		}
		public void Remove() { throw new NotSupportedException(); }
		public string Description { get; set; }
		public AddIns Collection { get { throw new NotSupportedException(); } }
		public string ProgID { get { return _ProgID; } }
		public string Guid { get { return Marshal.GenerateGuidForType(Object.GetType()).ToString("B").ToUpperInvariant(); } }
		/// <summary>Disconnecting by this property unloads the add-in, as the add-in manager does.</summary>
		public bool Connected {
			get { return _Connected; }
			set { _Connected = value; }
		}
		public object Object { get; set; }
		public DTE DTE { get { return _Dte; } }
		public string Name { get { return _ProgID; } }
		public string SatelliteDllPath { get { return Path.GetDirectoryName(Object.GetType().Assembly.Location); } }
	}

	public class CommandObject : Command {
		CommandsObject _Collection;
		public CommandObject(CommandsObject collection, string name, string guid, int id, AddInObject addIn, string buttonText) {
			_Collection = collection;
			Name = name;
			Guid = guid;
			ID = id;
			AddIn = addIn;
			LocalizedName = buttonText;
			Bindings = new object[0];
		}
		internal AddInObject AddIn;
		/// <summary>Puts a button for this command on a bar, at a 1-based position.</summary>
		public object AddControl(object Owner, int Position = 1) {
			CommandBarObject bar = (CommandBarObject)Owner;
			CommandBarButtonObject button = (CommandBarButtonObject)bar.Controls.Add(Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButton, Type.Missing, Type.Missing, Position, true);
			button.Caption = LocalizedName;
			button.Command = this;
			return button;
		}
		public void Delete() { _Collection.Remove(this); }
		public string Name { get; private set; }
		public Commands Collection { get { return _Collection; } }
		public DTE DTE { get { return _Collection.DTE; } }
		public string Guid { get; private set; }
		public int ID { get; private set; }
		/// <summary>Asks the owning add-in through QueryStatus; the host's own commands are always available.</summary>
		public bool IsAvailable {
			get {
				if (AddIn == null)
					return true;
				vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
				object commandText = null;
				((IDTCommandTarget)AddIn.Object).QueryStatus(Name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref commandText);
				return (status & vsCommandStatus.vsCommandStatusEnabled) != 0;
			}
		}
		public object Bindings { get; set; }
		public string LocalizedName { get; private set; }
	}

	public class CommandsObject : Commands {
		const string STR_AddInCommandGuid = "{1E58696E-C90F-11D2-AAB2-00C04F688DDE}";
		DteObject _Dte;
		List<CommandObject> _Commands = new List<CommandObject>();
		int _NextID = 1;
		public CommandsObject(DteObject dte) {
			_Dte = dte;
			// The host's own commands that the add-in runs; Edit.ParameterInfo shows the editor's parameter tip, which
			// the stand-in draws none of.
			_Commands.Add(new CommandObject(this, "Edit.ParameterInfo", STR_AddInCommandGuid, _NextID++, null, "Parameter Info"));
			EditCommands.Add(this, _Commands);
		}
		internal CommandObject Find(string name) {
			foreach (CommandObject command in _Commands)
				if (String.Equals(command.Name, name, StringComparison.OrdinalIgnoreCase))
					return command;
			return null;
		}
		internal void Remove(CommandObject command) { _Commands.Remove(command); }
		internal List<CommandObject> List { get { return _Commands; } }

		public void Add(string Guid, int ID, ref object Control) { throw new NotSupportedException(); }
		/// <summary>Runs a command: BeforeExecute, the owning add-in's Exec, AfterExecute.</summary>
		public void Raise(string Guid, int ID, ref object CustomIn, ref object CustomOut) {
			CommandObject command = null;
			foreach (CommandObject each in _Commands)
				if (new Guid(each.Guid) == new Guid(Guid) && each.ID == ID)
					command = each;
			if (_Dte.EventsObject.RaiseBeforeExecute(Guid, ID, CustomIn, CustomOut))
				return;
			if (command != null && command.AddIn != null) {
				bool handled = false;
				((IDTCommandTarget)command.AddIn.Object).Exec(command.Name, vsCommandExecOption.vsCommandExecOptionDoDefault, ref CustomIn, ref CustomOut, ref handled);
			}
			else
				EditCommands.Run(_Dte, Guid, ID);
			_Dte.EventsObject.RaiseAfterExecute(Guid, ID, CustomIn, CustomOut);
		}
		public void CommandInfo(object CommandBarControl, out string Guid, out int ID) { throw new NotSupportedException(); }
		/// <summary>By full name, or by guid and id.</summary>
		public Command Item(object index, int ID = -1) {
			CommandObject command = null;
			if (ID != -1) {
				foreach (CommandObject each in _Commands)
					if (new Guid(each.Guid) == new Guid(Convert.ToString(index)) && each.ID == ID)
						command = each;
			}
			else if (index is int)
				command = _Commands[(int)index - 1];
			else
				command = Find(Convert.ToString(index));
			if (command == null)
				throw new ArgumentException("No command " + index);
			return command;
		}
		public IEnumerator GetEnumerator() { return _Commands.GetEnumerator(); }
		/// <summary>Names an add-in's command "ProgID.Name", as the IDE does.</summary>
		public Command AddNamedCommand(AddIn AddInInstance, string Name, string ButtonText, string Tooltip, bool MSOButton, int Bitmap, ref object[] ContextUIGUIDs, int vsCommandDisabledFlagsValue = 16) {
			string fullName = AddInInstance.ProgID + "." + Name;
			if (Find(fullName) != null)
				throw new ArgumentException("The command " + fullName + " already exists.");
			CommandObject command = new CommandObject(this, fullName, STR_AddInCommandGuid, _NextID++, AddInInstance as AddInObject, ButtonText);
			_Commands.Add(command);
			return command;
		}
		public object AddCommandBar(string Name, vsCommandBarType Type, object CommandBarParent = null, int Position = 1) { throw new NotSupportedException(); }
		public void RemoveCommandBar(object CommandBar) { throw new NotSupportedException(); }
		public DTE DTE { get { return _Dte; } }
		public DTE Parent { get { return _Dte; } }
		public int Count { get { return _Commands.Count; } }
	}

	public class ItemOperationsObject : ItemOperations {
		DteObject _Dte;
		public ItemOperationsObject(DteObject dte) {
			_Dte = dte;
		}
		public Window OpenFile(string FileName, string ViewKind = "{00000000-0000-0000-0000-000000000000}") { return _Dte.OpenDocument(FileName).Window; }
		public Window NewFile(string Item = @"General\Text File", string Name = "", string ViewKind = "{00000000-0000-0000-0000-000000000000}") { throw new NotSupportedException(); }
		public bool IsFileOpen(string FileName, string ViewKind = "{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}") { return _Dte.FindDocument(FileName) != null; }
		public ProjectItem AddExistingItem(string FileName) { throw new NotSupportedException(); }
		public ProjectItem AddNewItem(string Item = @"General\Text File", string Name = "") { throw new NotSupportedException(); }
		/// <summary>The stand-in has no browser: the address goes to the console, where the user sees it.</summary>
		public Window Navigate(string URL = "", vsNavigateOptions Options = vsNavigateOptions.vsNavigateOptionsDefault) {
			Console.Out.WriteLine("Navigate: " + URL);
			return null;
		}
		public DTE DTE { get { return _Dte; } }
		public DTE Parent { get { return _Dte; } }
		public vsPromptResult PromptToSave { get { return vsPromptResult.vsPromptResultYes; } }
	}

	public class UndoContextObject : UndoContext {
		public void Open(string Name, bool Strict = false) {
			if (IsOpen)
				throw new InvalidOperationException("An undo context is already open.");
			IsOpen = true;
			IsStrict = Strict;
			IsAborted = false;
		}
		public void Close() { IsOpen = false; }
		public void SetAborted() {
			IsAborted = true;
			IsOpen = false;
		}
		public DTE DTE { get { return null; } }
		public DTE Parent { get { return null; } }
		public bool IsStrict { get; private set; }
		public bool IsAborted { get; private set; }
		public bool IsOpen { get; private set; }
	}

	/// <summary>The status bar's text goes to the console, where the user of the stand-in sees it.</summary>
	/// <summary>The status bar, for the automation model and as the shell's status bar service.</summary>
	public class StatusBarObject : StatusBar, IVsStatusbar {
		string _Text = String.Empty;
		bool _Frozen;
		public void Clear() { _Text = String.Empty; }
		public void Animate(bool On, object AnimationType) { }
		public void Progress(bool InProgress, string Label = "", int AmountCompleted = 0, int Total = 0) {
			if (InProgress)
				Text = String.Format("{0} {1}/{2}", Label, AmountCompleted, Total);
		}
		public void SetXYWidthHeight(int X, int Y, int Width, int Height) { }
		public void SetLineColumnCharacter(int Line, int Column, int Character) { }
		public void Highlight(bool Highlight) { }
		public bool ShowTextUpdates(bool TextUpdates) { return true; }
		public DTE DTE { get { return null; } }
		public DTE Parent { get { return null; } }

		int IVsStatusbar.Clear() {
			Clear();
			return HResult.S_OK;
		}
		public int SetText(string pszText) {
			if (!_Frozen)
				Text = pszText;
			return HResult.S_OK;
		}
		public int SetColorText(string pszText, uint crForeColor, uint crBackColor) { return SetText(pszText); }
		public int GetText(out string pszText) {
			pszText = _Text;
			return HResult.S_OK;
		}
		public int IsFrozen(out int pfFrozen) {
			pfFrozen = _Frozen ? 1 : 0;
			return HResult.S_OK;
		}
		public int FreezeOutput(int fFreeze) {
			_Frozen = fFreeze != 0;
			return HResult.S_OK;
		}
		public int GetFreezeCount(out int plCount) {
			plCount = _Frozen ? 1 : 0;
			return HResult.S_OK;
		}
		public int Animation(int fOnOff, ref object pvIcon) { return HResult.S_OK; }
		/// <summary>A progress in use shows its label and parts done; the cookie names it.</summary>
		public int Progress(ref uint pdwCookie, int fInProgress, string pwszLabel, uint nComplete, uint nTotal) {
			if (pdwCookie == 0)
				pdwCookie = 1;
			Progress(fInProgress != 0, pwszLabel, (int)nComplete, (int)nTotal);
			return HResult.S_OK;
		}
		public int SetLineChar(ref object pvLine, ref object pvChar) { return HResult.S_OK; }
		public int SetXYWH(ref object pvX, ref object pvY, ref object pvW, ref object pvH) { return HResult.S_OK; }
		public int SetSelMode(ref object pvSelMode) { return HResult.S_OK; }
		public int SetInsMode(ref object pvInsMode) { return HResult.S_OK; }
		public int SetLineColChar(ref object pvLine, ref object pvCol, ref object pvChar) { return HResult.S_OK; }
		public int IsCurrentUser(IVsStatusbarUser pUser, ref int pfCurrent) {
			pfCurrent = 0;
			return HResult.S_OK;
		}

		public string Text {
			get { return _Text; }
			set {
				_Text = value ?? String.Empty;
				if (_Text.Length > 0)
					Console.Error.WriteLine("Status: " + _Text);
			}
		}
	}
}
