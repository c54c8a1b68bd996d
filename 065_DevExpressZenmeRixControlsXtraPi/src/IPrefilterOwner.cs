/*
 * Contract that extends the base prefilter owner with a host control, the active look-and-feel and
 * the component being filtered.
 */
using DevExpress.ZenmeRix.Controls.LookAndFeel;

namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid {
    using System.Windows.Forms;
    using DevExpress.ZenmeRix.Controls.XtraEditors.Filtering;

    public interface IPrefilterOwner : IPrefilterOwnerBase {
        Control ControlOwner { get; }
        UserLookAndFeel ActiveLookAndFeel { get; }
        IFilteredComponent FilteredComponent { get; }
    }
}
