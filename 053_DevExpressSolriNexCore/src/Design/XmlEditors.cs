/*
 * Lets a property grid edit a string property in a modal multi-line dialog. TextEditor reports a
 * modal edit style, builds a TextEditorForm and fills its memo with the property's current text.
 * It then shows the form through the designer's editor service. An OK result returns the memo's
 * text; any other result keeps the old value.
 */
namespace DevExpress.SolriNex.Core.Design
{
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Drawing.Text;

	#region TextEditorForm
	internal class TextEditorForm : Form
	{
        private MemoEdit Memo;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOK;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
		private System.ComponentModel.Container components;

		public TextEditorForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.Memo = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
			this.btnOK = new SimpleButton();
			this.btnCancel = new SimpleButton();
			this.Memo.Properties.BeginInit();
			this.SuspendLayout();
			// 
			// Memo
			// 
			this.Memo.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
			this.Memo.Location = new System.Drawing.Point(4, 4);
			this.Memo.Name = "Memo";
			this.Memo.Size = new System.Drawing.Size(324, 152);
			this.Memo.TabIndex = 2;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(176, 160);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "&OK";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(252, 160);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "&Cancel";
			// 
			// TextEditorForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(332, 187);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.Memo);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TextEditorForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Memo.Properties.EndInit(); 
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool aDisposing)
		{
			if (aDisposing)
				if (components != null)
					components.Dispose();
			base.Dispose(aDisposing);
		}

        public string MemoText
        {
            get{return Memo.Text;}
            set{Memo.Text = value;}
        }
    }
	#endregion
	
	#region TextEditor
	public class TextEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext aContext,
			IServiceProvider aProvider, object aValue)
		{
			IWindowsFormsEditorService editorService =
			(IWindowsFormsEditorService)aProvider.GetService
			(typeof(IWindowsFormsEditorService));
			TextEditorForm editorForm = new TextEditorForm();

			// The starting text is read through the property descriptor on the edited instance
			// rather than taken from aValue. The dialog title is built from the property's display
			// name.
			string aText = (string)aContext.PropertyDescriptor.GetValue(aContext.Instance);
			editorForm.Text = "Editing " + aContext.PropertyDescriptor.DisplayName;
            editorForm.MemoText = aText;
			if (editorService.ShowDialog(editorForm) == DialogResult.OK)
				return editorForm.MemoText;
            return aText;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext aContext)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
	#endregion
}
