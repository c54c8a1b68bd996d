namespace Code_Inversion
{
    using System.ComponentModel;
    using System.Drawing;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.UserControls;
    using DevExpress.Refactor.Core;
    using DevExpress.ZenmeRix;

    public partial class SwitchTypeCastingPlugIn : StandardPlugIn
    {
        // ZenmeRix-generated code...
        #region InitializePlugIn

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private DevExpress.SolriNex.Core.CodeProvider cpUserExplitTypeCast;
        private DevExpress.SolriNex.Core.CodeProvider cpUseImplicitTypecast;

        public SwitchTypeCastingPlugIn()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SwitchTypeCastingPlugIn));
            this.cpUserExplitTypeCast = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            this.cpUseImplicitTypecast = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpUserExplitTypeCast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpUseImplicitTypecast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpUserExplitTypeCast
            // 
            this.cpUserExplitTypeCast.ActionHintText = "Use Explicit Typecast";
            this.cpUserExplitTypeCast.AutoActivate = true;
            this.cpUserExplitTypeCast.AutoUndo = true;
            this.cpUserExplitTypeCast.Description = "Converts an \"as\" operator expression into an explicit typecast.";
            this.cpUserExplitTypeCast.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpUserExplitTypeCast.Image")));
            this.cpUserExplitTypeCast.NeedsSelection = false;
            this.cpUserExplitTypeCast.ProviderName = "Use Explicit Typecast";
            this.cpUserExplitTypeCast.Register = true;
            this.cpUserExplitTypeCast.SupportsAsyncMode = false;
            this.cpUserExplitTypeCast.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpUseExplicitTypecast_Apply);
            this.cpUserExplitTypeCast.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpUseExplicitTypecast_CheckAvailability);
            this.cpUserExplitTypeCast.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpUseExplicitTypecast_PreparePreview);
            // 
            // cpUseImplicitTypecast
            // 
            this.cpUseImplicitTypecast.ActionHintText = "Use Implicit Typecast";
            this.cpUseImplicitTypecast.AutoActivate = true;
            this.cpUseImplicitTypecast.AutoUndo = true;
            this.cpUseImplicitTypecast.Description = "Converts an explicit typecast into an \"as\" operator expression.";
            this.cpUseImplicitTypecast.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpUseImplicitTypecast.Image")));
            this.cpUseImplicitTypecast.NeedsSelection = false;
            this.cpUseImplicitTypecast.ProviderName = "Use Implicit Typecast";
            this.cpUseImplicitTypecast.Register = true;
            this.cpUseImplicitTypecast.SupportsAsyncMode = false;
            this.cpUseImplicitTypecast.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpUseImplicitTypecast_Apply);
            this.cpUseImplicitTypecast.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpUseImplicitTypecast_CheckAvailability);
            this.cpUseImplicitTypecast.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpUseImplicitTypecast_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpUserExplitTypeCast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpUseImplicitTypecast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion
    }
}
