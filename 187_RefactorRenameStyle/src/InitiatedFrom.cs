/*
 * Declares a four-value enumeration naming inline, external, reference and skin-file origins.
 */
using AST = DevExpress.SolriNex.StructuralParser.AST;
using SP = DevExpress.SolriNex.StructuralParser;
using Code = DevExpress.SolriNex.StructuralParser.Code;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;

namespace Refactor_RenameStyle {
    /// <summary>
    /// Members take implicit values 0 through 3, in declaration order.
    /// </summary>
    public enum InitiatedFrom {
        InlineStyleDefinition,
        ExternalStyleDefinition,
        StyleReference,
        SkinFile
    }
}
