/*
 * Hosts the refactoring provider. The availability check resets the cached state and then finds
 * and clones the target element. The preview handlers read that clone, and Apply finds the target
 * again from the live element and edits the document. The active document and the options are
 * fetched lazily and cached in fields.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_SplitCallParameters {
	public partial class SplitCallParametersPlugIn : StandardPlugIn {
		private TextDocument _TextDocument;
		private bool _HandlingEditorForegroundPaint;
		private Arrow90[] _Arrows90List;
		private LanguageElementCollection _Parameters;
		private SplitCallParametersOptions _Options;
		private LanguageElement _Active;

		public SplitCallParametersPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText() {
			rpSplitParameters.ActionHintText = DevExpress.Refactor.Core.UI.SplitCallParameters.ActionHintText;
			rpSplitParameters.Description = DevExpress.Refactor.Core.UI.SplitCallParameters.Description;
			rpSplitParameters.DisplayName = DevExpress.Refactor.Core.UI.SplitCallParameters.Name;
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		private TextDocument TextDocument {
			get {
				// The document stays cached until InitializeFields clears it at the next
				// availability check, so every use in that cycle works on the same document.
				if (_TextDocument == null)
					_TextDocument = SolriNex.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}

		private SplitCallParametersOptions Options {
			get {
				if (_Options == null)
					LoadOptions();
				return _Options;
			}
		}

		private void rpSplitParameters_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}

		private void rpSplitParameters_Apply(object sender, ApplyRefactoringEventArgs ea) {
			ApplyRefactoring(ea.Element, ea.Caret);
		}

		private void SplitCallParametersPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			// The options are reloaded only when the changed pages include OptSplitCallParameters.
			// The new values apply to the next check, preview or split.
			if (ea.OptionsPages.Contains(typeof(OptSplitCallParameters)))
				LoadOptions();
		}
	}
}
