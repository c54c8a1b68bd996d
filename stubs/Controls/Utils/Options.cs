// Stand-in for the control suite's option sets (DevExpress.ZenmeRix.Controls.Utils.Controls and the attributes of
// .Utils.Serializing and .Utils.Helpers): a set of options that tells of each change and copies another set.
using System;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Controls.Utils.Controls {
	public class BaseOptionChangedEventArgs : EventArgs {
		public BaseOptionChangedEventArgs(string name, object oldValue, object newValue) { Name = name; OldValue = oldValue; NewValue = newValue; }
		public string Name { get; private set; }
		public object OldValue { get; private set; }
		public object NewValue { get; private set; }
	}
	public delegate void BaseOptionChangedEventHandler(object sender, BaseOptionChangedEventArgs e);

	public class BaseOptions {
		public event BaseOptionChangedEventHandler Changed;
		protected virtual void OnChanged(BaseOptionChangedEventArgs e) { if(Changed != null) Changed(this, e); }
		public virtual void Assign(BaseOptions options) { }
	}

	/// <summary>
	/// What a control saves to and restores from a layout.
	/// </summary>
	public class OptionsLayoutBase : BaseOptions {
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils.Serializing {
	/// <summary>
	/// Marks a property that a layout saves.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class XtraSerializablePropertyAttribute : Attribute { }
}

namespace DevExpress.ZenmeRix.Controls.Utils.Helpers {
	/// <summary>
	/// The description of a property, named by a key of the suite's descriptions.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DXDescriptionAttribute : DescriptionAttribute {
		public DXDescriptionAttribute(string key) : base(key.Substring(key.IndexOf(',') + 1)) { Key = key; }
		public string Key { get; private set; }
	}
}
