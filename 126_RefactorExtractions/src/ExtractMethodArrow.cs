/*
 * Pairs an underline with a range arrow drawn on one text view, and keeps a list of such pairs for
 * hit testing, repainting and painting. Each ExtractMethodArrow creates both visuals in its
 * constructor and gives them the same TextView; Invalidate later reads that view back from the
 * arrow. The collection paints in three separate passes (underlines, shadows, arrows). The caller
 * runs each pass, so the order of those calls decides what is drawn on top. Hit testing looks only
 * at the arrow, never at the underline.
 */
#region Using Directives

using DevExpress.SolriNex.Core;
using System.Collections;
using System;
using System.Drawing;

#endregion Using Directives

namespace Refactor_Extractions
{
	public class ExtractMethodArrow
	{
		private Underline	_Underline;
		private RangeArrow	_RangeArrow;

		public ExtractMethodArrow(TextView textView)
		{
			_Underline = new Underline();
			_RangeArrow = new RangeArrow();
			_RangeArrow.TextView = textView;
			_Underline.TextView = textView;
			_Underline.OutlineColor = Color.Empty;
		}

		/// <summary>
		/// Turns a source range into screen coordinates and grows it by 4 pixels on every side. For
		/// example, a 100x16 rectangle at (10,20) becomes 108x24 at (6,16), so a border drawn just
		/// outside the text is repainted too.
		/// </summary>
		private void InvalidateRange(TextView textView, DevExpress.SolriNex.StructuralParser.SourceRange range)
		{
			Rectangle rectRange = textView.GetRectangleFromRange(range);
			rectRange.Inflate(4, 4);
			textView.Invalidate(rectRange);
		}

		public void Invalidate()
		{
			// The arrow's view stands for both visuals. If no view is set, nothing is repainted.
			TextView textView = _RangeArrow.TextView;
			if(textView == null)
				return;
			// The underline gets the same 4-pixel padding as the ranges; the arrow's own bounds
			// are invalidated as they are.
			Rectangle rectBounds = _Underline.Bounds;
			rectBounds.Inflate(4, 4);
			textView.Invalidate(rectBounds);
			textView.Invalidate(_RangeArrow.Bounds);
			// The start and end ranges are repainted only while the arrow is highlighted.
			if(_RangeArrow.Highlight)
			{
				InvalidateRange(textView, _RangeArrow.StartRange);
				InvalidateRange(textView, _RangeArrow.EndRange);
			}
		}

		/// <summary>
		/// Only the arrow's bounds count for hit testing; a point on the underline alone returns
		/// false.
		/// </summary>
		public bool Contains(Point pt)
		{
			return _RangeArrow.Contains(pt);
		}

		public Underline Underline
		{
			get{ return _Underline;}
		}

		public RangeArrow RangeArrow
		{
			get{ return _RangeArrow;}
		}
	}

	public class ExtractMethodArrowCollection: System.Collections.CollectionBase
	{
		public int Add(ExtractMethodArrow extractMethodArrow)
		{
			return List.Add(extractMethodArrow);
		}
		/// <summary>
		/// Compares by reference and returns -1 when the arrow is not in the list.
		/// </summary>
		public int IndexOf(ExtractMethodArrow extractMethodArrow)
		{
			for(int i = 0; i < List.Count; i++)
			{
				if(this[i] == extractMethodArrow)
					return i;
			}
			return -1;
		}
		public void Insert(int index, ExtractMethodArrow extractMethodArrow)
		{
			List.Insert(index, extractMethodArrow);
		}
		public void Invalidate()
		{
			foreach(ExtractMethodArrow arrow in this)
			{
				arrow.Invalidate();
			}
		}
		public void Remove(ExtractMethodArrow extractMethodArrow)
		{
			List.Remove(extractMethodArrow);
		}
		/// <summary>
		/// Returns the very instance passed in when it is present, so Contains is a reference
		/// membership test.
		/// </summary>
		public ExtractMethodArrow Find(ExtractMethodArrow extractMethodArrow)
		{
			foreach(ExtractMethodArrow arrow in this)
			{
				if(arrow == extractMethodArrow)
					return arrow;
			}
			return null;
		}
		public bool Contains(ExtractMethodArrow extractMethodArrow)
		{
			return Find(extractMethodArrow) != null;
		}
		/// <summary>
		/// Walks the list in stored order, so where arrows overlap, the earliest one added wins.
		/// </summary>
		public ExtractMethodArrow ArrowUnderPoint(Point pt)
		{
			foreach(ExtractMethodArrow arrow in this)
			{
				if(arrow.Contains(pt))
					return arrow;
			}
			return null;
		}
		public void PaintUnderlines(Graphics graphics)
		{
			foreach(ExtractMethodArrow arrow in this)
			{
				arrow.Underline.Paint(graphics);
			}
		}
		public void PaintShadows(Graphics graphics)
		{
			foreach(ExtractMethodArrow arrow in this)
			{
				arrow.RangeArrow.PaintShadow(graphics);
			}
		}
		public void PaintArrows(Graphics graphics)
		{
			foreach(ExtractMethodArrow arrow in this)
			{
				arrow.RangeArrow.Paint(graphics);
			}
		}
		public ExtractMethodArrow this[int index]
		{
			get{ return (ExtractMethodArrow)(List[index]);}
			set{ List[index] = value;}
		}
	}

}
