/*
 * Owner contract whose only member closes the filter drop-down.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data;
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.FilterDropDown {
    public interface IPivotGridDropDownFilterEditOwner {
        void CloseFilter();
    }
}
