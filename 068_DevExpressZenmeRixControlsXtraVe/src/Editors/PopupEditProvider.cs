/*
 * Provides property-grid editing logic for popup editors. PopupEditProvider repeats the button
 * provider's text-style handling on its own popup item. It tracks whether the popup is open by
 * hooking the active editor's Popup and Closed events, and PostChangedValue reports that state.
 * UIPopupEditProvider instead routes button presses to the owner's ProcessUIEditing and parses
 * typed text through the inherited RealValue round trip.
 */
#region Using directives

using System;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Data;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;

#endregion
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Editors {
	internal class PopupEditProvider : ButtonEditProvider{
		private RepositoryItemPopupBase item;
		private bool popup;
		/// <summary>
		/// The base's parameterless constructor runs here, so the base's own item field stays null;
		/// that is why every member touching the item is overridden to use this class's field.
		/// </summary>
		public PopupEditProvider(RepositoryItemPopupBase item) { 
			this.item = item;
			savedTextEditStyle = item.TextEditStyle;
		}
		public override void RestoreTextEditStyle() {
			Item.BeginUpdate();
			item.TextEditStyle = savedTextEditStyle;
			Item.CancelUpdate();
		}
		protected override void InitializeEdit() {
			savedTextEditStyle = item.TextEditStyle;
			Item.BeginUpdate();
			item.TextEditStyle = PropertyHelper.AllowTextEdit(Context) ? TextEditStyles.Standard: TextEditStyles.HideTextEditor;
			Item.CancelUpdate();
		}
		protected override void SubscribeOthersEvents(PGridEditorContainerHelper containerHelper, RowProperties properties) {
			PopupBaseEdit edit = containerHelper.ActiveEditor as PopupBaseEdit;
			edit.Closed += new ClosedEventHandler(StopPopup);
			edit.Popup += new EventHandler(StartPopup);
		}
		/// <summary>
		/// True from the Popup event until the next Closed event, and false before any popup opens.
		/// </summary>
		public override bool PostChangedValue { get { return Popup; } }
		protected override void UnsubscribeOtherEvents(PGridEditorContainerHelper containerHelper) {
			PopupBaseEdit edit = (PopupBaseEdit)containerHelper.ActiveEditor;
			// Removing a fresh delegate works because delegates compare equal when their target
			// and method match.
			edit.Closed -= new ClosedEventHandler(StopPopup);
			edit.Popup -= new EventHandler(StartPopup);
		}
		protected override bool CanInputText { get { return !ReadOnly && item.TextEditStyle == TextEditStyles.Standard; } }
		protected override RepositoryItem Item { get { return item; } }
		private bool Popup { get { return popup; } }
		private void StopPopup(object sender, ClosedEventArgs e) { popup = false; }
		private void StartPopup(object sender, EventArgs e) { popup = true; }
	}
	internal class UIPopupEditProvider : PopupEditProvider{
		public UIPopupEditProvider(RepositoryItemPopupBase item) : base(item) { }
		/// <summary>
		/// Ignores the incoming value and returns whatever ConvertToValue or the parse handler last
		/// stored.
		/// </summary>
		public override object ConvertFromValue(object value){ return RealValue; }
		public override object ConvertToValue(object value){
			RealValue = value;
		    return base.ConvertToValue(value);
		}
		protected override void SubscribeOthersEvents(PGridEditorContainerHelper containerHelper, RowProperties properties) {
			// There is no base call, so Popup and Closed are not hooked and PostChangedValue stays
			// false for this provider.
			containerHelper.ActiveEditor.ParseEditValue += new ConvertEditValueEventHandler(ParseEditValue);
		    ((ButtonEdit)containerHelper.ActiveEditor).ButtonPressed += new ButtonPressedEventHandler(containerHelper.Owner.ProcessUIEditing);
		}
		protected override void UnsubscribeOtherEvents(PGridEditorContainerHelper containerHelper) {
		    ((ButtonEdit)containerHelper.ActiveEditor).ButtonPressed -= new ButtonPressedEventHandler(containerHelper.Owner.ProcessUIEditing);
			containerHelper.ActiveEditor.ParseEditValue -= new ConvertEditValueEventHandler(ParseEditValue);
		}
		void ParseEditValue(object sender, ConvertEditValueEventArgs e) {
			ParseEditValueCore(e.Value);
			e.Handled = true;
		}
	}
}
