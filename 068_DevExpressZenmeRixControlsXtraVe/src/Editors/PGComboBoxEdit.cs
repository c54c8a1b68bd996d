/*
 * Declares the property grid's combo-box editor and its button and text repository items; each
 * item reports its editor kind through IAutoEditor.
 */
#region Using directives

using System.Windows.Forms;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.Registrator;

#endregion
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Editors {
	internal class PGComboBoxEdit : ImageComboBoxEdit{
		public override string EditorTypeName {
			get {return "PGComboBoxEdit"; }
		}
		public PGComboBoxEdit() {}
	}
	internal class PGRepositoryItemButtonEdit : RepositoryItemButtonEdit, IAutoEditor{
		/// <summary>
		/// Creating a new instance and calling Assign keeps the copy at this derived type, so the
		/// clone still answers IAutoEditor as Button.
		/// </summary>
		public override object Clone(){
			PGRepositoryItemButtonEdit item = new PGRepositoryItemButtonEdit();
			item.Assign(this);
			return item;
		}
		EditorType IAutoEditor.GetEditorType() { return EditorType.Button; }
	}
	internal class PGRepositoryItemTextEdit : RepositoryItemTextEdit, IAutoEditor{
			public override object Clone(){
			PGRepositoryItemTextEdit item = new PGRepositoryItemTextEdit();
			item.Assign(this);
			return item;
		}
		EditorType IAutoEditor.GetEditorType() { return EditorType.Text; }
}
}
