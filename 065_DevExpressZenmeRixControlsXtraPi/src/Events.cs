/*
 * Declares the delegate types behind the pivot grid's public events, grouped in one region so that
 * each event's handler signature sits in a single place. Every delegate has the same shape: an
 * untyped sender followed by an event-argument class specific to that event. The argument types
 * themselves are declared elsewhere, so each delegate only fixes which argument class a subscriber
 * receives.
 */
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid {
    #region EventHandlers
    public delegate void PivotAreaChangingEventHandler( object sender, PivotAreaChangingEventArgs e );
    public delegate void PivotFieldValueEventHandler( object sender, PivotFieldValueEventArgs e );
    /// <summary>
    /// Takes a separate cancelable argument type rather than reusing the plain field-value
    /// arguments of the delegate above.
    /// </summary>
    public delegate void PivotFieldValueCancelEventHandler( object sender, PivotFieldValueCancelEventArgs e );
    /// <summary>
    /// The custom-draw delegates differ only in their argument class, one for the general case and
    /// one each for cells, field headers, field values and the header area.
    /// </summary>
    public delegate void PivotCustomDrawEventHandler( object sender, PivotCustomDrawEventArgs e );
    public delegate void PivotCustomDrawCellEventHandler( object sender, PivotCustomDrawCellEventArgs e );
    public delegate void PivotCustomDrawFieldHeaderEventHandler( object sender, PivotCustomDrawFieldHeaderEventArgs e );
    public delegate void PivotCustomDrawFieldValueEventHandler( object sender, PivotCustomDrawFieldValueEventArgs e );
    public delegate void PivotCustomDrawHeaderAreaEventHandler( object sender, PivotCustomDrawHeaderAreaEventArgs e );
    public delegate void PivotCustomAppearanceEventHandler( object sender, PivotCustomAppearanceEventArgs e );
    public delegate void PivotCellDisplayTextEventHandler( object sender, PivotCellDisplayTextEventArgs e );
    public delegate void PivotFieldDisplayTextEventHandler( object sender, PivotFieldDisplayTextEventArgs e );
    public delegate void PivotGridMenuEventHandler( object sender, PivotGridMenuEventArgs e );
    public delegate void PivotCustomGroupIntervalEventHandler( object sender, PivotCustomGroupIntervalEventArgs e );
    public delegate void PivotGridCustomFieldSortEventHandler( object sender, PivotGridCustomFieldSortEventArgs e );
    public delegate void PivotFieldEventHandler( object sender, PivotFieldEventArgs e );
    public delegate void PivotGridMenuItemClickEventHandler( object sender, PivotGridMenuItemClickEventArgs e );
    public delegate void PivotFieldImageIndexEventHandler( object sender, PivotFieldImageIndexEventArgs e );
    public delegate void PivotGridCustomSummaryEventHandler( object sender, PivotGridCustomSummaryEventArgs e );
    public delegate void PivotCellEventHandler( object sender, PivotCellEventArgs e );
    /// <summary>
    /// The last four delegates drop the Pivot prefix from their names but keep the same
    /// sender-plus-typed-arguments signature.
    /// </summary>
    public delegate void CustomEditValueEventHandler( object sender, CustomEditValueEventArgs e );
    public delegate void CustomFieldDataEventHandler( object sender, CustomFieldDataEventArgs e );
    public delegate void CustomizationFormShowingEventHandler( object sender, CustomizationFormShowingEventArgs e );
    public delegate void EditValueChangedEventHandler( object sender, EditValueChangedEventArgs e );
    #endregion
}
