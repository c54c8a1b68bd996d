/*
 * Node kinds for a customization tree; Unknown is -1, so Measure through Hierarchy take the values
 * 0 to 3.
 */
using System;
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.Customization {
    public enum PivotCustomizationTreeNodeType {
        Unknown = -1,
        Measure,
        Dimension,
        Attribute,
        Hierarchy
    }
}
