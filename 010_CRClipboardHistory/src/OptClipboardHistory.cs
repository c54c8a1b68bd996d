/*
 * Builds an options page where the user picks whether clipboard history persists, the selection
 * highlight color, and a grid of 1 to 8 rows and columns, shown in a live preview. PreparePage
 * loads values from storage into the controls, CommitChanges writes them back under the same keys,
 * and RestoreDefaults resets them to persistence off, the default cursor color and 3x3. Slider
 * scrolls and color changes repaint the preview. Static members expose the page's storage, its
 * path and a command that opens it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;

namespace CR_ClipboardHistory {
    [UserLevel(UserLevel.NewUser)]
    public class OptClipboardHistory : OptionsPage {
        private IContainer components = null;
        private CheckBox ckbPersistHistory;
        private Label label1;
        private ColorSwatch clrSelector;
        private Panel pnlPreview;
        private TrackBar trkColumnCount;
        private TrackBar trkRowCount;
        private Label label2;
        private Label label3;
        private Label lblDimensions;
        protected override void Initialize() {
            base.Initialize();
        }
        public static string GetCategory() {
            return @"Editor\Clipboard";
        }
        public static string GetPageName() {
            return "History";
        }

        /// <summary>
        /// The row slider is vertical, so its Maximum sits at the top; inverting the value makes
        /// the top mean 1 row and the bottom mean 8. For example, Value 6 gives 1 + 8 - 6 = 3 rows.
        /// The setter applies the same mapping in reverse.
        /// </summary>
        private int NumRows {
            get { return 1 + trkRowCount.Maximum - trkRowCount.Value; }
            set { trkRowCount.Value = 1 + trkRowCount.Maximum - value; }
        }

        private int NumColumns {
            get { return trkColumnCount.Value; }
            set { trkColumnCount.Value = value; }
        }

        /// <summary>
        /// Draws a NumColumns by NumRows grid of white cells with gray borders, then outlines the
        /// top-left cell in the selector color.
        /// </summary>
        private void pnlPreview_Paint(object sender, PaintEventArgs e) {
            Rectangle Cell = pnlPreview.ClientRectangle;
            // Integer division with a 2 pixel gap per cell: for a 357 pixel wide panel and 3
            // columns, 357 / 3 - 2 = 115, so cells start at x = 2, 117 and 232.
            int CellWidth = Cell.Width / NumColumns - 2;
            int CellHeight = pnlPreview.ClientRectangle.Height / NumRows - 2;
            for (int Row = 0; Row < NumRows; Row++) {
                for (int Column = 0; Column < NumColumns; Column++) {
                    Cell = new Rectangle(2 + (Column * CellWidth), 2 + (Row * CellHeight), CellWidth - 2, CellHeight - 2);
                    e.Graphics.FillRectangle(Brushes.White, Cell);
                    // Shrinks the rectangle so the 2 pixel border is drawn inside the filled area
                    // rather than over the gap.
                    Cell.Inflate(-1, -1);
                    using (Pen Border = new Pen(Color.LightGray, 2)) {
                        e.Graphics.DrawRectangle(Border, Cell);
                    }
                }
            }
            // Drawn after the loop so the highlight sits on top of the first cell's gray border.
            Rectangle Selection = new Rectangle(2, 2, CellWidth - 2, CellHeight - 2);
            using (Pen SelectionPen = new Pen(clrSelector.Color, 2)) {
                e.Graphics.DrawRectangle(SelectionPen, Selection);
            }
        }

        private void UpdateDimensions() {
            // Written as columns by rows, for example "4x2".
            lblDimensions.Text = String.Format("{0}x{1}", NumColumns, NumRows);
        }

        private void DimensionsChanged(object sender, EventArgs e) {
            pnlPreview.Refresh();
            UpdateDimensions();
        }

        private void clrSelector_ColorChange(object sender, EventArgs e) {
            pnlPreview.Refresh();
        }

        /// <summary>
        /// The section and key names must match the ones PreparePage reads, or saved values will
        /// not load.
        /// </summary>
        private void OptClipboardHistory_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
            ea.Storage.WriteBoolean("Settings", "PersistClipboardHistory", ckbPersistHistory.Checked);
            ea.Storage.WriteColor("Settings", "SelectorColor", clrSelector.Color);
            ea.Storage.WriteInt32("Settings", "RowCount", NumRows);
            ea.Storage.WriteInt32("Settings", "ColumnCount", NumColumns);
        }

        private void OptClipboardHistory_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            // Missing keys fall back to persistence off, the default cursor color and a 3x3 grid.
            ckbPersistHistory.Checked = ea.Storage.ReadBoolean("Settings", "PersistClipboardHistory", false);
            clrSelector.Color = ea.Storage.ReadColor("Settings", "SelectorColor", Defaults.CursorColor);
            NumRows = ea.Storage.ReadInt32("Settings", "RowCount", 3);
            NumColumns = ea.Storage.ReadInt32("Settings", "ColumnCount", 3);
            // Setting slider values in code does not raise Scroll, so the label has to be
            // refreshed here.
            UpdateDimensions();
        }

        private void OptClipboardHistory_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            ckbPersistHistory.Checked = false;
            clrSelector.Color = Defaults.CursorColor;
            NumRows = 3;
            NumColumns = 3;
            UpdateDimensions();
        }

        public OptClipboardHistory() {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.ckbPersistHistory = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.clrSelector = new DevExpress.SolriNex.UserControls.ColorSwatch();
            this.pnlPreview = new System.Windows.Forms.Panel();
            this.trkColumnCount = new System.Windows.Forms.TrackBar();
            this.trkRowCount = new System.Windows.Forms.TrackBar();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblDimensions = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.clrSelector.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkColumnCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkRowCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // ckbPersistHistory
            // 
            this.ckbPersistHistory.AutoSize = true;
            this.ckbPersistHistory.Location = new System.Drawing.Point(15, 16);
            this.ckbPersistHistory.Name = "ckbPersistHistory";
            this.ckbPersistHistory.Size = new System.Drawing.Size(277, 17);
            this.ckbPersistHistory.TabIndex = 0;
            this.ckbPersistHistory.Text = "Persist clipboard history across Visual Studio sessions";
            this.ckbPersistHistory.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 47);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Selector Color:";
            // 
            // clrSelector
            // 
            this.clrSelector.Color = System.Drawing.Color.Red;
            this.clrSelector.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrSelector.DropDownOnMouseHover = false;
            this.clrSelector.InternalCloseOnLostFocus = true;
            this.clrSelector.InternalCloseOnOuterMouseClick = true;
            this.clrSelector.Location = new System.Drawing.Point(96, 44);
            this.clrSelector.Name = "clrSelector";
            this.clrSelector.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrSelector.Properties.PopupSizeable = false;
            this.clrSelector.Properties.ShowPopupCloseButton = false;
            this.clrSelector.ShowColorName = false;
            this.clrSelector.Size = new System.Drawing.Size(152, 22);
            this.clrSelector.TabIndex = 2;
            this.clrSelector.ToolTip = null;
            this.clrSelector.ColorChange += new System.EventHandler(this.clrSelector_ColorChange);
            // 
            // pnlPreview
            // 
            this.pnlPreview.Location = new System.Drawing.Point(98, 154);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new System.Drawing.Size(357, 273);
            this.pnlPreview.TabIndex = 3;
            this.pnlPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreview_Paint);
            // 
            // trkColumnCount
            // 
            this.trkColumnCount.Location = new System.Drawing.Point(96, 109);
            this.trkColumnCount.Maximum = 8;
            this.trkColumnCount.Minimum = 1;
            this.trkColumnCount.Name = "trkColumnCount";
            this.trkColumnCount.Size = new System.Drawing.Size(357, 42);
            this.trkColumnCount.TabIndex = 4;
            this.trkColumnCount.Value = 3;
            this.trkColumnCount.Scroll += new System.EventHandler(this.DimensionsChanged);
            // 
            // trkRowCount
            // 
            this.trkRowCount.Location = new System.Drawing.Point(53, 154);
            this.trkRowCount.Maximum = 8;
            this.trkRowCount.Minimum = 1;
            this.trkRowCount.Name = "trkRowCount";
            this.trkRowCount.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trkRowCount.Size = new System.Drawing.Size(42, 273);
            this.trkRowCount.TabIndex = 5;
            this.trkRowCount.Value = 3;
            this.trkRowCount.Scroll += new System.EventHandler(this.DimensionsChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(251, 93);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Columns";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 283);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(34, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Rows";
            // 
            // lblDimensions
            // 
            this.lblDimensions.AutoSize = true;
            this.lblDimensions.Location = new System.Drawing.Point(264, 430);
            this.lblDimensions.Name = "lblDimensions";
            this.lblDimensions.Size = new System.Drawing.Size(24, 13);
            this.lblDimensions.TabIndex = 8;
            this.lblDimensions.Text = "3x3";
            // 
            // OptClipboardHistory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblDimensions);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.trkRowCount);
            this.Controls.Add(this.trkColumnCount);
            this.Controls.Add(this.pnlPreview);
            this.Controls.Add(this.clrSelector);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ckbPersistHistory);
            this.Name = "OptClipboardHistory";
            this.Size = new System.Drawing.Size(533, 480);
            this.Title = "Clipboard History";
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptClipboardHistory_PreparePage);
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptClipboardHistory_RestoreDefaults);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptClipboardHistory_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.clrSelector.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkColumnCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkRowCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Gives code outside the page access to these saved settings without needing a page
        /// instance.
        /// </summary>
        public static DecoupledStorage Storage {
            get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
        }
        public override string Category {
            get { return GetCategory(); }
        }
        public override string PageName {
            get { return GetPageName(); }
        }
        public static string FullPath {
            get { return GetCategory() + @"\" + GetPageName(); }
        }
        /// <summary>
        /// Opens the options dialog at the path "Editor\Clipboard\History".
        /// </summary>
        public static void Show() {
            SolriNex.Command.Execute("Options", FullPath);
        }
    }
}
