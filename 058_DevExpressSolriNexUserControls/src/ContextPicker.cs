using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// The context providers as a tree by their display paths ("Editor\Code\InMethod"), each to be
	/// picked as a context that must hold (checked) or that must not (checked and struck out): a
	/// click on a check box goes from neither to must hold to must not and back. RootContext shows
	/// only the contexts below that path; a legend under the tree tells the two apart, and a hint
	/// shows a context's description.
	/// </summary>
	public class ContextPicker : UserControl, IContextPicker
	{
		enum PickState { None, Selected, Excluded }

		readonly TreeView _Tree = new TreeView();
		readonly Label _Legend = new Label();
		readonly ToolTip _Hint = new ToolTip();
		readonly Dictionary<string, PickState> _States = new Dictionary<string, PickState>(StringComparer.OrdinalIgnoreCase);
		string _RootContext = String.Empty;
		bool _ShowHint = true;
		int _HintWindowWidth = 200;
		bool _Updating;

		public event EventHandler CheckStateChanged;

		public ContextPicker()
		{
			_Tree.Dock = DockStyle.Fill;
			_Tree.CheckBoxes = true;
			_Tree.HideSelection = false;
			_Tree.BeforeCheck += new TreeViewCancelEventHandler(ehTreeBeforeCheck);
			_Tree.NodeMouseHover += new TreeNodeMouseHoverEventHandler(ehTreeNodeMouseHover);
			_Legend.Dock = DockStyle.Bottom;
			_Legend.AutoSize = true;
			_Legend.Text = "Checked: use in this context.  Struck out: don't use in this context.";
			Controls.Add(_Tree);
			Controls.Add(_Legend);
		}

		/// <summary>
		/// Adds the context under its display path (IContextPicker), unless it is outside RootContext.
		/// </summary>
		public void Add(IContextProvider iContextProvider)
		{
			if (iContextProvider == null)
				return;
			string path = iContextProvider.DisplayPath;
			if (String.IsNullOrEmpty(path) || !path.StartsWith(_RootContext, StringComparison.OrdinalIgnoreCase))
				return;
			TreeNodeCollection nodes = _Tree.Nodes;
			TreeNode node = null;
			foreach (string part in path.Split('\\'))
			{
				node = null;
				foreach (TreeNode child in nodes)
					if (String.Compare(child.Text, part, StringComparison.OrdinalIgnoreCase) == 0)
						node = child;
				if (node == null)
					node = nodes.Add(part);
				nodes = node.Nodes;
			}
			node.Tag = iContextProvider.ContextPath;
			node.ToolTipText = iContextProvider.Description;
			ShowState(node);
		}

		/// <summary>
		/// Picks no context.
		/// </summary>
		public void Clear()
		{
			_States.Clear();
			ShowStates(_Tree.Nodes);
		}

		public ContextPickerData GetData()
		{
			ContextPickerData data = new ContextPickerData();
			foreach (KeyValuePair<string, PickState> entry in _States)
				if (entry.Value == PickState.Selected)
					data.Selected.Add(entry.Key);
				else if (entry.Value == PickState.Excluded)
					data.Excluded.Add(entry.Key);
			return data;
		}

		static ContextPickerData _Clipboard;

		/// <summary>
		/// The contexts copied last (CopyContext), to be pasted into other pickers and expansions;
		/// null before any copy.
		/// </summary>
		public static ContextPickerData Clipboard
		{
			get { return _Clipboard; }
		}

		public void CopyContext()
		{
			_Clipboard = GetData();
		}

		public void SetData(ContextPickerData data)
		{
			_States.Clear();
			if (data != null)
			{
				foreach (string context in data.Selected)
					_States[context] = PickState.Selected;
				foreach (string context in data.Excluded)
					_States[context] = PickState.Excluded;
			}
			ShowStates(_Tree.Nodes);
		}

		/// <summary>
		/// The contexts that must hold, as a list for reading ("Editor\Code\InMethod, Editor\Code\InClass").
		/// </summary>
		public string GetSelected()
		{
			return Join(GetData().Selected);
		}

		/// <summary>
		/// The contexts that must not hold, as a list for reading.
		/// </summary>
		public string GetExcluded()
		{
			return Join(GetData().Excluded);
		}

		static string Join(System.Collections.Specialized.StringCollection contexts)
		{
			string[] items = new string[contexts.Count];
			contexts.CopyTo(items, 0);
			return String.Join(", ", items);
		}

		PickState GetState(TreeNode node)
		{
			PickState state;
			string context = node.Tag as string;
			if (context == null || !_States.TryGetValue(context, out state))
				return PickState.None;
			return state;
		}

		void ShowState(TreeNode node)
		{
			PickState state = GetState(node);
			_Updating = true;
			try
			{
				node.Checked = state != PickState.None;
			}
			finally
			{
				_Updating = false;
			}
			node.NodeFont = state == PickState.Excluded ? new Font(_Tree.Font, FontStyle.Strikeout) : null;
			node.ForeColor = state == PickState.Excluded ? Color.Red : Color.Empty;
		}

		void ShowStates(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				ShowState(node);
				ShowStates(node.Nodes);
			}
		}

		/// <summary>
		/// A click on the check box of a context moves it on to its next state.
		/// </summary>
		void ehTreeBeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			if (_Updating)
				return;
			e.Cancel = true;
			string context = e.Node.Tag as string;
			if (context == null)
				return;
			PickState state = GetState(e.Node);
			if (state == PickState.Excluded)
				_States.Remove(context);
			else
				_States[context] = state == PickState.None ? PickState.Selected : PickState.Excluded;
			ShowState(e.Node);
			EventHandler handler = CheckStateChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		void ehTreeNodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
		{
			if (!_ShowHint || String.IsNullOrEmpty(e.Node.ToolTipText))
				return;
			_Hint.Show(e.Node.ToolTipText, _Tree, e.Node.Bounds.Left, e.Node.Bounds.Bottom, _Hint.AutoPopDelay);
		}

		/// <summary>
		/// How long a hint stays, in milliseconds.
		/// </summary>
		public int HintDisplayTime
		{
			get { return _Hint.AutoPopDelay; }
			set { _Hint.AutoPopDelay = value; }
		}

		public int HintWindowWidth
		{
			get { return _HintWindowWidth; }
			set { _HintWindowWidth = value; }
		}

		public bool ShowHint
		{
			get { return _ShowHint; }
			set { _ShowHint = value; }
		}

		public Color LegendBackground
		{
			get { return _Legend.BackColor; }
			set { _Legend.BackColor = value; }
		}

		public Font LegendFont
		{
			get { return _Legend.Font; }
			set { _Legend.Font = value; }
		}

		public bool ShowLegend
		{
			get { return _Legend.Visible; }
			set { _Legend.Visible = value; }
		}

		/// <summary>
		/// The path below which contexts are shown; empty shows them all.
		/// </summary>
		public string RootContext
		{
			get { return _RootContext; }
			set { _RootContext = value == null ? String.Empty : value; }
		}
	}
}
