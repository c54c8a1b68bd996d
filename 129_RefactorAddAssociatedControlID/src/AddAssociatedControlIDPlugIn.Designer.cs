namespace Refactor_AddAssociatedControlID
{
    partial class AddAssociatedControlIdPlugIn
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpAddAssociatedControlID = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpAddAssociatedControlID)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpAddAssociatedControlID
            // 
            this.rpAddAssociatedControlID.ActionHintText = "$AddAssociatedControlID";
            this.rpAddAssociatedControlID.AutoActivate = true;
            this.rpAddAssociatedControlID.AutoUndo = false;
            this.rpAddAssociatedControlID.Description = "$Adds to Label control \"AssociatedControlID\" attribute that when set automatically" +
                " sets focus to the associated control if you click on the label.";
            this.rpAddAssociatedControlID.ProviderName = "Add AssociatedControlID Attribute";
            this.rpAddAssociatedControlID.Register = true;
            this.rpAddAssociatedControlID.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpAddAssociatedControlID_Apply);
            this.rpAddAssociatedControlID.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpAddAssociatedControlID_HidePreview);
            this.rpAddAssociatedControlID.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpAddAssociatedControlID_CheckAvailability);
            this.rpAddAssociatedControlID.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpAddAssociatedControlID_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpAddAssociatedControlID)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion

        private DevExpress.SolriNex.Core.CodeProvider rpAddAssociatedControlID;
    }
}
