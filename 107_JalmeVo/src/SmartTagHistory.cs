/*
 * Orders smart tag items by how often each was picked, and remembers the name of the last picked
 * item. Sort records each provider's offered items and orders them with a SmartTagUsageComparer.
 * That comparer is built from the usage history and one combined context string for the whole
 * offered set. Track counts the picked item's own context. When that provider's set is still
 * recorded, Track also counts the pick under the set's combined context, then forgets the set.
 * LoadHistory and SaveHistory keep the last item name and the usage history in storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;

namespace JalmeVo {
	
	public sealed class SmartTagHistory {
		private const string STR_History = "GlobalContextUsage";
		private const string STR_LastItemName = "MostRecentlyUsedObject";

		private static SmartTagHistory _Instance = null;

		string _LastItemName = null;
		ObjectUsageHistoryWithContext _History = new ObjectUsageHistoryWithContext();
		Dictionary<SmartTagProviderBase, ArrayList> _Items = new Dictionary<SmartTagProviderBase, ArrayList>();

		SmartTagHistory() {
		}

		#region Helpers

        /// <summary>
        /// The contexts are sorted so the same set of items yields the same list whatever order the
        /// items arrive in. An entry that is not an ISmartTagItem adds an empty string.
        /// </summary>
        ArrayList GetContextList(ArrayList items) {
            if (items == null || items.Count == 0) {
                return null;
            }

            ArrayList contextList = new ArrayList();

            int intCount = items.Count;
            for (int i = 0; i < intCount; i++) {
                ISmartTagItem item = items[i] as ISmartTagItem;

                string strContext = GetContext(item);
                contextList.Add(strContext);
            }
            contextList.Sort(Comparer.Default);

            return contextList;
        }

		/// <summary>
		/// For example, contexts "B" and "A" sort to A, B. The first entry is written with a
		/// leading bar and the later ones without, giving "|A|B|".
		/// </summary>
		string GetContext(ArrayList items) {
			if (items == null || items.Count == 0) {
				return string.Empty;
			}

			ArrayList contextList = GetContextList(items);
			if (contextList == null)
				return string.Empty;

			StringBuilder strManContext = new StringBuilder();

			string strPrefix = "|";

			int intCount = contextList.Count;
			for (int i = 0; i < intCount; i++) {
				strManContext.AppendFormat("{0}{1}|", strPrefix, contextList[i]);
				strPrefix = string.Empty;
			}
			return strManContext.ToString();
		}
		#endregion

		#region Logic Methods
		public void LoadHistory(IDecoupledStorage storage) {
			_LastItemName = storage.ReadString(STR_History, STR_LastItemName);
			_History.Load(storage);
		}

		public void SaveHistory(IDecoupledStorage storage) {
			storage.WriteString(STR_History, STR_LastItemName, _LastItemName);
			_History.Save(storage);
		}

		public void Clear() {
			_History.Clear();
			_Items.Clear();
		}

		/// <summary>
		/// Any earlier list for this provider is replaced, so Track sees only the latest offered
		/// set. The list is sorted in place after it is stored, which also reorders the stored
		/// copy.
		/// </summary>
		public ISmartTagItem[] Sort(SmartTagProviderBase provider, ISmartTagItem[] items) {
			if (_Items.ContainsKey(provider)) {
				_Items.Remove(provider);
			}

			ArrayList list = new ArrayList();
			list.AddRange(items);
			_Items.Add(provider, list);

			string strMan = this.GetContext(list);
			list.Sort(new SmartTagUsageComparer(_History, strMan));
			return (ISmartTagItem[])list.ToArray(typeof(ISmartTagItem));
		}

		public void Track(ISmartTagItem item) {
			if (item == null)
				return;

			_LastItemName = item.Name;

			ArrayList list = null;
			SmartTagProviderBase provider = item.Provider;
			if (provider != null && _Items.ContainsKey(provider)) {
				list = _Items[provider];
			}

			string strMan = null;
			if (list != null) {
				strMan = this.GetContext(list);
			}

			string strInt = GetContext(item);

			// The pick is counted under the combined context only while Sort's list for this
			// provider is still held. The item's own context is counted on every call.
			if (strMan != null && strMan.Length > 0) {
				_History.Use(strMan, strInt);
			}
			_History.Use(strInt);
			
			// Dropping the list means a second Track without a new Sort counts only the item's own
			// context.
			if (list != null) {
				_Items.Remove(provider);
			}
		}

		public ISmartTagItem FindLastItem(ISmartTagItem[] items) {
			if (items == null || items.Length == 0) {
				return null;
			}
			foreach (ISmartTagItem item in items) {
				if (string.Compare(_LastItemName, item.Name) == 0) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// The name is joined to the context string with no separator. For example, name "X" with
		/// context "Y" gives "XY".
		/// </summary>
		public static string GetContext(ISmartTagItem item) {
			if (item == null)
				return string.Empty;

			string result = item.Name;

			string strContext = item.GetContextString();
			if (strContext != null && strContext.Length > 0) {
				result += strContext;
			}
			return result;
		}

		#endregion

		/// <summary>
		/// The instance is created on first access and reused after that.
		/// </summary>
		public static SmartTagHistory Instance {
			get {
				if (_Instance == null) {
					_Instance = new SmartTagHistory();
				}
				return _Instance;
			}
		}
	}
}
