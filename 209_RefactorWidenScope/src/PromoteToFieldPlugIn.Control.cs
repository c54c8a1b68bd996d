/*
 * Builds the plug-in's designer components: a refactoring provider, "Widen Scope (promote to
 * field)", whose availability, preview, hide-preview and apply events go to handlers in the other
 * part of the class, and a modal target picker whose selected and canceled events do the same.
 * InitializeComponent must run before LoadUserInterfaceText, which overwrites the designer's
 * placeholder texts with shared UI strings.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
 
namespace Refactor_WidenScope
{
	public partial class PromoteToFieldPlugIn : StandardPlugIn
	{
		public PromoteToFieldPlugIn()
		{
		    InitializeComponent();
		    LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
		    rpPromoteToField.DisplayName =
			    DevExpress.Refactor.Core.UI.WidenScopePromoteToField.Name;
		    rpPromoteToField.Description =
			    DevExpress.Refactor.Core.UI.WidenScopePromoteToField.Description;
		    rpPromoteToField.ActionHintText =
		        DevExpress.Refactor.Core.UI.WidenScopePromoteToField.ActionHintText;
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#region GeneratedCode

	    private System.ComponentModel.IContainer components;

	    private RefactoringProvider rpPromoteToField;
	    private TargetPicker tpPromoteToField;

	    private void InitializeComponent()
	    {
	        components = new System.ComponentModel.Container();
	        rpPromoteToField = new DevExpress.Refactor.Core.RefactoringProvider(components);
	        tpPromoteToField = new DevExpress.SolriNex.PlugInCore.TargetPicker(components);
	        ((System.ComponentModel.ISupportInitialize)(rpPromoteToField)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(tpPromoteToField)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
	        // 
	        // rpPromoteToField
	        // 
	        this.rpPromoteToField.ActionHintText = "$Promote to Field";
	        this.rpPromoteToField.AutoActivate = true;
	        this.rpPromoteToField.AutoUndo = false;
	        this.rpPromoteToField.Description = "$Converts a local variable to a field variable.";
	        this.rpPromoteToField.ProviderName = "Widen Scope (promote to field)";
	        this.rpPromoteToField.Register = true;
	        this.rpPromoteToField.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpPromoteToField_CheckAvailability);
	        this.rpPromoteToField.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpPromoteToField_ShowPreview);
	        this.rpPromoteToField.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpPromoteToField_HidePreview);
	        this.rpPromoteToField.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpPromoteToField_Apply);
	        // 
	        // tpPromoteToField
	        // 
	        this.tpPromoteToField.BigHint = null;
	        this.tpPromoteToField.IsModalMode = true;
	        this.tpPromoteToField.ShortcutsHint = null;
	        this.tpPromoteToField.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.tpPromoteToField_TargetSelected);
	        this.tpPromoteToField.Canceled += new System.EventHandler(this.tpPromoteToField_Canceled);
	        // 
	        // PromoteToFieldPlugIn
	        // 
	        ((System.ComponentModel.ISupportInitialize)(rpPromoteToField)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(tpPromoteToField)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
	    }

	    #endregion
	}
}
