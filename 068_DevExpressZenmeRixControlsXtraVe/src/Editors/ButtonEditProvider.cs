/*
 * Adapts a button-edit repository item for property editing. InitializeEdit saves the item's text
 * style, then hides the text box when the property's context does not allow typing.
 * RestoreTextEditStyle puts the saved style back. ParseEditValueCore converts typed input into
 * RealValue, which subclasses hand back.
 */
#region Using directives

using System;

using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Data;

#endregion
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Editors {
	internal class ButtonEditProvider : EditProviderBase{
		private RepositoryItemButtonEdit item;
		protected TextEditStyles savedTextEditStyle;
		private object realValue;
		/// <summary>
		/// Chains to the parameterless constructor first, so the saved style starts as Standard
		/// before any InitializeEdit.
		/// </summary>
		public ButtonEditProvider(RepositoryItemButtonEdit item) : this() { this.item = item; }
		public ButtonEditProvider() { savedTextEditStyle = TextEditStyles.Standard; }
		#region Protected
		protected object RealValue {
			get { return realValue; }
			set{ realValue = value; }
		}
		protected virtual void ProcessUIEditing(object sender, ButtonPressedEventArgs args){}
		#endregion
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
		protected override bool CanInputText { get { return !ReadOnly && item.TextEditStyle == TextEditStyles.Standard; } }
		protected override RepositoryItem Item { get { return item; } }
		/// <summary>
		/// A null value is checked as type object; when the context cannot convert from the input's
		/// type, RealValue keeps its previous value.
		/// </summary>
		protected void ParseEditValueCore(object value) {
			Type inputValueType = (value != null) ? value.GetType() : typeof(object);
			if(PropertyHelper.CanConvertFrom(Context, inputValueType)) RealValue = PropertyHelper.ConvertFrom(Context, value);
		}
	}
}
