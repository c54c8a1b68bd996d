/*
 * Event handlers for the log tree. They paint the expand buttons and cells, give each row its
 * category's colours from _Styles, and open a context menu on right-clicks over empty space or
 * column headers. They also refresh the data view when focus moves and restart the auto-scroll
 * timer after nodes reload. Restarting the timer defers scrolling to tmrAutoScroll_Tick, so it
 * runs after the reload has finished.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace WeldaNor
{
  partial class MessageWindow
  {
    private void tlLogItems_CustomDrawNodeButton(object sender, CustomDrawNodeButtonEventArgs e)
    {
      // The handler draws its own 8×8 box only when the XP theme is not in use; otherwise the
      // event stays unhandled and the tree paints the themed button.
      if (!tlLogItems.LookAndFeel.UseWindowsXPTheme || !WXPaint.Painter.ThemesEnabled)
      {
        Rectangle r = e.Bounds;
        r.X += 1;
        r.Y += 1;
        r.Height = 8;
        r.Width = 8;
        e.Graphics.FillRectangle(SystemBrushes.Window, r);
        e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
        // The horizontal stroke is always drawn, and collapsed nodes add a vertical stroke to turn
        // it into a plus.
        e.Graphics.DrawLine(SystemPens.WindowFrame, r.X + 2, r.Y + 4, r.X + 6, r.Y + 4);
        if (!e.Expanded)
          e.Graphics.DrawLine(SystemPens.WindowFrame, r.X + 4, r.Y + 2, r.X + 4, r.Y + 6);
        e.Handled = true;
      }
    }

    private void tlLogItems_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
    {
      string displayText = "";
      switch (e.Column.FieldName)
      {
        case "Message":
          // With word wrap on, the Message column has the memo editor as its ColumnEdit, so
          // painting is left to the editor.
          if (e.Column.ColumnEdit != null)
            return;
          displayText = e.Node.GetDisplayText(e.Column.FieldName);
          break;
        case "TimeStamp":
          {
            object obj = e.Node.GetValue("TimeStamp");

            if (obj == null)
              return;
            DateTime dt = (DateTime)obj;
            // The cell shows the time only, down to ten-millionths of a second, e.g.
            // 14:03:07.1234567; a null value leaves the cell to default painting.
            displayText = dt.ToString("HH:mm:ss.fffffff");
          }
          break;
        default:
          displayText = e.Node.GetDisplayText(e.Column.FieldName);
          break;
      }

      e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.Bounds);
      Rectangle r = e.Bounds;
      // The text rectangle is moved one pixel left and inset one pixel at the top and bottom.
      r.X -= 1;
      r.Y += 1;
      r.Height -= 2;
      e.Graphics.DrawString(displayText, e.Appearance.GetFont(), e.Appearance.GetForeBrush(e.Cache), r, e.Appearance.GetStringFormat());
      if (e.Focused)
        ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds);

      e.Handled = true;
    }

    private void tlLogItems_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
    {
      if (CanShowData)
        UpdateData(e.Node);
    }

    private void tlLogItems_MouseDown(object sender, MouseEventArgs e)
    {
      TreeListHitInfo hitInfo = tlLogItems.CalcHitInfo(new Point(e.X, e.Y));

      if (hitInfo.HitInfoType == DevExpress.ZenmeRix.Controls.XtraTreeList.HitInfoType.Empty || hitInfo.HitInfoType == DevExpress.ZenmeRix.Controls.XtraTreeList.HitInfoType.Column)
        if (e.Button == MouseButtons.Right)
          popupLogItems.ShowPopup(tlLogItems.PointToScreen(new System.Drawing.Point(e.X, e.Y)));
    }

    private void tlLogItems_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
    {
      string category = e.Node.GetValue("Category") as string;
      if (category == null)
        return;

      // Looks up the style that CreateStyles or ehLogObjectAdded stored under this category name.
      e.Appearance.Assign(_Styles[category] as AppearanceObject);
    }

    private void tlLogItems_NodesReloaded(object sender, EventArgs e)
    {
      if (!cmdAutoScroll.Down)
        return;

      // Turning the timer off and on restarts its interval, so a burst of reloads produces a
      // single scroll after the last one.
      tmrAutoScroll.Enabled = false;
      tmrAutoScroll.Enabled = true;
    }

  }
}
