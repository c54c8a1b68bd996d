namespace Code_Declare
{
    partial class AddMissingConstructorsPlugIn
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.SolriNex.Core.CodeProvider cpAddConstructors;
        private DevExpress.SolriNex.Core.CodeIssueProvider cipCanImplementBaseTypeConstructors;

        #region Component Designer generated code

        public AddMissingConstructorsPlugIn()
        {
            InitializeComponent();
            cpAddConstructors.CodeIssueMessage = "Can implement base type constructors";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddMissingConstructorsPlugIn));
            this.cpAddConstructors = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            this.cipCanImplementBaseTypeConstructors = new DevExpress.SolriNex.Core.CodeIssueProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpAddConstructors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanImplementBaseTypeConstructors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpAddConstructors
            // 
            this.cpAddConstructors.ActionHintText = "Add Constructors";
            this.cpAddConstructors.AutoActivate = true;
            this.cpAddConstructors.AutoUndo = true;
            this.cpAddConstructors.Description = "Adds base class constructors not implemented in this class.";
            this.cpAddConstructors.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpAddConstructors.Image")));
            this.cpAddConstructors.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.cpAddConstructors.NeedsSelection = false;
            this.cpAddConstructors.ProviderName = "Add Missing Constructors";
            this.cpAddConstructors.Register = true;
            this.cpAddConstructors.SupportsAsyncMode = false;
            this.cpAddConstructors.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddConstructors_Apply);
            this.cpAddConstructors.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddConstructors_CheckAvailability);
            // 
            // cipCanImplementBaseTypeConstructors
            // 
            this.cipCanImplementBaseTypeConstructors.Description = "The current type can implement constructors from a base type, which may be a sign" +
                " of incomplete code.";
            this.cipCanImplementBaseTypeConstructors.ProviderName = "Can implement base type constructors";
            this.cipCanImplementBaseTypeConstructors.Register = true;
            this.cipCanImplementBaseTypeConstructors.CheckCodeIssues += new DevExpress.SolriNex.Core.CheckCodeIssuesEventHandler(this.cipCanImplementBaseTypeConstructors_CheckCodeIssues);
            ((System.ComponentModel.ISupportInitialize)(this.cpAddConstructors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanImplementBaseTypeConstructors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion
    }
}
