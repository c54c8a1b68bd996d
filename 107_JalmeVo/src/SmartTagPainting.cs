/*
 * Static helpers that size and draw a smart-tag button: a one-pixel border around three filled
 * circles in a row, separated by 2-pixel spacers. The calculation methods convert between a circle
 * diameter and the tag's outer size. GetBestSize therefore returns either the size for the default
 * 5-pixel diameter or the largest tag whose circles fit a given size. DrawButton can fill the
 * background with SolriNex.VSSettings.BackgroundColor and draw the border, then always draws the
 * circles sized from the rectangle's height.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.VSCore;
namespace JalmeVo
{
	internal sealed class SmartTagPainting
	{
		#region Constants
		private const Int32 INT_BorderSize = 1;
		private const Int32 INT_Spacer = 2;
		private const Int32 INT_CircleCount = 3;
		private const Single FLT_DefaultCircleDiameter = 5;
		#endregion
		/// <summary>
		/// The private constructor prevents instances; every member is static.
		/// </summary>
		private SmartTagPainting() { }
		#region Calculation Methods
		private static Single CircleDiameter() 
		{
			return FLT_DefaultCircleDiameter;
		}
		/// <summary>
		/// The diameter is the smaller of the free height and a third of the free width. Example:
		/// 88x24 gives a height of 24-4-2 = 18 and a width of (88-8-2)/3 = 26, so 18 is returned.
		/// </summary>
		private static Single CircleDiameter(Size tagSize) 
		{
			Single tagHeight = tagSize.Height - GetVerticalSpace() - GetBorderHeight();
			Single maxWidthFor3Circles = (tagSize.Width - GetHorizontalSpace() - GetBorderWidth()) / 3;
			return Math.Min(tagHeight, maxWidthFor3Circles);
		}
		private static Single GetHorizontalSpace()
		{
			// There is one spacer before each circle plus one after the last: 2*(3+1) = 8.
			return INT_Spacer * (INT_CircleCount + 1);
		}
		private static Single GetVerticalSpace()
		{
			return INT_Spacer * 2;
		}
		private static Single GetBorderHeight()
		{
			return INT_BorderSize * 2;
		}
		private static Single GetBorderWidth()
		{
			return INT_BorderSize * 2;
		}
		private static Rectangle GetBorderRect(RectangleF rect)
		{
			// The rectangle is truncated to integers and shrunk by one, because DrawRectangle with
			// a 1-pixel pen covers width+1 by height+1 pixels; this keeps the right and bottom
			// edges inside rect.
			Rectangle result = Rectangle.Truncate(rect);
			result.Height -= 1;
			result.Width -= 1;
			return result;
		}
		private static Single GetTagHeight(Single circleDiameter)
		{
			return circleDiameter + GetVerticalSpace() + GetBorderHeight();
		}
		private static Single GetTagWidth(Single circleDiameter)
		{
			// One border width is subtracted. With the default diameter 5, the width is 15+8+2-1 =
			// 24 and the height is 5+4+2 = 11, so GetBestSize() returns 24x11.
			return INT_CircleCount * circleDiameter + GetHorizontalSpace() + GetBorderWidth() - INT_BorderSize;
		}
		private static SizeF GetTagSize(Single circleDiameter)
		{
			return new SizeF(GetTagWidth(circleDiameter), GetTagHeight(circleDiameter));
		}
		#endregion
		#region Painting
		private static void FillBackground(Graphics grfx, RectangleF rect)
		{
			using (Brush brush = new SolidBrush(SolriNex.VSSettings.BackgroundColor))
				grfx.FillRectangle(brush, rect);
		}
		private static void DrawBorder(Graphics grfx, RectangleF rect, Color color)
		{
			using (Pen pen = new Pen(color, (Single)INT_BorderSize))
				grfx.DrawRectangle(pen, GetBorderRect(rect));
		}
		private static void DrawCircle(Graphics grfx, Single x, Single y, Single diameter, Color color)
		{
			using (Brush brush = new SolidBrush(color))
			{
				// The caller's SmoothingMode is saved and restored in finally, so anti-aliasing
				// applies only to this ellipse, even if FillEllipse throws.
				SmoothingMode smoothing = grfx.SmoothingMode;
				grfx.SmoothingMode = SmoothingMode.AntiAlias;
				try
				{
					grfx.FillEllipse(brush, x, y, diameter, diameter);
				}
				finally
				{
					grfx.SmoothingMode = smoothing;
				}
			}
		}
		private static void DrawCircles(Graphics grfx, RectangleF rect, Color color, Int32 opacity)
		{
			// This replaces the colour's alpha with opacity; Color.FromArgb throws
			// ArgumentException outside 0..255.
			Color opaqueColor = Color.FromArgb(opacity, color);
			// The diameter comes from the height alone, so a rectangle narrower than the tag width
			// lets the circles run past its right edge.
			Single circleDiameter = rect.Height - GetVerticalSpace() - GetBorderHeight();
			// The circles are centred vertically. Example: a height of 24 with a diameter of 18
			// gives Top + (24-18-1)/2 = Top + 2.5.
			Single circleY = rect.Top + (rect.Height - circleDiameter - INT_BorderSize) / 2;
			// X offsets are relative to rect.Left. With a diameter of 18, the circles start at
			// Left+2, Left+22 and Left+42.
			Single circleX = INT_Spacer;
			for (Int32 i = 0; i < INT_CircleCount; i++)
			{
				DrawCircle(grfx, rect.Left + circleX, circleY, circleDiameter, opaqueColor);
				circleX += circleDiameter + INT_Spacer;
			}
		}
		#endregion
		#region Public Methods
		public static SizeF GetBestSize()
		{
			return GetTagSize(CircleDiameter());
		}
		public static SizeF GetBestSize(Size size)
		{
			return GetTagSize(CircleDiameter(size));
		}
		public static void DrawButton(Graphics gr, RectangleF rect, 
			Boolean fillBackground, Boolean drawBorder, Color borderColor, Color color)
		{
			// This overload draws the circles fully opaque, with alpha 255.
			DrawButton(gr, rect, fillBackground, drawBorder, borderColor, color, 255);
		}
		public static void DrawButton(Graphics gr, RectangleF rect, 
			Boolean fillBackground, Boolean drawBorder, Color borderColor, Color color, Int32 opacity)
		{
			// The steps run in this order because each is painted over the previous one:
			// background, then border, then circles on top.
			if (fillBackground)
				FillBackground(gr, rect);
			if (drawBorder)
				DrawBorder(gr, rect, borderColor);
			DrawCircles(gr, rect, color, opacity);
		}
		#endregion
	}
}
