/*
 * Enums that choose the customization form's panel layout and its style; an unset value of either
 * enum is its first member.
 */
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.Customization {
    public enum CustomizationFormLayout {
        StackedDefault,
        StackedSideBySide,
        TopPanelOnly,
        BottomPanelOnly2by2,
        BottomPanelOnly1by4
    }
    public enum CustomizationFormStyle {
        Simple,
        Excel2007
    }
}
