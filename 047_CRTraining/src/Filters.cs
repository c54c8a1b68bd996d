/*
 * Keeps a process-wide set of excluded namespace names and a show-all flag for the training
 * window, and persists both to SolriNex options storage. Load empties the set and then rebuilds it
 * from the stored count and the indexed Namespace entries; Store writes them back in the same
 * shape. FormattedName pairs a plain name with a formatted one.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics.ToolWindows;

namespace CR_Training
{
	/// <summary>
	/// Static namespace filter for the training window, persisted through SolriNex options storage.
	/// </summary>
	public class Filters
	{
		private const string STR_FilterStorage = @"Editor\Templates\DiscoverabilityFilters";
		private const string STR_Settings = "Settings";
		private const string STR_Namespace = "Namespace";
		private const string STR_Count = "Count";

		#region Private Fields
		static private bool _ShowingAll = true;
		/// <summary>
		/// Keys and values are both the namespace name, so the set holds each name at most once.
		/// </summary>
		static private Hashtable _ExcludedNamespaces = new Hashtable();
		#endregion

		#region Public Members
		public static void ExcludeNamespace(string namespaceName)
		{
			if (_ExcludedNamespaces.Contains(namespaceName))
				return;

			_ExcludedNamespaces.Add(namespaceName, namespaceName);
		}

		public static void Clear()
		{
			_ExcludedNamespaces.Clear();
		}
		/// <summary>
		/// Builds, for example, "Hiding A, B" from the excluded names in Hashtable enumeration
		/// order, or "(none)" when nothing is excluded.
		/// </summary>
		public static string GetHidingStatus()
		{
			string result = string.Empty;
			foreach (string namespaceName in _ExcludedNamespaces.Values)
			{
				result = result + namespaceName + ", ";
			}
			if (result.Length > 0)
			{
				result = result.TrimEnd(new char[] { ',', ' ' });
				if (result.Length > 0)
					result = string.Format("Hiding {0}", result);
			}
			if (result.Length == 0)
				result = "(none)";
			return result;
		}

		public static string GetNamespaceName(string fullTypeName)
		{
			string result = string.Empty;
			// For "System.IO.File" this gives "System.IO"; a name with no dot, or whose only dot
			// is first, gives an empty string.
			int index = fullTypeName.LastIndexOf(".");
			if (index > 0)
				result = fullTypeName.Substring(0, index);
			return result;
		}
		public static void Load()
		{
			Clear();
			using (DecoupledStorage storage = SolriNex.Options.GetStorage(STR_FilterStorage))
			{
				_ShowingAll = storage.ReadBoolean(STR_Settings, "ShowingAll", true);
				// After Clear the default count is zero, so missing storage loads no exclusions.
				int count = storage.ReadInt32(STR_Settings, STR_Count, _ExcludedNamespaces.Count);
				// Only Count entries are read, so leftover higher-numbered keys from an earlier,
				// longer list are ignored; empty names are skipped and duplicates are merged by
				// ExcludeNamespace.
				for (int i = 0; i < count; i++)
				{
					string namespaceName = storage.ReadString(STR_Settings, STR_Namespace + i.ToString(), "");
					if (namespaceName != null && namespaceName.Length > 0)
					{
						ExcludeNamespace(namespaceName);
					}
				}
			}
		}
		public static bool Showing(string namespaceName)
		{
			return !_ExcludedNamespaces.Contains(namespaceName);
		}
		public static bool ShowingAll
		{
			// An empty exclusion set always reads as showing all, whatever the stored flag.
			get { return _ShowingAll || _ExcludedNamespaces == null || _ExcludedNamespaces.Count == 0; }
			set { _ShowingAll = value; }
		}
		public static void Store()
		{
			try
			{
				using (DecoupledStorage storage = SolriNex.Options.GetStorage(STR_FilterStorage))
				{
					storage.WriteBoolean(STR_Settings, "ShowingAll", _ShowingAll);
					storage.WriteInt32(STR_Settings, STR_Count, _ExcludedNamespaces.Count);
					int i = 0;
					foreach (string namespaceName in _ExcludedNamespaces.Values)
					{
						storage.WriteString(STR_Settings, STR_Namespace + i.ToString(), namespaceName);
						i++;
					}
				}
			}
			catch (Exception ex)
			{
				// Storage failures are logged and not rethrown, so the in-memory filter stays as
				// it was.
				Log.SendException("Exception thrown storing filter settings for the SolriNex training window.", ex);
			}
		}
		#endregion
	}

	public struct FormattedName
	{
		/// <summary>
		/// Shared empty pair; since FormattedName is a struct, the Empty getter hands each caller a
		/// copy.
		/// </summary>
		private static FormattedName _Empty = new FormattedName(string.Empty, string.Empty);

		public string Simple;
		public string Formatted;
		public FormattedName(string simple, string formatted)
		{
			Simple = simple;
			Formatted = formatted;
		}
		public static FormattedName Empty
		{
			get { return _Empty; }
		}
	}
}
