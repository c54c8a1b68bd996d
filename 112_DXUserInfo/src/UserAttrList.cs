/*
 * Holds user attributes as a sorted map of key strings to value strings, stored as two
 * index-matched string arrays in the Options section of a plug-in storage.
 */
using System.Collections;
using DevExpress.SolriNex.Core;

namespace DX_UserInfo
{
	class UserAttrList : SortedList
	{
		private const string StrOptions = "Options";
		private const string StrKeys = "Keys";
		private const string StrFields = "Fields";


		public UserAttrList()
		{
		}
		/// <summary>
		/// Empties the list, then refills it only when both arrays exist and have the same non-zero
		/// length; otherwise the list stays empty.
		/// </summary>
		public void LoadFrom(DevExpress.SolriNex.Core.DecoupledStorage storage)
		{
			Clear();
			if(storage == null)
				return;

			string[] keys = storage.ReadStrings(StrOptions,StrKeys, null, false);
			string[] strs = storage.ReadStrings(StrOptions,StrFields, null, false);

			if(strs == null || keys == null)
				return;
			if(keys.Length == strs.Length && strs.Length > 0)
			{
				for(int i = 0; i < strs.Length; i++)
					Add(keys[i], strs[i]);
			}
		}
		public void SaveTo(DevExpress.SolriNex.Core.DecoupledStorage storage)
		{
			if(storage == null)
				return;

			storage.Clear();

			if(Count == 0)
				return;

			string[] keys = new string[Count];
			string[] strs = new string[Count];

			// Index i gives the i-th key in sorted order and that key's own value, so the two
			// arrays stay paired for LoadFrom.
			for(int i = 0; i < Count; i++)
			{
				keys[i] = (string)GetKey(i);
				strs[i] = (string)GetByIndex(i);
			}

			storage.WriteStrings(StrOptions, StrKeys, keys);
			storage.WriteStrings(StrOptions, StrFields, strs);		
		
		
		}


	}
}
