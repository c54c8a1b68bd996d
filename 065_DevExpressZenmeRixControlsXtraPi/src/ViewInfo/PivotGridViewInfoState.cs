/*
 * View info states; Normal is the zero value, so an unset state is Normal rather than
 * FieldResizing.
 */
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.Data.PivotGrid;
using DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data;

namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo {
	public enum PivotGridViewInfoState { Normal, FieldResizing };
}
