/*
 * A modal dialog that lets the user pick one member visibility from a supplied list, shown as a
 * radio group with OK and Cancel. The static ChooseVisibility builds the form and adds one radio
 * item for each visibility the active language can name. It preselects the suggested value and
 * shows the dialog owned by the IDE window. It returns the chosen value, or Illegal when the list
 * is empty or the dialog is cancelled.
 */
using System.Windows.Forms;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_ScopeHelper
{
	public class ScopeChoiceForm : Form
	{
    /// <summary>
    /// Required designer variable.
    /// </summary>

		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOK;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
		/// <summary>
		/// Each item's value is a MemberVisibility, so EditValue can be cast straight back to that
		/// type after the dialog closes.
		/// </summary>
		private DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup rgOptions;

    private System.ComponentModel.Container components = null;

		public ScopeChoiceForm()
		{
      InitializeComponent();
		}

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.rgOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();

			((System.ComponentModel.ISupportInitialize)(this.rgOptions.Properties)).BeginInit();
      this.SuspendLayout();

      // 
      // btnOK
      // 
      this.btnOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Location = new System.Drawing.Point(8, 130);
      this.btnOK.Name = "btnOK";
      this.btnOK.TabIndex = 1;
      this.btnOK.Text = "OK";
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(84, 130);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.TabIndex = 2;
      this.btnCancel.Text = "Cancel";
      // 
      // rgOptions
      // 
      this.rgOptions.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right)));
      this.rgOptions.Location = new System.Drawing.Point(8, 8);
      this.rgOptions.Name = "rgOptions";
			this.rgOptions.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
      this.rgOptions.Size = new System.Drawing.Size(150, 118);
      this.rgOptions.TabIndex = 0;
      // 
      // ScopeChoiceForm
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(166, 159);
      this.Controls.Add(this.rgOptions);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ScopeChoiceForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Select Visibility";

      ((System.ComponentModel.ISupportInitialize)(this.rgOptions.Properties)).EndInit();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool aDisposing)
    {
      if(aDisposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(aDisposing);
    }

    public static MemberVisibility ChooseVisibility(MemberVisibility [] aValidVisibilities, MemberVisibility aSelectedVisibility)
    {
      // No dialog is shown for an empty or null list; Illegal tells the caller to leave the code
      // unchanged.
      if(aValidVisibilities == null || aValidVisibilities.Length == 0)
        return MemberVisibility.Illegal;

      ScopeChoiceForm lForm = new ScopeChoiceForm();
      for(int i = 0; i < aValidVisibilities.Length; i++)
      {
        string lName;
        // A visibility the active language cannot name is skipped, so the radio group may hold
        // fewer items than the input array.
        if(SolriNex.Language.GetVisibility(aValidVisibilities[i], out lName))
        {
          DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem lItem = 
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(aValidVisibilities[i], lName);
          lForm.rgOptions.Properties.Items.Add(lItem);

        }
      }
      lForm.rgOptions.EditValue = aSelectedVisibility;
      // Enter triggers OK and Escape triggers Cancel through AcceptButton and CancelButton; any
      // result other than OK falls through to Illegal.
      if(lForm.ShowDialog(SolriNex.IDE) == DialogResult.OK)
        return (MemberVisibility)lForm.rgOptions.EditValue;

      return MemberVisibility.Illegal;
    }
	}
}
