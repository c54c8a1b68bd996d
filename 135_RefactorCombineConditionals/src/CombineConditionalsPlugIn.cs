/*
 * The constructor must call InitializeComponent first, because it creates the two providers the
 * wrappers are bound to. Each provider then gets its own BaseRefactoringWrapper paired with a new
 * refactoring instance. Keeping the wrappers in fields keeps them referenced for as long as the
 * plug-in exists.
 */
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;

namespace Refactor_CombineConditionals
{
	/// <summary>
	/// Hosts the Combine Conditionals and Consolidate Conditionals providers, each delegated to its
	/// refactoring through a BaseRefactoringWrapper, as the product modules load this assembly.
	/// </summary>
	public class CombineConditionalsPlugIn : StandardPlugIn
	{
		public CombineConditionalsPlugIn()
		{
			InitializeComponent();
			_CombineConditionalsWrapper = new BaseRefactoringWrapper(rpCombineConditionals, new CombineConditionalsRefactoring());
			_ConsolidateConditionalsWrapper = new BaseRefactoringWrapper(rpConsolidateConditionals, new ConsolidateConditionalsRefactoring());
		}

		#region Component Designer generated code
		private System.ComponentModel.IContainer components;
		private RefactoringProvider rpCombineConditionals;
		private RefactoringProvider rpConsolidateConditionals;
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpCombineConditionals = new RefactoringProvider(this.components);
			this.rpConsolidateConditionals = new RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpCombineConditionals)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpConsolidateConditionals)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.rpCombineConditionals.ProviderName = "Combine Conditionals";
			this.rpConsolidateConditionals.ProviderName = "Consolidate Conditionals";
			((System.ComponentModel.ISupportInitialize)(this.rpCombineConditionals)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpConsolidateConditionals)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		/// <summary>
		/// Hold the wrappers so they stay reachable alongside the providers they serve.
		/// </summary>
		private BaseRefactoringWrapper _CombineConditionalsWrapper;
		private BaseRefactoringWrapper _ConsolidateConditionalsWrapper;
	}
}
