/*
 * Provides a borderless sliding hint window that draws an optional tab-shaped title above a framed
 * content area. CreateObjects builds the font, pens and brushes from the shared hint settings at
 * construction, and DisposeObjects releases them on disposal. OnBeforeShow takes the content size
 * from the virtual GetContentSize, measures the title, and places ContentBounds. GetSize, the
 * drawing methods and both slide rectangle sequences then reuse those cached sizes rather than
 * measuring again.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;


namespace DevExpress.SolriNex.Core
{

	internal class FrmSlideHint : SlideWindow
	{
		/// <summary>
		/// Added above and below the measured text height in GetTitleSize to give the tab height.
		/// </summary>
		private const int INT_TitleTopMargin = 5;
		private const int INT_TitleBottomMargin = 2;
		/// <summary>
		/// Trimmed from the measured text size in GetTitleTextSize to tighten the box that
		/// MeasureString returns.
		/// </summary>
		private const int INT_TitleHeightSubtract = 3;
		private const int INT_TitleWidthSubtract = 2;

		private IContainer components;
		private bool _ShowTitle;
		private string _Title;
		/// <summary>
		/// Filled from GetContentSize in OnBeforeShow; until then these are zero, so GetSize and
		/// the drawing methods depend on that call.
		/// </summary>
		private int _ContentWidth;
		private int _ContentHeight;
		private Rectangle _ContentBounds;
		/// <summary>
		/// Cached title text size, refreshed in every OnBeforeShow, so a changed Title only applies
		/// at the next show.
		/// </summary>
		private Size _TitleTextSize;
		private Font _TitleFont;
		private Brush _TitleBackgroundBrush;
		private Brush _TitleBrush;
		private Pen _TitleOutlinePen;
		private Pen _TitleHighlightPen;
		private Pen _TitleDiagonalHighlightPen;
		private Pen _FormOutlinePen;
		private Pen _FormInsideLowerRightShadowPen;
		private Pen _FormTopLinePen;
		private Brush _DataBackgroundBrush;
		private Pen _LegendHorizontalShadowPen;
		private Pen _LegendHorizontalHighlightPen;

		public FrmSlideHint()
		{
			this._Title = string.Empty;
			// Runs before InitializeComponent so the pens and brushes exist before any paint; if
			// SolriNex.Hints is null they all stay null.
			CreateObjects();
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(184, 131);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SlideHint";
			this.ShowInTaskbar = false;
			this.Text = "SlideHint";

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Drawing objects are released only on explicit disposal, together with the designer
		/// container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
				DisposeObjects();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// With no hint service this returns early and every drawing object stays null.
		/// </summary>
		private void CreateObjects()
		{
			if(SolriNex.Hints == null)
				return;

			_TitleFont = new Font(SolriNex.Hints.Settings.TitleFontName, (float)SolriNex.Hints.Settings.TitleFontSize, SolriNex.Hints.Settings.TitleFontStyle);
			_TitleBackgroundBrush = new SolidBrush(SolriNex.Hints.Settings.TitleBackgroundColor);
			_TitleBrush = new SolidBrush(SolriNex.Hints.Settings.TitleColor);
			_TitleOutlinePen = new Pen(SolriNex.Hints.Settings.TitleOutlineColor);
			_TitleHighlightPen = new Pen(SolriNex.Hints.Settings.TitleHighlightColor);
			_TitleDiagonalHighlightPen = new Pen(SolriNex.Hints.Settings.TitleDiagonalHighlightColor);
			_FormOutlinePen = new Pen(SolriNex.Hints.Settings.FormOutlineColor);
			_FormInsideLowerRightShadowPen = new Pen(SolriNex.Hints.Settings.FormInsideLowerRightShadowColor);
			_FormTopLinePen = new Pen(SolriNex.Hints.Settings.FormTopLineColor);
			_DataBackgroundBrush = new SolidBrush(SolriNex.Hints.Settings.DataBackgroundColor);
			_LegendHorizontalShadowPen = new Pen(SolriNex.Hints.Settings.LegendHorizontalShadowColor);
			_LegendHorizontalHighlightPen = new Pen(SolriNex.Hints.Settings.LegendHorizontalHighlightColor);
		}

		/// <summary>
		/// Each object is disposed and its field cleared; the null checks cover an early return
		/// from CreateObjects, and clearing makes a repeated call do nothing.
		/// </summary>
		private void DisposeObjects()
		{
			if(_TitleFont != null)
			{
				_TitleFont.Dispose();
				_TitleFont = null;
			}
			if(_TitleBackgroundBrush != null)
			{
				_TitleBackgroundBrush.Dispose();
				_TitleBackgroundBrush = null;
			}
			if(_TitleBrush != null)
			{
				_TitleBrush.Dispose();
				_TitleBrush = null;
			}
			if(_TitleOutlinePen != null)
			{
				_TitleOutlinePen.Dispose();
				_TitleOutlinePen = null;
			}
			if(_TitleHighlightPen != null)
			{
				_TitleHighlightPen.Dispose();
				_TitleHighlightPen = null;
			}
			if(_TitleDiagonalHighlightPen != null)
			{
				_TitleDiagonalHighlightPen.Dispose();
				_TitleDiagonalHighlightPen = null;
			}
			if(_FormOutlinePen != null)
			{
				_FormOutlinePen.Dispose();
				_FormOutlinePen = null;
			}
			if(_FormInsideLowerRightShadowPen != null)
			{
				_FormInsideLowerRightShadowPen.Dispose();
				_FormInsideLowerRightShadowPen = null;
			}
			if(_FormTopLinePen != null)
			{
				_FormTopLinePen.Dispose();
				_FormTopLinePen = null;
			}
			if(_DataBackgroundBrush != null)
			{
				_DataBackgroundBrush.Dispose();
				_DataBackgroundBrush = null;
			}
			if(_LegendHorizontalShadowPen != null)
			{
				_LegendHorizontalShadowPen.Dispose();
				_LegendHorizontalShadowPen = null;
			}
			if(_LegendHorizontalHighlightPen != null)
			{
				_LegendHorizontalHighlightPen.Dispose();
				_LegendHorizontalHighlightPen = null;
			}
		}

		/// <summary>
		/// Measures on a Graphics from a small scratch bitmap, so no window handle is needed.
		/// Example: a measured 60x17 becomes 58x14 after trimming 2 from the width and 3 from the
		/// height.
		/// </summary>
		private Size GetTitleTextSize()
		{
			Image bi = new Bitmap(10, 10);
			
			using(Graphics gr = Graphics.FromImage(bi))
			{
				Size result = SolriNex.Graphics.MeasureString(gr, _Title, _TitleFont).ToSize();
				result.Width -= INT_TitleWidthSubtract;
				result.Height -= INT_TitleHeightSubtract;
				return result;
			}
		}

		private void GetTitleSize(out int titleWidth, out int titleHeight)
		{
			int titleTextWidth, titleTextHeight;
			GetTitleSize(out titleWidth, out titleHeight, out titleTextWidth, out titleTextHeight);
		}

		/// <summary>
		/// Title height is the text height plus 5 and 2 of margin; the title width equals the text
		/// width. Example: text 58x14 gives a 58x21 title.
		/// </summary>
		private void GetTitleSize(out int titleWidth, out int titleHeight, out int titleTextWidth, out int titleTextHeight)
		{
			Size titleTextSize = _TitleTextSize;
			titleTextHeight = titleTextSize.Height;
			titleTextWidth = titleTextSize.Width;
			titleHeight = titleTextSize.Height + INT_TitleTopMargin + INT_TitleBottomMargin;
			titleWidth = titleTextSize.Width;
		}

		/// <summary>
		/// Paints the tab: a background fill, the text at (3,2), an outline with 3-pixel cut top
		/// corners, then a highlight one pixel inside it. Example: text width 58 puts the outer
		/// right edge at x=69, and the fill reaches x=72.
		/// </summary>
		private void DrawTitle(Graphics gr, ref int yPos)
		{
			int titleHeight, titleWidth, titleTextWidth, titleTextHeight;
			GetTitleSize(out titleWidth, out titleHeight, out titleTextWidth, out titleTextHeight);

			gr.FillRectangle(_TitleBackgroundBrush, 0, 0, titleTextWidth + 14, titleHeight);

			gr.DrawString(_Title, _TitleFont, _TitleBrush, 3.0f, 2.0f);
			gr.DrawLine(_TitleOutlinePen, 0, 4, 0, titleHeight);
			gr.DrawLine(_TitleOutlinePen, 0, 3, 3, 0);
			gr.DrawLine(_TitleOutlinePen, 4, 0, titleTextWidth + 7, 0);
			gr.DrawLine(_TitleOutlinePen, titleTextWidth + 8, 0, titleTextWidth + 11, 3);
			gr.DrawLine(_TitleOutlinePen, titleTextWidth + 11, 4, titleTextWidth + 11, titleHeight);

			gr.DrawLine(_TitleHighlightPen, 1, 4, 1, titleHeight);
			gr.DrawLine(_TitleHighlightPen, 1, 4, 4, 1);
			gr.DrawLine(_TitleDiagonalHighlightPen, 1, 3, 3, 1);
			gr.DrawLine(_TitleHighlightPen, 4, 1, titleTextWidth + 7, 1);
			gr.DrawLine(_TitleHighlightPen, titleTextWidth + 7, 1, titleTextWidth + 10, 4);
			gr.DrawLine(_TitleDiagonalHighlightPen, titleTextWidth + 8, 1, titleTextWidth + 10, 3);
			gr.DrawLine(_TitleHighlightPen, titleTextWidth + 10, 4, titleTextWidth + 10, titleHeight);

			// Moves the content origin below the tab for DrawContent.
			yPos += titleHeight;
		}

		private void DrawContent(Graphics gr, int yPos)
		{
			// The fill is inset by one pixel from the left and top so the outline lines drawn next
			// stay visible.
			gr.FillRectangle(_DataBackgroundBrush, 1, yPos + 1, _ContentWidth - 3, _ContentHeight - 2);

			// The right edge starts 5 pixels down and the top line stops at Width-5, leaving the
			// top-right corner open; the short line drawn last partly joins them.
			gr.DrawLine(_FormOutlinePen, this.Width - 1, yPos + 5, this.Width - 1, this.Height);
			gr.DrawLine(_FormOutlinePen, 1, yPos + 1, this.Width - 5, yPos + 1);
			gr.DrawLine(_FormOutlinePen, 0, yPos + 1, 0, this.Height);
			gr.DrawLine(_FormOutlinePen, 0, this.Height - 1, this.Width, this.Height - 1);

			gr.DrawLine(_FormInsideLowerRightShadowPen, this.Width - 2, yPos + 3, this.Width - 2, this.Height - 2);
			gr.DrawLine(_FormInsideLowerRightShadowPen, 1, yPos + 2, this.Width - 3, yPos + 2);
			gr.DrawLine(_FormInsideLowerRightShadowPen, 1, this.Height - 2, this.Width - 2, this.Height - 2);
			gr.DrawLine(_FormOutlinePen, this.Width - 3, yPos + 2, this.Width - 2, yPos + 3);
		}

		/// <summary>
		/// Virtual so a subclass can report its own content size; by default this is the window's
		/// current size.
		/// </summary>
		protected virtual Size GetContentSize()
		{
			return new Size(this.Width, this.Height);
		}

		/// <summary>
		/// The width is the wider of content and title, and the height stacks them. Example:
		/// content 150x80 with a 58x21 title gives 150x101; without a title, the content size
		/// alone.
		/// </summary>
		protected override Size GetSize()
		{
			int width = _ContentWidth;
			int height = _ContentHeight;

			if(_ShowTitle)
			{
				int titleWidth, titleHeight;
				GetTitleSize(out titleWidth, out titleHeight);
				width = Math.Max(_ContentWidth, titleWidth);
				height = _ContentHeight + titleHeight;
			}

			return new Size(width, height);
		}

		protected override void OnBeforeShow()
		{
			base.OnBeforeShow();

			Size size = GetContentSize();
			_ContentWidth = size.Width;
			_ContentHeight = size.Height;
			// Measured whether or not the title is shown, which needs the title font created by
			// CreateObjects.
			_TitleTextSize = GetTitleTextSize();

			if(!_ShowTitle)
			{
				_ContentBounds = new Rectangle(0, 0, _ContentWidth, _ContentHeight);
				return;
			}
			int titleWidth, titleHeight;
			GetTitleSize(out titleWidth, out titleHeight);
			// With a title, the content starts one pixel below the tab height, for example at y=22
			// for a 21-pixel title.
			_ContentBounds = new Rectangle(0, titleHeight + 1, _ContentWidth, _ContentHeight);
		}

		/// <summary>
		/// Without a title, a single outline line at y=0 replaces the tab; the content is then
		/// drawn from yPos, which is 0 or the title height.
		/// </summary>
		protected override void DrawContent(Graphics gr)
		{
			int yPos = 0;

			if(_ShowTitle)
				DrawTitle(gr, ref yPos);
			else
				gr.DrawLine(_FormOutlinePen, 0, 0, this.Width - 1, 0);

			DrawContent(gr, yPos);
		}

		/// <summary>
		/// With a title, this yields the body shortened by titleHeight+4, then top strips narrowing
		/// by 1, 2 and 4 pixels. It then yields the tab body and its rows narrowing to follow the
		/// cut corners that DrawTitle paints. Without a title, it yields one full-window rectangle.
		/// </summary>
		protected override IEnumerable<Rectangle> GetSlideDownRectangles()
		{
			if(_ShowTitle)
			{
				int titleWidth, titleHeight, titleTextWidth, titleTextHeight;
				GetTitleSize(out titleWidth, out titleHeight, out titleTextWidth, out titleTextHeight);
				yield return new Rectangle(0, 0, Width, Height - titleHeight - 4);
				yield return new Rectangle(0, 0, Width - 1, 2);
				yield return new Rectangle(0, 0, Width - 2, 1);
				yield return new Rectangle(0, 0, Width - 4, 1);
				yield return new Rectangle(0, 0, titleTextWidth + 12, titleHeight - 4);
				yield return new Rectangle(1, 0, titleTextWidth + 10, 2);
				yield return new Rectangle(2, 0, titleTextWidth + 8, 1);
				yield return new Rectangle(4, 0, titleTextWidth + 4, 1);
				yield break;
			}

			yield return new Rectangle(0, 0, Width, Height);

		}

		/// <summary>
		/// Yields the same rectangles as GetSlideDownRectangles, in reverse order.
		/// </summary>
		protected override IEnumerable<Rectangle> GetSlideUpRectangles()
		{
			if(_ShowTitle)
			{
				int titleWidth, titleHeight, titleTextWidth, titleTextHeight;
				GetTitleSize(out titleWidth, out titleHeight, out titleTextWidth, out titleTextHeight);
				yield return new Rectangle(4, 0, titleTextWidth + 4, 1);
				yield return new Rectangle(2, 0, titleTextWidth + 8, 1);
				yield return new Rectangle(1, 0, titleTextWidth + 10, 2);
				yield return new Rectangle(0, 0, titleTextWidth + 12, titleHeight - 4);
				yield return new Rectangle(0, 0, Width - 4, 1);
				yield return new Rectangle(0, 0, Width - 2, 1);
				yield return new Rectangle(0, 0, Width - 1, 2);
				yield return new Rectangle(0, 0, Width, Height - titleHeight - 4);
				yield break;
			}
			yield return new Rectangle(0, 0, Width, Height);
		}

		/// <summary>
		/// Content area in window coordinates, valid after OnBeforeShow has run.
		/// </summary>
		protected Rectangle ContentBounds
		{
			get
			{
				return _ContentBounds;
			}
		}

		/// <summary>
		/// Setting this does not remeasure; the new text is measured at the next OnBeforeShow.
		/// </summary>
		public string Title
		{
			get
			{
				return _Title;
			}
			set
			{
				_Title = value;
			}
		}

		/// <summary>
		/// Changes the layout only at the next OnBeforeShow, which recomputes the sizes and
		/// ContentBounds.
		/// </summary>
		public bool ShowTitle
		{
			get
			{
				return _ShowTitle;
			}
			set
			{
				_ShowTitle = value;
			}
		}
	}
}
