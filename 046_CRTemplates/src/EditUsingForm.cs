/*
 * Modal dialog for editing a list of namespace dependencies held in a StringCollection. EditUsing
 * builds a fresh form, puts the collection into the multi-line memo through StrUtil.JoinLines, and
 * shows it modally. On OK it refills the caller's own collection from StrUtil.SplitLines of the
 * edited text and returns true. On Cancel it returns false and leaves the collection as it was.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;
using DevExpress.SolriNex.Core;

namespace CR_Templates
{
    public class EditUsingForm : Form
    {
        private System.Windows.Forms.Label label1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit edUsing;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOK;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
        private System.ComponentModel.Container components;

        public EditUsingForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool aDisposing )
        {
            if ( aDisposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( aDisposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// This method will contains the content of the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            edUsing = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            label1 = new System.Windows.Forms.Label();
            btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(edUsing.Properties)).BeginInit();
            SuspendLayout();
            edUsing.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            edUsing.EditValue = "edUsing";
            edUsing.Location = new Point(8, 76);
            edUsing.Name = "edUsing";
            edUsing.Size = new Size(266, 146);
            edUsing.TabIndex = 0;
            label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            label1.ForeColor = SystemColors.Highlight;
            label1.Location = new Point(12, 12);
            label1.Name = "label1";
            label1.Size = new Size(258, 60);
            label1.TabIndex = 3;
            label1.Text = "In the box below, enter any namespace dependencies for this template expansion. Enter one per line, without \"using\", \";\", or any other keywords or punctuation";
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new Point(287, 12);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "&OK";
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new Point(287, 45);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "&Cancel";
            AcceptButton = btnOK;
            AutoScaleBaseSize = new Size(5, 13);
            CancelButton = this.btnCancel;
            ClientSize = new Size(374, 231);
            Controls.Add(this.btnCancel);
            Controls.Add(this.btnOK);
            Controls.Add(label1);
            Controls.Add(edUsing);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimumSize = new Size(370, 256);
            Name = "EditUsingForm";
            ShowInTaskbar = false;
            Text = "Namespace Dependencies";
            ((System.ComponentModel.ISupportInitialize)(edUsing.Properties)).EndInit();
            ResumeLayout(false);
        }
        #endregion

        public static bool EditUsing(StringCollection aUsingClause)
        {
            EditUsingForm dlgEditUsing = new EditUsingForm();
            dlgEditUsing.edUsing.Text = SolriNex.StrUtil.JoinLines(aUsingClause);
            if (dlgEditUsing.ShowDialog() == DialogResult.OK)
            {
                // Clearing before AddRange leaves the collection holding only the edited lines
                // rather than the old entries plus the new ones; the caller sees the change
                // because the same object is modified in place.
                aUsingClause.Clear();
                aUsingClause.AddRange(SolriNex.StrUtil.SplitLines(dlgEditUsing.edUsing.Text));
                return true;
            }
            return false;
        }
    }
}
