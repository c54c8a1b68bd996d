// Stand-in for the control suite's editor registry (DevExpress.ZenmeRix.Controls.XtraEditors.Registrator): which
// editor class, settings class, view info and painter belong to each editor name, so that an editor can be
// created from its settings.
using System;
using System.Collections;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Registrator {
	public enum EditorType { Text, Button, Memo, CheckBox, ComboBox, PopupContainer, Spin, Date, Color, RadioGroup, TrackBar }
	public enum EditImageIndexes { TextEdit, ButtonEdit, ComboBoxEdit, OpenEditor }

	/// <summary>
	/// Implemented by settings that tell which kind of editor they make.
	/// </summary>
	public interface IAutoEditor {
		EditorType GetEditorType();
	}

	public class EditorClassInfo {
		public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, ObjectPainter painter, bool designTimeVisible, EditImageIndexes imageIndex, Type accessibleType) {
			Name = name; EditorType = editorType; PropertiesType = propertiesType; ViewInfoType = viewInfoType; Painter = painter;
			DesignTimeVisible = designTimeVisible; ImageIndex = imageIndex; AccessibleType = accessibleType;
		}
		public string Name { get; private set; }
		public Type EditorType { get; private set; }
		public Type PropertiesType { get; private set; }
		public Type ViewInfoType { get; private set; }
		public ObjectPainter Painter { get; private set; }
		public bool DesignTimeVisible { get; private set; }
		public EditImageIndexes ImageIndex { get; private set; }
		public Type AccessibleType { get; private set; }
	}

	public class EditorClassInfoCollection : CollectionBase {
		public EditorClassInfo this[string name] {
			get {
				foreach(EditorClassInfo info in List) if(info.Name == name) return info;
				throw new ArgumentException("No editor is registered under the name " + name + ".", "name");
			}
		}
		public bool Contains(string name) {
			foreach(EditorClassInfo info in List) if(info.Name == name) return true;
			return false;
		}
		public int Add(EditorClassInfo info) { return List.Add(info); }
	}

	public class EditorRegistrationInfo {
		static EditorRegistrationInfo defaultInfo;
		readonly EditorClassInfoCollection editors = new EditorClassInfoCollection();
		public static EditorRegistrationInfo Default {
			get {
				if(defaultInfo == null) {
					defaultInfo = new EditorRegistrationInfo();
					defaultInfo.RegisterDefaultEditors();
				}
				return defaultInfo;
			}
		}
		public EditorClassInfoCollection Editors { get { return editors; } }
		void Register(string name, Type editor, Type properties, EditImageIndexes image) {
			// Every editor here gets the same view info, painter and accessible types, so all of
			// them are painted as text alone. The suite registers a view info, painter and
			// accessible object of each editor's own kind.
			editors.Add(new EditorClassInfo(name, editor, properties, typeof(ViewInfo.BaseEditViewInfo), new Drawing.ButtonEditPainter(), true, image, typeof(Accessibility.BaseEditAccessible)));
		}
		void RegisterDefaultEditors() {
			Register("TextEdit", typeof(TextEdit), typeof(RepositoryItemTextEdit), EditImageIndexes.TextEdit);
			Register("MemoEdit", typeof(MemoEdit), typeof(RepositoryItemMemoEdit), EditImageIndexes.TextEdit);
			Register("ButtonEdit", typeof(ButtonEdit), typeof(RepositoryItemButtonEdit), EditImageIndexes.ButtonEdit);
			Register("PopupBaseEdit", typeof(PopupBaseEdit), typeof(RepositoryItemPopupBase), EditImageIndexes.ButtonEdit);
			Register("ComboBoxEdit", typeof(ComboBoxEdit), typeof(RepositoryItemComboBox), EditImageIndexes.ComboBoxEdit);
			Register("ImageComboBoxEdit", typeof(ImageComboBoxEdit), typeof(RepositoryItemImageComboBox), EditImageIndexes.ComboBoxEdit);
			Register("PopupContainerEdit", typeof(PopupContainerEdit), typeof(RepositoryItemPopupContainerEdit), EditImageIndexes.OpenEditor);
			Register("DateEdit", typeof(DateEdit), typeof(RepositoryItemDateEdit), EditImageIndexes.ButtonEdit);
			Register("ColorEdit", typeof(ColorEdit), typeof(RepositoryItemColorEdit), EditImageIndexes.ButtonEdit);
			Register("SpinEdit", typeof(SpinEdit), typeof(RepositoryItemSpinEdit), EditImageIndexes.ButtonEdit);
			Register("CheckEdit", typeof(CheckEdit), typeof(RepositoryItemCheckEdit), EditImageIndexes.TextEdit);
			Register("RadioGroup", typeof(RadioGroup), typeof(RepositoryItemRadioGroup), EditImageIndexes.TextEdit);
			Register("TrackBarControl", typeof(TrackBarControl), typeof(RepositoryItemTrackBar), EditImageIndexes.TextEdit);
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo {
	/// <summary>
	/// The layout of an editor drawn in a cell: its bounds and the settings it is drawn with.
	/// </summary>
	public class BaseEditViewInfo {
		public BaseEditViewInfo(RepositoryItem item) { Item = item; }
		public RepositoryItem Item { get; private set; }
		public System.Drawing.Rectangle Bounds { get; set; }
		public object EditValue { get; set; }
	}
	public class PopupContainerEditViewInfo : BaseEditViewInfo {
		public PopupContainerEditViewInfo(RepositoryItem item) : base(item) { }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Drawing {
	/// <summary>
	/// Paints an editor in a cell: its display text and, for a button editor, its buttons.
	/// </summary>
	public class ButtonEditPainter : ObjectPainter {
		/// <summary>
		/// Only the display text is drawn, in the settings' appearance. No buttons, border or check
		/// glyph are drawn, unlike the suite's painters, which draw the whole editor.
		/// </summary>
		public override void DrawObject(ObjectInfoArgs e) {
			EditorInfoArgs info = (EditorInfoArgs)e;
			string text = info.ViewInfo.Item.GetDisplayText(info.ViewInfo.EditValue);
			info.ViewInfo.Item.Appearance.DrawString(e.Cache, text, e.Bounds);
		}
	}
	public class EditorInfoArgs : ObjectInfoArgs {
		public EditorInfoArgs(ViewInfo.BaseEditViewInfo viewInfo, GraphicsCache cache) : base(cache, viewInfo.Bounds, ObjectState.Normal) { ViewInfo = viewInfo; }
		public ViewInfo.BaseEditViewInfo ViewInfo { get; private set; }
	}
}

namespace DevExpress.ZenmeRix.Controls.Accessibility {
	/// <summary>
	/// What accessibility clients read of an editor: its value as text.
	/// </summary>
	public class BaseEditAccessible : System.Windows.Forms.Control.ControlAccessibleObject {
		public BaseEditAccessible(XtraEditors.BaseEdit edit) : base(edit) { }
		public override string Value { get { return Owner.Text; } }
	}
	public class PopupEditAccessible : BaseEditAccessible {
		public PopupEditAccessible(XtraEditors.PopupBaseEdit edit) : base(edit) { }
		public override System.Windows.Forms.AccessibleRole Role { get { return System.Windows.Forms.AccessibleRole.ComboBox; } }
	}
}
