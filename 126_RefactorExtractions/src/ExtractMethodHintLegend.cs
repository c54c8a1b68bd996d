/*
 * Builds a hint panel that stacks a header and four extract-method rows vertically and sizes them
 * into two aligned columns. The rows are created once in the constructor and exposed through
 * properties, so callers can set their names, colors and counts before Layout runs. Layout
 * measures every row with a positive count to pick one shared name width and count width, and
 * widens the name column if the header is wider. It then lets the base surface lay out its
 * children and stacks them top to bottom with a fixed gap, skipping rows whose count is zero.
 */
namespace Refactor_Extractions {
	using System;
	using System.Drawing;
	
	using DevExpress.SolriNex.Core;
	using DevExpress.Refactor.Core;
	using UI = DevExpress.Refactor.Core.UI;

	public class ExtractMethodHintLegend : HintSurface {
		/// <summary>
		/// Vertical gap in pixels after each stacked object; it is also added to the last object's
		/// height so the frame gets bottom padding.
		/// </summary>
		const int INT_RowMargin = 4;
		HintHeaderText _Header;
		ExtractMethodHintRow _Input;
		ExtractMethodHintRow _Reference;
		ExtractMethodHintRow _Output;
		ExtractMethodHintRow _Return;
		Color _BorderColor	= Color.FromArgb(233, 232, 215);
		public ExtractMethodHintLegend() {
			InitializeRows();
		}
		/// <summary>
		/// The Add order fixes the stacking order that LayoutRows walks: header first, then Input,
		/// Reference, Output and Return.
		/// </summary>
		void InitializeRows() {
			_Header		= new HintHeaderText(UI.ExtractMethod.Parameter, UI.ExtractMethod.Count);
			_Input		= new ExtractMethodHintRow();
			_Reference	= new ExtractMethodHintRow();
			_Output		= new ExtractMethodHintRow();
			_Return		= new ExtractMethodHintRow();
			Add(_Header);
			Add(_Input);
			Add(_Reference);
			Add(_Output);
			Add(_Return);
		}
		/// <summary>
		/// Returns the object at index i only when it is a row with a positive Count; the header
		/// and empty rows both yield null, which callers treat as skip.
		/// </summary>
		ExtractMethodHintRow GetValidRow(int i) {
			if(Objects[i] is ExtractMethodHintRow) {
				ExtractMethodHintRow rowObject = (ExtractMethodHintRow)Objects[i];
				if(rowObject.Count > 0) {
					return rowObject;
				}
				return null;
			}
			return null;
		}
		/// <summary>
		/// The header spans both columns, and every shown row gets the same widths so arrows and
		/// counts line up; empty rows keep their old widths.
		/// </summary>
		void SetColumnWidths(int nameWidth, int countWidth) {
			_Header.Width			= nameWidth + countWidth;
			for(int i = 0; i < ObjectCount; i++) {
				ExtractMethodHintRow rowObject = GetValidRow(i);
				if(rowObject != null){
					rowObject.NameWidth = nameWidth;
					rowObject.CountWidth = countWidth;
				}
			}
		}
		/// <summary>
		/// Rows with name widths 120 and 140 and count widths 20 and 30 give 140 and 30; a header
		/// 200 wide exceeds the 170 total, so the extra 30 goes to the name column, giving 170 and
		/// 30.
		/// </summary>
		void GetMaxWidths(Graphics g, out int maxNameWidth, out int maxCountWidth) {
			maxNameWidth = 0;
			maxCountWidth = 0;
			for(int i = 0; i < ObjectCount; i++) {
				ExtractMethodHintRow rowObject = GetValidRow(i);
				if(rowObject != null){
					int nameWidth = rowObject.GetDefaultNameColSize(g).Width;
					int countWidth = rowObject.GetDefaultCountColSize(g).Width;
					maxNameWidth = Math.Max(maxNameWidth, nameWidth);
					maxCountWidth = Math.Max(maxCountWidth, countWidth);
				}
			}
			int totalMaxWidth = maxNameWidth + maxCountWidth;
			Size headerSize		= _Header.GetDefaultSize(g);
			if(headerSize.Width > totalMaxWidth){
				maxNameWidth	= maxNameWidth + (headerSize.Width - totalMaxWidth);
			}
		}
		void LayoutColumns(Graphics g) {
			int maxNameWidth, maxCountWidth;
			GetMaxWidths(g, out maxNameWidth, out maxCountWidth);
			SetColumnWidths(maxNameWidth, maxCountWidth);
		}
		void LayoutRows() {
			Point rowPoint = new Point(0, 0);
			for(int i = 0; i < ObjectCount; i++) {
				HintObject obj	= Objects[i];
				int height;
				if (obj is ExtractMethodHintRow) {
					ExtractMethodHintRow rowObject = GetValidRow(i);
					if(rowObject == null)
						continue;
					rowObject.Location = rowPoint;
					height = rowObject.Height;
				}
				else {
					obj.Location = rowPoint;
					height = obj.Height;
				}
				rowPoint.Offset(0, height);
				rowPoint.Offset(0, INT_RowMargin);
			}
			if(ObjectCount > 0)
				Objects[ObjectCount-1].Height += INT_RowMargin;
		}

		#region HintSurface Overrides
		/// <summary>
		/// Columns are set before base.Layout so each row's own Layout sees nonzero widths and
		/// keeps them; rows are positioned afterwards, and Bounds is then recomputed from the
		/// children.
		/// </summary>
		public override void Layout(Graphics g){
			LayoutColumns(g);
			base.Layout(g);
			LayoutRows();
			// recalc bounds
			Rectangle bounds	= GetMaxBounds();
			// increase height by 1
			bounds.Height += 1;
			Bounds				= bounds;
		}
		#endregion
		#region HintObject Overrides
		/// <summary>
		/// The white box is two pixels smaller than the surface, so the one-pixel border stroke
		/// stays inside the bounds on the right and bottom.
		/// </summary>
		protected override void RenderBackground(Graphics g) {
			base.RenderBackground(g);
			Rectangle rect = new Rectangle(0, 0, Width - 2, Height - 2); 
			g.FillRectangle(Brushes.White, rect);
			Pen p					= new Pen(_BorderColor);
			g.DrawRectangle(p, rect);
			p.Dispose();
		}
		#endregion
		#region Properties
		public ExtractMethodHintRow Input {
			get {
				return _Input;
			}
		}
		public ExtractMethodHintRow Reference {
			get {
				return _Reference;
			}
		}
		public ExtractMethodHintRow Output {
			get {
				return _Output;
			}
		}
		public ExtractMethodHintRow Return {
			get {
				return _Return;
			}
		}
		#endregion
	}
}
