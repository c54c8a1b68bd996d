using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using System;
using System.Drawing;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor;
using DevExpress.SolriNex.Core.Replacement;

namespace Refactor_MoveMembers
{
    partial class PushMemberDownPlugIn
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PushMemberDownPlugIn));
            DevExpress.SolriNex.Core.InsertionPoint insertionPoint1 = new DevExpress.SolriNex.Core.InsertionPoint();
            this.rpPushDown = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.tpPushDown = new DevExpress.SolriNex.PlugInCore.TargetPicker(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpPushDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPushDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpPushDown
            // 
            this.rpPushDown.ActionHintText = "Push Member Down";
            this.rpPushDown.AutoActivate = true;
            this.rpPushDown.AutoUndo = false;
            this.rpPushDown.CodeIssueMessage = null;
            this.rpPushDown.Description = "Moves this member with its dependencies to one of the selected descendants.";
            this.rpPushDown.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpPushDown.Image")));
            this.rpPushDown.NeedsSelection = false;
            this.rpPushDown.ProviderName = "Push Member Down";
            this.rpPushDown.Register = true;
            this.rpPushDown.SupportsAsyncMode = false;
            this.rpPushDown.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpPushDown_Apply);
            this.rpPushDown.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpPushDown_CheckAvailability);
            this.rpPushDown.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpPushDown_PreparePreview);
            // 
            // tpPushDown
            // 
            this.tpPushDown.BigHint = null;
            this.tpPushDown.Code = null;
            insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
            insertionPoint1.ArrowFillOpacity = ((byte)(30));
            insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
            insertionPoint1.LineColor = System.Drawing.Color.Red;
            insertionPoint1.LineOpacity = ((byte)(200));
            this.tpPushDown.InsertionPoint = insertionPoint1;
            this.tpPushDown.IsModalMode = true;
            this.tpPushDown.ShortcutsHint = null;
            this.tpPushDown.Canceled += new System.EventHandler(this.tpPushDown_Canceled);
            this.tpPushDown.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.tpPushDown_TargetSelected);
			((System.ComponentModel.ISupportInitialize)(this.rpPushDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPushDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpPushDown;
        private DevExpress.SolriNex.PlugInCore.TargetPicker tpPushDown;
    }
}
