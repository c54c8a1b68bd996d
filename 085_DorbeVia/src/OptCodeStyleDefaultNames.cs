/*
 * An options page where the user edits, for each language, a list of type-name and default-value
 * records plus an enabled flag. PreparePage builds a DefaultNameLanguages set and loads the
 * current language's list into the tree. LanguageChange saves the edited list to the old language
 * and then loads the new one. CommitChanges saves the list and persists the whole set. Each node's
 * Tag holds its record, the text boxes write into the focused node's record, and cells are painted
 * from that record.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;

namespace DorbeVia
{
	[UserLevel(UserLevel.Advanced)]
	public class OptCodeStyleDefaultNames : OptionsPage
	{
		private Label lblTypeName;
		private Label lblValue;
		private Button btnNew;
		private Button btnDelete;
		private TreeList tlDefaults;
		private TextEdit txtTypeName;
		private TextEdit txtValue;
		private CheckEdit chkEnabled;
		private TreeListColumn colTypeName;
		private TreeListColumn colValue;
		private System.ComponentModel.IContainer components;

		private DefaultNameLanguages _LanguageCollection;
		/// <summary>
		/// Set while code itself fills editors or adds nodes, so the change handlers and UpdateUI
		/// return early instead of reacting.
		/// </summary>
		private bool _UpdatingUI;

		public OptCodeStyleDefaultNames()
		{
			InitializeComponent();
		}
		protected override void Initialize()
		{
			base.Initialize ();
		}
		public static string GetCategory()
		{
			return "Editor\\Code Style";
		}
		public static string GetPageName()
		{
			return "Default Names";
		}
		public static DecoupledStorage Storage
		{
			get
			{
				return SolriNex.Options.GetStorage(GetCategory(),GetPageName());
			}
		}
		public override string Category
		{
			get
			{
				return GetCategory ();
			}
		}
		public override string PageName
		{
			get
			{
				return GetPageName ();
			}
		}
		private void InitializeComponent()
		{
			this.lblTypeName = new System.Windows.Forms.Label();
			this.lblValue = new System.Windows.Forms.Label();
			this.btnNew = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.txtTypeName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.txtValue = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.tlDefaults = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.colTypeName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.colValue = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.txtTypeName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtValue.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tlDefaults)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// lblTypeName
			// 
			this.lblTypeName.AutoSize = true;
			this.lblTypeName.Location = new System.Drawing.Point(248, 24);
			this.lblTypeName.Name = "lblTypeName";
			this.lblTypeName.Size = new System.Drawing.Size(66, 16);
			this.lblTypeName.TabIndex = 4;
			this.lblTypeName.Text = "&Type Name:";
			// 
			// lblValue
			// 
			this.lblValue.AutoSize = true;
			this.lblValue.Location = new System.Drawing.Point(248, 56);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(36, 16);
			this.lblValue.TabIndex = 6;
			this.lblValue.Text = "&Value:";
			// 
			// btnNew
			// 
			this.btnNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnNew.Location = new System.Drawing.Point(0, 312);
			this.btnNew.Name = "btnNew";
			this.btnNew.TabIndex = 2;
			this.btnNew.Text = "&New";
			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnDelete.Location = new System.Drawing.Point(168, 312);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(72, 23);
			this.btnDelete.TabIndex = 3;
			this.btnDelete.Text = "&Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// txtTypeName
			// 
			this.txtTypeName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtTypeName.EditValue = "";
			this.txtTypeName.Location = new System.Drawing.Point(328, 21);
			this.txtTypeName.Name = "txtTypeName";
			this.txtTypeName.Size = new System.Drawing.Size(176, 20);
			this.txtTypeName.TabIndex = 5;
			this.txtTypeName.TextChanged += new System.EventHandler(this.txtTypeName_TextChanged);
			// 
			// txtValue
			// 
			this.txtValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtValue.EditValue = "";
			this.txtValue.Location = new System.Drawing.Point(328, 53);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(176, 20);
			this.txtValue.TabIndex = 7;
			this.txtValue.TextChanged += new System.EventHandler(this.txtValue_TextChanged);
			// 
			// tlDefaults
			// 
			this.tlDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.tlDefaults.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
																													   this.colTypeName,
																													   this.colValue});
			this.tlDefaults.Location = new System.Drawing.Point(0, 24);
			this.tlDefaults.Name = "tlDefaults";
			this.tlDefaults.OptionsBehavior.AutoChangeParent = false;
			this.tlDefaults.OptionsBehavior.AutoNodeHeight = false;
			this.tlDefaults.OptionsBehavior.AutoSelectAllInEditor = false;
			this.tlDefaults.OptionsBehavior.CloseEditorOnLostFocus = false;
			this.tlDefaults.OptionsBehavior.Editable = false;
			this.tlDefaults.OptionsBehavior.ExpandNodeOnDrag = false;
			this.tlDefaults.OptionsBehavior.KeepSelectedOnClick = false;
			this.tlDefaults.OptionsBehavior.MoveOnEdit = false;
			this.tlDefaults.OptionsBehavior.ShowToolTips = false;
			this.tlDefaults.OptionsMenu.EnableColumnMenu = false;
			this.tlDefaults.OptionsMenu.EnableFooterMenu = false;
			this.tlDefaults.OptionsView.ShowButtons = false;
			this.tlDefaults.OptionsView.ShowFocusedFrame = false;
			this.tlDefaults.OptionsView.ShowHorzLines = false;
			this.tlDefaults.OptionsView.ShowIndicator = false;
			this.tlDefaults.OptionsView.ShowRoot = false;
			this.tlDefaults.Size = new System.Drawing.Size(240, 287);
			this.tlDefaults.TabIndex = 1;
			this.tlDefaults.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlDefaults_FocusedNodeChanged);
			this.tlDefaults.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlDefaults_CustomDrawNodeCell);
			// 
			// colTypeName
			// 
			this.colTypeName.Caption = "Type Name";
			this.colTypeName.FieldName = "TypeName";
			this.colTypeName.Name = "colTypeName";
			this.colTypeName.VisibleIndex = 0;
			// 
			// colValue
			// 
			this.colValue.Caption = "Value";
			this.colValue.FieldName = "Value";
			this.colValue.Name = "colValue";
			this.colValue.VisibleIndex = 1;
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(0, 0);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Properties.Caption = "&Enabled";
			this.chkEnabled.Size = new System.Drawing.Size(120, 18);
			this.chkEnabled.TabIndex = 0;
			this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// OptCodeStyleDefaultNames
			// 
			this.Controls.Add(this.chkEnabled);
			this.Controls.Add(this.tlDefaults);
			this.Controls.Add(this.txtValue);
			this.Controls.Add(this.txtTypeName);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnNew);
			this.Controls.Add(this.lblValue);
			this.Controls.Add(this.lblTypeName);
			this.Name = "OptCodeStyleDefaultNames";
			this.Size = new System.Drawing.Size(504, 336);
			this.LanguageChange += new DevExpress.SolriNex.Core.OptionsPage.LanguageChangeEventHandler(this.OptCodeStyleDefaultNames_LanguageChange);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptCodeStyleDefaultNames_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptCodeStyleDefaultNames_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.txtTypeName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtValue.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tlDefaults)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			// The record leaves the language's list only when StoreList next rebuilds it from the
			// remaining nodes; UpdateUI enables this button only while a node is focused.
			tlDefaults.Nodes.Remove(tlDefaults.FocusedNode);
		}
		private void btnNew_Click(object sender, System.EventArgs e)
		{
			DefaultNameRecord entry = new DefaultNameRecord();
			// Guards the gap before node.Tag is set: an UpdateUI run then would cast a null Tag
			// and dereference it. The call after the finally refreshes the editors once the Tag is
			// in place.
			_UpdatingUI = true;
			try
			{
				TreeListNode node = tlDefaults.AppendNode(new object[] {entry.TypeName, entry.DefaultValue}, null);
				node.Tag = entry;
			}
			finally
			{
				_UpdatingUI = false;
			}
			UpdateUI();
		}
		private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateUI();
		}
		private void OptCodeStyleDefaultNames_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
		{
			// Edits live only in the tree until copied back into the current language's
			// collection, so this must precede Store.
			StoreList(_LanguageCollection[this.LanguageID]);
			_LanguageCollection.Store();
		}
		private void OptCodeStyleDefaultNames_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
		{
			// Replaces any earlier language set each time the page is prepared.
			_LanguageCollection = new DefaultNameLanguages(this);
			LoadList(_LanguageCollection[this.LanguageID]);
		}
		private void OptCodeStyleDefaultNames_LanguageChange(object sender, DevExpress.SolriNex.Core.LanguageChangedEventArgs ea)
		{
			// Order matters: LoadList clears the nodes, so the old language must be saved first.
			StoreList(_LanguageCollection[ea.OldLanguageID]);
			LoadList(_LanguageCollection[ea.LanguageID]);
		}
		private void tlDefaults_CustomDrawNodeCell(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventArgs e)
		{
			Rectangle rect = e.Bounds;
			Graphics grfx = e.Graphics;
			// The background is painted first and the focus tint is overlaid afterwards,
			// translucent, so the text stays readable.
			grfx.FillRectangle(SystemBrushes.Window, rect);

			// Column display value
			DrawText(e);

			if(e.Node == tlDefaults.FocusedNode)
			{
				DrawOverlayTransparentRect(grfx, Color.Lavender, rect);
				grfx.DrawLine(Pens.LightSteelBlue, rect.Left, rect.Top, rect.Right, rect.Top);
				grfx.DrawLine(Pens.LightSteelBlue, rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
			}
			// Suppresses the default painting, which would draw over this.
			e.Handled = true;

		}
		private void tlDefaults_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			UpdateUI();
		}
		private void txtTypeName_TextChanged(object sender, System.EventArgs e)
		{
			if(_UpdatingUI)
				return;
			// The box is enabled only while a node is focused, so FocusedNode is expected here.
			// Drawing reads the Tag, so repainting the node shows the edit without touching its
			// cell values.
			DefaultNameRecord record = (DefaultNameRecord)tlDefaults.FocusedNode.Tag;
			record.TypeName = txtTypeName.Text;
			tlDefaults.InvalidateNode(tlDefaults.FocusedNode);
		}
		private void txtValue_TextChanged(object sender, System.EventArgs e)
		{
			if(_UpdatingUI)
				return;
			DefaultNameRecord record = (DefaultNameRecord)tlDefaults.FocusedNode.Tag;
			record.DefaultValue = txtValue.Text;
			tlDefaults.InvalidateNode(tlDefaults.FocusedNode);
		}
		private void LoadList(DefaultNameRecordCollection collection)
		{
			// Batches the clear and appends into one update of the tree.
			tlDefaults.BeginUnboundLoad();
			try
			{
				tlDefaults.Nodes.Clear();
				for(int index = 0; index < collection.Count; index++)
				{
					DefaultNameRecord record = collection[index];
					TreeListNode node = tlDefaults.AppendNode(new object[] {record.TypeName, record.DefaultValue}, null);
					node.Tag = record;
				}
			}
			finally
			{
				tlDefaults.EndUnboundLoad();
			}
			// Setting Checked may raise CheckedChanged, but the explicit UpdateUI still refreshes
			// when the value is unchanged.
			chkEnabled.Checked = collection.Enabled;
			UpdateUI();
		}
		private void StoreList(DefaultNameRecordCollection collection)
		{
			// Rebuilds the collection in tree order from the nodes' record objects, so deletions
			// and new entries are kept.
			collection.Clear();
			IEnumerator enumerator = tlDefaults.Nodes.GetEnumerator();
			while(enumerator.MoveNext())
			{
				TreeListNode node = (TreeListNode)enumerator.Current;
				collection.Add((DefaultNameRecord)node.Tag);
			}
			collection.Enabled = chkEnabled.Checked;
		}
		private void UpdateUI()
		{
			// Reentrancy guard. When the Enabled box is cleared while a node is focused, the else
			// branch empties both text boxes; without the flag, their TextChanged handlers would
			// overwrite that record with empty strings.
			if(_UpdatingUI)
				return;
			_UpdatingUI = true;
			try
			{
				bool enabled = chkEnabled.Checked;
				tlDefaults.Enabled = enabled;
				btnNew.Enabled = enabled;
				if(enabled && tlDefaults.FocusedNode != null)
				{
					DefaultNameRecord record = (DefaultNameRecord)tlDefaults.FocusedNode.Tag;
					txtTypeName.Text = record.TypeName;
					txtValue.Text = record.DefaultValue;
					btnDelete.Enabled = true;
					lblTypeName.Enabled = true;
					lblValue.Enabled = true;
					txtTypeName.Enabled = true;
					txtValue.Enabled = true;
				}
				else
				{
					txtTypeName.Text = string.Empty;
					txtValue.Text = string.Empty;
					btnDelete.Enabled = false;
					lblTypeName.Enabled = false;
					lblValue.Enabled = false;
					txtTypeName.Enabled = false;
					txtValue.Enabled = false;
				}
			}
			finally
			{
				_UpdatingUI = false;
			}
		}
		private RectangleF StringRectF(Graphics grfx, string text, Font font, Rectangle rect, StringFormat format)
		{
			RectangleF cellRect = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
			// An empty string measures as zero size, so DrawSubText advances by nothing.
			if(text == null || text == string.Empty)
			{
				cellRect.Width = 0;
				cellRect.Height = 0;
				return cellRect;
			}
			StringFormat measureFormat = new StringFormat(format);
			// Measures the whole string as one character range, so the single region returned
			// holds its full bounds.
			measureFormat.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, text.Length)});
			Region[] ranges = new Region[1];
			ranges = grfx.MeasureCharacterRanges(text, font, cellRect, measureFormat);
			return ranges[0].GetBounds(grfx);
		}
		private void DrawOverlayTransparentRect(Graphics grfx, Color color, Rectangle boundsRect)
		{
			// Alpha 80 of 255 lets the cell's text show through the tint.
			using(SolidBrush drawBrush = new SolidBrush(Color.FromArgb(80, color)))
			{
				grfx.FillRectangle(drawBrush, boundsRect);
			}
		}
		private void DrawSubText(DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventArgs e, string text, Font font, Brush brush, ref Rectangle rect)
		{
			if(text == null || text == string.Empty)
				return;
			Graphics grfx = e.Graphics;
			grfx.DrawString(text, font, brush, rect, e.Appearance.GetStringFormat());
			RectangleF textBounds = StringRectF(grfx, text, font, rect, e.Appearance.GetStringFormat());
			// Rounded up so the next piece never overlaps, e.g. width 42.3 moves rect.X right by
			// 43.
			int textWidth = (int)Math.Ceiling(textBounds.Width);
			rect.X += textWidth;
			rect.Width -= textWidth;
		}
		private void DrawText(DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventArgs e)
		{
			DefaultNameRecord record = (DefaultNameRecord)e.Node.Tag;
			// Inset one pixel top and bottom, e.g. height 18 gives 16, keeping text inside the
			// lines drawn for the focused row.
			Rectangle rect = new Rectangle(e.Bounds.Left, e.Bounds.Top + 1, e.Bounds.Width, e.Bounds.Height - 2);
			// A node without a record gets only the background and any focus tint.
			if(record != null)
			{
				if(e.Column == colTypeName)
				{
					DrawSubText(e, record.TypeName, e.Appearance.GetFont(), SystemBrushes.WindowText, ref rect);
				}
				else if(e.Column == colValue)
				{
					DrawSubText(e, record.DefaultValue, e.Appearance.GetFont(), SystemBrushes.WindowText, ref rect);
				}
			}
			e.Handled = true;
		}
	}
}
