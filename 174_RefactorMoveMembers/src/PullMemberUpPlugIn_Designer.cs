/*
 * Creates the refactoring provider and the modal target picker, sets their texts and
 * insertion-point colors, and wires their events to the handlers in the plug-in class.
 */
namespace Refactor_MoveMembers
{
    partial class PullMemberUpPlugIn
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.Refactor.Core.RefactoringProvider rpPullUp;
		private DevExpress.SolriNex.PlugInCore.TargetPicker tpPullUp;

		#region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PullMemberUpPlugIn));
			DevExpress.SolriNex.Core.InsertionPoint insertionPoint1 = new DevExpress.SolriNex.Core.InsertionPoint();
			this.rpPullUp = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.tpPullUp = new DevExpress.SolriNex.PlugInCore.TargetPicker(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpPullUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPullUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpPullUp
			// 
			this.rpPullUp.ActionHintText = "Pull Member Up";
			this.rpPullUp.AutoActivate = true;
			this.rpPullUp.AutoUndo = false;
			this.rpPullUp.CodeIssueMessage = null;
			this.rpPullUp.Description = "Moves this member with its dependencies to the selected base type.";
			this.rpPullUp.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpPullUp.Image")));
			this.rpPullUp.NeedsSelection = false;
			this.rpPullUp.ProviderName = "Pull Member Up";
			this.rpPullUp.Register = true;
			this.rpPullUp.SupportsAsyncMode = true;
			this.rpPullUp.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpPullUp_Apply);
			this.rpPullUp.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpPullUp_CheckAvailability);
			this.rpPullUp.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpPullUp_PreparePreview);
			// 
			// tpPullUp
			// 
			this.tpPullUp.BigHint = null;
			this.tpPullUp.Code = null;
			insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint1.ArrowFillOpacity = ((byte)(30));
			insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint1.LineColor = System.Drawing.Color.Red;
			insertionPoint1.LineOpacity = ((byte)(200));
			this.tpPullUp.InsertionPoint = insertionPoint1;
			this.tpPullUp.IsModalMode = true;
			this.tpPullUp.ShortcutsHint = null;
			this.tpPullUp.Canceled += new System.EventHandler(this.tpPullUp_Canceled);
			this.tpPullUp.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.tpPullUp_TargetSelected);
			((System.ComponentModel.ISupportInitialize)(this.rpPullUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPullUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
    }
}
