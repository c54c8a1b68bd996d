/*
 * Offers a code provider that adds a getter to a property that lacks one. Both the availability
 * check and the edit go to the shared helper with Accessor.Getter. InitializeComponent builds and
 * wires the provider when the plug-in is constructed, and Dispose releases the container that owns
 * it.
 */
using System.Drawing;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using System.ComponentModel;

namespace Code_Creation
{
	public class AddGetterPlugIn : StandardPlugIn
	{
		private IContainer components;
		private CodeProvider cpAddGetter;

		public AddGetterPlugIn()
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

		private void cpAddGetter_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// The helper decides availability on each check, and this handler only copies its
			// answer onto the event args.
			ea.Available = AddGetterSetterHelper.IsAvailable(ea,Accessor.Getter);
		}

		private void cpAddGetter_Apply(object sender, ApplyContentEventArgs ea)
		{
			AddGetterSetterHelper.Apply(ea,Accessor.Getter);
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AddSetterPlugIn));
			this.cpAddGetter = new CodeProvider(this.components);
			((ISupportInitialize)(this.cpAddGetter)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			this.cpAddGetter.ActionHintText = "Add Getter";
			this.cpAddGetter.AutoActivate = true;
			this.cpAddGetter.AutoUndo = true;
			this.cpAddGetter.Description = "Adds a new Getter accessor to this write-only property.";
			this.cpAddGetter.Image = ((Bitmap)(resources.GetObject("cpAddGetter.Image")));
			this.cpAddGetter.NeedsSelection = false;
			this.cpAddGetter.ProviderName = "Add Getter";
			this.cpAddGetter.Register = true;
			this.cpAddGetter.SupportsAsyncMode = false;
			this.cpAddGetter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddGetter_Apply);
			this.cpAddGetter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddGetter_CheckAvailability);
			((ISupportInitialize)(this.cpAddGetter)).EndInit();
			((ISupportInitialize)(this)).EndInit();
		}
	}
}
