/*
 * A dialog that lists nodes tagged with TemplateWrapper objects in a tree, lets the user search
 * and pick one, and leaves the chosen template's name in Result when it closes with OK. Typing in
 * the search box focuses a non-category node whose Name text contains the query, ignoring case.
 * Each focus change stores the wrapper, enables OK only for real templates and updates Result;
 * double-click reuses the stored wrapper to close. The comparer puts the "{Unfiled}" category last
 * and orders templates by priority or name, while template cells are owner-drawn with a lavender
 * highlight when focused.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.Templates;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations;

namespace CR_Templates
{
	public class SelectTemplateForm : Form
	{
		/// <summary>
		/// Indexes into SelectImages used by tlTemplates_GetSelectImage: categories get 0 or 1
		/// depending on expansion, templates get 2 or 3 depending on focus.
		/// </summary>
		private const int IMG_FolderClosed = 0;
		private const int IMG_FolderOpen = 1;
		private const int IMG_TemplateNodeSelected = 2;
		private const int IMG_TemplateNode = 3;
		private IContainer components;
		private ImageList SelectImages;
		public TreeList tlTemplates;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOK;
		private TreeListColumn colName;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edtSearch;
		private Panel pnlButtons;
		private Panel pnlSearch;
		private Label lblSearch;
		/// <summary>
		/// Set whenever focus lands on a node with a Template and again on double-click; moving
		/// focus to a category keeps the old value but disables OK.
		/// </summary>
		public string Result;
		/// <summary>
		/// Wrapper of the focused node, or null; it is stored even for categories, so the
		/// double-click check always sees the current focus.
		/// </summary>
		private TemplateWrapper _SelectedTemplateWrapper;

		public SelectTemplateForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		/// <summary>
		///		Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SelectTemplateForm));
			this.SelectImages = new System.Windows.Forms.ImageList(this.components);
			this.tlTemplates = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.colName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.pnlSearch = new System.Windows.Forms.Panel();
			this.lblSearch = new System.Windows.Forms.Label();
			this.edtSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			((System.ComponentModel.ISupportInitialize)(this.tlTemplates)).BeginInit();
			this.pnlButtons.SuspendLayout();
			this.pnlSearch.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edtSearch.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// SelectImages
			// 
			this.SelectImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.SelectImages.ImageSize = new System.Drawing.Size(16, 14);
			this.SelectImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SelectImages.ImageStream")));
			this.SelectImages.TransparentColor = System.Drawing.Color.Lime;
			// 
			// tlTemplates
			// 
			this.tlTemplates.AllowDrop = true;
			this.tlTemplates.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
																														this.colName});
			this.tlTemplates.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlTemplates.Location = new System.Drawing.Point(4, 28);
			this.tlTemplates.Name = "tlTemplates";
			this.tlTemplates.OptionsBehavior.Editable = false;
			this.tlTemplates.OptionsBehavior.KeepSelectedOnClick = false;
			this.tlTemplates.OptionsBehavior.SmartMouseHover = false;
			this.tlTemplates.OptionsView.ShowColumns = false;
			this.tlTemplates.OptionsView.ShowHorzLines = false;
			this.tlTemplates.OptionsView.ShowIndicator = false;
			this.tlTemplates.OptionsView.ShowVertLines = false;
			this.tlTemplates.SelectImageList = this.SelectImages;
			this.tlTemplates.Size = new System.Drawing.Size(290, 316);
			this.tlTemplates.TabIndex = 3;
			this.tlTemplates.DoubleClick += new System.EventHandler(this.tlTemplates_DoubleClick);
			this.tlTemplates.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.tlTemplates_CompareNodeValues);
			this.tlTemplates.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlTemplates_FocusedNodeChanged);
			this.tlTemplates.GetSelectImage += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetSelectImageEventHandler(this.tlTemplates_GetSelectImage);
			this.tlTemplates.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlTemplates_CustomDrawNodeCell);
			// 
			// colName
			// 
			this.colName.Caption = "Name";
			this.colName.FieldName = "Name";
			this.colName.MinWidth = 27;
			this.colName.Name = "colName";
			this.colName.VisibleIndex = 0;
			this.colName.Width = 91;
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnCancel);
			this.pnlButtons.Controls.Add(this.btnOK);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(4, 344);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(290, 36);
			this.pnlButtons.TabIndex = 4;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Style3D;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(214, 12);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "&Cancel";
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Style3D;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(134, 12);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "&OK";
			// 
			// pnlSearch
			// 
			this.pnlSearch.Controls.Add(this.lblSearch);
			this.pnlSearch.Controls.Add(this.edtSearch);
			this.pnlSearch.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlSearch.Location = new System.Drawing.Point(4, 4);
			this.pnlSearch.Name = "pnlSearch";
			this.pnlSearch.Size = new System.Drawing.Size(290, 24);
			this.pnlSearch.TabIndex = 0;
			// 
			// lblSearch
			// 
			this.lblSearch.AutoSize = true;
			this.lblSearch.Location = new System.Drawing.Point(0, 3);
			this.lblSearch.Name = "lblSearch";
			this.lblSearch.Size = new System.Drawing.Size(43, 16);
			this.lblSearch.TabIndex = 2;
			this.lblSearch.Text = "&Search:";
			// 
			// edtSearch
			// 
			this.edtSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edtSearch.EditValue = "";
			this.edtSearch.Location = new System.Drawing.Point(45, 0);
			this.edtSearch.Name = "edtSearch";
			this.edtSearch.Size = new System.Drawing.Size(243, 20);
			this.edtSearch.TabIndex = 2;
			this.edtSearch.TextChanged += new System.EventHandler(this.edtSearch_TextChanged);
			// 
			// SelectTemplateForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(298, 384);
			this.Controls.Add(this.tlTemplates);
			this.Controls.Add(this.pnlSearch);
			this.Controls.Add(this.pnlButtons);
			this.DockPadding.All = 4;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(304, 416);
			this.Name = "SelectTemplateForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Template";
			((System.ComponentModel.ISupportInitialize)(this.tlTemplates)).EndInit();
			this.pnlButtons.ResumeLayout(false);
			this.pnlSearch.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.edtSearch.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Every keystroke reruns the search over the whole tree.
		/// </summary>
		private void edtSearch_TextChanged(object sender, System.EventArgs e)
		{
			DoSearch();
		}
		private void tlTemplates_CompareNodeValues(object sender, CompareNodeValuesEventArgs ea)
		{
			// A negative Result puts Node1 first. Nodes without a wrapper compare equal, and a
			// category sorts before a node with no category.
			try
			{
				if (ea.Node1.Tag is TemplateWrapper)
				{
				}
				else
				{
					ea.Result = 0;
					return;
				}

				TemplateWrapper Template1 = (TemplateWrapper)ea.Node1.Tag;

				if (ea.Node2.Tag is TemplateWrapper)
				{
				}
				else
				{
					ea.Result = 0;
					return;
				}
				TemplateWrapper Template2 = (TemplateWrapper)ea.Node2.Tag;

				if (Template1.Category != null)
				{
					if (Template2.Category != null)
					{
						// "{Unfiled}" sorts after every other category name; the remaining names
						// use culture-aware, case-sensitive comparison.
						if (Template1.Category.Name == "{Unfiled}")
						{
							ea.Result = 1;
						}
						else if (Template2.Category.Name == "{Unfiled}")
						{
							ea.Result = -1;
						}
							else
						{
							ea.Result = String.Compare(Template1.Category.Name, Template2.Category.Name);
						}
					}
					else
					{
						ea.Result = -1;
					}
				}
				else if (Template2.Template != null)
				{
					// Data entries sort by ascending Priority, so priority 1 comes before priority
					// 5.
					if (Template1.IsData)
					{
						if (Template1.Data.Priority == Template2.Data.Priority)
							ea.Result = 0;
						else if (Template1.Data.Priority < Template2.Data.Priority)
							ea.Result = -1;
						else
							ea.Result = 1;
					}
					else if (Template1.Template.Name.ToLower() == Template2.Template.Name.ToLower())
					{
						// For names equal ignoring case, a case-sensitive template goes first:
						// case-sensitive "For" sorts before case-insensitive "for".
						if (Template1.Template.CaseSensitiveName)
						{
							if (Template2.Template.CaseSensitiveName)
							{
								ea.Result = String.Compare(Template1.Template.Name, Template2.Template.Name);
							}
							else
							{
								ea.Result = -1;
							}
						}
						else if (Template2.Template.CaseSensitiveName)
						{
							ea.Result = 1;
						}
						else
						{
							ea.Result = String.Compare(Template1.Template.Name, Template2.Template.Name);
						}
					}
					else
					{
						// Different names compare ignoring case, so "abc" precedes "Bcd".
						ea.Result = String.Compare(Template1.Template.Name, Template2.Template.Name, true);
					}
				}
				else
				{
					// Template1 has no category and Template2 has no template, so Template1 goes
					// after it.
					ea.Result = 1;
				}
			}
			catch (Exception ex)
			{
				// Errors are logged rather than rethrown, so sorting continues with whatever
				// Result already holds.
				Log.SendException(ex);
			}
		}

        /// <summary>
        /// OK is enabled only when the focused node holds a wrapper with a non-null Template; null
        /// focus or a category disables it.
        /// </summary>
        private void tlTemplates_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            TemplateWrapper newTemplateWrapper = null;
            bool canOK = e.Node != null;
            if (canOK)
            {
                newTemplateWrapper = e.Node.Tag as TemplateWrapper;
                canOK = (newTemplateWrapper != null) && (newTemplateWrapper.Template != null);
            }
            btnOK.Enabled = canOK;
            if (canOK)
            {
                this.Result = newTemplateWrapper.Template.Name;
            }
            _SelectedTemplateWrapper = newTemplateWrapper;
        }
        private void tlTemplates_GetSelectImage(object sender, GetSelectImageEventArgs e)
        {
            // A null Tag leaves the image index unset, so the list's default applies.
            TemplateWrapper templateWrapper = (TemplateWrapper)e.Node.Tag;
            if (templateWrapper != null)
            {
                if (templateWrapper.IsCategory)
                {
                    if (e.Node.Expanded)
                        e.NodeImageIndex = IMG_FolderOpen;
                    else
                        e.NodeImageIndex = IMG_FolderClosed;
                }
                else
                {
                    if (e.FocusedNode)
                        e.NodeImageIndex = IMG_TemplateNodeSelected;
                    else
                        e.NodeImageIndex = IMG_TemplateNode;
                }
            }
        }

        private void DoSearch()
        {
            string searchText = edtSearch.Text;
            // An empty query leaves the current focus unchanged.
            if (searchText == null || searchText == string.Empty)
                return;
            TreeListOperationFindNodeByText foundNode = new TreeListOperationFindNodeByText(colName, searchText);
            tlTemplates.NodesIterator.DoOperation(foundNode);
            // The parent is expanded first so the focused match is visible inside its category.
            if (foundNode.Node != null)
            {
                // Expand parent node (if this node is in a group):
                if (foundNode.Node.ParentNode != null)
                    foundNode.Node.ParentNode.Expanded = true;

                // Focus Found node:
                tlTemplates.SetFocusedNode(foundNode.Node);
            }
        }

        /// <summary>
        /// Node-iterator operation that records a node whose text in the given column contains the
        /// query. Any later match that Execute sees overwrites the stored node, and once a match
        /// exists NeedsVisitChildren stops descent into children.
        /// </summary>
        class TreeListOperationFindNodeByText : TreeListOperation
        {
            private TreeListNode _FoundNode;
            private TreeListColumn _Column;
            private string _Text;

            public TreeListOperationFindNodeByText(TreeListColumn column, string text)
                : base()
            {
                _FoundNode = null;
                _Column = column;
                // Uppercased once so Execute compares uppercase with uppercase; "ab" matches
                // "Tab".
                _Text = text.ToUpper();
            }
            public override void Execute(TreeListNode node)
            {
                TemplateWrapper templateWrapper = TemplateWrapper.FromNode(node);
                // Category nodes are skipped so a search never lands on a folder; nodes with no
                // wrapper are still tested.
                if (templateWrapper != null && templateWrapper.IsCategory)
                    return;
                string nodeText = node[_Column].ToString().ToUpper();
                // see if search text is contained in node's text:
                if (nodeText.IndexOf(_Text) == -1)
                    return;
                _FoundNode = node;
            }
            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return (_FoundNode == null);
            }
            public TreeListNode Node
            {
                get { return _FoundNode; }
            }
        }

        /// <summary>
        /// Measures the area the text occupies inside rect. It returns Empty if g, font or format
        /// is null, and a zero-size rectangle at rect's origin for empty text.
        /// </summary>
        private RectangleF StringRectF(Graphics g, string text, Font font, Rectangle rect, StringFormat format)
        {
            if (g == null || font == null || format == null)
                return RectangleF.Empty;
            RectangleF nodeTextRectF = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
            if (text == null || text == string.Empty)
            {
                nodeTextRectF.Width = 0;
                nodeTextRectF.Height = 0;
                return nodeTextRectF;
            }
            // A copy of the format is used, so setting the character range does not change the
            // caller's format.
            StringFormat sf = new StringFormat(format);
            sf.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, text.Length) });
            Region[] regions = new Region[1];
            regions = g.MeasureCharacterRanges(text, font, nodeTextRectF, sf);
            return regions[0].GetBounds(g);
        }

        private void DrawOverlayTransparentRect(Graphics g, Color color, Rectangle boundsRect)
        {
            if (g == null)
                return;
            // Alpha 80 of 255 lets the window-colored background show through the tint.
            using (Brush brush = new SolidBrush(Color.FromArgb(80, color)))
                g.FillRectangle(brush, boundsRect);
        }

        // Draws subtext and advances the starting rectangle for next subtext...
        private void DrawSubText(CustomDrawNodeCellEventArgs e, string text, Font font, Brush brush, ref Rectangle rect)
        {
            // Empty text draws nothing and leaves rect unchanged.
            if (text == null || text == string.Empty)
                return;

            if (e == null || font == null || brush == null)
                return;

            Graphics g = e.Graphics;
            g.DrawString(text, font, brush, rect, e.Appearance.GetStringFormat());

            RectangleF textSignatureRect = StringRectF(g, text, font, rect, e.Appearance.GetStringFormat());
            // The width is rounded up, for example 37.2 to 38, so the next piece starts past the
            // last drawn pixel.
            int textWidth = (int)Math.Ceiling((double)textSignatureRect.Width);
            rect.X += textWidth;
            rect.Width -= textWidth;
        }

        private void DrawText(CustomDrawNodeCellEventArgs e)
        {
            if (e == null)
                return;
            int offset = 0;
            Rectangle nodeRectNormal = e.Bounds;
            // With offset 0 the text starts at the cell's left edge, inset one pixel at the top
            // and one at the bottom.
            Rectangle nameRect = new Rectangle(nodeRectNormal.Left + offset, e.Bounds.Top + 1,
                e.Bounds.Width, e.Bounds.Height - 2);
            Font font = e.Appearance.GetFont();
            Brush brush = SystemBrushes.WindowText;

            // Only the Name column receives text, but Handled is still set, so the default painter
            // never draws over this cell.
            if (e.Column == colName)
                DrawSubText(e, e.Node.GetDisplayText(colName), font, brush, ref nameRect);
            e.Handled = true;
        }

        private void tlTemplates_DoubleClick(object sender, System.EventArgs e)
        {
            // Closes only when focus is on a non-category wrapper. DialogResult is set before
            // Close so ShowDialog returns OK.
            if ((_SelectedTemplateWrapper != null) && (!(_SelectedTemplateWrapper.IsCategory)))
            {
                Result = _SelectedTemplateWrapper.Template.Name;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void tlTemplates_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            // Reset so category and untagged nodes fall back to default drawing.
            e.Handled = false;
            TemplateWrapper templateWrapper = TemplateWrapper.FromNode(e.Node);
            if (templateWrapper == null || templateWrapper.IsCategory)
                return;

            Rectangle nodeRectNormal = e.Bounds;
            Graphics g = e.Graphics;
            // Clearing to the window color replaces the default selection highlight with the
            // custom one below.
            g.FillRectangle(SystemBrushes.Window, nodeRectNormal);
            if (e.Node == tlTemplates.FocusedNode)
            {
                DrawOverlayTransparentRect(g, Color.Lavender, nodeRectNormal);
                g.DrawLine(Pens.LightSteelBlue, nodeRectNormal.Left, nodeRectNormal.Top, nodeRectNormal.Right, nodeRectNormal.Top);
                // Bottom is exclusive, so the lower line is drawn at Bottom - 1 to stay inside the
                // cell.
                g.DrawLine(Pens.LightSteelBlue, nodeRectNormal.Left, nodeRectNormal.Bottom - 1, nodeRectNormal.Right, nodeRectNormal.Bottom - 1);
            }
            DrawText(e);
            e.Handled = true;
        }
	}
}
