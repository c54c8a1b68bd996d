/*
 * A typed list of ParamPreviewInfo values built on CollectionBase. The values are stored boxed, so
 * every read returns a copy.
 */
#region Using Directives

using System.Collections;

#endregion Using Directives

namespace Refactor_Extractions
{
	public class ParamPreviewInfoCollection: CollectionBase
	{
		public int Add(ParamPreviewInfo paramPreviewInfo)
		{
			return List.Add(paramPreviewInfo);
		}

		/// <summary>
		/// Uses case-sensitive ordinal string equality and returns the first match, or -1 when no
		/// item has that name.
		/// </summary>
		public int IndexOf(string paramName)
		{
			for(int i = 0; i < List.Count; i++)
			{
				if(this[i].ParamName == paramName)
					return i;
			}
			return -1;
		}

		public void Insert(int index, ParamPreviewInfo paramPreviewInfo)
		{
			List.Insert(index, paramPreviewInfo);
		}

		/// <summary>
		/// The match uses field-by-field value equality, not identity, because the items are
		/// structs.
		/// </summary>
		public void Remove(ParamPreviewInfo paramPreviewInfo)
		{
			List.Remove(paramPreviewInfo);
		}

		public ParamPreviewInfo this[int index]
		{
			get{ return (ParamPreviewInfo)(List[index]);}
			set{ List[index] = value;}
		}
	}

}
