/*
 * Registers the Decompose Parameter refactoring provider and routes its events to helper objects.
 * The helpers are created each time a text document is activated and released on deactivation,
 * which also hides any preview, so every handler checks them for null first. The availability
 * check prepares declaration replacements and records whether the parameter is replaced. Apply
 * uses that flag to prepare reference replacements and then executes the changes. Preview and
 * painting go to the preview helper, using the declaration changer's changes.
 */
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.PlugInCore;
using System;

namespace Refactor_DecomposeParameters
{
    public class Refactor_DecomposeParametersPlugIn : StandardPlugIn
	{
        AvailabilityHelper _AvailabilityHelper;
        PreviewHelper _PreviewHelper;
        DeclarationChanger _DeclarationChanger;
        /// <summary>
        /// Written by the availability check and read by Apply, so Apply uses the value from the
        /// most recent check.
        /// </summary>
        private bool _ReplaceParameter;

		public Refactor_DecomposeParametersPlugIn()
		{
			InitializeComponent();
            // Must follow InitializeComponent, which creates rpDecomposeParameters, the object
            // this call writes to.
            LoadUserInterfaceText();
		}

        /// <summary>
        /// Clears all allocated objects.
        /// </summary>
        private void ClearObjects()
        {
            _DeclarationChanger = null;
            _AvailabilityHelper = null;

            // The preview is hidden before the helper is dropped, so no preview stays on screen
            // without an owner.
            if (_PreviewHelper != null)
            {
                _PreviewHelper.HidePreview();
                _PreviewHelper = null;
            }
        }

        public void LoadUserInterfaceText()
        {
            // Overwrites the texts set in the designer with UI resource strings.
            rpDecomposeParameters.DisplayName = DevExpress.Refactor.Core.UI.DecomposeParameter.Name;
            rpDecomposeParameters.Description = DevExpress.Refactor.Core.UI.DecomposeParameter.Description;
            rpDecomposeParameters.ActionHintText = DevExpress.Refactor.Core.UI.DecomposeParameter.ActionHintText;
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
        /// Required by the Visual Studio .NET Component Designer.
        /// Modify only using Visual Studio .NET Component Designer.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpDecomposeParameters;
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.rpDecomposeParameters = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpDecomposeParameters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpDecomposeParameters
            // 
            this.rpDecomposeParameters.ActionHintText = "";
            this.rpDecomposeParameters.AutoActivate = true;
            this.rpDecomposeParameters.AutoUndo = false;
            this.rpDecomposeParameters.Description = "$Break a single parameter into multiples";
            this.rpDecomposeParameters.ProviderName = "Decompose Parameter";
            this.rpDecomposeParameters.Register = true;
            this.rpDecomposeParameters.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToParameters_CheckAvailability);
            this.rpDecomposeParameters.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToParameters_PreparePreview);
            this.rpDecomposeParameters.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpConvertToParameters_HidePreview);
            this.rpDecomposeParameters.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpConvertToParameters_LanguageSupported);
            this.rpDecomposeParameters.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToParameters_Apply);
            // 
            // Refactor_DecomposeParametersPlugIn
            // 
            this.TextDocumentActivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.Refactor_ConvertToParametersPlugIn_TextDocumentActivated);
            this.TextDocumentDeactivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.Refactor_ConvertToParametersPlugIn_TextDocumentDeactivated);
            this.EditorPaintForeground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.Refactor_ConvertToParametersPlugIn_EditorPaintForeground);
            ((System.ComponentModel.ISupportInitialize)(this.rpDecomposeParameters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
		#endregion

        private void Refactor_ConvertToParametersPlugIn_TextDocumentActivated(TextDocumentEventArgs ea)
        {
            // Each activated document gets a fresh set of helpers, discarding any state from the
            // previous document.
            _DeclarationChanger = new DeclarationChanger();
            _PreviewHelper = new PreviewHelper();
            _AvailabilityHelper = new AvailabilityHelper();
        }
        private void Refactor_ConvertToParametersPlugIn_TextDocumentDeactivated(TextDocumentEventArgs ea)
        {
            ClearObjects();

        }
        private void rpConvertToParameters_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Only the CSharp, Basic and C/C++ language IDs enable the refactoring.
            ea.Handled = (ea.LanguageID == "CSharp") ||
                (ea.LanguageID == "Basic") ||
                (ea.LanguageID == "C/C++");
        }
        private void rpConvertToParameters_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Set to None first, so every early return leaves the refactoring unavailable.
            ea.Availability = RefactoringAvailability.None;
            if (_AvailabilityHelper == null)
                return;
            if (!_AvailabilityHelper.IsAvailable(ea.Caret, ea.TextView.Selection.Range, ea.Element))
                return;
            if (_DeclarationChanger == null)
                return;
            // Declaration replacements are prepared during the check itself, so Apply and the
            // preview can use them.
            _DeclarationChanger.PrepareDeclarationReplacements(ea.Element, out _ReplaceParameter);
            ea.Availability = RefactoringAvailability.Available;
        }
        private void rpConvertToParameters_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            if (_DeclarationChanger == null)
                return;
            // Reference replacements are prepared only at apply time, using the flag from the
            // latest check, and then Execute applies all changes to the element.
            _DeclarationChanger.PrepareReferenceReplacements(ea.Element, _ReplaceParameter);
            _DeclarationChanger.Execute(ea.Element);
        }
        private void rpConvertToParameters_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            if (_PreviewHelper == null || _DeclarationChanger == null)
                return;
            // The preview shows the changes the availability check already prepared.
            _PreviewHelper.PreparePreview(_DeclarationChanger.Changes);
        }
        private void rpConvertToParameters_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if (_PreviewHelper == null)
                return;

            _PreviewHelper.HidePreview();
        }
        private void Refactor_ConvertToParametersPlugIn_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PreviewHelper == null)
                return;

            // Painting goes through the helper on every foreground paint while a document is
            // active.
            _PreviewHelper.Paint(ea.TextView);
        }
	}
}
