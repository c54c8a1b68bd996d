/*
 * Provides a typed list of Intelligent Paste extensions that the plug-in fills, sorts by priority
 * and then queries. GetSuggestions passes one shared argument object to each extension in the
 * current order and returns whatever the extensions collected in it. An exception from any
 * extension is logged and skipped, so the remaining extensions are still asked.
 */
using System.Collections;

namespace DX_SmartPasteEngine
{
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.Diagnostics.General;
	using DevExpress.SolriNex.Extensions;

	public class SmartPasteExtensionCollection : System.Collections.CollectionBase
	{
		public int Add(SmartPasteExtension aSmartPasteExtension )
		{
			return List.Add( aSmartPasteExtension );
		}
		
		/// <summary>
		/// Silently drops null input and elements of other extension types. Items are added through
		/// InnerList, so the CollectionBase insert hooks are bypassed.
		/// </summary>
		public void AddRange(PlugInExtension[] extensions)
		{
			if (extensions == null)
				return;
			for (int i = 0; i < extensions.Length; i++)
			{
				if (extensions[i] is SmartPasteExtension)
					InnerList.Add((SmartPasteExtension)extensions[i]);
			}
		}
		
		public int IndexOf( SmartPasteExtension aSmartPasteExtension )
		{
			for( int i=0; i < List.Count; i++ )
				if( this[i] == aSmartPasteExtension )
					return i;
			return -1;
		}
		
		public void Insert( int index, SmartPasteExtension aSmartPasteExtension )
		{
			List.Insert( index, aSmartPasteExtension );
		}
		
		public void Remove( SmartPasteExtension aSmartPasteExtension )
		{
			List.Remove( aSmartPasteExtension );
		}
		
		/// <summary>
		/// Matches with ==, as IndexOf does. Contains relies on this and therefore reports false
		/// for a null argument.
		/// </summary>
		public SmartPasteExtension Find(SmartPasteExtension aSmartPasteExtension)
		{
			foreach(SmartPasteExtension item in this)
				if (item == aSmartPasteExtension)
					return item;
			return null;
		}

		public bool Contains(SmartPasteExtension aSmartPasteExtension)
		{
			return Find(aSmartPasteExtension) != null;
		}

		public SmartPasteExtension this[ int index ]
		{
			get { return ( SmartPasteExtension ) List[index]; }
			set { List[index] = value; }
		}
		
		/// <summary>
		/// Sorts the underlying list in place; the list index order also sets the order in which
		/// GetSuggestions calls extensions.
		/// </summary>
		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}

		public void SortByPriority()
		{
			Sort(new SmartPastePriorityComparer());
		}

		public SmartPasteSuggestion[] GetSuggestions(string clipboardText)
		{
			GetSmartPasteSuggestionsEventArgs SmartPasteEventArgs = new GetSmartPasteSuggestionsEventArgs(clipboardText);
			for (int i = 0; i < Count; i++)
			{
				SmartPasteExtension SmartPasteExtension = this[i];
				try
				{
					SmartPasteExtension.OnGetSmartPasteSuggestions(SmartPasteEventArgs);
				}
				catch (System.Exception ez)
				{
					Log.SendException(ez);
				}
			}
			return SmartPasteEventArgs.GetSuggestions();
		}
}
}
