using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core.Settings;
using SettingsTree = DevExpress.SolriNex.Core.Settings.Settings;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The selected contexts of an item, which must all hold; or, in a settings file, the context
	/// settings (ContextPickerData's) of one section, which are merged as a whole.
	/// </summary>
	public class ContextNode
	{
		private readonly string[] _Contexts = new string[0];
		private readonly List<SettingFullNode> _Context = new List<SettingFullNode>();

		public ContextNode(StringCollection selected)
		{
			if (selected == null)
				return;
			_Contexts = new string[selected.Count];
			selected.CopyTo(_Contexts, 0);
		}

		public ContextNode(SettingsTree settings, string category, string page, string language, string section)
		{
			if (settings == null)
				return;
			foreach (SettingFullNode node in settings)
				if (node.Category == category && node.Page == page && node.Language == language && node.Section == section && IsContext(node.Setting.Name))
					_Context.Add(node);
		}

		/// <summary>
		/// True for the name of a setting that holds picked contexts.
		/// </summary>
		public static bool IsContext(string settingName)
		{
			if (settingName == null)
				return false;
			return settingName.EndsWith(ContextPickerData.STR_Selected) || settingName.EndsWith(ContextPickerData.STR_Excluded);
		}

		public static bool HasContext(SettingsTree settings, string category, string page, string language, string section)
		{
			return new ContextNode(settings, category, page, language, section)._Context.Count > 0;
		}

		/// <summary>
		/// The same context settings with the same values.
		/// </summary>
		public static bool AreEqual(ContextNode left, ContextNode right)
		{
			if (left._Context.Count != right._Context.Count)
				return false;
			foreach (SettingFullNode node in left._Context)
			{
				SettingFullNode other = right._Context.Find(delegate(SettingFullNode item) { return item.Setting.Name == node.Setting.Name; });
				if (other == null || Convert.ToString(other.Setting.Value) != Convert.ToString(node.Setting.Value))
					return false;
			}
			return true;
		}

		public bool IsSatisfied()
		{
			return SolriNex.Context.Satisfied(_Contexts, null, true);
		}

		public bool IsSatisfied(Match match)
		{
			return SolriNex.Context.Satisfied(_Contexts, match, true);
		}

		/// <summary>
		/// The selected contexts joined by "and", each name put through the decorator.
		/// </summary>
		public string GetReadableContext(ContextPickerData data, ContextNameDecorator decorator)
		{
			StringBuilder result = new StringBuilder();
			foreach (string path in _Contexts)
			{
				if (result.Length > 0)
					result.Append(" and ");
				string name = path;
				int paramsStart = path.IndexOf('(');
				int nameStart = path.LastIndexOf('\\', paramsStart < 0 ? path.Length - 1 : paramsStart);
				if (nameStart >= 0)
					name = path.Substring(nameStart + 1);
				result.Append(decorator != null ? decorator(name, path) : name);
			}
			return result.ToString();
		}

		public IEnumerable<SettingFullNode> Context
		{
			get { return _Context; }
		}
	}
}
