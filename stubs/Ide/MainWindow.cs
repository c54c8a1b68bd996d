// IDE stand-in (stubs/Ide): the IDE's main window, a form that the host shows, active, from its start to its shutdown,
// as the IDE's is while the user works in it (the add-in takes the IDE for the active program while one of the
// process' forms is active). Where no window manager activates a form (X under Xvfb), the host gives the form X's
// input focus itself, as the user's click into it would. The active text window's edit pane stands in it, with the
// focus. The automation model's window over it is DTE.MainWindow.
namespace IdeStandIn {
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	public class MainWindowForm : Form {
		[DllImport("libX11")]
		static extern IntPtr XOpenDisplay(IntPtr display);
		[DllImport("libX11")]
		static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);
		[DllImport("libX11")]
		static extern int XCloseDisplay(IntPtr display);
		const int RevertToParent = 2;

		public MainWindowForm() {
			Text = "IDE stand-in";
			ShowInTaskbar = false;
		}

		/// <summary>Shows the window and makes it the active one.</summary>
		public void ShowActive() {
			Show();
			Activate();
			Application.DoEvents();
			for (int attempt = 0; attempt < 50 && ActiveForm != this && Environment.OSVersion.Platform == PlatformID.Unix; attempt++) {
				IntPtr display = XOpenDisplay(IntPtr.Zero);
				if (display == IntPtr.Zero)
					return;
				XSetInputFocus(display, Handle, RevertToParent, IntPtr.Zero);
				XCloseDisplay(display);
				Application.DoEvents();
			}
		}

		/// <summary>Shows a text window's edit pane in the window and gives it the focus, as the IDE does with the text window it activates.</summary>
		public void ShowEditor(Control pane) {
			if (pane.Parent != this)
				Controls.Add(pane);
			pane.BringToFront();
			ActiveControl = pane;
		}
	}
}

namespace IdeStandIn {
	using System;
	using EnvDTE;

	/// <summary>
	/// The automation model's main window (DTE.MainWindow): the IDE's main window form, whose handle the add-in
	/// gives its dialogs as their owner. Throws NotSupportedException in the members that no caller of this tree calls.
	/// </summary>
	public class MainWindowObject : Window {
		DteObject _Dte;
		MainWindowForm _Form;

		public MainWindowObject(DteObject dte, MainWindowForm form) {
			_Dte = dte;
			_Form = form;
		}

		public void SetFocus() { _Form.Activate(); }
		public void SetKind(vsWindowType eKind) { throw new NotSupportedException(); }
		public void Detach() { throw new NotSupportedException(); }
		public void Attach(IntPtr lWindowHandle) { throw new NotSupportedException(); }
		public void Activate() { _Form.Activate(); }
		public void Close(vsSaveChanges SaveChanges = vsSaveChanges.vsSaveChangesNo) { throw new NotSupportedException(); }
		public void SetSelectionContainer(ref object[] Objects) { throw new NotSupportedException(); }
		public void SetTabPicture(object Picture) { throw new NotSupportedException(); }
		public Windows Collection { get { return _Dte.Windows; } }
		public bool Visible { get { return _Form.Visible; } set { _Form.Visible = value; } }
		public int Left { get { return _Form.Left; } set { _Form.Left = value; } }
		public int Top { get { return _Form.Top; } set { _Form.Top = value; } }
		public int Width { get { return _Form.Width; } set { _Form.Width = value; } }
		public int Height { get { return _Form.Height; } set { _Form.Height = value; } }
		public vsWindowState WindowState { get; set; }
		public vsWindowType Type { get { return vsWindowType.vsWindowTypeMainWindow; } }
		public LinkedWindows LinkedWindows { get { throw new NotSupportedException(); } }
		public Window LinkedWindowFrame { get { throw new NotSupportedException(); } }
		public IntPtr HWnd { get { return _Form.Handle; } }
		public string Kind { get { return "Tool"; } }
		public string ObjectKind { get { return String.Empty; } }
		public object Object { get { return null; } }
		public object get_DocumentData(string bstrWhichData = "") { return null; }
		public ProjectItem ProjectItem { get { return null; } }
		public Project Project { get { return null; } }
		public DTE DTE { get { return _Dte; } }
		public Document Document { get { return null; } }
		public object Selection { get { return null; } }
		public bool Linkable { get { return false; } set { throw new NotSupportedException(); } }
		public string Caption { get { return _Form.Text; } set { _Form.Text = value; } }
		public bool IsFloating { get { return false; } set { throw new NotSupportedException(); } }
		public bool AutoHides { get { return false; } set { throw new NotSupportedException(); } }
		public ContextAttributes ContextAttributes { get { throw new NotSupportedException(); } }
	}
}
