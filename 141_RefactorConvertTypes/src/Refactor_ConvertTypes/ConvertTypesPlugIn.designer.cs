using System;
using System.ComponentModel;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;

namespace Refactor_ConvertTypes {
    partial class ConvertTypesPlugIn {
        private System.ComponentModel.IContainer components = null; // Required by the Visual Studio Designer

        private RefactoringProvider rpConvertToBuiltInType;
        private RefactoringProvider rpConvertToSystemType;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpConvertToBuiltInType = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpConvertToSystemType = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToBuiltInType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToSystemType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConvertToBuiltInType
            // 
            this.rpConvertToBuiltInType.ActionHintText = "$Convert Type";
            this.rpConvertToBuiltInType.AutoActivate = true;
            this.rpConvertToBuiltInType.AutoUndo = true;
            this.rpConvertToBuiltInType.Description = "$Converts a system type to a similar built-in type.";
            this.rpConvertToBuiltInType.ProviderName = "Convert to Built-in Type";
            this.rpConvertToBuiltInType.Register = true;
            this.rpConvertToBuiltInType.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpConvertToBuiltInType_HidePreview);
            this.rpConvertToBuiltInType.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToBuiltInType_PreparePreview);
            this.rpConvertToBuiltInType.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToBuiltInType_CheckAvailability);
            this.rpConvertToBuiltInType.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToBuiltInType_Apply);
            // 
            // rpConvertToSystemType
            // 
            this.rpConvertToSystemType.ActionHintText = "$Convert Type";
            this.rpConvertToSystemType.AutoActivate = true;
            this.rpConvertToSystemType.AutoUndo = true;
            this.rpConvertToSystemType.Description = "$Converts a built-in type to a similar system type.";
            this.rpConvertToSystemType.ProviderName = "Convert to System Type";
            this.rpConvertToSystemType.Register = true;
            this.rpConvertToSystemType.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpConvertToSystemType_HidePreview);
            this.rpConvertToSystemType.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToSystemType_PreparePreview);
            this.rpConvertToSystemType.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToSystemType_CheckAvailability);
            this.rpConvertToSystemType.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToSystemType_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToBuiltInType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToSystemType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
