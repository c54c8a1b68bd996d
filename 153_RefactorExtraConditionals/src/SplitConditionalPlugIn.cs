/*
 * InitializeComponent must run first because it creates the provider. The constructor then binds
 * the provider to a new BreakApartConditionalRefactoring through a wrapper.
 */
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;

namespace Refactor_ExtraConditionals
{
	/// <summary>
	/// Hosts the Split Conditional provider, delegated to BreakApartConditionalRefactoring through a
	/// BaseRefactoringWrapper, as the product modules load this assembly.
	/// </summary>
	public class SplitConditionalPlugIn : StandardPlugIn
	{
		public SplitConditionalPlugIn()
		{
			InitializeComponent();
			_SplitConditionalWrapper = new BaseRefactoringWrapper(rpSplitConditional, new BreakApartConditionalRefactoring());
		}

		#region Component Designer generated code
		private System.ComponentModel.IContainer components;
		private RefactoringProvider rpSplitConditional;
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpSplitConditional = new RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpSplitConditional)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.rpSplitConditional.ProviderName = "Split Conditional";
			((System.ComponentModel.ISupportInitialize)(this.rpSplitConditional)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		/// <summary>
		/// Keeps the wrapper referenced as long as the plug-in exists.
		/// </summary>
		private BaseRefactoringWrapper _SplitConditionalWrapper;
	}
}
