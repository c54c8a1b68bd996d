namespace Code_Inversion
{
  partial class ConvertToFunctionPlugIn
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
      if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertToFunctionPlugIn));
            this.cpConvertToFunction = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            this.cpConvertToProcedure = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpConvertToFunction)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpConvertToProcedure)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpConvertToFunction
            // 
            this.cpConvertToFunction.ActionHintText = "";
            this.cpConvertToFunction.AutoActivate = true;
            this.cpConvertToFunction.AutoUndo = true;
            this.cpConvertToFunction.Description = "Converts a method that returns void (or a Sub in VB) into a function that returns" +
    " an appropriate type.";
            this.cpConvertToFunction.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpConvertToFunction.Image")));
            this.cpConvertToFunction.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.cpConvertToFunction.NeedsSelection = false;
            this.cpConvertToFunction.ProviderName = "Convert to Function";
            this.cpConvertToFunction.Register = true;
            this.cpConvertToFunction.SupportsAsyncMode = false;
            this.cpConvertToFunction.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpConvertToFunction_Apply);
            this.cpConvertToFunction.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.cpConvertToFunction_HidePreview);
            this.cpConvertToFunction.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpConvertToFunction_CheckAvailability);
            this.cpConvertToFunction.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpConvertToFunction_PreparePreview);
            // 
            // cpConvertToProcedure
            // 
            this.cpConvertToProcedure.ActionHintText = "";
            this.cpConvertToProcedure.AutoActivate = true;
            this.cpConvertToProcedure.AutoUndo = true;
            this.cpConvertToProcedure.Description = "Converts a function that returns an object into a method that returns void (or a " +
    "Sub in VB).";
            this.cpConvertToProcedure.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpConvertToProcedure.Image")));
            this.cpConvertToProcedure.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.cpConvertToProcedure.NeedsSelection = false;
            this.cpConvertToProcedure.ProviderName = "Convert to Procedure";
            this.cpConvertToProcedure.Register = true;
            this.cpConvertToProcedure.SupportsAsyncMode = true;
            this.cpConvertToProcedure.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpConvertToProcedure_Apply);
            this.cpConvertToProcedure.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.cpConvertToProcedure_HidePreview);
            this.cpConvertToProcedure.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpConvertToProcedure_CheckAvailability);
            this.cpConvertToProcedure.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpConvertToProcedure_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpConvertToFunction)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpConvertToProcedure)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }

    #endregion

      private DevExpress.SolriNex.Core.CodeProvider cpConvertToFunction;
      private DevExpress.SolriNex.Core.CodeProvider cpConvertToProcedure;
  }
}
