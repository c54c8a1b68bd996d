/*
 * A Hashtable of styles tied to a parent object, whose NeedSerializeStyle subscribers decide entry
 * by entry whether a style is serialized.
 */
using System.Collections;
using DevExpress.ZenmeRix.Controls.XtraGrid.Serializers;
using System.ComponentModel.Design.Serialization;
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Blending {
	[DesignerSerializer("DevExpress.ZenmeRix.Controls.XtraGrid.Serializers.GridAlphaStylesCodeDomSerializer, DevExpress.ZenmeRix.Controls.XtraGrid.v6.3.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	public class AlphaStyles : Hashtable {
		CheckSerializeEventHandler next;
		internal object parent;
		public event CheckSerializeEventHandler NeedSerializeStyle { add { next += value; } remove { next -= value; } }
		/// <summary>
		/// The copy gets the same parent and every entry, but no NeedSerializeStyle handlers.
		/// </summary>
		public override object Clone() {
			AlphaStyles styles = new AlphaStyles(parent); 
			foreach(DictionaryEntry entry in this) styles.Add(entry.Key, entry.Value);
			return styles;
		}
		/// <summary>
		/// Removing an existing key first keeps Hashtable.Add from throwing on a duplicate.
		/// </summary>
		public void AddReplace(object key, object value) {
			if(Contains(key)) Remove(key);
			base.Add(key, value);
		}
		/// <summary>
		/// With no handler every entry is serialized; otherwise whatever NeedSerialize holds after
		/// all handlers run decides.
		/// </summary>
		public bool IsNeedSerializeStyle(DictionaryEntry entry) {
			if(next != null) {
				CheckSerializeEventArgs args = new CheckSerializeEventArgs(entry);
				next(this, args);
				return args.NeedSerialize;
			}
			return true;
		}
		public AlphaStyles(object parent) {
			this.parent = parent;
		}
	}
}
