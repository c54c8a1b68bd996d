/*
 * Interfaces exposing view-info data or a settable appearance, plus a bit-flag enumeration that
 * selects which grid elements best-fit sizing measures.
 */
using System;
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid {

    public interface IPivotGridViewInfoDataOwner {
        DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data.PivotGridViewInfoData DataViewInfo { get; }
    }
    public interface IPivotCustomDrawAppearanceOwner {
        DevExpress.ZenmeRix.Controls.Utils.AppearanceObject Appearance { get; set; }
    }

    [Flags]
    public enum PivotGridBestFitMode {
        None = 0,
        FieldValue = 1,
        FieldHeader = 2,
        Cell = 4,
        /// <summary>
        /// The flags occupy distinct bits, so the sum equals their bitwise OR: 1 + 2 + 4 gives 7,
        /// which covers all three elements.
        /// </summary>
        Default = FieldValue + FieldHeader + Cell
    }
}
