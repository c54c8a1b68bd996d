using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;

namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// The Win32 calls of the core and the plug-ins. A window of this process that Windows Forms made
  /// is handled through its Control, and what has a managed counterpart (waits, keyboard layout,
  /// code pages, system colours, pictures; a popup menu where user32 is missing) is done in managed
  /// code, so these work where user32 is missing; other windows, device contexts, regions and the
  /// caret go to user32 and gdi32.
  /// </summary>
  public static class NativeMethods
  {
    const uint WAIT_OBJECT_0 = 0x00000000;
    const uint WAIT_TIMEOUT = 0x00000102;
    const int SRCCOPY = 0x00CC0020;
    const int SW_HIDE = 0;
    const int MAPVK_VK_TO_CHAR = 2;

    static readonly Dictionary<string, uint> _WindowMessages = new Dictionary<string, uint>();
    static readonly ConditionalWeakTable<MenuItem, object> _MenuCommands = new ConditionalWeakTable<MenuItem, object>();
    static int _LastMenuCommand;

    #region user32, gdi32
    static class Native
    {
      [DllImport("user32.dll")]
      public static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);
      [DllImport("user32.dll")]
      public static extern bool ScreenToClient(IntPtr hWnd, ref POINT lpPoint);
      [DllImport("user32.dll")]
      public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
      [DllImport("user32.dll")]
      public static extern IntPtr GetTopWindow(IntPtr hWnd);
      [DllImport("user32.dll")]
      public static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);
      [DllImport("user32.dll")]
      public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
      [DllImport("user32.dll")]
      public static extern int GetUpdateRgn(IntPtr hWnd, IntPtr hRgn, bool bErase);
      [DllImport("user32.dll")]
      public static extern bool ValidateRgn(IntPtr hWnd, IntPtr hRgn);
      [DllImport("user32.dll")]
      public static extern IntPtr GetDC(IntPtr hWnd);
      [DllImport("user32.dll")]
      public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
      [DllImport("user32.dll")]
      public static extern bool RedrawWindow(IntPtr hWnd, ref RECT lprcUpdate, IntPtr hrgnUpdate, int flags);
      [DllImport("user32.dll")]
      public static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, int flags);
      [DllImport("user32.dll")]
      public static extern bool InvalidateRect(IntPtr hWnd, ref RECT lpRect, bool bErase);
      [DllImport("user32.dll")]
      public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int uFlags);
      [DllImport("user32.dll")]
      public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
      [DllImport("user32.dll")]
      public static extern bool IsWindowVisible(IntPtr hWnd);
      [DllImport("user32.dll", CharSet = CharSet.Auto)]
      public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
      [DllImport("user32.dll")]
      public static extern IntPtr GetDesktopWindow();
      [DllImport("user32.dll")]
      public static extern IntPtr GetForegroundWindow();
      [DllImport("user32.dll")]
      public static extern IntPtr GetFocus();
      [DllImport("user32.dll")]
      public static extern IntPtr SetFocus(IntPtr hWnd);
      [DllImport("user32.dll")]
      public static extern bool GetCaretPos(out POINT lpPoint);
      [DllImport("user32.dll")]
      public static extern bool HideCaret(IntPtr hWnd);
      [DllImport("user32.dll")]
      public static extern bool ShowCaret(IntPtr hWnd);
      [DllImport("user32.dll")]
      public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
      [DllImport("user32.dll")]
      public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
      [DllImport("user32.dll")]
      public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
      [DllImport("user32.dll")]
      public static extern int TrackPopupMenuEx(IntPtr hmenu, int fuFlags, int x, int y, IntPtr hwnd, IntPtr lptpm);
      [DllImport("user32.dll")]
      public static extern bool TrackMouseEvent(ref TRACKMOUSEEVENT lpEventTrack);
      [DllImport("user32.dll")]
      public static extern short GetKeyState(int nVirtKey);
      [DllImport("user32.dll")]
      public static extern bool GetKeyboardState(byte[] lpKeyState);
      [DllImport("user32.dll")]
      public static extern uint MapVirtualKey(uint uCode, uint uMapType);
      [DllImport("gdi32.dll")]
      public static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);
      [DllImport("gdi32.dll")]
      public static extern int CombineRgn(IntPtr hrgnDst, IntPtr hrgnSrc1, IntPtr hrgnSrc2, int iMode);
      [DllImport("gdi32.dll")]
      public static extern int SelectClipRgn(IntPtr hdc, IntPtr hrgn);
      [DllImport("gdi32.dll")]
      public static extern bool DeleteObject(IntPtr ho);
      [DllImport("gdi32.dll")]
      public static extern bool DeleteDC(IntPtr hdc);
      [DllImport("gdi32.dll")]
      public static extern bool BitBlt(IntPtr hdc, int x, int y, int cx, int cy, IntPtr hdcSrc, int x1, int y1, int rop);
      [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
      public static extern bool GetTextMetrics(IntPtr hdc, out TEXTMETRIC lptm);
    }
    #endregion

    static Control GetControl(IntPtr handle)
    {
      return handle == IntPtr.Zero ? null : Control.FromHandle(handle);
    }

    static IntPtr HandleOf(Control control)
    {
      return control == null ? IntPtr.Zero : control.Handle;
    }

    /// <summary>
    /// Hands the message to the control's window procedure, now or (post) on its thread later.
    /// </summary>
    static void DeliverMessage(Control control, int msg, IntPtr wParam, IntPtr lParam, bool post)
    {
      MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
      MethodInvoker deliver = delegate
      {
        wndProc.Invoke(control, new object[] { Message.Create(control.Handle, msg, wParam, lParam) });
      };
      if (post)
        control.BeginInvoke(deliver);
      else
        deliver();
    }

    #region Waits
    public static uint WaitForSingleObject(SafeWaitHandle handle, uint milliseconds)
    {
      WaitHandle wait = new EventWaitHandle(false, EventResetMode.ManualReset);
      SafeWaitHandle own = wait.SafeWaitHandle;
      wait.SafeWaitHandle = handle;
      try
      {
        int timeout = milliseconds == uint.MaxValue ? Timeout.Infinite : (int)milliseconds;
        return wait.WaitOne(timeout) ? WAIT_OBJECT_0 : WAIT_TIMEOUT;
      }
      finally
      {
        wait.SafeWaitHandle = own;
        wait.Close();
      }
    }

    /// <summary>
    /// Releases the threads waiting on the manual-reset event, then resets it.
    /// </summary>
    public static bool PulseEvent(SafeWaitHandle handle)
    {
      EventWaitHandle pulse = new EventWaitHandle(false, EventResetMode.ManualReset);
      SafeWaitHandle own = pulse.SafeWaitHandle;
      pulse.SafeWaitHandle = handle;
      try
      {
        bool result = pulse.Set();
        Thread.Sleep(0);
        return pulse.Reset() && result;
      }
      finally
      {
        pulse.SafeWaitHandle = own;
        pulse.Close();
      }
    }
    #endregion

    #region Window geometry
    public static POINT ClientToScreen(IntPtr handle, POINT point)
    {
      Control control = GetControl(handle);
      if (control != null)
        return control.PointToScreen(point);
      Native.ClientToScreen(handle, ref point);
      return point;
    }
    public static POINT ClientToScreen(IWin32Window window, POINT point)
    {
      return ClientToScreen(window.Handle, point);
    }

    public static POINT ScreenToClient(IntPtr handle, POINT point)
    {
      Control control = GetControl(handle);
      if (control != null)
        return control.PointToClient(point);
      Native.ScreenToClient(handle, ref point);
      return point;
    }
    public static POINT ScreenToClient(IWin32Window window, POINT point)
    {
      return ScreenToClient(window.Handle, point);
    }

    /// <summary>
    /// The window's bounds in screen coordinates.
    /// </summary>
    public static RECT GetWindowRect(IntPtr handle)
    {
      return new HWND(handle).WindowRect;
    }
    public static RECT GetWindowRect(IWin32Window window)
    {
      return GetWindowRect(window.Handle);
    }
    public static bool GetWindowRect(IntPtr handle, ref RECT rect)
    {
      if (GetControl(handle) == null)
        return Native.GetWindowRect(handle, out rect);
      rect = GetWindowRect(handle);
      return true;
    }

    public static RECT GetClientRect(IntPtr handle)
    {
      return new HWND(handle).ClientRect;
    }
    public static RECT GetClientRect(IWin32Window window)
    {
      return GetClientRect(window.Handle);
    }

    /// <summary>
    /// What is left of the first rectangle when the second covers it across a whole side; the
    /// first rectangle when it does not.
    /// </summary>
    public static RECT SubtractRect(RECT rect, RECT subtracted)
    {
      bool spansWidth = subtracted.Left <= rect.Left && subtracted.Right >= rect.Right;
      bool spansHeight = subtracted.Top <= rect.Top && subtracted.Bottom >= rect.Bottom;
      if (spansWidth && spansHeight)
        return RECT.Empty;
      if (spansWidth && subtracted.Top <= rect.Top && subtracted.Bottom > rect.Top)
        rect.Top = subtracted.Bottom;
      else if (spansWidth && subtracted.Bottom >= rect.Bottom && subtracted.Top < rect.Bottom)
        rect.Bottom = subtracted.Top;
      else if (spansHeight && subtracted.Left <= rect.Left && subtracted.Right > rect.Left)
        rect.Left = subtracted.Right;
      else if (spansHeight && subtracted.Right >= rect.Right && subtracted.Left < rect.Right)
        rect.Right = subtracted.Left;
      return rect;
    }

    public static bool IsRectEmpty(ref RECT rect)
    {
      return rect.Right <= rect.Left || rect.Bottom <= rect.Top;
    }

    public static bool SetWindowPos(IntPtr handle, IntPtr insertAfter, int x, int y, int width, int height, WindowPosFlags flags)
    {
      Control control = GetControl(handle);
      if (control == null)
        return Native.SetWindowPos(handle, insertAfter, x, y, width, height, (int)flags);
      if ((flags & WindowPosFlags.SWP_NOMOVE) == 0)
        control.Location = new Point(x, y);
      if ((flags & WindowPosFlags.SWP_NOSIZE) == 0)
        control.Size = new Size(width, height);
      if ((flags & WindowPosFlags.SWP_NOZORDER) == 0)
      {
        Form form = control as Form;
        if (form != null && insertAfter == Constants.HWND_TOPMOST.Handle)
          form.TopMost = true;
        else if (insertAfter == Constants.HWND_TOP.Handle)
          control.BringToFront();
      }
      if ((flags & WindowPosFlags.SWP_SHOWWINDOW) != 0)
        control.Visible = true;
      if ((flags & WindowPosFlags.SWP_HIDEWINDOW) != 0)
        control.Visible = false;
      return true;
    }
    public static bool SetWindowPos(IWin32Window window, IntPtr insertAfter, int x, int y, int width, int height, WindowPosFlags flags)
    {
      return SetWindowPos(window.Handle, insertAfter, x, y, width, height, flags);
    }

    public static bool ShowWindow(IntPtr handle, int command)
    {
      Control control = GetControl(handle);
      if (control == null)
        return Native.ShowWindow(handle, command);
      bool wasVisible = control.Visible;
      control.Visible = command != SW_HIDE;
      return wasVisible;
    }

    public static bool IsWindowVisible(IntPtr handle)
    {
      Control control = GetControl(handle);
      return control != null ? control.Visible : Native.IsWindowVisible(handle);
    }
    #endregion

    #region Window tree
    public static HWND GetParent(IntPtr handle)
    {
      return new HWND(handle).ParentHandle;
    }

    public static string GetClassName(IntPtr handle)
    {
      return new HWND(handle).ClassName;
    }

    /// <summary>
    /// The window's style (GWL_STYLE) or its parent (the window for Parent).
    /// </summary>
    public static int GetWindowLong(IntPtr handle, WindowFieldOffset offset)
    {
      Control control = GetControl(handle);
      if (control == null)
        return Native.GetWindowLong(handle, (int)offset);
      if (offset == WindowFieldOffset.Parent)
        return HandleOf(control.Parent).ToInt32();
      PropertyInfo property = typeof(Control).GetProperty("CreateParams", BindingFlags.Instance | BindingFlags.NonPublic);
      return ((CreateParams)property.GetValue(control, null)).Style;
    }

    /// <summary>
    /// The child on top of the z-order.
    /// </summary>
    public static HWND GetTopWindow(IntPtr handle)
    {
      Control control = GetControl(handle);
      if (control == null)
        return new HWND(Native.GetTopWindow(handle));
      return new HWND(control.Controls.Count == 0 ? IntPtr.Zero : control.Controls[0].Handle);
    }

    public static HWND GetWindow(IntPtr handle, WindowRelationship relationship)
    {
      Control control = GetControl(handle);
      if (control == null || control.Parent == null)
        return new HWND(Native.GetWindow(handle, (int)relationship));
      Control.ControlCollection siblings = control.Parent.Controls;
      int index = siblings.GetChildIndex(control);
      switch (relationship)
      {
        case WindowRelationship.Next:
          index++;
          break;
        case WindowRelationship.Previous:
          index--;
          break;
        case WindowRelationship.First:
          index = 0;
          break;
        case WindowRelationship.Last:
          index = siblings.Count - 1;
          break;
        default:
          return new HWND(Native.GetWindow(handle, (int)relationship));
      }
      return new HWND(index < 0 || index >= siblings.Count ? IntPtr.Zero : siblings[index].Handle);
    }

    /// <summary>The top-level window of the class and name; none where user32 is missing or lacks it.</summary>
    public static HWND FindWindow(string className, string windowName)
    {
      try
      {
        return new HWND(Native.FindWindow(className, windowName));
      }
      catch (TypeLoadException)
      {
        return HWND.Empty;
      }
    }

    public static HWND GetDesktopWindow()
    {
      return new HWND(Native.GetDesktopWindow());
    }

    public static HWND GetForegroundWindow()
    {
      Form active = Form.ActiveForm;
      return new HWND(active != null ? active.Handle : Native.GetForegroundWindow());
    }

    /// <summary>
    /// The window with the keyboard focus: in a form of this process, its innermost active control;
    /// none where no form is active and user32 is missing.
    /// </summary>
    public static IntPtr GetFocus()
    {
      Form active = Form.ActiveForm;
      if (active == null)
        try
        {
          return Native.GetFocus();
        }
        catch (TypeLoadException)
        {
          return IntPtr.Zero;
        }
      Control focused = active;
      ContainerControl container = active;
      while (container != null && container.ActiveControl != null)
      {
        focused = container.ActiveControl;
        container = focused as ContainerControl;
      }
      return focused.Handle;
    }

    public static bool SetFocus(IntPtr handle)
    {
      Control control = GetControl(handle);
      return control != null ? control.Focus() : Native.SetFocus(handle) != IntPtr.Zero;
    }
    #endregion

    #region Painting
    public static HDC GetDC(IntPtr handle)
    {
      return new HDC(Native.GetDC(handle));
    }

    public static int ReleaseDC(IntPtr handle, IntPtr hdc)
    {
      return Native.ReleaseDC(handle, hdc);
    }

    public static bool DeleteDC(IntPtr hdc)
    {
      return Native.DeleteDC(hdc);
    }

    public static bool DeleteObject(IntPtr gdiObject)
    {
      return Native.DeleteObject(gdiObject);
    }

    public static HRGN CreateRectRgn(RECT rect)
    {
      return new HRGN(Native.CreateRectRgn(rect.Left, rect.Top, rect.Right, rect.Bottom));
    }

    public static int CombineRgn(HRGN destination, HRGN first, HRGN second, RegionCombineMode mode)
    {
      return Native.CombineRgn(destination, first, second, (int)mode);
    }

    public static int SelectClipRgn(IntPtr hdc, HRGN region)
    {
      return Native.SelectClipRgn(hdc, region);
    }

    /// <summary>
    /// The window's update region, in a new region the caller deletes.
    /// </summary>
    public static HRGN GetUpdateRgn(IWin32Window window)
    {
      HRGN region = HRGN.CreateEmpty();
      Native.GetUpdateRgn(window.Handle, region, false);
      return region;
    }

    public static bool ValidateRgn(IWin32Window window, HRGN region)
    {
      return Native.ValidateRgn(window.Handle, region);
    }

    /// <summary>
    /// Copies a rectangle of the source DC to the destination DC.
    /// </summary>
    public static bool BitBlt(HDC destination, int x, int y, int width, int height, HDC source, int sourceX, int sourceY)
    {
      return Native.BitBlt(destination, x, y, width, height, source, sourceX, sourceY, SRCCOPY);
    }

    public static bool GetTextMetrics(IntPtr hdc, out TEXTMETRIC metrics)
    {
      return Native.GetTextMetrics(hdc, out metrics);
    }

    public static bool InvalidateRect(IntPtr handle, RECT rect, bool erase)
    {
      Control control = GetControl(handle);
      if (control == null)
        return Native.InvalidateRect(handle, ref rect, erase);
      control.Invalidate((Rectangle)rect);
      return true;
    }

    public static bool RedrawWindow(IWin32Window window, RedrawWindowFlags flags)
    {
      return RedrawWindow(window.Handle, IntPtr.Zero, HRGN.Empty, flags);
    }

    public static bool RedrawWindow(IntPtr handle, RECT rect, RedrawWindowFlags flags)
    {
      Control control = GetControl(handle);
      if (control == null)
        return Native.RedrawWindow(handle, ref rect, IntPtr.Zero, (int)flags);
      control.Invalidate((Rectangle)rect);
      if ((flags & RedrawWindowFlags.UpdateNow) != 0)
        control.Update();
      return true;
    }

    public static bool RedrawWindow(IntPtr handle, IntPtr rect, HRGN region, RedrawWindowFlags flags)
    {
      Control control = GetControl(handle);
      if (control == null || !region.IsEmpty)
        return Native.RedrawWindow(handle, rect, region, (int)flags);
      control.Invalidate();
      if ((flags & RedrawWindowFlags.UpdateNow) != 0)
        control.Update();
      return true;
    }

    /// <summary>
    /// The caret's position in its window's client coordinates.
    /// </summary>
    public static POINT CaretPos
    {
      get
      {
        POINT point;
        Native.GetCaretPos(out point);
        return point;
      }
    }

    public static bool HideCaret()
    {
      return Native.HideCaret(IntPtr.Zero);
    }
    /// <summary>
    /// A window that Windows Forms made in this process (the IDE stand-in's edit pane) created no system
    /// caret: there is none to hide or show, and false is what user32 answers for it.
    /// </summary>
    public static bool HideCaret(IntPtr handle)
    {
      return GetControl(handle) == null && Native.HideCaret(handle);
    }
    public static bool HideCaret(IWin32Window window)
    {
      return HideCaret(window.Handle);
    }

    public static bool ShowCaret()
    {
      return Native.ShowCaret(IntPtr.Zero);
    }
    public static bool ShowCaret(IntPtr handle)
    {
      return GetControl(handle) == null && Native.ShowCaret(handle);
    }
    public static bool ShowCaret(IWin32Window window)
    {
      return ShowCaret(window.Handle);
    }

    /// <summary>
    /// A picture the host's command bars take, of the image.
    /// </summary>
    public static object OleCreatePictureIndirect(Image image)
    {
      return new OlePicture(image);
    }

    public static stdole.IPictureDisp OleLoadPictureFile(string fileName)
    {
      return new OlePicture(Image.FromFile(fileName));
    }

    /// <summary>
    /// The system colour of a COLOR_ index, as a COLORREF.
    /// </summary>
    public static uint GetSysColor(int index)
    {
      KnownColor[] colors = {
        KnownColor.ScrollBar, KnownColor.Desktop, KnownColor.ActiveCaption, KnownColor.InactiveCaption,
        KnownColor.Menu, KnownColor.Window, KnownColor.WindowFrame, KnownColor.MenuText,
        KnownColor.WindowText, KnownColor.ActiveCaptionText, KnownColor.ActiveBorder, KnownColor.InactiveBorder,
        KnownColor.AppWorkspace, KnownColor.Highlight, KnownColor.HighlightText, KnownColor.Control,
        KnownColor.ControlDark, KnownColor.GrayText, KnownColor.ControlText, KnownColor.InactiveCaptionText,
        KnownColor.ControlLightLight, KnownColor.ControlDarkDark, KnownColor.ControlLight, KnownColor.InfoText,
        KnownColor.Info, KnownColor.Control, KnownColor.HotTrack, KnownColor.GradientActiveCaption,
        KnownColor.GradientInactiveCaption, KnownColor.MenuHighlight, KnownColor.MenuBar };
      if (index < 0 || index >= colors.Length)
        return 0;
      return (uint)ColorTranslator.ToWin32(Color.FromKnownColor(colors[index]));
    }
    #endregion

    #region Messages and threads
    public static bool PostMessage(IntPtr handle, WindowMessage message, IntPtr wParam, IntPtr lParam)
    {
      Control control = GetControl(handle);
      if (control == null)
        return Native.PostMessage(handle, (int)message, wParam, lParam);
      DeliverMessage(control, (int)message, wParam, lParam, true);
      return true;
    }

    public static IntPtr SendMessage(IntPtr handle, WindowMessage message, IntPtr wParam, IntPtr lParam)
    {
      Control control = GetControl(handle);
      if (control == null)
        return Native.SendMessage(handle, (int)message, wParam, lParam);
      DeliverMessage(control, (int)message, wParam, lParam, false);
      return IntPtr.Zero;
    }

    /// <summary>
    /// A message number of its own for the name, the same for the same name, from the range Win32
    /// keeps for registered messages.
    /// </summary>
    public static uint RegisterWindowMessage(string name)
    {
      lock (_WindowMessages)
      {
        uint message;
        if (!_WindowMessages.TryGetValue(name, out message))
        {
          message = (uint)(0xC000 + _WindowMessages.Count);
          _WindowMessages.Add(name, message);
        }
        return message;
      }
    }

    public static uint GetCurrentThreadId()
    {
      return (uint)AppDomain.GetCurrentThreadId();
    }

    /// <summary>
    /// The thread that made the window. For a control of this process that is this thread when
    /// no Invoke is needed, and 0 (no thread of this one) when it is.
    /// </summary>
    public static uint GetWindowThreadProcessId(IntPtr handle, out uint processID)
    {
      Control control = GetControl(handle);
      if (control == null)
        return Native.GetWindowThreadProcessId(handle, out processID);
      processID = (uint)System.Diagnostics.Process.GetCurrentProcess().Id;
      return control.InvokeRequired ? 0 : GetCurrentThreadId();
    }

    /// <summary>
    /// Shows the popup menu at the screen point and gives the command chosen, 0 when none is. Where
    /// user32 is missing, its items are shown in a context menu strip of its name over the owner
    /// until the strip closes, and the command is that of the item picked (as with TPM_RETURNCMD).
    /// </summary>
    public static int TrackPopupMenuEx(Menu menu, TrackPopupMenuConstants flags, int x, int y, IWin32Window owner)
    {
      try
      {
        return Native.TrackPopupMenuEx(menu.Handle, (int)flags, x, y, owner.Handle, IntPtr.Zero);
      }
      catch (TypeLoadException)
      {
        int command = 0;
        using (ContextMenuStrip strip = new ContextMenuStrip())
        {
          strip.Name = menu.Name;
          AddMenuItems(strip.Items, menu, delegate(object sender, EventArgs e) { command = MenuCommand((MenuItem)((ToolStripItem)sender).Tag); });
          Control control = GetControl(owner.Handle);
          strip.Show(control, control.PointToClient(new Point(x, y)));
          while (strip.Visible)
          {
            Application.DoEvents();
            Thread.Sleep(10);
          }
        }
        return command;
      }
    }

    /// <summary>
    /// The menu's visible items as items of a strip: a submenu's as its drop-down's, each other item
    /// telling picked when clicked.
    /// </summary>
    static void AddMenuItems(ToolStripItemCollection items, Menu menu, EventHandler picked)
    {
      foreach (MenuItem item in menu.MenuItems)
      {
        if (!item.Visible)
          continue;
        if (item.Text == "-")
        {
          items.Add(new ToolStripSeparator());
          continue;
        }
        ToolStripMenuItem shown = new ToolStripMenuItem(item.Text);
        shown.Enabled = item.Enabled;
        shown.Checked = item.Checked;
        shown.Tag = item;
        if (item.IsParent)
          AddMenuItems(shown.DropDownItems, item, picked);
        else
          shown.Click += picked;
        items.Add(shown);
      }
    }

    /// <summary>
    /// The command of the menu's item that TrackPopupMenuEx gives: its MenuID, or where Windows Forms
    /// numbers no item (each MenuID -1), a number of its own.
    /// </summary>
    public static int MenuCommand(MenuItem item)
    {
      int id = (int)typeof(MenuItem).GetProperty("MenuID", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item, null);
      return id != -1 ? id : (int)_MenuCommands.GetValue(item, delegate { return Interlocked.Increment(ref _LastMenuCommand); });
    }

    /// <summary>
    /// Asks for the window's hover and leave messages; where user32 is missing (Mono), Windows
    /// Forms sends them to each window on its own.
    /// </summary>
    public static bool TrackMouseEvent(ref TRACKMOUSEEVENT eventTrack)
    {
      try
      {
        return Native.TrackMouseEvent(ref eventTrack);
      }
      catch (TypeLoadException)
      {
        return true;
      }
    }

    /// <summary>
    /// The mouse buttons held down, from a mouse message's wParam (MK_ flags).
    /// </summary>
    public static MouseButtons TranslateMouseButtons(IntPtr wParam)
    {
      int keys = wParam.ToInt32();
      MouseButtons result = MouseButtons.None;
      if ((keys & 0x0001) != 0)
        result |= MouseButtons.Left;
      if ((keys & 0x0002) != 0)
        result |= MouseButtons.Right;
      if ((keys & 0x0010) != 0)
        result |= MouseButtons.Middle;
      if ((keys & 0x0020) != 0)
        result |= MouseButtons.XButton1;
      if ((keys & 0x0040) != 0)
        result |= MouseButtons.XButton2;
      return result;
    }
    #endregion

    #region Keyboard and text
    /// <summary>
    /// For Caps, Num and Scroll Lock whether the lock is on; for Shift, Ctrl and Alt whether the
    /// key is down; for another key whether user32 reports it down.
    /// </summary>
    public static bool GetKeyPressed(Keys key)
    {
      switch (key)
      {
        case Keys.Capital:
        case Keys.NumLock:
        case Keys.Scroll:
          return Control.IsKeyLocked(key);
        case Keys.ShiftKey:
          return (Control.ModifierKeys & Keys.Shift) != 0;
        case Keys.ControlKey:
          return (Control.ModifierKeys & Keys.Control) != 0;
        case Keys.Menu:
          return (Control.ModifierKeys & Keys.Alt) != 0;
        default:
          return (Native.GetKeyState((int)key) & 0x8000) != 0;
      }
    }

    public static bool GetKeyboardState(byte[] keyState)
    {
      return Native.GetKeyboardState(keyState);
    }

    /// <summary>
    /// The character of a letter, digit or space key (MAPVK_VK_TO_CHAR) without asking user32;
    /// other keys and other kinds of mapping are asked of user32.
    /// </summary>
    public static uint MapVirtualKey(uint code, uint mapType)
    {
      bool plain = (code >= (uint)Keys.A && code <= (uint)Keys.Z) || (code >= (uint)Keys.D0 && code <= (uint)Keys.D9) || code == (uint)Keys.Space;
      if (mapType == MAPVK_VK_TO_CHAR && plain)
        return code;
      return Native.MapVirtualKey(code, mapType);
    }

    /// <summary>
    /// The current input language's layout handle: its language ID in the low word; where the
    /// handle is none (Mono), the input language's own culture ID.
    /// </summary>
    public static IntPtr GetKeyboardLayout(uint threadID)
    {
      InputLanguage language = InputLanguage.CurrentInputLanguage;
      return language.Handle != IntPtr.Zero ? language.Handle : new IntPtr(language.Culture.LCID);
    }

    public static uint MAKELCID(ushort languageID, ushort sortID)
    {
      return ((uint)sortID << 16) | languageID;
    }

    /// <summary>
    /// The locale's ANSI code page as decimal text (the only piece asked for); the length written.
    /// </summary>
    public static int GetLocaleInfo(uint locale, uint type, StringBuilder data, int size)
    {
      string value = String.Empty;
      if (type == (uint)LocaleInformation.DefaultAnsiCodePage)
        value = new CultureInfo((int)(locale & 0xFFFF)).TextInfo.ANSICodePage.ToString(CultureInfo.InvariantCulture);
      if (value.Length >= size)
        return 0;
      data.Length = 0;
      data.Append(value);
      return value.Length + 1;
    }

    /// <summary>
    /// Decodes count bytes of the code page into the builder; the number of characters made.
    /// </summary>
    public static int MultiByteToWideChar(uint codePage, uint flags, byte[] bytes, int count, StringBuilder chars, int size)
    {
      char[] decoded = Encoding.GetEncoding((int)codePage).GetChars(bytes, 0, count);
      int length = Math.Min(decoded.Length, size);
      chars.Length = 0;
      chars.Append(decoded, 0, length);
      return length;
    }

    public static bool SetCursor(IntPtr cursor)
    {
      Cursor.Current = new Cursor(cursor);
      return true;
    }
    #endregion
  }
}
