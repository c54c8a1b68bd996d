/*
 * A dialog that lets the user pick which namespaces to show types from. On load it builds a
 * checklist of distinct namespaces from the AllTypes list, checks those that Filters reports as
 * showing, and selects a radio button from Filters.ShowingAll. The context menu checks, unchecks
 * or inverts every entry. OK rewrites Filters from the checklist and stores it; Cancel closes
 * without touching Filters. AllTypes must be set before the form loads, or the list stays empty.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

namespace CR_Training
{
	public class FrmFilterNamespaces : Form
	{
		#region Data
		/// <summary>
		/// TemplateCandidate objects supplied through AllTypes; read only by the Load handler.
		/// </summary>
		private ArrayList _AllTypes;
		private RadioButton rbnNoFilter;
		private RadioButton rbnOnlyShowTheseNamespaces;
		private Label label1;
		private Button btnOK;
		private Button btnCancel;
		private CheckedListBox chkNamespacesToFilter;
		private ContextMenu mnuSelection;
		private MenuItem itmSelectAll;
		private MenuItem itmSelectNone;
		private MenuItem itmInvertSelection;
		private Container components = null;
		#endregion
		public FrmFilterNamespaces()
		{
			InitializeComponent();
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support ‑‑ do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmFilterNamespaces));
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.chkNamespacesToFilter = new System.Windows.Forms.CheckedListBox();
			this.rbnNoFilter = new System.Windows.Forms.RadioButton();
			this.rbnOnlyShowTheseNamespaces = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.mnuSelection = new System.Windows.Forms.ContextMenu();
			this.itmSelectAll = new System.Windows.Forms.MenuItem();
			this.itmSelectNone = new System.Windows.Forms.MenuItem();
			this.itmInvertSelection = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnOK.Location = new System.Drawing.Point(120, 375);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(202, 375);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// chkNamespacesToFilter
			// 
			this.chkNamespacesToFilter.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.chkNamespacesToFilter.CheckOnClick = true;
			this.chkNamespacesToFilter.ContextMenu = this.mnuSelection;
			this.chkNamespacesToFilter.IntegralHeight = false;
			this.chkNamespacesToFilter.Location = new System.Drawing.Point(7, 79);
			this.chkNamespacesToFilter.Name = "chkNamespacesToFilter";
			this.chkNamespacesToFilter.Size = new System.Drawing.Size(270, 287);
			this.chkNamespacesToFilter.TabIndex = 3;
			// 
			// rbnNoFilter
			// 
			this.rbnNoFilter.Location = new System.Drawing.Point(10, 28);
			this.rbnNoFilter.Name = "rbnNoFilter";
			this.rbnNoFilter.Size = new System.Drawing.Size(378, 24);
			this.rbnNoFilter.TabIndex = 1;
			this.rbnNoFilter.Text = "from all namespaces (no filtering).";
			// 
			// rbnOnlyShowTheseNamespaces
			// 
			this.rbnOnlyShowTheseNamespaces.Location = new System.Drawing.Point(10, 52);
			this.rbnOnlyShowTheseNamespaces.Name = "rbnOnlyShowTheseNamespaces";
			this.rbnOnlyShowTheseNamespaces.Size = new System.Drawing.Size(368, 24);
			this.rbnOnlyShowTheseNamespaces.TabIndex = 2;
			this.rbnOnlyShowTheseNamespaces.Text = "from only the checked namespaces below:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(149, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Show mnemonics for types...";
			// 
			// mnuSelection
			// 
			this.mnuSelection.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.itmSelectAll,
																						  this.itmSelectNone,
																						  this.itmInvertSelection});
			// 
			// itmSelectAll
			// 
			this.itmSelectAll.Index = 0;
			this.itmSelectAll.Text = "Select all";
			this.itmSelectAll.Click += new System.EventHandler(this.itmSelectAll_Click);
			// 
			// itmSelectNone
			// 
			this.itmSelectNone.Index = 1;
			this.itmSelectNone.Text = "Select none";
			this.itmSelectNone.Click += new System.EventHandler(this.itmSelectNone_Click);
			// 
			// itmInvertSelection
			// 
			this.itmInvertSelection.Index = 2;
			this.itmInvertSelection.Text = "Invert selection";
			this.itmInvertSelection.Click += new System.EventHandler(this.itmInvertSelection_Click);
			// 
			// FrmFilterNamespaces
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(285, 406);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.rbnOnlyShowTheseNamespaces);
			this.Controls.Add(this.rbnNoFilter);
			this.Controls.Add(this.chkNamespacesToFilter);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmFilterNamespaces";
			this.ShowInTaskbar = false;
			this.Text = "Namespace Filters";
			this.Load += new System.EventHandler(this.FrmFilterNamespaces_Load);
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// Rebuilds the filter from scratch, so namespaces that are left checked are simply not
		/// excluded. Unchecked entries are still excluded when the no-filter option is chosen;
		/// ShowingAll alone records that choice.
		/// </summary>
		private void ApplyFilters()
		{
			Filters.Clear();
			for (int i = 0; i < chkNamespacesToFilter.Items.Count; i++)
			{
				if (!chkNamespacesToFilter.GetItemChecked(i))
				{
					string namespaceName = (string)chkNamespacesToFilter.Items[i];
					Filters.ExcludeNamespace(namespaceName);
				}
			}
			Filters.ShowingAll = rbnNoFilter.Checked;
			Filters.Store();
		}
		private void FrmFilterNamespaces_Load(object sender, System.EventArgs e)
		{
			Hashtable htNamespaces = new Hashtable();
			chkNamespacesToFilter.Items.Clear();
			if (_AllTypes == null)
				return;
			for (int i = 0; i < _AllTypes.Count; i++)
			{
				TemplateCandidate templateCandidate = (TemplateCandidate)_AllTypes[i];
				string namespaceName = Filters.GetNamespaceName(templateCandidate.FullTypeName);
				// The hashtable records names already added, so each namespace appears once; names
				// equal to String.Empty are skipped.
				if (!String.Equals(namespaceName, String.Empty) && !htNamespaces.Contains(namespaceName))
				{
					htNamespaces.Add(namespaceName, namespaceName);
					CheckState initialState = CheckState.Unchecked;
					if (Filters.Showing(namespaceName))
						initialState = CheckState.Checked;
					chkNamespacesToFilter.Items.Add(namespaceName, initialState);
				}
			}
			chkNamespacesToFilter.Sorted = true;
			if (Filters.ShowingAll)
				rbnNoFilter.Checked = true;
			else
				rbnOnlyShowTheseNamespaces.Checked = true;
		}
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			ApplyFilters();
			// OK has no DialogResult of its own, so it is set here after the filters are saved,
			// which closes the modal dialog.
			this.DialogResult = DialogResult.OK;
		}
		private void itmSelectAll_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < chkNamespacesToFilter.Items.Count; i++)
				chkNamespacesToFilter.SetItemChecked(i, true);
		}
		private void itmSelectNone_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < chkNamespacesToFilter.Items.Count; i++)
				chkNamespacesToFilter.SetItemChecked(i, false);
		}
		private void itmInvertSelection_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < chkNamespacesToFilter.Items.Count; i++)
				chkNamespacesToFilter.SetItemChecked(i, !chkNamespacesToFilter.GetItemChecked(i));
		}
		public ArrayList AllTypes
		{
			get { return _AllTypes; }
			set { _AllTypes = value; }
		}
	}
}
