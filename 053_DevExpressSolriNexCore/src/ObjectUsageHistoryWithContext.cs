using System;
using System.Collections.Generic;
using System.Text;

using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Counts how often each item was used: alone, and within a context (the set of items it was
	/// picked from). The counts are kept in a storage between sessions.
	/// </summary>
	public class ObjectUsageHistoryWithContext
	{
		private const string STR_Section = "ObjectUsageHistory";
		private const string STR_Key = "Usage";
		private readonly Dictionary<string, Dictionary<string, int>> _Counts = new Dictionary<string, Dictionary<string, int>>();

		private void Add(string context, string item, int count)
		{
			Dictionary<string, int> counts;
			if (!_Counts.TryGetValue(context, out counts))
			{
				counts = new Dictionary<string, int>();
				_Counts.Add(context, counts);
			}
			int old;
			counts.TryGetValue(item, out old);
			counts[item] = old + count;
		}

		/// <summary>
		/// The number of uses of the item within the context; an empty or null context counts the
		/// uses of the item alone.
		/// </summary>
		public int GetUsageCount(string context, string item)
		{
			Dictionary<string, int> counts;
			int count;
			if (item == null || !_Counts.TryGetValue(context ?? string.Empty, out counts) || !counts.TryGetValue(item, out count))
				return 0;
			return count;
		}

		public void Use(string item)
		{
			Use(string.Empty, item);
		}

		public void Use(string context, string item)
		{
			if (item != null)
				Add(context ?? string.Empty, item, 1);
		}

		public void Clear()
		{
			_Counts.Clear();
		}

		/// <summary>
		/// Replaces the counts by those the storage holds.
		/// </summary>
		public void Load(IDecoupledStorage storage)
		{
			_Counts.Clear();
			string text = storage.ReadString(STR_Section, STR_Key);
			if (string.IsNullOrEmpty(text))
				return;
			foreach (string record in text.Split(';'))
			{
				string[] fields = record.Split(' ');
				int count;
				if (fields.Length == 3 && int.TryParse(fields[2], out count))
					Add(Uri.UnescapeDataString(fields[0]), Uri.UnescapeDataString(fields[1]), count);
			}
		}

		/// <summary>
		/// Writes the counts as "context item count" records, the fields escaped, joined by ';'.
		/// </summary>
		public void Save(IDecoupledStorage storage)
		{
			StringBuilder builder = new StringBuilder();
			foreach (KeyValuePair<string, Dictionary<string, int>> context in _Counts)
				foreach (KeyValuePair<string, int> item in context.Value)
				{
					if (builder.Length > 0)
						builder.Append(';');
					builder.AppendFormat("{0} {1} {2}", Uri.EscapeDataString(context.Key), Uri.EscapeDataString(item.Key), item.Value);
				}
			storage.WriteString(STR_Section, STR_Key, builder.ToString());
		}
	}
}
