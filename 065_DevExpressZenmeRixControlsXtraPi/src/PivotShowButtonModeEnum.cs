/*
 * Button display modes for the pivot grid; an unset value equals Default, and EnumTypeConverter is
 * registered as the TypeConverter.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils.Design;
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid {
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes"),
     TypeConverter(typeof(EnumTypeConverter))]
    public enum PivotShowButtonModeEnum {
        Default,
        ShowAlways,
        ShowForFocusedCell,
        ShowOnlyInEditor,
    }
}
