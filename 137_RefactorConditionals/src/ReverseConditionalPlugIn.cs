/*
 * Registers one refactoring provider that reverses a conditional and binds it, through a
 * BaseRefactoringWrapper, to a ReverseConditionalRefactoring object; the provider is built first
 * and the wrapper second.
 */
using System.ComponentModel;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Core;

using DevExpress.Refactor.Core;

namespace Refactor_Conditionals
{
	public class ReverseConditionalPlugIn : DevExpress.SolriNex.PlugInCore.StandardPlugIn
	{
		// ZenmeRix-generated code...
		#region InitializePlugIn
		public ReverseConditionalPlugIn()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

			// Initialize Refactoring Wrappers
			InitializeRefactoringWrappers();
		}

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

		#region Component Designer generated code
		/// <summary>
		/// Required by the Visual Studio .NET Component Designer
		/// It's contents may be modified in the code editor.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private DevExpress.Refactor.Core.RefactoringProvider rpReverseConditional;
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpReverseConditional = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpReverseConditional)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpReverseConditional
			// 
			this.rpReverseConditional.ActionHintText = "Reverse Conditional";
			this.rpReverseConditional.AutoActivate = true;
			this.rpReverseConditional.AutoUndo = true;
			this.rpReverseConditional.Description = "Inverts the logic in this conditional statement and swaps the If and Else blocks" +
				".";
			this.rpReverseConditional.ProviderName = "Reverse Conditional";
			this.rpReverseConditional.Register = true;
			((System.ComponentModel.ISupportInitialize)(this.rpReverseConditional)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#region Data Members...
		private BaseRefactoringWrapper _ReverseConditionalWrapper;
		private ReverseConditionalRefactoring _ReverseConditional;
		#endregion
		#region Initializers
		/// <summary>
		/// Must run after InitializeComponent, because rpReverseConditional is null until then.
		/// Reading the ReverseConditional property here is what first creates the refactoring
		/// object.
		/// </summary>
		private void InitializeRefactoringWrappers()
		{
			_ReverseConditionalWrapper = new BaseRefactoringWrapper(rpReverseConditional, ReverseConditional, true);
		}

		private void InitializeReverseConditionalRefactoring()
		{
			_ReverseConditional = new ReverseConditionalRefactoring();
		}
		#endregion

		#region Properties...
		/// <summary>
		/// Creates the refactoring on the first read and returns that same instance on every later
		/// read.
		/// </summary>
		private ReverseConditionalRefactoring ReverseConditional
		{
			get
			{
				// A null field means no instance exists yet, so it is created here before being
				// returned.
				if (_ReverseConditional == null)
					InitializeReverseConditionalRefactoring();
				return _ReverseConditional;
			}
		}
		#endregion
	}
}
