/*
 * Offers two editor refactorings that rewrite a single-line property getter or setter as the
 * expanded text built by AccessorHelper.ExpandAccessor. Both providers route into shared
 * CheckAvailability, ApplyRefactoring, PreparePreview and HidePreview methods, differing only in
 * the accessor type they pass. The preview shows a window with the expanded code and strikes
 * through the old accessor range by hooking the editor's foreground paint event. PreparePreview
 * and HidePreview share three fields and must come in pairs: the first records the range and
 * subscribes, and the second unsubscribes, repaints and clears the range.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;

namespace Refactor_Formatting
{
	public class ExpandAccessorsPlugIn : StandardPlugIn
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
		#region Component Designer generated code

		private DevExpress.Refactor.Core.RefactoringProvider rpExpandGetter;
		private DevExpress.Refactor.Core.RefactoringProvider rpExpandSetter;

		/// <summary>
		/// Required by the Component Designer
		/// </summary>
		private IContainer components = null;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.rpExpandGetter = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpExpandSetter = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandGetter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandSetter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpExpandGetter
            // 
            this.rpExpandGetter.ActionHintText = "$Expand Getter";
            this.rpExpandGetter.AutoActivate = true;
            this.rpExpandGetter.AutoUndo = true;
            this.rpExpandGetter.Description = "$Expands single-line getter code onto multiple lines.";
            this.rpExpandGetter.ProviderName = "Expand Getter";
            this.rpExpandGetter.Register = true;
            this.rpExpandGetter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExpandGetter_CheckAvailability);
            this.rpExpandGetter.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExpandGetter_PreparePreview);
            this.rpExpandGetter.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExpandGetter_HidePreview);
            this.rpExpandGetter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExpandGetter_Apply);
            // 
            // rpExpandSetter
            // 
            this.rpExpandSetter.ActionHintText = "$Expand Setter";
            this.rpExpandSetter.AutoActivate = true;
            this.rpExpandSetter.AutoUndo = true;
            this.rpExpandSetter.Description = "$Expands single-line setter code onto multiple lines.";
            this.rpExpandSetter.ProviderName = "Expand Setter";
            this.rpExpandSetter.Register = true;
            this.rpExpandSetter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExpandSetter_CheckAvailability);
            this.rpExpandSetter.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExpandSetter_PreparePreview);
            this.rpExpandSetter.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExpandSetter_HidePreview);
            this.rpExpandSetter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExpandSetter_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandGetter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandSetter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

        /// <summary>
        /// InitializeComponent has to run first, because LoadUserInterfaceText dereferences the two
        /// providers that it creates.
        /// </summary>
        public ExpandAccessorsPlugIn() : base()
        {
            // The constructor is called once when the plug-in is loaded into the SolriNex catalog.
            InitializeComponent();
            LoadUserInterfaceText();

            // Please add any initialization code to the InitializePlugIn method.
        }

        /// <summary>
        /// Overwrites the Description and ActionHintText set in InitializeComponent, and reuses
        /// each provider's Name as its hint text.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            // This method is called once when the plug-in is loaded into the SolriNex catalog.
            // Assign values to all the text resources this PlugIn uses that appear in the user
            // interface here by setting providers' Name, Description and ActionHintText properties.
            this.rpExpandGetter.DisplayName = DevExpress.Refactor.Core.UI.ExpandGetter.Name;
            this.rpExpandGetter.Description = DevExpress.Refactor.Core.UI.ExpandGetter.Description;
            this.rpExpandGetter.ActionHintText = DevExpress.Refactor.Core.UI.ExpandGetter.Name;

            this.rpExpandSetter.DisplayName = DevExpress.Refactor.Core.UI.ExpandSetter.Name;
            this.rpExpandSetter.Description = DevExpress.Refactor.Core.UI.ExpandSetter.Description;
            this.rpExpandSetter.ActionHintText = DevExpress.Refactor.Core.UI.ExpandSetter.Name;
        }

        /// <summary>
        /// Every early return leaves ea.Availability unchanged, so the refactoring is offered only
        /// when all checks pass, in this order: non-Basic language, valid property, an active
        /// accessor of the requested type, a single-line accessor, valid attributes, then a valid
        /// selection or caret.
        /// </summary>
        void CheckAvailability(CheckAvailabilityEventArgs ea, LanguageElementType accessorType)
        {
            if (SolriNex.Language.IsBasic)
                return;

            // PRODUCTIVITY GAIN:  We know a code element exists that is accessible to this plug-in - check its validity

            if (!AccessorHelper.IsValidProperty(ea.Element))
                return;

            Accessor accessor = AccessorHelper.GetActiveAccessor(ea.Element, accessorType);
            if (accessor == null)   // There is no accessor active (the Accessor is out of scope for the Caret position).
                return;

            if (!AccessorHelper.IsSingleLineAccessor(accessor))
                return;

            if (!AccessorHelper.AreValidPropertyAttributes(accessor))
                return;

            if (AccessorHelper.IsValidAccessorSelection(accessor, ea.TextView.Selection, ea.Caret))
                ea.Availability = RefactoringAvailability.Available;
        }

        /// <summary>
        /// Resolves the accessor again from ea.Element instead of reusing preview state. If none is
        /// found, the error is logged with a stack trace and the document is left untouched.
        /// </summary>
        void ApplyRefactoring(ApplyRefactoringEventArgs ea, LanguageElementType accessorType)
        {
            Accessor accessor = AccessorHelper.GetActiveAccessor(ea.Element, accessorType);
            if (accessor == null)
            { 
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active Accessor is null.");
                return;
            }

            // Unlike the preview, this text keeps the caret and block-anchor markers when it is
            // handed to ReplaceAccessorCode.
            string multipleLineAccessor = AccessorHelper.ExpandAccessor(accessor);
            AccessorHelper.ReplaceAccessorCode(ea.TextDocument, accessor, multipleLineAccessor);
        }

        /// <summary>
        /// Each handler below only supplies PropertyAccessorGet or PropertyAccessorSet to the
        /// shared logic.
        /// </summary>
        private void rpExpandGetter_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            CheckAvailability(ea, LanguageElementType.PropertyAccessorGet);
        }

        private void rpExpandGetter_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, LanguageElementType.PropertyAccessorGet);
        }

        private void rpExpandSetter_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            CheckAvailability(ea, LanguageElementType.PropertyAccessorSet);
        }

        private void rpExpandSetter_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, LanguageElementType.PropertyAccessorSet);
        }
        
        private void rpExpandGetter_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            PreparePreview(ea, LanguageElementType.PropertyAccessorGet);
        }

        private void rpExpandGetter_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            HidePreview(ea);
        }

        private void rpExpandSetter_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            PreparePreview(ea, LanguageElementType.PropertyAccessorSet);
        }

        private void rpExpandSetter_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            HidePreview(ea);
        }

        /// <summary>
        /// Keeps the paint handler subscribed at most once, even if PreparePreview runs again
        /// before HidePreview.
        /// </summary>
        bool _HandlingEditorForegroundPaint = false;
        CodePreviewWindow _PreviewWindow = null;
        /// <summary>
        /// Range being previewed, or SourceRange.Empty when no preview is active. Invalidation and
        /// painting do nothing while it is empty.
        /// </summary>
        SourceRange _AccessorRange;

        /// <summary>
        /// Relies on PreparePreview having set _AccessorRange first, because the window is placed
        /// at its Top.
        /// </summary>
        void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, Accessor accessor)
        {
            if (ea == null || accessor == null)
                return;
            string multipleLineAccessor = AccessorHelper.ExpandAccessor(accessor);
            // Remove control characters
            multipleLineAccessor = multipleLineAccessor.Replace(DevExpress.ZenmeRix.Constants.TextCommands.Caret.ToString(), "");
            multipleLineAccessor = multipleLineAccessor.Replace(DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor.ToString(), "");

            _PreviewWindow = new CodePreviewWindow(ea.TextView, _AccessorRange.Top);
            _PreviewWindow.AddCode(multipleLineAccessor);
            _PreviewWindow.ShowPreview();
        }

        void PreparePreview(PrepareRefactoringPreviewEventArgs ea, LanguageElementType accessorType)
        {
            Accessor accessor = AccessorHelper.GetActiveAccessor(ea.Element, accessorType);
            if (accessor == null)
                return;

            // This stored range drives invalidation and the strike-through until HidePreview
            // resets it.
            _AccessorRange = accessor.Range.Clone();

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            // Forces a repaint of the accessor area, which raises EditorPaintForeground and draws
            // the strike-through.
            InvalidatePreviews(ea);

            CreatePreviewWindow(ea, accessor);
        }

        /// <summary>
        /// Unsubscribes before invalidating so that the repaint draws the code without the
        /// strike-through. The range is cleared only afterwards, because InvalidatePreviews returns
        /// early on an empty range.
        /// </summary>
        void HidePreview(HideRefactoringPreviewEventArgs ea)
        {
            if (_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);

            _AccessorRange = SourceRange.Empty;
        }
        void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (this._AccessorRange.IsEmpty)
                return;

            // Pads the rectangle by two space widths sideways and one line vertically. For
            // example, with SpaceWidth 7, LineHeight 15 and a range rectangle at (40,100) sized
            // 200x15, Inflate(14,15) gives (26,85) sized 228x45.
            int toChangeLineWidth = ea.TextView.SpaceWidth * 2;
            int toChangeLineHeight = ea.TextView.LineHeight;
            Rectangle invalidateRectangle = ea.TextView.GetRectangleFromRange(this._AccessorRange);
            invalidateRectangle.Inflate(toChangeLineWidth, toChangeLineHeight);
            ea.TextView.Invalidate(invalidateRectangle);
        }

        /// <summary>
        /// Draws the strike-through over the stored range on every foreground paint while a preview
        /// is active. A new StrikeThrough is created and disposed on each call.
        /// </summary>
        void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (this._AccessorRange.IsEmpty)
                return;

            using (StrikeThrough strikeThrough = new StrikeThrough())
            {
                strikeThrough.TextView = ea.TextView;
                strikeThrough.FillColor = RefactorColors.StrikeThrough;
                strikeThrough.Range = this._AccessorRange;
                strikeThrough.Paint(ea.Graphics);
            }
        }
    }
}
