// IDE stand-in (stubs/Ide): the IDE's Output window, a tool window (Windows.Item by its kind's GUID) whose object is the
// automation model's OutputWindow: panes by name, each holding the text written to it; the window shows the active
// pane's text. Add-ins write to a pane from any thread, as the IDE marshals their calls: the text is kept under a lock
// and shown on the window's thread. Throws NotSupportedException only in the members that no caller of this tree
// calls (task list items, a pane's text document).
namespace IdeStandIn {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using System.Windows.Forms;
	using EnvDTE;

	public class OutputWindowObject : TextBox, OutputWindow, OutputWindowPanes {
		DteObject _Dte;
		List<OutputWindowPaneObject> _Panes = new List<OutputWindowPaneObject>();

		public OutputWindowObject(DteObject dte) {
			_Dte = dte;
			Multiline = true;
			ReadOnly = true;
			ScrollBars = ScrollBars.Both;
			Window = new ToolWindowObject(dte, "Output", new Guid(Constants.vsWindowKindOutput), this);
			dte.ToolWindowList.Add(Window);
			CreateHandle();
		}
		internal ToolWindowObject Window { get; private set; }

		/// <summary>Shows the active pane's text, on the window's thread.</summary>
		internal void ShowPane(OutputWindowPaneObject pane) {
			if (InvokeRequired)
				BeginInvoke(new Action<OutputWindowPaneObject>(ShowPane), pane);
			else if (pane == ActivePane)
				Text = pane.Text;
		}

		public OutputWindowPane ActivePane { get; internal set; }
		public DTE DTE { get { return _Dte; } }
		public Window Parent { get { return Window; } }
		public OutputWindowPanes OutputWindowPanes { get { return this; } }

		public OutputWindowPane Add(string Name) {
			OutputWindowPaneObject pane = new OutputWindowPaneObject(this, Name);
			lock (_Panes)
				_Panes.Add(pane);
			return pane;
		}
		/// <summary>By 1-based index or by name; an unknown one throws, as in the IDE.</summary>
		public OutputWindowPane Item(object index) {
			lock (_Panes) {
				if (index is int)
					return _Panes[(int)index - 1];
				foreach (OutputWindowPaneObject pane in _Panes)
					if (pane.Name == Convert.ToString(index))
						return pane;
			}
			throw new ArgumentException("No output window pane " + index);
		}
		public new IEnumerator GetEnumerator() { lock (_Panes) return new List<OutputWindowPaneObject>(_Panes).GetEnumerator(); }
		IEnumerator OutputWindowPanes.GetEnumerator() { return GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		public int Count { get { lock (_Panes) return _Panes.Count; } }
		OutputWindow OutputWindowPanes.Parent { get { return this; } }
	}

	public class OutputWindowPaneObject : OutputWindowPane {
		OutputWindowObject _Window;
		StringBuilder _Text = new StringBuilder();

		public OutputWindowPaneObject(OutputWindowObject window, string name) {
			_Window = window;
			Name = name;
			Guid = System.Guid.NewGuid().ToString("B");
		}
		/// <summary>What was written to the pane since it was last cleared.</summary>
		public string Text { get { lock (_Text) return _Text.ToString(); } }

		public void Activate() {
			_Window.ActivePane = this;
			_Window.ShowPane(this);
		}
		public void Clear() {
			lock (_Text)
				_Text.Length = 0;
			_Window.ShowPane(this);
		}
		public void OutputString(string Text) {
			lock (_Text)
				_Text.Append(Text);
			_Window.ShowPane(this);
		}
		public string Name { get; private set; }
		public string Guid { get; private set; }
		public OutputWindowPanes Collection { get { return _Window; } }
		public DTE DTE { get { return _Window.DTE; } }
		public TextDocument TextDocument { get { throw new NotSupportedException(); } }
		public void ForceItemsToTaskList() { throw new NotSupportedException(); }
		public void OutputTaskItemString(string Text, vsTaskPriority Priority, string SubCategory, vsTaskIcon Icon, string FileName, int Line, string Description, bool Force) { throw new NotSupportedException(); }
	}
}
