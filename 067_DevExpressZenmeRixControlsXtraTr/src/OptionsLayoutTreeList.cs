/*
 * Holds one layout flag, AddNewColumns, which defaults to true and raises a change notification
 * through OnChanged when it is set to a different value; Assign copies it from another instance of
 * this type after the base options.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Controls;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;
using DevExpress.ZenmeRix.Controls.Utils.Helpers;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Columns {
	public class OptionsLayoutTreeList : OptionsLayoutBase {
		bool addNewColumns;
		public OptionsLayoutTreeList() {
			addNewColumns = true;
		}
		[DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraTreeList.OptionsLayoutTreeList,AddNewColumns"), XtraSerializableProperty()]
		public bool AddNewColumns {
			get { return addNewColumns; }
			set {
				// Returning early keeps OnChanged from firing when the value does not change.
				if(AddNewColumns == value) return;
				bool prev = AddNewColumns;
				addNewColumns = value;
				OnChanged(new BaseOptionChangedEventArgs("AddNewColumns", prev, AddNewColumns));
			}
		}
		public override void Assign(BaseOptions options) {
			base.Assign(options);
			OptionsLayoutTreeList val = options as OptionsLayoutTreeList;
			// Options of another type still get the base options copied, but this flag is left as
			// it was.
			if(val == null) return;
			// Writing the field directly skips the change notification the property setter would
			// raise.
			addNewColumns = val.AddNewColumns;
		}
	}
}
