namespace CR_TableSizeUI {
    partial class FrmCellTooltip {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.tmrClose = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // tmrClose
            // 
            this.tmrClose.Interval = 10000;
            this.tmrClose.Tick += new System.EventHandler(this.tmrClose_Tick);
            // 
            // FrmCellTooltip
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Info;
            this.ClientSize = new System.Drawing.Size(128, 112);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmCellTooltip";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Table Nav";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrmCellTooltip_Paint);
            this.MouseEnter += new System.EventHandler(this.FrmCellTooltip_MouseEnter);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FrmCellTooltip_MouseDown);
            this.MouseLeave += new System.EventHandler(this.FrmCellTooltip_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FrmCellTooltip_MouseMove);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Timer tmrClose;
    }
}
