/*
 * Provides editing for properties edited through a modal dialog. Clicking an editor button is
 * forwarded to the owner's ProcessUIEditing. Typed text is converted through the property's
 * converter into RealValue, which ConvertFromValue hands back instead of the editor's raw value.
 */
#region Using directives



using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Data;

#endregion
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Editors {
	internal class UIModalEditProvider : ButtonEditProvider{
		public UIModalEditProvider(RepositoryItemButtonEdit item) : base(item) { }
		protected override void SubscribeOthersEvents(PGridEditorContainerHelper containerHelper, RowProperties properties) {
			containerHelper.ActiveEditor.ParseEditValue += new ConvertEditValueEventHandler(ParseEditValue);
			((ButtonEdit)containerHelper.ActiveEditor).ButtonClick += new ButtonPressedEventHandler(containerHelper.Owner.ProcessUIEditing);
		}
		protected override void UnsubscribeOtherEvents(PGridEditorContainerHelper containerHelper) {
			containerHelper.ActiveEditor.ParseEditValue -= new ConvertEditValueEventHandler(ParseEditValue);
			((ButtonEdit)containerHelper.ActiveEditor).ButtonClick -= new ButtonPressedEventHandler(containerHelper.Owner.ProcessUIEditing);
		}
		#region Inherited methods
		public override object ConvertFromValue(object value){ return RealValue; }
		public override object ConvertToValue(object value){
			// Stores the value before the base conversion, so a later ConvertFromValue returns it.
			RealValue = value;
		    return base.ConvertToValue(value);
		}
		#endregion
		#region Handling non-editor events
		void ParseEditValue(object sender, ConvertEditValueEventArgs e) {
			ParseEditValueCore(e.Value);
			// Marking the event handled keeps the editor from applying its own parsing after
			// RealValue is set.
			e.Handled = true;
		}
		#endregion
	}
}
