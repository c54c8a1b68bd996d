using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace CR_QuickNav {
	/// <summary>
	/// The Quick Nav dialog: the elements of the scope (or, for file navigation, the solution's
	/// files) that pass its type, access and location filters, narrowed by the typed text, best
	/// match first. Accepting one moves the caret to its name.
	/// </summary>
	public class frmNavigation : Form {
		TextBox txtFilter;
		ListBox lstElements;
		ElementWrapperList _Elements;
		CStringFilter _StringFilter = new CStringFilter();
		ElementsHintForm _Hint;
		bool _FilesOnly;
		bool _DrawQualifier;
		bool _DropMarker;
		ElementTypes _Types = ElementTypes.All;
		AccessFilters _Access = AccessFilters.All;
		LocationFilters _Location = LocationFilters.CurrentFile;

		public frmNavigation() {
			InitializeComponent();
		}

		void InitializeComponent() {
			this.txtFilter = new TextBox();
			this.lstElements = new ListBox();
			this.SuspendLayout();
			this.txtFilter.Dock = DockStyle.Top;
			this.txtFilter.Name = "txtFilter";
			this.txtFilter.TextChanged += new EventHandler(this.txtFilter_TextChanged);
			this.txtFilter.KeyDown += new KeyEventHandler(this.txtFilter_KeyDown);
			this.lstElements.Dock = DockStyle.Fill;
			this.lstElements.DrawMode = DrawMode.OwnerDrawFixed;
			this.lstElements.IntegralHeight = false;
			this.lstElements.ItemHeight = 20;
			this.lstElements.Name = "lstElements";
			this.lstElements.DrawItem += new DrawItemEventHandler(this.lstElements_DrawItem);
			this.lstElements.DoubleClick += new EventHandler(this.lstElements_DoubleClick);
			this.ClientSize = new Size(400, 300);
			this.Controls.Add(this.lstElements);
			this.Controls.Add(this.txtFilter);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Name = "frmNavigation";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		protected override void Dispose(bool disposing) {
			if (disposing)
				HideHint();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The filters are the action's parameters, TypeFilter, MemberFilter, AccessFilter and
		/// LocationFilter, each the names of its filter's values ("Class, Interface"); one left
		/// empty keeps its default (all types and access levels, the current file). The single
		/// filter "Files" lists the solution's files instead.
		/// </summary>
		public void Start(string[] filters) {
			using (DecoupledStorage storage = OptQuickNav.Storage) {
				_DrawQualifier = storage.ReadBoolean("Options", "ShowTypeNames", false);
				_DropMarker = storage.ReadBoolean("Options", "DropMarker", true);
			}
			_FilesOnly = filters != null && filters.Length == 1 && filters[0] == "Files";
			if (_FilesOnly) {
				_Types = ElementTypes.SourceFile;
				_Elements = ElementWrapperList.CreateForFiles();
			}
			else {
				ReadFilters(filters);
				_Elements = ElementWrapperList.CreateInstance(_Location);
			}
			FillList();
		}

		void ReadFilters(string[] filters) {
			if (filters == null)
				return;
			ElementTypes types = ElementTypes.Empty;
			if (filters.Length > 0)
				types |= ParseFilter(filters[0], ElementTypes.Empty);
			if (filters.Length > 1)
				types |= ParseFilter(filters[1], ElementTypes.Empty);
			if (types != ElementTypes.Empty)
				_Types = types;
			if (filters.Length > 2)
				_Access = ParseFilter(filters[2], _Access);
			if (filters.Length > 3)
				_Location = ParseFilter(filters[3], _Location);
		}

		static T ParseFilter<T>(string text, T defaultValue) where T : struct {
			T result;
			if (String.IsNullOrEmpty(text) || !Enum.TryParse<T>(text, true, out result))
				return defaultValue;
			return result;
		}

		/// <summary>
		/// Both comparers put the better match and the earlier name last, so the sorted list is
		/// shown reversed.
		/// </summary>
		void FillList() {
			string filterText = txtFilter.Text;
			_StringFilter.Init(filterText);
			ArrayList accepted = new ArrayList();
			for (int i = 0; _Elements != null && i < _Elements.Count; i++) {
				ElementWrapper wrapper = _Elements[i];
				bool accept = _FilesOnly ?
					ElementFilter.Accept(true, filterText, _StringFilter, wrapper) :
					ElementFilter.Accept(_Location, _Access, _Types, true, filterText, _StringFilter, wrapper);
				if (accept)
					accepted.Add(wrapper);
			}
			if (filterText.Length > 0)
				accepted.Sort(new UpperCaseElementComparer(filterText));
			else
				accepted.Sort(new ElementComparer());
			accepted.Reverse();
			lstElements.BeginUpdate();
			lstElements.Items.Clear();
			lstElements.Items.AddRange(accepted.ToArray());
			if (accepted.Count > 0)
				lstElements.SelectedIndex = 0;
			lstElements.EndUpdate();
		}

		void MoveSelection(MoveType direction) {
			int index = lstElements.SelectedIndex + (direction == MoveType.Forward ? 1 : -1);
			if (index < 0 || index >= lstElements.Items.Count)
				return;
			lstElements.SelectedIndex = index;
			if (_Hint != null)
				ShowQuickPreview();
		}

		void HideHint() {
			if (_Hint == null)
				return;
			_Hint.Dispose();
			_Hint = null;
		}

		/// <summary>
		/// Opens the element's file and puts the caret on its name (on its start where it has no
		/// name), a marker dropped first where the caret was when the options ask for one.
		/// </summary>
		void NavigateTo(ElementWrapper wrapper) {
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (_DropMarker && document != null)
				SolriNex.Markers.Drop(document, SolriNex.Caret.SourcePoint);
			if (!String.IsNullOrEmpty(wrapper.Path))
				SolriNex.File.Activate(wrapper.Path);
			TextView view = SolriNex.TextViews.Active;
			SourcePoint target = wrapper.NameRange.IsEmpty ? wrapper.Range.Start : wrapper.NameRange.Start;
			if (view == null || target.IsEmpty)
				return;
			view.Caret.MoveTo(target);
			if (!view.LineOffsetIsVisible(target))
				view.MakeVisible(target);
		}

		public void SelectPreviousItem() {
			MoveSelection(MoveType.Back);
		}

		public void SelectNextItem() {
			MoveSelection(MoveType.Forward);
		}

		/// <summary>
		/// Shows beside the dialog where the highlighted element stands: its method, type,
		/// namespace and file.
		/// </summary>
		public void ShowQuickPreview() {
			ElementWrapper wrapper = lstElements.SelectedItem as ElementWrapper;
			HideHint();
			if (wrapper == null)
				return;
			_Hint = new ElementsHintForm(wrapper);
			_Hint.RecountSize();
			Rectangle item = lstElements.RectangleToScreen(lstElements.GetItemRectangle(lstElements.SelectedIndex));
			_Hint.ShowAt(new Point(Bounds.Right, item.Top));
		}

		public void CancelQuickNav() {
			HideHint();
			Hide();
		}

		public void AcceptQuickNav() {
			ElementWrapper wrapper = lstElements.SelectedItem as ElementWrapper;
			HideHint();
			Hide();
			if (wrapper != null)
				NavigateTo(wrapper);
		}

		public void SetFilterString(string filterText) {
			txtFilter.Text = filterText;
		}

		void txtFilter_TextChanged(object sender, EventArgs e) {
			FillList();
		}

		void txtFilter_KeyDown(object sender, KeyEventArgs e) {
			switch (e.KeyCode) {
				case Keys.Up:
					SelectPreviousItem();
					break;
				case Keys.Down:
					SelectNextItem();
					break;
				case Keys.Enter:
					AcceptQuickNav();
					Close();
					break;
				case Keys.Escape:
					CancelQuickNav();
					Close();
					break;
				default:
					return;
			}
			e.Handled = true;
		}

		void lstElements_DoubleClick(object sender, EventArgs e) {
			AcceptQuickNav();
			Close();
		}

		void lstElements_DrawItem(object sender, DrawItemEventArgs e) {
			if (e.Index < 0 || e.Index >= lstElements.Items.Count)
				return;
			ElementWrapper wrapper = (ElementWrapper)lstElements.Items[e.Index];
			string filterText = txtFilter.Text;
			wrapper.Draw(e.Graphics, e.Bounds, filterText, _DrawQualifier, (e.State & DrawItemState.Selected) != 0, filterText.Length > 0);
		}
	}
}
