namespace Refactor_MakeExtensionMethod{
    partial class MakeExtensionMethodPlugIn{
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
          this.components = new System.ComponentModel.Container();
          DevExpress.SolriNex.Core.InsertionPoint insertionPoint1 = new DevExpress.SolriNex.Core.InsertionPoint();
          this.rpMakeExtensionMethod = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
          this.tpMakeExtensionMethod = new DevExpress.SolriNex.PlugInCore.TargetPicker(this.components);
          ((System.ComponentModel.ISupportInitialize)(this.rpMakeExtensionMethod)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this.tpMakeExtensionMethod)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
          // 
          // rpMakeExtensionMethod
          // 
          this.rpMakeExtensionMethod.ActionHintText = "";
          this.rpMakeExtensionMethod.AutoActivate = true;
          this.rpMakeExtensionMethod.AutoUndo = false;
          this.rpMakeExtensionMethod.Description = "";
          this.rpMakeExtensionMethod.ProviderName = "Make Extension";
          this.rpMakeExtensionMethod.Register = true;
          this.rpMakeExtensionMethod.SupportsAsyncMode = false;
          this.rpMakeExtensionMethod.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpMakeExtensionMethod_LanguageSupported);
          this.rpMakeExtensionMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMakeExtensionMethod_CheckAvailability);
          this.rpMakeExtensionMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMakeExtensionMethod_Apply);
          // 
          // tpMakeExtensionMethod
          // 
          this.tpMakeExtensionMethod.BigHint = null;
          this.tpMakeExtensionMethod.IsModalMode = false;
          this.tpMakeExtensionMethod.ShortcutsHint = null;

          insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
          insertionPoint1.ArrowFillOpacity = 30;
          insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
          insertionPoint1.LineColor = System.Drawing.Color.Red;
          insertionPoint1.LineOpacity = 200;

          this.tpMakeExtensionMethod.InsertionPoint = insertionPoint1;
          this.tpMakeExtensionMethod.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.tpMakeExtensionMethod_TargetSelected);
          this.tpMakeExtensionMethod.Canceled += new System.EventHandler(this.tpMakeExtensionMethod_Canceled);
          ((System.ComponentModel.ISupportInitialize)(this.rpMakeExtensionMethod)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this.tpMakeExtensionMethod)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
        DevExpress.Refactor.Core.RefactoringProvider rpMakeExtensionMethod;
        DevExpress.SolriNex.PlugInCore.TargetPicker tpMakeExtensionMethod;
    }
}
