using System;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;

namespace DevExpress.ZenmeRix.Loader
{
	/// <summary>
	/// Something a plug-in assembly registered (a service, action, event, page, pane, extension,
	/// text command or tool window) by its kind and name; demanding it loads the assembly unless
	/// TriggersLoad is off. The user's choice of TriggersLoad is kept per kind and name.
	/// </summary>
	public class DemandableItem
	{
		readonly PlugInAssembly _Assembly;
		readonly DemandType _Type;
		readonly string _Name;
		bool _TriggersLoad = true;

		public DemandableItem(PlugInAssembly assembly, DemandType type, string name)
		{
			_Assembly = assembly;
			_Type = type;
			_Name = name;
		}

		public PlugInAssembly Assembly { get { return _Assembly; } }
		public DemandType Type { get { return _Type; } }
		public string Name { get { return _Name; } }
		public string SectionName { get { return _Type.ToString(); } }

		public bool TriggersLoad
		{
			get { return _TriggersLoad; }
			set
			{
				_TriggersLoad = value;
				UserDemandableItemData.SetTriggersLoadValue(this);
			}
		}
	}

	public class DemandableEvent : DemandableItem
	{
		readonly string _EventGroup;

		public DemandableEvent(PlugInAssembly assembly, DemandType type, string name)
			: this(assembly, type, name, null)
		{
		}

		public DemandableEvent(PlugInAssembly assembly, DemandType type, string name, string eventGroup)
			: base(assembly, type, name)
		{
			_EventGroup = eventGroup;
		}

		/// <summary>
		/// The group of host events the event belongs to; null when it is none.
		/// </summary>
		public string EventGroup { get { return _EventGroup; } }
	}

	public class DemandableAction : DemandableItem
	{
		public DemandableAction(PlugInAssembly assembly, DevExpress.SolriNex.Core.Action action)
			: base(assembly, DemandType.Action, action.ActionName)
		{
		}
	}

	public class DemandableOptionsPage : DemandableItem
	{
		public DemandableOptionsPage(PlugInAssembly assembly, OptionsPageType pageType)
			: base(assembly, DemandType.OptionsPage, pageType.FullName)
		{
		}
	}

	public class DemandableViewPane : DemandableItem
	{
		public DemandableViewPane(PlugInAssembly assembly, ViewPaneType paneType)
			: base(assembly, DemandType.ViewPane, paneType.PaneID.ToString())
		{
		}
	}

	public class DemandablePlugInExtension : DemandableItem
	{
		public DemandablePlugInExtension(PlugInAssembly assembly, PlugInExtension extension)
			: base(assembly, DemandType.PlugInExtension, extension.FullName)
		{
		}
	}

	public class DemandableTextCommand : DemandableItem
	{
		public DemandableTextCommand(PlugInAssembly assembly, TextCommand textCommand)
			: base(assembly, DemandType.TextCommand, textCommand.CommandName)
		{
		}
	}

	public class DemandableToolWindow : DemandableItem
	{
		public DemandableToolWindow(PlugInAssembly assembly, ToolWindow window)
			: base(assembly, DemandType.ToolWindow, window.Guid.ToString("B"))
		{
		}
	}
}
