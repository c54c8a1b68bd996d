/*
 * Small modal dialog that asks for one name, titled after the kind of item and its category;
 * NewAliasForm reuses it with an "Alias of ..." prompt. AskFor prefills the box from aResult,
 * applies the prompt, title and empty-name rule, and writes the text back to aResult only on OK.
 * OK starts disabled, and the TextChanged handler enables it according to _AllowEmpty.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace CR_Templates
{
    internal sealed class NewItemForm : Form
    {
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOK;
        private System.ComponentModel.Container components;

        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
        private Label lblCategoryName;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtCategoryName;
        /// <summary>
        /// Read by the TextChanged handler; when true, OK stays enabled for an empty name.
        /// </summary>
        private bool _AllowEmpty = true;

        public NewItemForm()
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
            lblCategoryName = new Label();
            txtCategoryName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(txtCategoryName.Properties)).BeginInit();
            SuspendLayout();
            lblCategoryName.AutoSize = true;
            lblCategoryName.Location = new Point(12, 12);
            lblCategoryName.Name = "lblCategoryName";
            lblCategoryName.Size = new Size(85, 16);
            lblCategoryName.TabIndex = 0;
            lblCategoryName.Text = "Category name:";
            txtCategoryName.EditValue = "";
            txtCategoryName.Location = new Point(100, 10);
            txtCategoryName.Name = "txtCategoryName";
            txtCategoryName.Size = new Size(140, 20);
            txtCategoryName.TabIndex = 1;
            txtCategoryName.TextChanged += new System.EventHandler(txtCategoryName_TextChanged);
            this.btnOK.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOK.Enabled = false;
            btnOK.Location = new Point(85, 40);
            btnOK.Name = "btnOK";
            btnOK.TabIndex = 4;
            btnOK.Text = "&OK";
            this.btnCancel.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new Point(165, 40);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "&Cancel";
            AcceptButton = btnOK;
            AutoScaleBaseSize = new Size(5, 13);
            CancelButton = this.btnCancel;
            ClientSize = new Size(250, 73);
            Controls.Add(this.btnCancel);
            Controls.Add(btnOK);
            Controls.Add(txtCategoryName);
            Controls.Add(lblCategoryName);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CtxParamForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "New category";
            ((System.ComponentModel.ISupportInitialize)(txtCategoryName.Properties)).EndInit();
            ResumeLayout(false);
        }
        #endregion

        public static bool AskFor(string aItem, string aCategory, ref string aResult, bool allowEmpty)
        {
            // Passes a null prompt, so the label keeps its designer text.
            return AskFor(aItem, aCategory, null, ref aResult, allowEmpty);
        }

        /// <summary>
        /// The prompt is the label beside the name ("New template:"); null keeps "Category name:".
        /// </summary>
        public static bool AskFor(string aItem, string aCategory, string aPrompt, ref string aResult, bool allowEmpty)
        {
            NewItemForm dlgNewCategory = new NewItemForm();
            if (aPrompt != null)
                dlgNewCategory.lblCategoryName.Text = aPrompt;
            // _AllowEmpty is assigned before the prefill so that any TextChanged raised by setting
            // the text already sees the right rule.
            dlgNewCategory._AllowEmpty = allowEmpty;
            dlgNewCategory.txtCategoryName.Text = aResult;
            // AskFor("template", "Common", ...) gives the title "New template - Common"; a null or
            // "" category gives "New template".
            if((aCategory != null) && (aCategory != ""))
                dlgNewCategory.Text = String.Format("New {0} - {1}", aItem, aCategory);
            else
                dlgNewCategory.Text = String.Format("New {0}", aItem);

            if (dlgNewCategory.ShowDialog() == DialogResult.OK)
            {
                // aResult changes only on OK; Cancel or closing the window leaves the caller's
                // value.
                aResult = dlgNewCategory.txtCategoryName.Text;
                return true;
            }
            return false;
        }

        private void txtCategoryName_TextChanged(object aSender, EventArgs ea)
        {
            // With allowEmpty false, OK follows the text: "" disables it and "a" enables it.
            btnOK.Enabled = (_AllowEmpty ? true : txtCategoryName.Text != "");
        }
    }

    /// <summary>
    /// Asks for the name of a new template that stands for (is an alias of) the old one.
    /// </summary>
    internal static class NewAliasForm
    {
        public static bool AskFor(string aItem, string aCategory, string aOldName, ref string aResult, bool allowEmpty)
        {
            // An aOldName of "prop" gives the prompt "Alias of prop:"; everything else behaves as
            // in NewItemForm.AskFor.
            return NewItemForm.AskFor(aItem, aCategory, String.Format("Alias of {0}:", aOldName), ref aResult, allowEmpty);
        }
    }
}
