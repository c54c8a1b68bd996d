/*
 * Declares three initialization choices with fixed integer values 0, 1 and 2, so any stored or
 * compared number keeps its meaning even if the members are reordered.
 */
using System.Windows.Forms;
//
using DevExpress.Refactor.Core;
//
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
//
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
//
using DevExpress.SolriNex.UserControls;
namespace Refactor_Temps.SplitTemporaryVariable {
  public enum InitializeMode {
    DoNotInitialize = 0,
    ByAssignment = 1,
    ByDeclaration = 2
  }
}
