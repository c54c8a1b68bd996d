using System;
using System.Collections.Generic;
using System.Xml;
using DevExpress.SolriNex.Common;

namespace DevExpress.ZenmeRix.Loader
{
	/// <summary>
	/// The items a plug-in assembly registered, kept in its profile. An item added while the
	/// assembly registers its demandables (and one read from the profile of an assembly that may be
	/// loaded through its proxies) also goes into GlobalItems, where a demand finds the assembly to
	/// load; the first assembly to register a kind and name keeps it. Names compare ignoring case.
	/// </summary>
	public class DemandableItemTable : IDemandableItemTable
	{
		static DemandableItemTable _GlobalItems;

		readonly PlugInAssembly _Assembly;
		readonly List<DemandableItem> _Items = new List<DemandableItem>();
		readonly Dictionary<string, DemandableItem> _ByKey = new Dictionary<string, DemandableItem>(StringComparer.OrdinalIgnoreCase);

		public DemandableItemTable(PlugInAssembly assembly)
		{
			_Assembly = assembly;
		}

		public static DemandableItemTable GlobalItems
		{
			get
			{
				if (_GlobalItems == null)
					_GlobalItems = new DemandableItemTable(null);
				return _GlobalItems;
			}
		}

		static string GetKey(DemandType type, string name)
		{
			return type + "|" + name;
		}

		bool IsGlobal { get { return this == _GlobalItems; } }

		void AddItem(DemandableItem item, bool register)
		{
			string key = GetKey(item.Type, item.Name);
			if (_ByKey.ContainsKey(key))
				return;
			_Items.Add(item);
			_ByKey.Add(key, item);
			if (register && !IsGlobal)
				GlobalItems.AddItem(item, false);
		}

		public void Add(DemandableItem item)
		{
			AddItem(item, _Assembly == null || _Assembly.RegisterDemandables);
		}

		public void Add(DemandType type, string name)
		{
			Add(new DemandableItem(_Assembly, type, name));
		}

		public bool Contains(DemandType type, string name)
		{
			return _ByKey.ContainsKey(GetKey(type, name));
		}

		/// <summary>
		/// The item of the kind and name; null when there is none.
		/// </summary>
		public DemandableItem this[DemandType type, string name]
		{
			get
			{
				DemandableItem item;
				_ByKey.TryGetValue(GetKey(type, name), out item);
				return item;
			}
		}

		public DemandableItem[] this[DemandType type]
		{
			get { return _Items.FindAll(delegate(DemandableItem item) { return item.Type == type; }).ToArray(); }
		}

		/// <summary>
		/// Empties the table, and takes its items out of GlobalItems.
		/// </summary>
		public void Clear()
		{
			if (!IsGlobal && _GlobalItems != null)
				foreach (DemandableItem item in _Items)
				{
					string key = GetKey(item.Type, item.Name);
					DemandableItem registered;
					if (_GlobalItems._ByKey.TryGetValue(key, out registered) && registered == item)
					{
						_GlobalItems._ByKey.Remove(key);
						_GlobalItems._Items.Remove(item);
					}
				}
			ClearList();
		}

		/// <summary>
		/// Empties the table only; GlobalItems keeps what it has.
		/// </summary>
		public void ClearList()
		{
			_Items.Clear();
			_ByKey.Clear();
		}

		public void StoreToXml(XmlWriter writer, string version)
		{
			writer.WriteStartElement("demandables");
			foreach (DemandableItem item in _Items)
			{
				writer.WriteStartElement("item");
				writer.WriteAttributeString("type", item.Type.ToString());
				writer.WriteAttributeString("name", item.Name);
				writer.WriteAttributeString("triggers_load", Convert.ToString(item.TriggersLoad));
				DemandableEvent demandableEvent = item as DemandableEvent;
				if (demandableEvent != null && demandableEvent.EventGroup != null)
					writer.WriteAttributeString("group", demandableEvent.EventGroup);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads what StoreToXml wrote; the items go into GlobalItems when the assembly may be
		/// loaded through them.
		/// </summary>
		public void LoadFromXml(XmlReader reader, string version)
		{
			bool register = _Assembly == null || _Assembly.RegisterDemandableProxy;
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}
			reader.ReadStartElement("demandables");
			while (reader.NodeType == XmlNodeType.Element && reader.Name == "item")
			{
				DemandType type = (DemandType)Enum.Parse(typeof(DemandType), reader.GetAttribute("type"), true);
				string name = reader.GetAttribute("name");
				string group = reader.GetAttribute("group");
				DemandableItem item = group == null ? new DemandableItem(_Assembly, type, name) : new DemandableEvent(_Assembly, type, name, group);
				item.TriggersLoad = Convert.ToBoolean(reader.GetAttribute("triggers_load"));
				AddItem(item, register);
				reader.Read();
			}
			reader.ReadEndElement();
		}
	}
}
