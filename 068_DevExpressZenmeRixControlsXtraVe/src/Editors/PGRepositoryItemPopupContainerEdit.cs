/*
 * Defines the grid's popup-container repository item and registers its editor class under the name
 * PGPopupContainerEdit, tying it to PGPopupContainerEdit, the popup view info, a button painter
 * and popup accessibility.
 */
#region Using directives

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.Registrator;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Data;
using DevExpress.ZenmeRix.Controls.Accessibility;

#endregion
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Editors {
	internal class PGRepositoryItemPopupContainerEdit : RepositoryItemPopupContainerEdit, IAutoEditor{
		static PGRepositoryItemPopupContainerEdit() {
			// Runs once when the type is first used; the Contains check skips adding when the name
			// is already registered.
			if(!EditorRegistrationInfo.Default.Editors.Contains("PGPopupContainerEdit"))
				EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo("PGPopupContainerEdit", typeof(PGPopupContainerEdit), typeof(PGRepositoryItemPopupContainerEdit), typeof(PopupContainerEditViewInfo), new ButtonEditPainter(), false, EditImageIndexes.OpenEditor, typeof(PopupEditAccessible)));
		}
		public PGRepositoryItemPopupContainerEdit() { }
		/// <summary>
		/// Returns the same key the static constructor registers, which links this item to that
		/// registration.
		/// </summary>
		public override string EditorTypeName { get {return "PGPopupContainerEdit";}}
		EditorType IAutoEditor.GetEditorType() { return EditorType.PopupContainer; }
		public override object Clone(){
			PGRepositoryItemPopupContainerEdit item = new PGRepositoryItemPopupContainerEdit();
			item.Assign(this);
			return item;
		}
	}
}
