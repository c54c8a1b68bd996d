/*
 * Offers a code provider that adds a setter to a property that lacks one. The availability check
 * and the edit are both passed to the shared helper with Accessor.Setter. InitializeComponent
 * creates and wires the provider during construction, and Dispose releases the component container
 * that owns it.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using System.ComponentModel;

namespace Code_Creation
{
	public class AddSetterPlugIn : StandardPlugIn
	{
		private IContainer components;
		private CodeProvider cpAddSetter;

		public AddSetterPlugIn()
		{
			InitializeComponent();
		}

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

		private void cpAddSetter_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// The helper also refuses a setter when the getter returns a readonly field; this
			// handler just stores its result.
			ea.Available = AddGetterSetterHelper.IsAvailable(ea, Accessor.Setter);
		}

		private void cpAddSetter_Apply(object sender, ApplyContentEventArgs ea)
		{
			AddGetterSetterHelper.Apply(ea, Accessor.Setter);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.cpAddSetter = new CodeProvider(this.components);
			((ISupportInitialize)(this.cpAddSetter)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			this.cpAddSetter.ActionHintText = "Add Setter";
			this.cpAddSetter.AutoActivate = true;
			this.cpAddSetter.AutoUndo = true;
			this.cpAddSetter.Description = "Adds a new Setter accessor to this read-only property.";
			this.cpAddSetter.ProviderName = "Add Setter";
			this.cpAddSetter.Register = true;
			this.cpAddSetter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddSetter_Apply);
			this.cpAddSetter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddSetter_CheckAvailability);
			((ISupportInitialize)(this.cpAddSetter)).EndInit();
			((ISupportInitialize)(this)).EndInit();
		}
	}
}
