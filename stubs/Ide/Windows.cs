// IDE stand-in (stubs/Ide): the automation model's windows: one text window for each open document. Throws
// NotSupportedException only in the members that no caller of this tree calls (docking, linking, tab pictures,
// selection containers, tool windows by ProgID); the tool windows of add-ins are in ToolWindows.cs.
namespace IdeStandIn {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using EnvDTE;

	public class WindowObject : Window {
		DteObject _Dte;
		DocumentObject _Document;
		TextWindowObject _TextWindow;

		public WindowObject(DteObject dte, DocumentObject document) {
			_Dte = dte;
			_Document = document;
			_TextWindow = new TextWindowObject(this);
			Frame = new WindowFrameObject(dte, this);
			document.View.Frame = Frame;
			Visible = true;
		}

		/// <summary>The shell's frame that holds this window.</summary>
		public WindowFrameObject Frame { get; private set; }

		public DocumentObject DocumentObject { get { return _Document; } }

		public void SetFocus() { _Dte.ActivateWindow(this); }
		public void SetKind(vsWindowType eKind) { throw new NotSupportedException(); }
		public void Detach() { throw new NotSupportedException(); }
		public void Attach(IntPtr lWindowHandle) { throw new NotSupportedException(); }
		public void Activate() { _Dte.ActivateWindow(this); }
		public void Close(vsSaveChanges SaveChanges = vsSaveChanges.vsSaveChangesNo) { _Document.Close(SaveChanges); }
		public void SetSelectionContainer(ref object[] Objects) { throw new NotSupportedException(); }
		public void SetTabPicture(object Picture) { throw new NotSupportedException(); }
		public Windows Collection { get { return _Dte.Windows; } }
		public bool Visible { get; set; }
		public int Left { get; set; }
		public int Top { get; set; }
		/// <summary>
		/// The setters of Width and Height drop the value, where a real EnvDTE window resizes. The
		/// getters derive the size from the text view's visible columns and lines, times its
		/// character width and line height.
		/// </summary>
		public int Width { get { return TextViewObject.VisibleColumns * TextViewObject.CharWidth; } set { } }
		public int Height { get { return TextViewObject.VisibleLines * TextViewObject.LineHeight; } set { } }
		public vsWindowState WindowState { get; set; }
		public vsWindowType Type { get { return vsWindowType.vsWindowTypeDocument; } }
		public LinkedWindows LinkedWindows { get { throw new NotSupportedException(); } }
		public Window LinkedWindowFrame { get { throw new NotSupportedException(); } }
		public IntPtr HWnd { get { return _Document.View.GetWindowHandle(); } }
		public string Kind { get { return "Document"; } }
		public string ObjectKind { get { return Constants.vsDocumentKindText; } }
		public object Object { get { return _TextWindow; } }
		public object get_DocumentData(string bstrWhichData = "") { return _Document.TextDocument; }
		public ProjectItem ProjectItem { get { return _Document.ProjectItem; } }
		public Project Project { get { return _Document.ProjectItem == null ? null : _Document.ProjectItem.ContainingProject; } }
		public DTE DTE { get { return _Dte; } }
		public Document Document { get { return _Document; } }
		public object Selection { get { return _Document.TextSelection; } }
		public bool Linkable { get { return false; } set { throw new NotSupportedException(); } }
		public string Caption { get { return _Document.Name; } set { } }
		public bool IsFloating { get { return false; } set { throw new NotSupportedException(); } }
		public bool AutoHides { get { return false; } set { throw new NotSupportedException(); } }
		public ContextAttributes ContextAttributes { get { throw new NotSupportedException(); } }
	}

	public class TextWindowObject : TextWindow {
		WindowObject _Window;
		public TextWindowObject(WindowObject window) {
			_Window = window;
		}
		public DTE DTE { get { return _Window.DTE; } }
		public Window Parent { get { return _Window; } }
		public TextSelection Selection { get { return _Window.DocumentObject.TextSelection; } }
		public TextPane ActivePane { get { return new TextPaneObject(this); } }
		public TextPanes Panes { get { throw new NotSupportedException(); } }
	}

	/// <summary>The one pane of a text window: its selection, and an incremental search that is never on.</summary>
	public class TextPaneObject : EnvDTE80.TextPane2, EnvDTE80.IncrementalSearch {
		TextWindowObject _Window;
		public TextPaneObject(TextWindowObject window) {
			_Window = window;
		}
		public DTE DTE { get { return _Window.DTE; } }
		public TextPanes Collection { get { throw new NotSupportedException(); } }
		public Window Window { get { return _Window.Parent; } }
		public int Height { get { throw new NotSupportedException(); } }
		public int Width { get { throw new NotSupportedException(); } }
		public TextSelection Selection { get { return _Window.Selection; } }
		public TextPoint StartPoint { get { throw new NotSupportedException(); } }
		/// <summary>
		/// Does nothing in this stub, where a real text pane takes the focus.
		/// </summary>
		public void Activate() { }
		public bool IsVisible(TextPoint Point, object PointOrCount) { throw new NotSupportedException(); }
		public bool TryToShow(TextPoint Point, vsPaneShowHow How, object PointOrCount) { throw new NotSupportedException(); }
		public EnvDTE80.IncrementalSearch IncrementalSearch { get { return this; } }
		public bool IncrementalSearchModeOn { get { return false; } }
		public void StartForward() { throw new NotSupportedException(); }
		public void StartBackward() { throw new NotSupportedException(); }
		public EnvDTE80.vsIncrementalSearchResult AppendCharAndSearch(short Character) { throw new NotSupportedException(); }
		public EnvDTE80.vsIncrementalSearchResult DeleteCharAndBackup() { throw new NotSupportedException(); }
		public EnvDTE80.vsIncrementalSearchResult SearchWithLastPattern() { throw new NotSupportedException(); }
		public void Exit() { }
		public string Pattern { get { return String.Empty; } }
		public EnvDTE80.vsIncrementalSearchResult SearchForward() { throw new NotSupportedException(); }
		public EnvDTE80.vsIncrementalSearchResult SearchBackward() { throw new NotSupportedException(); }
	}

	public class WindowsObject : Windows, EnvDTE80.Windows2 {
		DteObject _Dte;
		IList<WindowObject> _Windows;
		public WindowsObject(DteObject dte, IList<WindowObject> windows) {
			_Dte = dte;
			_Windows = windows;
		}
		/// <summary>By 1-based index or by caption, a tool window by its kind's GUID.</summary>
		public Window Item(object index) {
			if (index is int)
				return _Windows[(int)index - 1];
			foreach (WindowObject window in _Windows)
				if (String.Equals(window.Caption, Convert.ToString(index), StringComparison.OrdinalIgnoreCase))
					return window;
			foreach (ToolWindowObject window in _Dte.ToolWindowList)
				if (String.Equals(window.ObjectKind, Convert.ToString(index), StringComparison.OrdinalIgnoreCase))
					return window;
			throw new ArgumentException("No window " + index);
		}
		/// <summary>
		/// Enumeration and Count cover the document windows only, while the real DTE Windows
		/// collection also holds tool windows. In this stub, tool windows are reached only through
		/// Item, by their kind's GUID.
		/// </summary>
		public IEnumerator GetEnumerator() { return _Windows.GetEnumerator(); }
		public Window CreateToolWindow(AddIn AddInInst, string ProgID, string Caption, string GuidPosition, ref object DocObj) { throw new NotSupportedException(); }
		/// <summary>Creates the add-in's control class in a tool window of its own, hidden until it is shown.</summary>
		public Window CreateToolWindow2(AddIn Addin, string Assembly, string Class, string Caption, string GuidPosition, ref object ControlObject) {
			ControlObject = System.Reflection.Assembly.LoadFrom(Assembly).CreateInstance(Class);
			ToolWindowObject window = new ToolWindowObject(_Dte, Caption, new Guid(GuidPosition), (System.Windows.Forms.Control)ControlObject);
			_Dte.ToolWindowList.Add(window);
			return window;
		}
		public Window CreateLinkedWindowFrame(Window Window1, Window Window2, vsLinkedWindowType Link) { throw new NotSupportedException(); }
		public int Count { get { return _Windows.Count; } }
		public DTE DTE { get { return _Dte; } }
		public DTE Parent { get { return _Dte; } }
	}
}
