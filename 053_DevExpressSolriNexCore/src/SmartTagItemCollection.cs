/*
 * Typed collections of SmartTagItem. SmartTagItemCollection is an editable list built on
 * CollectionBase. ReadOnlySmartTagItemCollection copies a collection's items into a list that
 * offers only indexed reads.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.Core
{
	public class ReadOnlySmartTagItemCollection : ReadOnlyCollectionBase
	{
		/// <summary>
		/// AddRange copies the items at construction, so later changes to the source collection are
		/// not reflected here.
		/// </summary>
		public ReadOnlySmartTagItemCollection(SmartTagItemCollection items)
		{
			InnerList.AddRange(items);
		}
		public SmartTagItem this[int index]
		{
			get{return (SmartTagItem)InnerList[index];}
		}
	}
	public class SmartTagItemCollection : CollectionBase
	{
		/// <summary>
		/// Going through List rather than InnerList runs CollectionBase's validation and change
		/// hooks.
		/// </summary>
		public int Add( SmartTagItem item )
		{
			return List.Add( item );
		}
		public int IndexOf( SmartTagItem item )
		{
			return List.IndexOf(item);
		}
		public void Insert( int index, SmartTagItem item )
		{
			List.Insert(index, item);
		}
		public void Remove(SmartTagItem item)
		{
			List.Remove(item);
		}
		public bool Contains(SmartTagItem item)
		{
			return List.Contains(item);
		}
		/// <summary>
		/// Returns a new array snapshot, so editing the array does not change the collection.
		/// </summary>
		public SmartTagItem[] ToArray()
		{
			return (SmartTagItem[])InnerList.ToArray(typeof(SmartTagItem));
		}
		public SmartTagItem this[int index] 
		{
			get { return (SmartTagItem)List[index]; }
			set { List[index] = value; }
		}
	}
}
