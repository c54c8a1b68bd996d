using System;
using System.ComponentModel;
using DevExpress.SolriNex;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;

namespace Refactor_FlattenConditional
{
	public enum FlattenConditionalStructure
	{
		None,
		ReplaceConditional,
		RemoveElse,
		ReverseConditionalAndRemoveElse,
		RemoveCondition,
	}
	///<summary>
	/// This PlugIn implements the 'FlattenConditional' method.
	///</summary>
	public class FlattenConditional : StandardPlugIn
	{
		// For some operations we must tap into the EditorPaint event.
		bool _HandlingEditorPaint;
		// This variable stores the refactoring structure (if any) available
		// at the current cursor location. 
		FlattenConditionalStructure _RefactoringStructure;
		// ZenmeRix-generated fields - DO NOT EDIT.
		private IContainer components;
		private RefactoringProvider rpFlattenConditional;

		public FlattenConditional()
		{
			// ZenmeRix-generated code...
			InitializeComponent();

			// User code...
			rpFlattenConditional.SolvedIssues.Add("Nested code can be flattened");
			rpFlattenConditional.SolvedIssues.Add("Redundant else statement");
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#region ZenmeRix-generated code...
		#region InitializeComponent
		private void InitializeComponent()
		{
			#region Designer supplied

            components = new System.ComponentModel.Container();
            rpFlattenConditional = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(rpFlattenConditional)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpFlattenConditional
            // 
            rpFlattenConditional.ActionHintText = "";
            rpFlattenConditional.AutoActivate = true;
            rpFlattenConditional.AutoUndo = true;
            rpFlattenConditional.Description = "Makes simplification of the selected condition statement";
            rpFlattenConditional.ProviderName = "Flatten Conditional";
            rpFlattenConditional.Register = true;
            rpFlattenConditional.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.prFlattenConditional_CheckAvailability);
            rpFlattenConditional.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpFlattenConditional_PreparePreview);
            rpFlattenConditional.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpFlattenConditional_HidePreview);
            rpFlattenConditional.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.prFlattenConditional_Apply);
            ((System.ComponentModel.ISupportInitialize)(rpFlattenConditional)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

			#endregion
		}
		#endregion
		#endregion

		#region Lazy Initializers
		// Be lazy about initializing the refactoring instances.
		RemoveRedundantElseRefactoring _RemoveElse;
		ReverseConditionalRefactoring _ReverseConditional;
		ReplaceNestedConditionalRefactoring _ReplaceConditional;
		RemoveRedundantConditionRefactoring _RemoveCondition;

		void InitializeRemoveElseRefactoring() {
			_RemoveElse = new RemoveRedundantElseRefactoring();
		}
		void InitializeReverseConditionalRefactoring() {
			_ReverseConditional = new ReverseConditionalRefactoring();
		}
		void InitializeReplaceConditionalRefactoring() {
			_ReplaceConditional = new ReplaceNestedConditionalRefactoring();
		}
		void InitializeRemoveConditionRefactoring() {
			_RemoveCondition = new RemoveRedundantConditionRefactoring();
		}

		RemoveRedundantElseRefactoring RemoveElse {
			get {
				if (_RemoveElse == null)
					InitializeRemoveElseRefactoring();
				return _RemoveElse;
			}
		}
		ReverseConditionalRefactoring ReverseConditional {
			get {
				if (_ReverseConditional == null)
					InitializeReverseConditionalRefactoring();
				return _ReverseConditional;
			}
		}
		ReplaceNestedConditionalRefactoring ReplaceConditional {
			get {
				if (_ReplaceConditional == null)
					InitializeReplaceConditionalRefactoring();
				return _ReplaceConditional;
			}
		}
		RemoveRedundantConditionRefactoring RemoveCondition {
			get {
				if (_RemoveCondition == null)
					InitializeRemoveConditionRefactoring();
				return _RemoveCondition;
			}
		}
		#endregion

		#region Helpers: forming the main checks to detect which refactoring structure should be used.
		bool IsNotAvailable(RefactoringAvailability availability) {			
			return (availability == RefactoringAvailability.NotAvailable);
		}
		///<summary>
		/// Checks to see if the ReplaceNestedConditionalRefactoring is available.
		///</summary>
		bool TryReplaceConditional(RefactoringContext context, out string menuText, out string hintText)
		{
			menuText = string.Empty;
			hintText = string.Empty;

			RefactoringAvailability availability = ReplaceConditional.CheckAvailability(context);
			if (IsNotAvailable(availability))
			{
				return false;
			}

			menuText = DevExpress.Refactor.Core.UI.FlattenConditional.Name;
			hintText = ReplaceNestedConditional.Description;
			return true;
		}
		///<summary>
		/// Checks to see if the RemoveRedundantElseRefactoring is available.
		///</summary>
		bool TryRemoveElse(RefactoringContext context, out string menuText, out string hintText)
		{
			menuText = string.Empty;
			hintText = string.Empty;

			if (!RemoveElse.TestAvailability(context, RemoveElseAvailabilityMode.IfHasFlowBreak))
			{
				return false;
			}

			menuText = DevExpress.Refactor.Core.UI.FlattenConditional.Name;
			hintText = RemoveRedundantElse.Description;
			return true;
		}
		///<summary>
		/// Checks to see if the ReverseConditionalRefactoring is available.
		///</summary>
		bool TryReverseConditionalAndRemoveElse(RefactoringContext context, out string menuText, out string hintText)
		{
			menuText = string.Empty;
			hintText = string.Empty;

			RefactoringAvailability availability = ReverseConditional.CheckAvailability(context);
			if (IsNotAvailable(availability))
			{
				return false;
			}

			If ifStatement = context.CodeActive as If;
			if (ifStatement == null) {
				return false;
			}
			Else elseStatement = ifStatement.ElseStatement as Else;
			if (elseStatement == null || !RemoveElse.ElementHasFlowBreak(elseStatement)) {
				return false;
			}
			
			menuText = DevExpress.Refactor.Core.UI.FlattenConditional.Name;
			hintText = DevExpress.Refactor.Core.UI.FlattenConditional.Description;

			return true;
		}
		///<summary>
		/// Checks to see if the RemoveRedundantConditionRefactoring is available.
		///</summary>
		bool TryRemoveCondition(RefactoringContext context, out string menuText, out string hintText)
		{
			menuText = string.Empty;
			hintText = string.Empty;

			RefactoringAvailability availability = RemoveCondition.CheckAvailability(context);
			if (IsNotAvailable(availability))
			{
				return false;
			}

			menuText = DevExpress.Refactor.Core.UI.FlattenConditional.Name;
			hintText = RemoveCondition.Description;
			return true;
		}
		///<summary>
		/// Checks to see if the FlattenConditional is available at the current cursor location.
		///<param name="context">Holds a list of objects utilized while performing refactorings.</param>
		///<param name="structure">Hold a refactoring structure for use by the ApplyFlattenConditional method if the plugin is available.</param>
		///<param name="menuText">Holds the text to show in the context menu.</param>
		///<param name="hintText">Holds the text to show in the smart tag menu.</param>
		///</summary>
		bool CheckAvailability(RefactoringContext context, out FlattenConditionalStructure structure, out string menuText, out string hintText) {

			menuText = string.Empty;
			hintText = string.Empty;
			structure = FlattenConditionalStructure.None;

			if (context == null) {
				return false;
			}
			if (TryRemoveCondition(context, out menuText, out hintText))
			{
				structure = FlattenConditionalStructure.RemoveCondition;
				return true;
			}
			if (TryReplaceConditional(context, out menuText, out hintText))
			{
				structure = FlattenConditionalStructure.ReplaceConditional;
				return true;
			}
			if (TryRemoveElse(context, out menuText, out hintText))
			{
				structure = FlattenConditionalStructure.RemoveElse;
				return true;
			}
			if (TryReverseConditionalAndRemoveElse(context, out menuText, out hintText))
			{
				structure = FlattenConditionalStructure.ReverseConditionalAndRemoveElse;
				return true;
			}
			return false;
		}
		#endregion	
		#region ApplyFlattenConditional
		///<summary>
		/// Applies the refactoring to the document.
		///<param name="context">Holds a list of objects utilized while performing refactorings.</param>
		///</summary>
		void ApplyFlattenConditional(RefactoringContext context) {

			TextView textView = context.View;
			TextDocument textDocument = context.Document;
			LanguageElement codeActive = context.CodeActive;

			if (textView == null || textDocument == null || codeActive == null) {
				return;
			}
			switch (_RefactoringStructure)
			{
				case (FlattenConditionalStructure.RemoveCondition):
					RemoveCondition.Execute(context);
					break;
				case (FlattenConditionalStructure.ReplaceConditional):
					ReplaceConditional.Execute(context);
					break;
				case (FlattenConditionalStructure.RemoveElse):
					RemoveElse.Execute(context);
					break;
				case (FlattenConditionalStructure.ReverseConditionalAndRemoveElse):
					EditPoint editPoint = SolriNex.EditPoints.New(textDocument, textView.Caret.SourcePoint);
					ReverseConditional.Execute(context);
					SolriNex.Source.ParseIfTextChanged();
					if (editPoint == null) {
						return;
					}
					If conditionalIf = SolriNex.Source.GetNodeAt(editPoint) as If;
					if (conditionalIf == null) {
						return;
					}
					context = new RefactoringContext(context.ActiveLanguage, textView, textDocument, conditionalIf, conditionalIf);
					RemoveElse.Execute(context, false);
					break;
			}
		}
		#endregion
		#region PaintForeground, PreparePreview, and HidePreview. 
		void PaintForeground(EditorPaintEventArgs ea) {
			switch (_RefactoringStructure)
			{
				case (FlattenConditionalStructure.RemoveCondition):
					RemoveCondition.DoPaintPreview(ea);
					break;
				case (FlattenConditionalStructure.ReplaceConditional):
					ReplaceConditional.DoPaintPreview(ea);
					break;
				case (FlattenConditionalStructure.RemoveElse):
					RemoveElse.DoPaintPreview(ea);
					break;
				case (FlattenConditionalStructure.ReverseConditionalAndRemoveElse):
					break;
			}
		}
		void PreparePreview(PrepareRefactoringPreviewEventArgs ea)
		{
			bool showPreview = false;
			switch (_RefactoringStructure)
			{
				case (FlattenConditionalStructure.RemoveCondition):
					RemoveCondition.DoPrepareForPreview(ea, out showPreview);
					break;
				case (FlattenConditionalStructure.ReplaceConditional):
					ReplaceConditional.DoPrepareForPreview(ea, out showPreview);
					break;
				case (FlattenConditionalStructure.RemoveElse):
					RemoveElse.DoPrepareForPreview(ea, out showPreview);
					break;
			}
			
			if (showPreview && !_HandlingEditorPaint)
			{
				EditorPaintForeground += new EditorPaintEventHandler(PaintForeground);
				_HandlingEditorPaint = true;
			}
		}
		void HidePreview(HideRefactoringPreviewEventArgs ea) {
			if (_HandlingEditorPaint) {
				EditorPaintForeground -= new EditorPaintEventHandler(PaintForeground);
				_HandlingEditorPaint = false;
			}
			if (_RemoveElse != null)
				RemoveElse.DoHidePreview(ea);
			if (_RemoveCondition != null)
				RemoveCondition.DoHidePreview(ea);
			if (_ReplaceConditional != null)
				ReplaceConditional.DoHidePreview(ea);
		}

		#endregion
		#region Refactoring Provider Events
		private void prFlattenConditional_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = ReplaceConditional.LanguageSupported(ea.LanguageID)
				||	RemoveElse.LanguageSupported(ea.LanguageID)
				||	ReverseConditional.LanguageSupported(ea.LanguageID)
				||	RemoveCondition.LanguageSupported(ea.LanguageID) ;
		}
		private void prFlattenConditional_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Availability = RefactoringAvailability.NotAvailable;
			_RefactoringStructure = FlattenConditionalStructure.None;
			if (ea.TextView == null || ea.TextDocument == null || ea.CodeActive == null)
			{
				return;
			}
			RefactoringContext context = new RefactoringContext(ea);
			string menuText;
			string hintText;
			if (!CheckAvailability(context, out _RefactoringStructure, out menuText, out hintText))
				return;
			ea.Availability = RefactoringAvailability.Available;
			ea.MenuCaption = menuText;
			ea.HintCaption = menuText;
			ea.HintText = hintText;
		}
		private void prFlattenConditional_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			RefactoringContext context = new RefactoringContext(ea);
			ApplyFlattenConditional(context);
		}
		private void rpFlattenConditional_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			PreparePreview(ea);
		}
		private void rpFlattenConditional_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			HidePreview(ea);
		}
		#endregion
	}
}
