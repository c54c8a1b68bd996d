using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A view pane class as it is registered: its ID is the one its ViewPaneID attribute gives, or
	/// the class's full name without one.
	/// </summary>
	public class ViewPaneType
	{
		Type _Type;
		string _PaneID;

		public ViewPaneType(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			_Type = type;
			ViewPaneIDAttribute attribute = Attribute.GetCustomAttribute(type, typeof(ViewPaneIDAttribute)) as ViewPaneIDAttribute;
			_PaneID = attribute != null ? attribute.ID : type.FullName;
		}

		public Type Type { get { return _Type; } }
		public string PaneID { get { return _PaneID; } }
	}
}
