/*
 * Offers one refactoring that either strips a redundant base or member initializer from a
 * constructor or replaces a method call with its first argument. Each provider event first
 * resolves the enclosing candidate with GetActiveElement. CheckAvailability then requires
 * IsValidSelection and a content check by name. Apply and PreparePreview both get the text to drop
 * from GetRemoveRange. The preview state (_PreviewRange, _PreviewWindow and the paint subscription
 * flag) is set in PreparePreview, read by the foreground paint handler and cleared in HidePreview,
 * so those two events are expected to alternate.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix;
using Constants = DevExpress.ZenmeRix.Constants;

namespace Refactor_RemoveRedundantElement
{
	public partial class RemoveRedundantCallPlugIn : StandardPlugIn
	{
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

		/// <summary>
		/// True while EventNexus_EditorPaintForeground is subscribed, so PreparePreview never
		/// subscribes twice and HidePreview only unsubscribes what was attached.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;

		private DevExpress.SolriNex.UserControls.CodePreviewWindow _PreviewWindow;
		/// <summary>
		/// Text the pending edit would delete; while it is empty, painting and invalidation do
		/// nothing.
		/// </summary>
		private SourceRange _PreviewRange;

		#region GetRemoveRange
		/// <summary>
		/// Returns the range Apply deletes and, through leaveCode, the text to insert in its place;
		/// an empty range means no supported element. For an initializer inside a method, the range
		/// runs from the end of the parameter list parentheses to the end of the initializer, so in
		/// C() : base() {} the text " : base()" goes and the body stays.
		/// </summary>
		private SourceRange GetRemoveRange(LanguageElement active, out string leaveCode)
		{
			leaveCode = string.Empty;
			if(active == null)
				return SourceRange.Empty;

			switch(active.ElementType)
			{
				case LanguageElementType.MemberInitializerExpression :
				case LanguageElementType.ConstructorInitializer :
				{
					Method parentMethod = active.GetParent(LanguageElementType.Method) as Method;
						
					if(parentMethod != null)
						return new SourceRange(parentMethod.ParensRange.End, active.Range.End);
					else
						return active.Range.Clone();
				}

				case LanguageElementType.MethodCallExpression :
				{
					MethodCallExpression mcall = (MethodCallExpression)active;
					// Only the first argument survives: String.Format("abc") leaves "abc",
					// prefixed with the caret text command for the text expansion in
					// RemoveRedundantCall. With no arguments the whole call is deleted and nothing
					// is inserted.
					if(mcall.ArgumentsCount > 0)
					{
						Expression argument = mcall.Arguments[0];
						leaveCode = Constants.TextCommands.Caret +
							SolriNex.Language.GenerateExpressionCode(argument);
					}
					return active.Range.Clone();
				}

				default :
					return SourceRange.Empty;
			}
		}
		#endregion

		#region GetActiveElement
		/// <summary>
		/// The base constructor initializer or the call that holds the element, or the element itself.
		/// </summary>
		private LanguageElement GetActiveElement(LanguageElement element)
		{
			if(element == null)
				return null;
			if(element.ElementType == LanguageElementType.MemberInitializerExpression || element.ElementType == LanguageElementType.ConstructorInitializer || element.ElementType == LanguageElementType.MethodCallExpression)
				return element;
			return element.GetParent(LanguageElementType.MemberInitializerExpression, LanguageElementType.ConstructorInitializer, LanguageElementType.MethodCallExpression);
		}
		#endregion

		#region IsValidSelection
		private bool IsValidSelection(LanguageElement active, TextViewSelection selection, SourcePoint caret)
		{
			if(active == null)
				return false;
			if(selection == null)
				return false;

			// With a selection, the element must be selected exactly. Without one, the caret must
			// be inside an initializer or, for a call, between its start and the end of its name,
			// so a caret inside the argument list does not offer the refactoring.
			if(selection.Exists)
				return active.Range == selection.LogicalRange;
			else
				switch(active.ElementType)
				{
					case LanguageElementType.MemberInitializerExpression :
					case LanguageElementType.ConstructorInitializer :
						return active.Range.Contains(caret);

					case LanguageElementType.MethodCallExpression :
					{
						SourceRange methodSignatureRange = new SourceRange(
							active.Range.Start, ((MethodCallExpression)active).NameRange.End);
						return methodSignatureRange.Contains(caret);
					}
					default :
						return false;
				}
		}
		#endregion

		#region RemoveRedundantCall
		private void RemoveRedundantCall(TextDocument document, LanguageElement active)
		{
			if(document == null || active == null)
				return;

			string leaveCode;
			SourceRange removeRange = GetRemoveRange(active, out leaveCode);
			// An empty range means GetRemoveRange matched no supported element, so the document is
			// left untouched.
			if(removeRange.IsEmpty)
				return;

			document.DeleteText(removeRange);

			// Inserted at the start of the deleted range, so the argument takes the call's place
			// in the text.
			if(!leaveCode.Equals(string.Empty))
				SolriNex.TextExpansions.Insert(document, removeRange.Start, leaveCode, false, true);
		}
		#endregion
				
		#region rpRemoveRedundantCall_CheckAvailability
		private void rpRemoveRedundantCall_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			LanguageElement element = GetActiveElement(ea.Element);
			if(element == null)
				return;

			if(!IsValidSelection(element, ea.TextView.Selection, ea.Caret))
				return;
			
			// Both content checks run; if both succeed, the String.Format hint replaces the
			// base-call hint because it is set last.
			if(SolriNex.Content.IsAvailable("Remove Redundant Call", element, true))
			{
				ea.HintText = "Removes redundant base constructor call.";
				ea.Available = true;
			}

			if(SolriNex.Content.IsAvailable("Remove Redundant String.Format", element, true))
			{
				ea.HintText = "Removes redundant String.Format call with single argument.";
				ea.Available = true;
			}
		}
		#endregion
		#region rpRemoveRedundantCall_Apply
		private void rpRemoveRedundantCall_Apply(object sender, ApplyContentEventArgs ea)
		{
			LanguageElement element = GetActiveElement(ea.Element);
			if(element == null)
				return;

			RemoveRedundantCall(ea.TextDocument, element);
		}
		#endregion

		#region CreatePreviewWindow
		/// <summary>
		/// Shows the replacement text in a preview window; it does nothing when leaveCode is empty,
		/// as for initializer removals. The caret command is stripped because the window shows
		/// plain code, and the caller must already have set _PreviewRange, whose Top positions the
		/// window.
		/// </summary>
		private void CreatePreviewWindow(PrepareContentPreviewEventArgs ea, string leaveCode)
		{
			if(ea == null)
				return;
			if(SolriNex.StrUtil.IsNullOrEmpty(leaveCode))
				return;

			leaveCode = leaveCode.Replace(Constants.TextCommands.Caret, string.Empty);
			_PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
			_PreviewWindow.AddCode(leaveCode);
			_PreviewWindow.ShowPreview();
		}
		#endregion				
		#region rpRemoveRedundantCall_PreparePreview
		private void rpRemoveRedundantCall_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			LanguageElement element = GetActiveElement(ea.Element);
			if(element == null)
				return;

			string leaveCode;
			// Must come before InvalidatePreviews and CreatePreviewWindow, which both read
			// _PreviewRange.
			_PreviewRange = GetRemoveRange(element, out leaveCode);

			if(!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(ea);

			CreatePreviewWindow(ea, leaveCode);
		}
		#endregion
		#region rpRemoveRedundantCall_HidePreview
		private void rpRemoveRedundantCall_HidePreview(object sender, HideContentPreviewEventArgs ea)
		{
			if(_PreviewWindow != null)
			{
				_PreviewWindow.HidePreview();
				_PreviewWindow = null;
			}

			if(_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			// Invalidate before clearing the range so the area still showing the strike-through is
			// repainted; once the range is empty, InvalidatePreviews returns early.
			InvalidatePreviews(ea);
			_PreviewRange = SourceRange.Empty;
		}
		#endregion
	
		#region InvalidatePreviews
		/// <summary>
		/// The range's rectangle grows by two space widths left and right and one line height above
		/// and below before invalidation, so strike-through pixels at its edges are redrawn too.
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
		/// On every editor foreground paint while a preview is active, draws the strike-through
		/// over _PreviewRange in the refactoring color; the highlighter is disposed after each
		/// paint.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if(_PreviewRange.IsEmpty)
				return;

			using(StrikeThrough highlighter = new StrikeThrough())
			{				
				highlighter.TextView = ea.TextView;
				highlighter.FillColor = RefactorColors.StrikeThrough;
				highlighter.Range = _PreviewRange;

				highlighter.Paint(ea.Graphics);
			}			
		}
		#endregion

		public RemoveRedundantCallPlugIn()
		{
			//
			// NOTE: This call is required by the ZenmeRix Designer.
			//
			InitializeComponent();
			// Registers the issue names the provider lists as solved.
			rpRemoveRedundantCall.SolvedIssues.Add( "Redundant base constructor call");
			rpRemoveRedundantCall.SolvedIssues.Add( "Redundant String.Format call");
		}

		// ZenmeRix-generated code...
		#region Dispose
		protected override void Dispose( bool disposing )
		{
			// Disposes the designer container that the provider was created in, only on explicit
			// disposal.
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
			this.rpRemoveRedundantCall = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveRedundantCall)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpRemoveRedundantCall
			// 
			this.rpRemoveRedundantCall.ActionHintText = "Remove Call";
			this.rpRemoveRedundantCall.AutoActivate = true;
			this.rpRemoveRedundantCall.AutoUndo = true;
			this.rpRemoveRedundantCall.Description = "Removes redundant call to a base constructor as well as redundant String.Format c" +
				"all with single string parameter.";
			this.rpRemoveRedundantCall.ProviderName = "Remove Redundant Call";
			this.rpRemoveRedundantCall.Register = true;
			this.rpRemoveRedundantCall.SupportsAsyncMode = false;
			this.rpRemoveRedundantCall.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveRedundantCall_Apply);
			this.rpRemoveRedundantCall.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRemoveRedundantCall_HidePreview);
			this.rpRemoveRedundantCall.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveRedundantCall_CheckAvailability);
			this.rpRemoveRedundantCall.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveRedundantCall_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveRedundantCall)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		// ZenmeRix-generated code...
		#region Misc

		private DevExpress.Refactor.Core.RefactoringProvider rpRemoveRedundantCall;
		private IContainer components;
		#endregion
	}
}
