using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the view panes (SolriNex.ViewPane): the view pane classes
	/// (ViewPaneBase's) that the loader finds in the plug-ins.
	/// </summary>
	public sealed class ViewPaneServices : Service
	{
		readonly List<Type> _Types = new List<Type>();

		internal ViewPaneServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "ViewPane"; }
		}

		public void Register(Type viewPaneType)
		{
			if (!_Types.Contains(viewPaneType))
				_Types.Add(viewPaneType);
		}

		/// <summary>
		/// The registered view pane classes, in the order they were registered.
		/// </summary>
		public Type[] Types
		{
			get { return _Types.ToArray(); }
		}
	}
}
