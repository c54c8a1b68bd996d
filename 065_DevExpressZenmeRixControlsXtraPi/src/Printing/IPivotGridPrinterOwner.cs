/*
 * Print hooks for headers, field values and cells. Each one gets the output brick, the matching
 * view info and the export appearance by ref, so an implementer can replace that appearance. Each
 * returns a bool to the caller.
 */
using DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraPrinting;
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.Printing {
    public interface IPivotGridPrinterOwner {
        bool CustomDrawHeader(IVisualBrick brick, PivotHeaderViewInfoBase headerViewInfo, 
            ref ExportAppearanceObject appearance);
        bool CustomDrawFieldValue(IVisualBrick brick, PivotFieldsAreaCellViewInfoBase fieldViewInfo,
            ref ExportAppearanceObject appearance);
        bool CustomDrawCell(IVisualBrick brick, PivotCellViewInfo cellViewInfo,
            ref ExportAppearanceObject appearance);
    }
}
