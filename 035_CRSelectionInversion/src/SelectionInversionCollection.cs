/*
 * Keeps SelectionInversion rules in a list sorted by Order and saves the whole set to
 * DecoupledStorage. The storage holds a Header section with Count plus one section per rule, named
 * Inversion0, Inversion1 and so on. Each Add places the rule by binary search and then sets every
 * rule's Order to its index.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;

namespace CR_SelectionInversion
{
	public class SelectionInversionCollection : IEnumerable
	{
		#region Inner list implementation
		
		ArrayList _InnerList;

		/// <summary>
		/// Created on first use, so callers never see a null list.
		/// </summary>
		protected ArrayList InnerList 
		{
			get 
			{
				if (_InnerList == null)
					_InnerList = new ArrayList();
				return _InnerList;
			}
		}
		#endregion

		private void UpdateOrder()
		{
			for(int i = 0; i < InnerList.Count; i ++)
			{
				this[i].Order = i;
			}
		}

		#region Public Methods

		/// <summary>
		/// Inserts at the position found by binary search on Order. A rule with Order -1 goes to
		/// the front. All rules then have their Order renumbered to their index.
		/// </summary>
		public int Add(SelectionInversion value) 
		{
			// Example: with orders 0, 1, 2 and a new rule of Order 5, BinarySearch returns ~3 and
			// the rule is appended at 3. With Order 1 it returns 1, the new rule goes in front of
			// the old one, and UpdateOrder then gives the old one Order 2.
			int lindex = InnerList.BinarySearch(value);
			
			//user binary search to find its location
			if(lindex < 0)
				lindex = ~lindex;

			//insert it
			InnerList.Insert(lindex, value);

			//assign order
			UpdateOrder();

			return lindex;
		}

		public void Clear() 
		{
			InnerList.Clear();
		}

		public bool Contains(SelectionInversion value) 
		{
			return InnerList.Contains(value);
		}

		public int IndexOf(SelectionInversion value) 
		{
			return InnerList.IndexOf(value);
		}

		public void Remove(SelectionInversion value) 
		{
			InnerList.Remove(value);
		}

		/// <summary>
		/// Count is 0 after Clear, so a store with no Header/Count loads nothing. Rules go through
		/// Add, so they end up sorted by their stored Order, not by section number.
		/// </summary>
		public void Load(DecoupledStorage storage)
		{
			this.Clear();

			int lcount = storage.ReadInt32("Header", "Count", this.Count);

			for(int i = 0; i < lcount; i ++)
			{
				SelectionInversion linversion = new SelectionInversion();
				linversion.Load(storage, "Inversion" + i.ToString());

				this.Add(linversion);
			}
		}

		public void Save(DecoupledStorage storage)
		{
			// Clearing first removes sections left from rules that no longer exist.
			storage.Clear();
			storage.WriteInt32("Header", "Count", this.Count);

			for(int i =0; i < Count; i ++)
			{
				this[i].Save(storage, "Inversion" + i.ToString());
			}			
		}
		#endregion

		#region Properties

		public int Count 
		{
			get { return this.InnerList.Count; }
		}

		public SelectionInversion this[int index] 
		{
			get { return (SelectionInversion)this.InnerList[index]; }
		}

		/// <summary>
		/// Returns the first rule whose Name equals name exactly (ordinal, case-sensitive), or
		/// null.
		/// </summary>
		public SelectionInversion this[string name]
		{
			get
			{
				for(int i = 0; i < Count; i ++)
				{
					if(this[i].Name == name)
						return this[i];
				}
				
				return null;
			}
		}
		#endregion

		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.InnerList.GetEnumerator();
		}
	}
}
