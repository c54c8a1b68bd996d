/*
 * Event argument types for smart tag menus. One carries a color palette a handler supplies. One
 * gathers smart tag items from handlers. Two carry preview rectangles. Items and Rectangles return
 * fresh arrays copied from internal ArrayLists, so editing a returned array does not change the
 * args.
 */
using System;
using System.Collections;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	public class GetSmartTagItemColorsEventArgs : System.EventArgs
	{
		#region Variables
		private SmartTagPopupMenuColors	_PopupMenuColors;
		#endregion
		#region Constructors
		public GetSmartTagItemColorsEventArgs() {}
		#endregion
		#region Properties
		#region PopupMenuColors
		public SmartTagPopupMenuColors PopupMenuColors
		{
			get { return _PopupMenuColors; }
			// Null is ignored, so a handler cannot clear a palette once one is set. Assigning null
			// leaves the earlier value in place.
			set 
			{ 
				if (value == null) 
					return; 
				_PopupMenuColors = value; 
			}
		}
		#endregion
		#endregion
	}
	public class GetSmartTagItemsEventArgs : System.EventArgs
	{
		#region Variables
		/// <summary>
		/// Only stored and exposed here; nothing in this class acts on it.
		/// </summary>
		private bool _BreakOnFirstAvailable;
		private ArrayList _Items;
		#endregion
		#region Constructors
		public GetSmartTagItemsEventArgs() : this(false) { }
		public GetSmartTagItemsEventArgs(bool breakOnFirstAvailable)
		{
			_Items = new ArrayList();
			_BreakOnFirstAvailable = breakOnFirstAvailable;
		}
		#endregion
		#region Methods
		#region Add
		/// <summary>
		/// Returns the new item's index in the list.
		/// </summary>
		public int Add(ISmartTagItem item)
		{
			return _Items.Add(item);
		}
		#endregion Add
		#region AddRange
		/// <summary>
		/// The whole array is appended in order. A null array makes ArrayList.AddRange throw
		/// ArgumentNullException.
		/// </summary>
		public void AddRange(ISmartTagItem[] items)
		{
			_Items.AddRange(items);
		}
		#endregion AddRange
		#region Remove
		public void Remove(ISmartTagItem item)
		{
			_Items.Remove(item);
		}
		#endregion
		#region RemoveAt
		public void RemoveAt(int index)
		{
			_Items.RemoveAt(index);
		}
		#endregion RemoveAt
		#endregion Methods
		#region Properties
		#region BreakOnFirstAvailable
		public bool BreakOnFirstAvailable
		{
			get { return _BreakOnFirstAvailable; }
			set { _BreakOnFirstAvailable = value; }
		}
		#endregion
		#region Items
		public ISmartTagItem[] Items
		{
			// Builds a new typed array on every read, so cache the result when looping.
			get { return (ISmartTagItem[])_Items.ToArray(typeof(ISmartTagItem)); }
		}
		#endregion Items
		#region Count
		public int Count
		{
			get{return _Items.Count;}
		}
		#endregion
		#region this[int index]
		public ISmartTagItem this[int index]
		{
			get{return (ISmartTagItem)_Items[index];}
		}
		#endregion
		#endregion Properties
	}
	/// <summary>
	/// Abstract base that holds one rectangle, fixed at construction and exposed read-only.
	/// </summary>
	public abstract class SmartTagPreviewEventArgs : System.EventArgs
	{
		private Rectangle _Rectangle;
		public SmartTagPreviewEventArgs(Rectangle rect)
		{
			_Rectangle = rect;
		}
		public Rectangle Rectangle
		{
			get { return _Rectangle; }
		}
	}
	public class SmartTagShowPreviewEventArgs : SmartTagPreviewEventArgs
	{
		/// <summary>
		/// The rectangle passed to the constructor goes only to the base class. This list starts
		/// empty and grows only through AddRange calls.
		/// </summary>
		private ArrayList _Rectangles;// allow multiple preview rectangles
		private HintSurface _HintLegend;

		public SmartTagShowPreviewEventArgs(Rectangle rect) : base(rect)
		{
			_Rectangles = new ArrayList();
		}
		public void AddRectangle(Rectangle rect)
		{
			_Rectangles.Add(rect);
		}
		#region Rectangles
		public Rectangle[] Rectangles
		{
			get { return (Rectangle[])_Rectangles.ToArray(typeof(Rectangle)); }
		}
		#endregion Rectangles
		#region HintLegend
		public HintSurface HintLegend
		{
			get{return _HintLegend;}
			set
			{
				// Casting both sides to object compares references, which bypasses any == operator
				// defined on HintSurface.
				if ((object)_HintLegend == (object)value)
					return;
				_HintLegend = value;
			}
		}
		#endregion HintLegend
	}
}
