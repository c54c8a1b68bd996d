// Stand-in for the control suite's tree list painting (DevExpress.ZenmeRix.Controls.XtraTreeList): draws a row's
// indicator, expand button, images and cells, giving the owner's custom-draw handlers the first turn at each.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	public class TreeListPainter {
		readonly TreeList treeList;
		readonly TreeListPaintHelper defaultPaintHelper;
		public TreeListPainter(TreeList treeList) {
			this.treeList = treeList;
			defaultPaintHelper = new TreeListPaintHelper(treeList);
		}
		public TreeListPaintHelper DefaultPaintHelper { get { return defaultPaintHelper; } }
		internal Rectangle ClipRectangle { get; set; }
		/// <summary>
		/// Whether the part lies in the area being painted.
		/// </summary>
		public bool NeedsRedraw(Rectangle bounds) { return !bounds.IsEmpty && ClipRectangle.IntersectsWith(bounds); }

		/// <summary>
		/// Rows are painted with system colours, ControlPaint and plain lines whatever the
		/// LookAndFeel style or skin, and the TreeLine appearance is never used here. DevExpress
		/// paints indicators, expand buttons and cells through its skin and style painters.
		/// </summary>
		internal void DrawRow(GraphicsCache cache, RowInfo row) {
			if(!NeedsRedraw(row.Bounds)) return;
			Graphics graphics = cache.Graphics;
			bool focused = row.Node == treeList.FocusedNode;
			bool selected = treeList.Selection.Contains(row.Node);
			if(!row.IndicatorBounds.IsEmpty) {
				CustomDrawNodeIndicatorEventArgs indicator = new CustomDrawNodeIndicatorEventArgs(cache, row.IndicatorBounds, treeList.Appearance.HeaderPanel, row.Node);
				if(!treeList.RaiseCustomDrawNodeIndicator(indicator)) {
					ControlPaint.DrawButton(graphics, row.IndicatorBounds, ButtonState.Flat);
					if(focused) graphics.FillPolygon(SystemBrushes.ControlText, new Point[] {
						new Point(row.IndicatorBounds.X + 3, row.IndicatorBounds.Y + row.Bounds.Height / 2 - 4),
						new Point(row.IndicatorBounds.X + 7, row.IndicatorBounds.Y + row.Bounds.Height / 2),
						new Point(row.IndicatorBounds.X + 3, row.IndicatorBounds.Y + row.Bounds.Height / 2 + 4) });
				}
			}
			if(!row.ButtonBounds.IsEmpty) {
				CustomDrawNodeButtonEventArgs button = new CustomDrawNodeButtonEventArgs(cache, row.ButtonBounds, treeList.Appearance.Row, row.Node, row.Node.Expanded);
				if(!treeList.RaiseCustomDrawNodeButton(button)) DrawButton(graphics, row.ButtonBounds, row.Node.Expanded);
			}
			Rectangle images = Rectangle.Union(row.StateImageBounds.IsEmpty ? row.SelectImageBounds : row.StateImageBounds, row.SelectImageBounds.IsEmpty ? row.StateImageBounds : row.SelectImageBounds);
			if(!images.IsEmpty) {
				CustomDrawNodeImagesEventArgs args = new CustomDrawNodeImagesEventArgs(cache, images, treeList.Appearance.Row, row.Node, row.SelectImageBounds, row.StateImageBounds,
					treeList.GetSelectImageIndex(row.Node), treeList.GetStateImageIndex(row.Node));
				if(!treeList.RaiseCustomDrawNodeImages(args)) {
					defaultPaintHelper.DrawNodeStateImage(args);
					defaultPaintHelper.DrawNodeSelectImage(args);
				}
			}
			bool isFirst = true;
			foreach(CellInfo cell in row.Cells) {
				AppearanceObject appearance = new AppearanceObject();
				appearance.Assign(treeList.Appearance.Row);
				if(selected || focused) {
					bool useFocused = focused && treeList.OptionsSelection.EnableAppearanceFocusedCell && cell.Column == treeList.FocusedColumn && treeList.ContainsFocus;
					AppearanceObject state = useFocused ? treeList.Appearance.FocusedCell : treeList.Appearance.SelectedRow;
					appearance.BackColor = state.Options.UseBackColor ? state.BackColor : treeList.ContainsFocus ? SystemColors.Highlight : SystemColors.Control;
					appearance.ForeColor = state.Options.UseForeColor ? state.ForeColor : treeList.ContainsFocus ? SystemColors.HighlightText : SystemColors.ControlText;
					if(state.Options.UseFont) appearance.Font = state.Font;
				}
				else if(!appearance.Options.UseFont) appearance.Font = treeList.Font;
				treeList.RaiseNodeCellStyle(new GetCustomNodeCellStyleEventArgs(row.Node, cell.Column, appearance));
				string text = row.Node.GetDisplayText(cell.Column);
				CustomDrawNodeCellEventArgs args = new CustomDrawNodeCellEventArgs(cache, cell.Bounds, appearance, row.Node, cell.Column, text, focused);
				if(!treeList.RaiseCustomDrawNodeCell(args)) {
					appearance.FillRectangle(cache, cell.Bounds);
					appearance.DrawString(cache, args.CellText, Rectangle.Inflate(cell.Bounds, -2, 0));
				}
				if(treeList.OptionsView.ShowVertLines && !isFirst) graphics.DrawLine(SystemPens.ControlLight, cell.Bounds.Left - 1, cell.Bounds.Top, cell.Bounds.Left - 1, cell.Bounds.Bottom - 1);
				if(focused && isFirst && treeList.OptionsView.ShowFocusedFrame && treeList.Focused) ControlPaint.DrawFocusRectangle(graphics, row.DataBounds);
				isFirst = false;
			}
			if(treeList.OptionsView.ShowHorzLines) {
				Color line = treeList.Appearance.HorzLine.Options.UseBackColor ? treeList.Appearance.HorzLine.BackColor : SystemColors.ControlLight;
				graphics.DrawLine(cache.GetPen(line), row.DataBounds.Left, row.Bounds.Bottom - 1, row.Bounds.Right, row.Bounds.Bottom - 1);
			}
		}
		static void DrawButton(Graphics graphics, Rectangle bounds, bool expanded) {
			graphics.FillRectangle(SystemBrushes.Window, bounds);
			graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			int middle = bounds.Y + bounds.Height / 2;
			graphics.DrawLine(SystemPens.ControlText, bounds.X + 2, middle, bounds.Right - 3, middle);
			if(!expanded) graphics.DrawLine(SystemPens.ControlText, bounds.X + bounds.Width / 2, bounds.Y + 2, bounds.X + bounds.Width / 2, bounds.Bottom - 3);
		}
	}

	/// <summary>
	/// Draws a node's images the way the tree list does when no handler paints them.
	/// </summary>
	public class TreeListPaintHelper {
		readonly TreeList treeList;
		public TreeListPaintHelper(TreeList treeList) { this.treeList = treeList; }
		public void DrawNodeSelectImage(CustomDrawNodeImagesEventArgs e) { DrawImage(e.Graphics, treeList.SelectImageList, e.SelectImageIndex, e.SelectRect); }
		public void DrawNodeStateImage(CustomDrawNodeImagesEventArgs e) { DrawImage(e.Graphics, treeList.StateImageList, e.StateImageIndex, e.StateRect); }
		static void DrawImage(Graphics graphics, ImageList images, int index, Rectangle bounds) {
			if(images == null || bounds.IsEmpty || index < 0 || index >= images.Images.Count) return;
			images.Draw(graphics, bounds.X, bounds.Y, index);
		}
	}
}
