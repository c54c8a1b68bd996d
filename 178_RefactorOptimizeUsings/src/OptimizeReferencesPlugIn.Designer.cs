#pragma warning disable 1591

namespace Refactor_OptimizeUsings
{
    partial class OptimizeReferencesPlugIn
    {
        /// <summary>
        /// Required by the Visual Studio .NET Component Designer
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region InitializeComponent
        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptimizeReferencesPlugIn));
            this.rpOptimizeUsings = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.cipRedundantNamespaceReferences = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
            this.rpSortReferences = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpOptimizeUsings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantNamespaceReferences)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpSortReferences)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpOptimizeUsings
            // 
            this.rpOptimizeUsings.ActionHintText = "$Optimize References";
            this.rpOptimizeUsings.AutoActivate = true;
            this.rpOptimizeUsings.AutoUndo = true;
            this.rpOptimizeUsings.Description = "$Optimizes list of usings";
            this.rpOptimizeUsings.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpOptimizeUsings.Image")));
            this.rpOptimizeUsings.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpOptimizeUsings.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpOptimizeUsings_LanguageSupported);
            this.rpOptimizeUsings.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpOptimizeUsings_Apply);
            this.rpOptimizeUsings.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpOptimizeUsings_HidePreview);
            this.rpOptimizeUsings.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpOptimizeUsings_CheckAvailability);
            this.rpOptimizeUsings.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpOptimizeUsings_PreparePreview);
            this.rpOptimizeUsings.NeedsSelection = false;
            this.rpOptimizeUsings.ProviderName = "Optimize Namespace References";
            this.rpOptimizeUsings.Register = true;
            this.rpOptimizeUsings.SupportsAsyncMode = true;
            // 
            // cipRedundantNamespaceReferences
            // 
            this.cipRedundantNamespaceReferences.Description = "The namespace reference is redundant and can be removed, which may improve readabi" +
                "lity.";
            this.cipRedundantNamespaceReferences.ProviderName = "Redundant namespace reference";
            this.cipRedundantNamespaceReferences.Register = true;
            this.cipRedundantNamespaceReferences.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipRedundantNamespaceReferences_CheckCodeIssues);
            // 
            // rpSortReferences
            // 
            this.rpSortReferences.ActionHintText = "Sort References";
            this.rpSortReferences.AutoActivate = true;
            this.rpSortReferences.AutoUndo = true;
            this.rpSortReferences.Description = "Sorts namespace references in the current file.";
            this.rpSortReferences.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpSortReferences.Image")));
            this.rpSortReferences.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpSortReferences.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSortReferences_Apply);
            this.rpSortReferences.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSortReferences_CheckAvailability);
            this.rpSortReferences.NeedsSelection = false;
            this.rpSortReferences.ProviderName = "Sort Namespace References";
            this.rpSortReferences.Register = true;
            this.rpSortReferences.SupportsAsyncMode = false;
            // 
            // OptimizeReferencesPlugIn
            // 
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.OptimizeReferencesPlugIn_OptionsChanged);
            this.TextDocumentDeactivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.OptimizeReferencesPlugIn_TextDocumentDeactivated);
            this.TextDocumentActivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.OptimizeReferencesPlugIn_TextDocumentActivated);
            this.AfterParse += new DevExpress.SolriNex.Core.AfterParseEventHandler(this.OptimizeReferencesPlugIn_AfterParse);
            this.AfterClosingSolution += new DevExpress.SolriNex.Core.DefaultHandler(this.OptimizeReferencesPlugIn_AfterClosingSolution);
            this.EditorPaintForeground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.OptimizeReferencesPlugIn_EditorPaintForeground);
            ((System.ComponentModel.ISupportInitialize)(this.rpOptimizeUsings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantNamespaceReferences)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpSortReferences)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        private DevExpress.Refactor.Core.RefactoringProvider rpOptimizeUsings;
        private DevExpress.SolriNex.Core.CodeIssueProvider cipRedundantNamespaceReferences;
        private DevExpress.Refactor.Core.RefactoringProvider rpSortReferences;
    }
}
