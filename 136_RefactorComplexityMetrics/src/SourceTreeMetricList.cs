/*
 * A source tree that paints its own cells. The MetricValue column shows the cell text as given.
 * Other columns show the node's language element, cut to fit the cell width. Each cell is drawn on
 * a window background, and the focused node gets a focus rectangle.
 */
namespace Refactor_ComplexityMetrics {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.Common;
	using DevExpress.SolriNex.UserControls;
	using DevExpress.ZenmeRix.Controls.XtraTreeList;

	public class SourceTreeMetricList : SourceTree {
		/// <summary>
		/// Drawing custom node cell callback method.
		/// </summary>
		/// <param name="e">Custom draw tree element event object.</param>
		protected override void RaiseCustomDrawNodeCell(CustomDrawNodeCellEventArgs e) {
			Brush textBrush = SystemBrushes.WindowText;
			Brush backBrush = SystemBrushes.Window;

			e.Graphics.FillRectangle(backBrush, e.Bounds);

			Rectangle eRect = e.Bounds;
			eRect.Y += 2;
			eRect.X += 2;

			string elementString = string.Empty;
			// Any exception while building the text is shown in the cell instead of breaking the
			// paint.
			try {
				if (e.Column.Name == "MetricValue") {
					elementString = e.CellText;
				} else {
					LanguageElement element = GetElement(e.Node);
					if(element != null)
						elementString = element.ToString();

					elementString = GetCutText(e.Graphics, this.Font, elementString, e.Bounds.Width);
				}
				if (elementString == null) {
					elementString = string.Empty;
				}
			} catch (Exception exception) {
				elementString = "Exception raised in call to ToString(): " + exception.Message;
			}
			StringFormat sf = new StringFormat();
			sf.Trimming = StringTrimming.EllipsisCharacter;
			e.Graphics.DrawString(elementString, this.Font, textBrush, eRect, sf);
			if (e.Node == FocusedNode)
			{
				Rectangle rect = e.Bounds;
				rect.Width = (int)e.Graphics.MeasureString(elementString, this.Font).Width + 4;
				ControlPaint.DrawFocusRectangle(e.Graphics, rect);
			}
			// Marks the cell as drawn so default painting is skipped, then passes the event on
			// through RaiseCustomDrawNodeCellFromTreeList.
			e.Handled = true;
			RaiseCustomDrawNodeCellFromTreeList(e);
		}
		private string GetCutText(Graphics gr, Font font, string text, int width ) 
		{
			if ((gr == null) || (text == null) || (font == null)) {
				return text;
			}

			SizeF sz = gr.MeasureString(text, font);

			float fullWidth = sz.Width;

			if (fullWidth <= width) {
				return text;
			}

			int strLen = text.Length;
            
			if ( (strLen <= 0) || (fullWidth<=0) ) {  
				return text;
			}

			// The code estimates an average character width and keeps one character fewer than
			// fit, and Substring drops one more. For example, 20 characters measuring 200 px in a
			// 100 px cell give a width of 10 and a cutLen of 9, so the first 8 characters are
			// returned. A cutLen of 1 or less returns an empty string.
			float charWidth = fullWidth/strLen;

			int cutLen = (int)(width/charWidth) - 1;

			if (cutLen >= strLen) {
				return text;
			}

			if (cutLen <= 1) {
				return string.Empty;
			}

			string cutText = text.Substring(0, cutLen-1);

			return cutText;
		}
	}
}
