/*
 * Removes an empty constructor or destructor through two refactoring providers. They share the
 * Apply, PreparePreview and HidePreview handlers and differ only in their availability check. Each
 * check accepts a Method element whose selection, if any, matches one of its ranges, then asks
 * SolriNex.Content whether the matching issue name applies. Apply deletes the method's full block
 * cut range, while the preview strikes through the method from its first attribute or doc comment,
 * subscribing to painting once and invalidating before clearing its range.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_RemoveRedundantElement
{
	public class RemoveRedundantConstructorPlugIn : StandardPlugIn
	{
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

		/// <summary>
		/// Semi-transparent red (alpha 0xA6 of 0xFF) used to paint the strike-through preview.
		/// </summary>
		public static Color StrikeThroughColor = Color.FromArgb(0xA6, 0xFF, 0x13, 0x13);

		private bool _HandlingEditorForegroundPaint;

		private SourceRange _PreviewRange;

		#region IsValidSelection
		/// <summary>
		/// Without a selection, any Method element qualifies. With one, the selection must equal
		/// the name, the full range or the full block cut range, so a partial selection inside the
		/// body does not offer the removal.
		/// </summary>
		private static bool IsValidSelection(CheckContentAvailabilityEventArgs ea)
		{
			Method ctor = ea.Element as Method;
			if(ctor == null)
				return false;

			if(ea.SelectionExists)
			{
				SourceRange selectionRange = ea.SelectionRange;
				if((selectionRange != ctor.NameRange)
					&& (selectionRange != ctor.Range)
					&& (selectionRange != ctor.GetFullBlockCutRange()))
					return false;
			}
			return true;
		}
		#endregion

		#region cpRemoveConstructor_CheckAvailability
		private void cpRemoveConstructor_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			if(!IsValidSelection(ea))
				return;

			if(SolriNex.Content.IsAvailable("Redundant constructor", ea.Element))
				ea.Available = true;
		}
		#endregion
		#region cpRemoveDestructor_CheckAvailability
		private void cpRemoveDestructor_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			if(!IsValidSelection(ea))
				return;
			
			if(SolriNex.Content.IsAvailable("Redundant destructor", ea.Element))
				ea.Available = true;
		}
		#endregion

		#region cpRemoveConstructor_Apply
		/// <summary>
		/// Serves both providers; the deleted span is GetFullBlockCutRange, one of the ranges
		/// IsValidSelection accepts as a selection.
		/// </summary>
		private void cpRemoveConstructor_Apply(object sender, ApplyContentEventArgs ea)
		{
			Method method = ea.Element as Method;
			if(method == null)
				return;

			SourceRange cutRange = method.GetFullBlockCutRange();
			ea.TextDocument.DeleteText(cutRange);
		}
		#endregion

		#region cpRemoveConstructor_PreparePreview
		private void cpRemoveConstructor_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			Method method = ea.Element as Method;
			if(method == null)
				return;

			// Starts from the method's own range, moves the start back to the first attribute
			// section, then to the doc comment if that begins earlier, so the strike-through
			// covers the attributes and comment too.
			_PreviewRange = method.Range;
			if(method.AttributeSectionsCount > 0)
				_PreviewRange.Start = ((LanguageElement)method.AttributeSections[0]).Range.Start;
			
			XmlDocComment docComment = method.DocComment;
			if((docComment != null) && (docComment.Range.Start < _PreviewRange.Start))
				_PreviewRange.Start = docComment.Range.Start;

			// Subscribe only once even if PreparePreview fires repeatedly; HidePreview clears the
			// flag and unsubscribes.
			if(!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(ea);
		}
		#endregion
		#region cpRemoveConstructor_HidePreview
		private void cpRemoveConstructor_HidePreview(object sender, HideContentPreviewEventArgs ea)
		{
			if(_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			// Invalidate before clearing the range so the struck-through area is repainted without
			// the highlight.
			InvalidatePreviews(ea);
			_PreviewRange = SourceRange.Empty;
		}
		#endregion

		#region InvalidatePreviews
		/// <summary>
		/// Inflates the preview rectangle by two space widths on each side and one line height
		/// above and below before invalidating, so the strike-through's edge pixels are redrawn.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			if(_PreviewRange.IsEmpty)
				return;

			int spaceWidth = ea.TextView.SpaceWidth * 2;
			int lineHeight = ea.TextView.LineHeight;

			Rectangle range = ea.TextView.GetRectangleFromRange(_PreviewRange);
			range.Inflate(spaceWidth, lineHeight);
			ea.TextView.Invalidate(range);
		}
		#endregion
		#region OnEditorPaintForeground
		/// <summary>
		/// Paints the strike-through in StrikeThroughColor over the current preview range; the
		/// highlighter is disposed after each paint.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if(_PreviewRange.IsEmpty)
				return;

			using(StrikeThrough highlighter = new StrikeThrough())
			{				
				highlighter.TextView = ea.TextView;
				highlighter.FillColor = StrikeThroughColor;
				highlighter.Range = _PreviewRange;

				highlighter.Paint(ea.Graphics);
			}			
		}
		#endregion

		public RemoveRedundantConstructorPlugIn()
		{
			//
			// NOTE: This call is required by the ZenmeRix Designer.
			//
			InitializeComponent();
			
			// These messages match the issue names checked in the two CheckAvailability handlers.
			cpRemoveConstructor.CodeIssueMessage =  "Redundant constructor";
			cpRemoveDestructor.CodeIssueMessage =  "Redundant destructor";
		}

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			// Disposes the designer container holding both providers, only on explicit disposal.
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.cpRemoveConstructor = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.cpRemoveDestructor = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cpRemoveConstructor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpRemoveDestructor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cpRemoveConstructor
			// 
			this.cpRemoveConstructor.ActionHintText = "";
			this.cpRemoveConstructor.AutoActivate = true;
			this.cpRemoveConstructor.AutoUndo = true;
			this.cpRemoveConstructor.Description = "Removes redundant empty parameterless constructor.";
			this.cpRemoveConstructor.ProviderName = "Remove Redundant Constructor";
			this.cpRemoveConstructor.Register = true;
			this.cpRemoveConstructor.SupportsAsyncMode = false;
			this.cpRemoveConstructor.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpRemoveConstructor_Apply);
			this.cpRemoveConstructor.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.cpRemoveConstructor_HidePreview);
			this.cpRemoveConstructor.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpRemoveConstructor_CheckAvailability);
			this.cpRemoveConstructor.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpRemoveConstructor_PreparePreview);
			// 
			// cpRemoveDestructor
			// 
			this.cpRemoveDestructor.ActionHintText = "";
			this.cpRemoveDestructor.AutoActivate = true;
			this.cpRemoveDestructor.AutoUndo = true;
			this.cpRemoveDestructor.Description = "Removes redundant empty desctructor.";
			this.cpRemoveDestructor.ProviderName = "Remove Redundant Destructor";
			this.cpRemoveDestructor.Register = true;
			this.cpRemoveDestructor.SupportsAsyncMode = false;
			this.cpRemoveDestructor.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpRemoveConstructor_Apply);
			this.cpRemoveDestructor.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.cpRemoveConstructor_HidePreview);
			this.cpRemoveDestructor.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpRemoveDestructor_CheckAvailability);
			this.cpRemoveDestructor.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpRemoveConstructor_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.cpRemoveConstructor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpRemoveDestructor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#region Misc
		private DevExpress.Refactor.Core.RefactoringProvider cpRemoveConstructor;
		private DevExpress.Refactor.Core.RefactoringProvider cpRemoveDestructor;
		private IContainer components;
		#endregion
	}
}
