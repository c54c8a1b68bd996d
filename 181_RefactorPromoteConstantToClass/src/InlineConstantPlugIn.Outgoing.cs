/*
 * Overwrites the provider's display name, description and action hint with text from the
 * InlineConstant resource class, replacing the literal values assigned during component
 * initialization.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_PromoteConstantToClass {
    public partial class InlineConstantPlugIn {
        public void LoadUserInterfaceText() {
            this.rpInlineConstant.DisplayName = DevExpress.Refactor.Core.UI.InlineConstant.Name;
            this.rpInlineConstant.Description = DevExpress.Refactor.Core.UI.InlineConstant.Description;
            this.rpInlineConstant.ActionHintText = DevExpress.Refactor.Core.UI.InlineConstant.Name;
        }
    }
}
