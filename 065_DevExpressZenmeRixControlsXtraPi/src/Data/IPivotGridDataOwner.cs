/*
 * Declares two callback contracts for pivot grid data. IPivotGridDataOwner takes change notices as
 * an array of changed objects. IPivotGridEventsImplementor collects the hooks that hand data,
 * layout, field, cell, drawing, menu, selection and editing events to an implementer.
 * Value-returning members let the implementer supply display text, sizes, values, images, editors
 * or sort results. Bool results and ref parameters carry its answer back to the caller. No state
 * is declared, so each call stands alone.
 */
using System.Drawing;
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data {
    public interface IPivotGridDataOwner {
        /// <summary>
        /// Several changed objects can arrive together in one array in a single call.
        /// </summary>
        void FireChanged(object[] changedObjects);
    }
    public interface IPivotGridEventsImplementor {
        void DataSourceChanged();
        /// <summary>
        /// BeginRefresh and EndRefresh are declared as a pair, but nothing in this contract makes
        /// sure that the calls are matched.
        /// </summary>
        void BeginRefresh();
        void EndRefresh();
        void LayoutChanged();
        /// <summary>
        /// Receives the field with its target area and position index, and returns a bool to the
        /// caller.
        /// </summary>
        bool FieldAreaChanging(PivotGridField field, PivotArea newArea, int newAreaIndex);
        /// <summary>
        /// Supplies the value of an unbound field for one list-source row; the caller also passes
        /// in expValue next to the row index.
        /// </summary>
        object GetUnboundValue(PivotGridFieldBase field,
            int listSourceRowIndex, object expValue);
        void CalcCustomSummary(PivotGridFieldBase field, 
            DevExpress.ZenmeRix.Controls.Data.PivotGrid.PivotCustomSummaryInfo customSummaryInfo);
        /// <summary>
        /// parentControl is passed by ref, so an implementer can put in a different Control, and
        /// the caller sees that control after the call returns.
        /// </summary>
        bool ShowingCustomizationForm(System.Windows.Forms.Form customizationForm, ref System.Windows.Forms.Control parentControl);
        void ShowCustomizationForm();
        void HideCustomizationForm();

        void OnPopupShowMenu(PivotGridMenuEventArgs e);
        void OnPopupMenuItemClick(PivotGridMenuItemClickEventArgs e);

        void BeforeLayoutLoad(DevExpress.ZenmeRix.Controls.Utils.LayoutAllowEventArgs e);
        void LayoutUpgrade(DevExpress.ZenmeRix.Controls.Utils.LayoutUpgadeEventArgs e);

        void FieldFilterChanged(PivotGridField field);
        void FieldAreaChanged(PivotGridField field);
        void FieldExpandedInFieldsGroupChanged(PivotGridField field);
        void FieldWidthChanged(PivotGridField field);
        void FieldUnboundExpressionChanged(PivotGridField field);
        /// <summary>
        /// There are two overloads: one takes a field value cell's view info, the other a field
        /// with a raw value; the argument types pick which one runs.
        /// </summary>
        string FieldValueDisplayText(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotFieldsAreaCellViewInfo fieldCellViewInfo);
        string FieldValueDisplayText(PivotGridField field, object value);
        /// <summary>
        /// The current height is passed in, so an implementer with no custom size can return it
        /// unchanged; GetCustomColumnWidth has the same shape for width.
        /// </summary>
        int GetCustomRowHeight(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotFieldsAreaCellViewInfo fieldCellViewInfo, int height);
        int GetCustomColumnWidth(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotFieldsAreaCellViewInfo fieldCellViewInfo, int width);
        object CustomGroupInterval(PivotGridField field, object value);
        bool BeforeFieldValueChangeExpanded(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotFieldsAreaCellViewInfo fieldCellViewInfo);
        void AfterFieldValueChangeExpanded(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotFieldsAreaCellViewInfo fieldCellViewInfo);
        void AfterFieldValueChangeNotExpanded(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotFieldsAreaCellViewInfo fieldCellViewInfo);
        int FieldValueImageIndex(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotFieldsAreaCellViewInfo fieldCellViewInfo);
        /// <summary>
        /// Takes two list-source row indices with their values, plus the field and sort order, and
        /// returns an int result to the caller.
        /// </summary>
        int GetCustomSortRows(int listSourceRow1, int listSourceRow2,
            object value1, object value2, PivotGridFieldBase field,
            PivotSortOrder sortOrder);

        void CellDoubleClick(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotCellViewInfo cellViewInfo);
        void CellClick(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotCellViewInfo cellViewInfo);

        string CustomCellDisplayText(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotCellViewInfo cellViewInfo);
        object CustomCellValue(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotCellViewInfo cellViewInfo);
        bool CustomDrawHeaderArea(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotHeadersViewInfoBase headersViewInfo,
            DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.ViewInfoPaintArgs paintArgs, Rectangle bounds);
        bool CustomDrawEmptyArea(IPivotCustomDrawAppearanceOwner appearanceOwner,
            DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.ViewInfoPaintArgs paintArgs, Rectangle bounds);
        bool CustomDrawFieldHeader(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotHeaderViewInfoBase headerViewInfo,
            DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.ViewInfoPaintArgs paintArgs,
            DevExpress.ZenmeRix.Controls.Utils.Drawing.HeaderObjectPainter painter);
        bool CustomDrawFieldValue(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.ViewInfoPaintArgs paintArgs,
            DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotFieldsAreaCellViewInfo fieldCellViewInfo,
            DevExpress.ZenmeRix.Controls.Utils.Drawing.HeaderObjectInfoArgs info, DevExpress.ZenmeRix.Controls.Utils.Drawing.HeaderObjectPainter painter);
        /// <summary>
        /// appearance is passed by ref, so an implementer may replace the AppearanceObject instance
        /// that the caller uses afterwards; CustomAppearance follows the same pattern.
        /// </summary>
        bool CustomDrawCell(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.ViewInfoPaintArgs paintArgs,
            ref DevExpress.ZenmeRix.Controls.Utils.AppearanceObject appearance,
            DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotCellViewInfo cellViewInfo);
        void CustomAppearance(ref DevExpress.ZenmeRix.Controls.Utils.AppearanceObject appearance,
            DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotCellViewInfo cellViewInfo);

        void FocusedCellChanged();
        void CellSelectionChanged();
        void PrefilterCriteriaChanged();
        void OLAPQueryTimeout();

        object CustomEditValue(object value, DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotCellViewInfo cellViewInfo);
        /// <summary>
        /// Returns the repository item to be used for editing the given cell.
        /// </summary>
        DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem GetCellEdit(DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo.PivotCellViewInfo cellViewInfo);
    }
}
