namespace Refactor_EncapsulateMember
{
    partial class EncapsulateMemberPlugIn
    {
        public EncapsulateMemberPlugIn()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// This method is required for lightweight plugins. It informs the 
        /// system about which assemblies to search to find any required
        /// design-time assemblies for your add-in. Do not modify the contents 
        /// of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncapsulateMemberPlugIn));
            DevExpress.SolriNex.Core.InsertionPoint insertionPoint1 = new DevExpress.SolriNex.Core.InsertionPoint();
            this.rpEncapsulateProperty = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.targetPicker = new DevExpress.SolriNex.PlugInCore.TargetPicker(this.components);
            this.rpEncapsulateMethod = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpEncapsulateEvent = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateEvent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpEncapsulateProperty
            // 
            this.rpEncapsulateProperty.ActionHintText = "Encapsulate Property";
            this.rpEncapsulateProperty.AutoActivate = true;
            this.rpEncapsulateProperty.AutoUndo = false;
            this.rpEncapsulateProperty.CodeIssueMessage = null;
            this.rpEncapsulateProperty.Description = "Encapsulates a property of a field, providing read and write accessors.";
            this.rpEncapsulateProperty.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpEncapsulateProperty.Image")));
            this.rpEncapsulateProperty.NeedsSelection = false;
            this.rpEncapsulateProperty.ProviderName = "Encapsulate Property";
            this.rpEncapsulateProperty.Register = true;
            this.rpEncapsulateProperty.SupportsAsyncMode = false;
            this.rpEncapsulateProperty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpEncapsulateProperty_Apply);
            this.rpEncapsulateProperty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpEncapsulateProperty_CheckAvailability);
            // 
            // targetPicker
            // 
            this.targetPicker.BigHint = null;
            this.targetPicker.Code = null;
            insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
            insertionPoint1.ArrowFillOpacity = 30;
            insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
            insertionPoint1.LineColor = System.Drawing.Color.Red;
            insertionPoint1.LineOpacity = 200;
            this.targetPicker.InsertionPoint = insertionPoint1;
            this.targetPicker.IsModalMode = true;
            this.targetPicker.ShortcutsHint = null;
            this.targetPicker.Canceled += new System.EventHandler(this.targetPicker_Canceled);
            this.targetPicker.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.targetPicker_TargetSelected);
            // 
            // rpEncapsulateMethod
            // 
            this.rpEncapsulateMethod.ActionHintText = "Encapsulate Method";
            this.rpEncapsulateMethod.AutoActivate = true;
            this.rpEncapsulateMethod.AutoUndo = false;
            this.rpEncapsulateMethod.CodeIssueMessage = null;
            this.rpEncapsulateMethod.Description = "Encapsulates a method of a field.";
            this.rpEncapsulateMethod.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpEncapsulateMethod.Image")));
            this.rpEncapsulateMethod.NeedsSelection = false;
            this.rpEncapsulateMethod.ProviderName = "Encapsulate Method";
            this.rpEncapsulateMethod.Register = true;
            this.rpEncapsulateMethod.SupportsAsyncMode = false;
            this.rpEncapsulateMethod.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpEncapsulateMethod_LanguageSupported);
            this.rpEncapsulateMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpEncapsulateMethod_Apply);
            this.rpEncapsulateMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpEncapsulateMethod_CheckAvailability);
            // 
            // rpEncapsulateEvent
            // 
            this.rpEncapsulateEvent.ActionHintText = "Encapsulate Event";
            this.rpEncapsulateEvent.AutoActivate = true;
            this.rpEncapsulateEvent.AutoUndo = false;
            this.rpEncapsulateEvent.CodeIssueMessage = null;
            this.rpEncapsulateEvent.Description = "Encapsulates an event of a field, providing add and remove accessors.";
            this.rpEncapsulateEvent.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpEncapsulateEvent.Image")));
            this.rpEncapsulateEvent.NeedsSelection = false;
            this.rpEncapsulateEvent.ProviderName = "Encapsulate Event";
            this.rpEncapsulateEvent.Register = true;
            this.rpEncapsulateEvent.SupportsAsyncMode = false;
            this.rpEncapsulateEvent.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpEncapsulateEvent_LanguageSupported);
            this.rpEncapsulateEvent.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpEncapsulateEvent_Apply);
            this.rpEncapsulateEvent.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpEncapsulateEvent_CheckAvailability);
            // 
            // EncapsulateMemberPlugIn
            // 
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.EncapsulateMemberPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateEvent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpEncapsulateProperty;
        private DevExpress.SolriNex.PlugInCore.TargetPicker targetPicker;
        private DevExpress.Refactor.Core.RefactoringProvider rpEncapsulateMethod;
        private DevExpress.Refactor.Core.RefactoringProvider rpEncapsulateEvent;
    }
}
