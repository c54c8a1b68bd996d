/*
 * Plug-in that registers a refactoring provider for removing assignments to value parameters and
 * drives a RemoveRefactoring object through availability checks, preview and apply. A
 * RemoveRefactoring is created when a text document is activated and dropped when it is
 * deactivated; the availability and apply handlers return early while it is null. Preview
 * subscribes to the editor's foreground paint event once, marking each range from ReferenceRanges
 * with an insert symbol and a strike-through, and shows the declaration code in a preview window;
 * hiding undoes both. Apply runs Execute inside a log level and a parent undo unit.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;

namespace Refactor_Temps.SplitTemporaryVariable
{
	public class RemoveAssignmentsToParameters : StandardPlugIn
	{
	
		#region Fields
		
		/// <summary>
		/// Recreated on each document activation and set to null on deactivation.
		/// </summary>
		private RemoveRefactoring _Refactoring;
		private RefactoringProvider rpRemoveAssignmentsToParameters;
		private ActionHint ahRemove;
		private IContainer components;
		private CodePreviewWindow _CodePreviewWindow;
		
		/// <summary>
		/// Prevents subscribing the paint handler twice and tells HidePreview whether to
		/// unsubscribe.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		/// <summary>
		/// Shared between the preview handlers and the painter; null whenever no preview is shown.
		/// </summary>
		private ArrayList _RangesToPreview;

		#endregion

		#region Constructors
		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes into the
		/// provider it creates.
		/// </summary>
		public RemoveAssignmentsToParameters()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}
		#endregion

		#region private Methods
		/// <summary>
		/// Overwrites the designer-set description, name and hint text with values from the UI
		/// resource class.
		/// </summary>
		private void LoadUserInterfaceText()
		{
			rpRemoveAssignmentsToParameters.Description = DevExpress.Refactor.Core.UI.RemoveAssignmentsToParameters.Description;
			rpRemoveAssignmentsToParameters.DisplayName = DevExpress.Refactor.Core.UI.RemoveAssignmentsToParameters.Name;
			rpRemoveAssignmentsToParameters.ActionHintText = DevExpress.Refactor.Core.UI.RemoveAssignmentsToParameters.ActionHintText;
		}
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();


		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
			
		}
		
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpRemoveAssignmentsToParameters = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.ahRemove = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveAssignmentsToParameters)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ahRemove)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpRemoveAssignmentsToParameters
			// 
			this.rpRemoveAssignmentsToParameters.ActionHintText = "";
			this.rpRemoveAssignmentsToParameters.AutoActivate = true;
			this.rpRemoveAssignmentsToParameters.AutoUndo = false;
			this.rpRemoveAssignmentsToParameters.Description = "$Removes assignments to value parameters, declaring a new local at the first assi" +
    "gnment.";
			this.rpRemoveAssignmentsToParameters.ProviderName = "Remove Assignments to Parameter";
			this.rpRemoveAssignmentsToParameters.Register = true;
			this.rpRemoveAssignmentsToParameters.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveAssignmentsToParameters_CheckAvailability);
			this.rpRemoveAssignmentsToParameters.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveAssignmentsToParameters_PreparePreview);
			this.rpRemoveAssignmentsToParameters.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRemoveAssignmentsToParameters_HidePreview);
			this.rpRemoveAssignmentsToParameters.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpRemoveAssignmentsToParameters_LanguageSupported);
			this.rpRemoveAssignmentsToParameters.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveAssignmentsToParameters_Execute);
			// 
			// ahRemove
			// 
			this.ahRemove.Color = System.Drawing.Color.Red;
			this.ahRemove.Feature = null;
			this.ahRemove.OptionsPath = null;
			this.ahRemove.ResetDisplayCountOnStartup = false;
			this.ahRemove.Text = "$Remove Assignments";
			this.TextDocumentActivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.RemoveAssignmentToParametersPlugIn_TextDocumentActivated);
			this.TextDocumentDeactivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.RemoveAssignmentToParametersPlugIn_TextDocumentDeactivated);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveAssignmentsToParameters)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ahRemove)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		
		/// <summary>
		/// The parent undo unit makes the refactoring's edits undo as one step. Exceptions are
		/// logged and not rethrown; the log level is lowered and the unit committed in finally,
		/// even after a failure.
		/// </summary>
		private void ApplyRefactoring()
		{
			DevExpress.Refactor.Diagnostics.Log.IncreaseLevel("Remove Assignments to Parameters");
			DevExpress.SolriNex.Interop.OLE.Helpers.ParentUndoUnit unit = SolriNex.UndoStack.OpenParentUnit("Remove Assignments to Parameters", true);
			try
			{
				_Refactoring.Execute();
			}
			catch(Exception ex)
			{
				DevExpress.Refactor.Diagnostics.Log.SendException("Remove Assignments to Parameters refactoring has failed!", ex);
			}
			finally
			{
				DevExpress.Refactor.Diagnostics.Log.DecreaseLevel();
				if (unit != null)
					SolriNex.UndoStack.CommitParentUnit(unit);
			}
		}
		/// <summary>
		/// Reports support for the CSharp, C/C++ and Basic language IDs only; any other ID leaves
		/// Handled false.
		/// </summary>
		private void rpRemoveAssignmentsToParameters_LanguageSupported(DevExpress.SolriNex.Core.LanguageSupportedEventArgs ea)
		{
			ea.Handled = false;

			if (ea.LanguageID == "CSharp")
			{
				ea.Handled = true;
				return;
			}

			if (ea.LanguageID == "C/C++") 
			{
				ea.Handled = true; 
				return;
			}

			if (ea.LanguageID == "Basic")
			{
				ea.Handled = true; 
			}
		}

		/// <summary>
		/// Starts at None and becomes Available only when a member is active, the caret is on an
		/// assignment or parameter, and the refactoring reports IsAvailable after Initialize(true).
		/// Any exception during the checks also yields None.
		/// </summary>
		private void rpRemoveAssignmentsToParameters_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Availability = RefactoringAvailability.None;
			if (_Refactoring == null)
				return;
			if (SolriNex.Source == null)
				return;
			try
			{
				LanguageElement mi = InformationUtils.GetActiveMember(ea.CodeActive);
				if (mi != null && InformationUtils.CaretIsOnAssignmentOrParameter(ea.CodeActive, ea.Caret))
				{
					_Refactoring.Initialize(true);
					if (_Refactoring.IsAvailable)
						ea.Availability = RefactoringAvailability.Available;
				}
			}
			catch 
			{
				ea.Availability = RefactoringAvailability.None;
			}
		}
		
		/// <summary>
		/// The provider stays activated for the whole apply and is deactivated in finally, even if
		/// ApplyRefactoring throws.
		/// </summary>
		private void rpRemoveAssignmentsToParameters_Execute(object sender, ApplyRefactoringEventArgs ea)
		{
			if (_Refactoring != null)
			{
				rpRemoveAssignmentsToParameters.Activate();
				try
				{
					ApplyRefactoring();
				}
				finally
				{
					rpRemoveAssignmentsToParameters.Deactivate();
				}
			}
		}
		private void RemoveAssignmentToParametersPlugIn_TextDocumentDeactivated(DevExpress.SolriNex.Core.TextDocumentEventArgs e)
		{
			_Refactoring = null;
		}
		private void RemoveAssignmentToParametersPlugIn_TextDocumentActivated(DevExpress.SolriNex.Core.TextDocumentEventArgs e)
		{
			_Refactoring = new RemoveRefactoring();
		}
		
		
		/// <summary>
		/// Anchors the window at the start of the declaration range and fills it with the
		/// declaration code.
		/// </summary>
		private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea)
		{
			_CodePreviewWindow = new CodePreviewWindow(ea.TextView, _Refactoring.DeclarationRange.Start, true);
			_CodePreviewWindow.AddCode(_Refactoring.DeclarationCode);
			_CodePreviewWindow.ShowPreview();
		}

		/// <summary>
		/// Does nothing without an active member or ranges to show. The ranges are invalidated
		/// before the window opens so the marked areas repaint with the new marks.
		/// </summary>
		private void rpRemoveAssignmentsToParameters_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{			
			DevExpress.SolriNex.StructuralParser.LanguageElement mi = InformationUtils.GetActiveMember(ea.CodeActive);
			if (mi == null)
				return;
			_RangesToPreview = _Refactoring.ReferenceRanges;
			if(_RangesToPreview == null || _RangesToPreview.Count == 0)
				return;
			
			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			CreateCodePreviewWindow(ea);
		}
		
		/// <summary>
		/// Invalidates before clearing _RangesToPreview, since InvalidatePreviews needs the ranges
		/// to know which areas to repaint; clearing them afterwards also stops the painter.
		/// </summary>
		private void rpRemoveAssignmentsToParameters_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if (_CodePreviewWindow != null)
			{
				_CodePreviewWindow.HidePreview();
				_CodePreviewWindow = null;
			}

			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground -= new DevExpress.SolriNex.Core.EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			_RangesToPreview = null; // is used in painter
		}
		
		/// <summary>
		/// Grows each range's rectangle by two space widths on the left and right and one line
		/// height above and below; with SpaceWidth 7 and LineHeight 16, each side gains 14 and 16
		/// pixels.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			if(_RangesToPreview == null)
				return;
			int spaceWidth = ea.TextView.SpaceWidth * 2;
			int height = ea.TextView.LineHeight;
			for(int index = 0; index < _RangesToPreview.Count; index++)
			{
				System.Drawing.Rectangle rect = ea.TextView.GetRectangleFromRange((SourceRange)(_RangesToPreview[index]));
				rect.Inflate(spaceWidth, height);
				ea.TextView.Invalidate(rect);				
			}
		
		}
		
		/// <summary>
		/// For each range, draws an insert symbol at its Top point and strikes through the whole
		/// range; both painters are disposed when painting ends.
		/// </summary>
		private void EventNexus_EditorPaintForeground(DevExpress.SolriNex.Core.EditorPaintEventArgs ea)
		{
			if(_RangesToPreview == null)
				return;
			using(DevExpress.SolriNex.Core.InsertSymbol symbolPainter = new DevExpress.SolriNex.Core.InsertSymbol())
			using(DevExpress.SolriNex.Core.StrikeThrough striker = new DevExpress.SolriNex.Core.StrikeThrough())
			{
				symbolPainter.TextView = ea.TextView;
				symbolPainter.FillColor = DevExpress.Refactor.Core.RefactorColors.InsertSymbol;

				striker.TextView = ea.TextView;
				striker.FillColor = DevExpress.Refactor.Core.RefactorColors.StrikeThrough;

				for(int index = 0; index < _RangesToPreview.Count; index++)
				{
					SourceRange range = (SourceRange)(_RangesToPreview[index]);
					symbolPainter.Point = range.Top;
					symbolPainter.Paint(ea.Graphics);
					striker.Range = range;
					striker.Paint(ea.Graphics);
				}
			}
			
		}


		#endregion
	}
}
