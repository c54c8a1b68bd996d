/*
 * Abstracts the host control for view info code: client bounds, repainting a single rectangle,
 * scroll bar upkeep and design-mode checks.
 */
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo;
using System.Windows.Forms;
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo {
    public interface IViewInfoControl {
        Rectangle ClientRectangle { get; }
        void Invalidate(Rectangle bounds);
        Control ControlOwner { get; }
        void InvalidateScrollBars();
        void UpdateScrollBars();
        bool IsDesignMode { get; }
    }
}
