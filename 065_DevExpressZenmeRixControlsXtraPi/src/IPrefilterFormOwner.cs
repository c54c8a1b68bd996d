/*
 * Contract for an object that supplies a host control and a filtered component to a prefilter
 * form.
 */
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid {
    using System.Windows.Forms;
    using DevExpress.ZenmeRix.Controls.XtraEditors.Filtering;

    public interface IPrefilterFormOwner {
        Control ControlOwner { get; }
        IFilteredComponent FilteredComponent { get; }
    }
}
