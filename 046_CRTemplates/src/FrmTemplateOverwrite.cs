/*
 * Dialog shown when an imported template category name already exists, offering either to replace
 * same-named templates or to import under a new folder name. GetCategoryOverwriteResponse prefills
 * the name, stores the existing names, validates once, and maps the dialog result to a
 * CategoryOverwriteResponse. Only the rename result writes back to the ref name. OptionsChanged
 * checks that the name is non-empty and not a case-insensitive match for an existing name, updates
 * the status label, may select Rename, and enables OK. Two flags keep the first validation from
 * touching the radio buttons and make a text edit select Rename once.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace CR_Templates
{
	internal class FrmTemplateOverwrite : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.RadioButton rbnReplaceTemplates;
		private System.Windows.Forms.TextBox edtFolderName;
		private System.Windows.Forms.RadioButton rbnRenameImportFolder;
		private System.Windows.Forms.Label lblWarningMessage;
    /// <summary>
    /// Names the folder box is checked against, case-insensitively; null makes every name count as
    /// unique.
    /// </summary>
    internal string[] ExistingCategoryNames;
    private System.Windows.Forms.Label lblCategoryExists;
		private System.ComponentModel.Container components;
    /// <summary>
    /// Stays true until the first EnableDialogButton call, which comes from the validation run
    /// before ShowDialog, so that run leaves Replace checked.
    /// </summary>
    private bool _FirstTimeShowing = true;
    /// <summary>
    /// Set on each text edit and cleared by both Switch methods, so a valid unique name selects
    /// Rename only once per edit.
    /// </summary>
    private bool _NeedToSwitchToRename = true;

    public FrmTemplateOverwrite()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblWarningMessage = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.rbnReplaceTemplates = new System.Windows.Forms.RadioButton();
            this.rbnRenameImportFolder = new System.Windows.Forms.RadioButton();
            this.edtFolderName = new System.Windows.Forms.TextBox();
            this.lblCategoryExists = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblWarningMessage
            // 
            this.lblWarningMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWarningMessage.Location = new System.Drawing.Point(9, 11);
            this.lblWarningMessage.Name = "lblWarningMessage";
            this.lblWarningMessage.Size = new System.Drawing.Size(503, 35);
            this.lblWarningMessage.TabIndex = 0;
            this.lblWarningMessage.Text = "The template category you are importing (\"{0}\") already exists.";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(356, 139);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(438, 139);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            // 
            // rbnReplaceTemplates
            // 
            this.rbnReplaceTemplates.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rbnReplaceTemplates.Checked = true;
            this.rbnReplaceTemplates.Location = new System.Drawing.Point(33, 48);
            this.rbnReplaceTemplates.Name = "rbnReplaceTemplates";
            this.rbnReplaceTemplates.Size = new System.Drawing.Size(476, 39);
            this.rbnReplaceTemplates.TabIndex = 1;
            this.rbnReplaceTemplates.TabStop = true;
            this.rbnReplaceTemplates.Text = "Replace templates in this folder if they have the same name as templates I\'m impo" +
                "rting.";
            this.rbnReplaceTemplates.Click += new System.EventHandler(this.OptionsChanged);
            // 
            // rbnRenameImportFolder
            // 
            this.rbnRenameImportFolder.Location = new System.Drawing.Point(33, 92);
            this.rbnRenameImportFolder.Name = "rbnRenameImportFolder";
            this.rbnRenameImportFolder.Size = new System.Drawing.Size(228, 24);
            this.rbnRenameImportFolder.TabIndex = 2;
            this.rbnRenameImportFolder.Text = "Rename the import folder:";
            this.rbnRenameImportFolder.Click += new System.EventHandler(this.OptionsChanged);
            // 
            // edtFolderName
            // 
            this.edtFolderName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.edtFolderName.Location = new System.Drawing.Point(218, 96);
            this.edtFolderName.Name = "edtFolderName";
            this.edtFolderName.Size = new System.Drawing.Size(295, 20);
            this.edtFolderName.TabIndex = 3;
            this.edtFolderName.Text = "";
            this.edtFolderName.TextChanged += new System.EventHandler(this.edtFolderName_TextChanged);
            // 
            // lblCategoryExists
            // 
            this.lblCategoryExists.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCategoryExists.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblCategoryExists.Location = new System.Drawing.Point(219, 120);
            this.lblCategoryExists.Name = "lblCategoryExists";
            this.lblCategoryExists.Size = new System.Drawing.Size(291, 18);
            this.lblCategoryExists.TabIndex = 4;
            this.lblCategoryExists.Text = "(category exists)";
            // 
            // FrmTemplateOverwrite
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(521, 169);
            this.Controls.Add(this.edtFolderName);
            this.Controls.Add(this.rbnReplaceTemplates);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblWarningMessage);
            this.Controls.Add(this.lblCategoryExists);
            this.Controls.Add(this.rbnRenameImportFolder);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmTemplateOverwrite";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Category Exists";
            this.Load += new System.EventHandler(this.FrmTemplateOverwrite_Load);
            this.ResumeLayout(false);

        }
		#endregion

    public static CategoryOverwriteResponse GetCategoryOverwriteResponse(string[] rootCategoryNames, ref string categoryName)
    {
      FrmTemplateOverwrite form = new FrmTemplateOverwrite();
      form.edtFolderName.Text = categoryName;
      form.lblWarningMessage.Text = String.Format("The template category you are importing (\"{0}\") already exists.", categoryName);
		
      form.ExistingCategoryNames = rootCategoryNames;
      // Validating before ShowDialog makes the status label and OK state match the prefilled name;
      // if that name is in rootCategoryNames, the label reads "(category name exists)".
      form.OptionsChanged();
      if (form.ShowDialog() == DialogResult.Cancel)
        return CategoryOverwriteResponse.Cancel;
			
      // A checked Replace wins whatever the folder box holds.
      if (form.rbnReplaceTemplates.Checked)
        return CategoryOverwriteResponse.ReplaceTemplates;
			
			categoryName = form.edtFolderName.Text;
      return CategoryOverwriteResponse.RenameRootImportCategory;
    }

    private bool FolderNameIsValid(string folderName)
    {
      return folderName != "" && folderName != null;
    }

    private bool NameIsUnique(string folderName)
    {
      if (ExistingCategoryNames == null)
        return true;

      foreach (string categoryName in ExistingCategoryNames)
        if (String.Compare(categoryName, folderName, true) == 0)
          return false;

      return true;
    }

    private void SwitchToReplaceOption()
    {
      _NeedToSwitchToRename = false;
    }

    private void SwitchToRenameOption()
    {
      _NeedToSwitchToRename = false;
      rbnReplaceTemplates.Checked = false;
      rbnRenameImportFolder.Checked = true;
    }

    private void EnableDialogButton(bool folderNameIsValid, bool nameIsUnique)
    {
      // OK is always enabled with Replace; with Rename it needs a name that is both non-empty and
      // unique.
      bool okButtonEnabled = rbnReplaceTemplates.Checked || (folderNameIsValid && nameIsUnique); 
      btnOK.Enabled = okButtonEnabled;

      if (_FirstTimeShowing)
        _FirstTimeShowing = false;
    }

    private void OptionsChanged()
    {
      bool folderNameIsValid = FolderNameIsValid(edtFolderName.Text);
      bool nameIsUnique = NameIsUnique(edtFolderName.Text);
      // With existing names {"Common"}: "" shows the valid-name message, "common" shows that the
      // name exists, and "Common2" clears the label and, after the first run and on a fresh edit,
      // checks Rename.
      if (!folderNameIsValid)
      {
        SwitchToReplaceOption();
        lblCategoryExists.Text = "(specify a valid category name)";
      }
      else if (!nameIsUnique)
      {
        SwitchToReplaceOption();
        lblCategoryExists.Text = "(category name exists)";
      }
      else
      {
        lblCategoryExists.Text = "";
        if (!_FirstTimeShowing)
        { // Don't mess with radio buttons when dialog is first showing
          if (_NeedToSwitchToRename)
            SwitchToRenameOption();
        }
      }
      EnableDialogButton(folderNameIsValid, nameIsUnique);
    }

    /// <summary>
    /// Both radio Click events land here. Toggling an option re-validates without setting
    /// _NeedToSwitchToRename, so choosing Replace with a valid name is not undone.
    /// </summary>
    private void OptionsChanged(object sender, System.EventArgs e)
    {
      OptionsChanged();
    }
    private void FrmTemplateOverwrite_Load(object sender, System.EventArgs e)
    {
    }

    private void edtFolderName_TextChanged(object sender, System.EventArgs e)
    {
      // The flag is set before validating so that a name which becomes valid moves the selection
      // to Rename.
      _NeedToSwitchToRename = true;
      OptionsChanged();
    }
	}
}
