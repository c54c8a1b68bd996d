/*
 * Declares the three options for how far a variable's scope is widened.
 */
using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_WidenScope {
    #region User Enum
    /// <summary>
    /// No explicit values are given, so the members are 0, 1 and 2 in declaration order.
    /// </summary>
    public enum VariableScope { IncreaseByOneLevel, MaximumVisibility, UsePicker };
    #endregion
}
