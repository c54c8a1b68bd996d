/*
 * Resets the cached active element and document, and reloads the options through
 * OptSplitCallParameters.
 */
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core.Options;

namespace Refactor_SplitCallParameters {
	partial class SplitCallParametersPlugIn {
		public void InitializeFields() {
			_Active = null;
			_TextDocument = null;
		}

		private void LoadOptions() {
			_Options = OptSplitCallParameters.LoadOptions();
		}
	}
}
