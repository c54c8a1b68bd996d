namespace Refactor_MakeIdUnique
{
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.Refactor.Core;

    partial class MakeIdUniquePlugIn
    {
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpMakeIdUnique = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeIdUnique)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpMakeIdUnique
            // 
            this.rpMakeIdUnique.ActionHintText = "$MakeIdUnique";
            this.rpMakeIdUnique.AutoActivate = true;
            this.rpMakeIdUnique.AutoUndo = true;
            this.rpMakeIdUnique.Description = "$Makes an ID unique. Available on tags with IDs that conflict with another tag’s" +
                " ID.";
            this.rpMakeIdUnique.ProviderName = "Make ID Unique";
            this.rpMakeIdUnique.Register = true;
            this.rpMakeIdUnique.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpMakeIdUnique_LanguageSupported);
            this.rpMakeIdUnique.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMakeIdUnique_Apply);
            this.rpMakeIdUnique.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpMakeIdUnique_HidePreview);
            this.rpMakeIdUnique.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMakeIdUnique_CheckAvailability);
            this.rpMakeIdUnique.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMakeIdUnique_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeIdUnique)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #region Component Designer variables
        RefactoringProvider rpMakeIdUnique;
        #endregion
    }
}
