/*
 * Reads a window's class, parent, text and rectangles the same way whatever created the window.
 * Each property first asks Control.FromHandle for a Windows Forms control of this process and
 * answers from it if found; only otherwise, and only for a non-zero handle, does it call user32.
 * GetWindow and GetWindowDC have no control path.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// A window handle. For a window of this process that Windows Forms made, everything is read
  /// from its Control, so it works where user32 is missing; for other windows user32 is asked.
  /// </summary>
  public struct HWND
  {
    readonly IntPtr _Handle;

    /// <summary>
    /// Equal to default(HWND), so an unset field compares equal to Empty.
    /// </summary>
    public static readonly HWND Empty = new HWND(IntPtr.Zero);

    public HWND(IntPtr handle)
    {
      _Handle = handle;
    }

    public static implicit operator HWND(IntPtr handle)
    {
      return new HWND(handle);
    }
    public static implicit operator IntPtr(HWND hwnd)
    {
      return hwnd._Handle;
    }
    public static bool operator ==(HWND left, HWND right)
    {
      return left._Handle == right._Handle;
    }
    public static bool operator !=(HWND left, HWND right)
    {
      return left._Handle != right._Handle;
    }
    public static bool operator ==(HWND left, IntPtr right)
    {
      return left._Handle == right;
    }
    public static bool operator !=(HWND left, IntPtr right)
    {
      return left._Handle != right;
    }
    public static bool operator ==(IntPtr left, HWND right)
    {
      return left == right._Handle;
    }
    public static bool operator !=(IntPtr left, HWND right)
    {
      return left != right._Handle;
    }
    public override bool Equals(object obj)
    {
      // Only an HWND counts: a boxed IntPtr with the same value is not Equals here, even though ==
      // against that IntPtr is true.
      return obj is HWND && ((HWND)obj)._Handle == _Handle;
    }
    public override int GetHashCode()
    {
      return _Handle.GetHashCode();
    }

    #region user32
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
    [DllImport("user32.dll")]
    static extern IntPtr GetParent(IntPtr hWnd);
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
    [DllImport("user32.dll")]
    static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);
    [DllImport("user32.dll")]
    static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
    [DllImport("user32.dll")]
    static extern IntPtr GetWindowDC(IntPtr hWnd);
    #endregion

    Control Control
    {
      // Control.FromHandle gives null for handles not owned by a Windows Forms control in this
      // process; zero is skipped up front.
      get { return _Handle == IntPtr.Zero ? null : Control.FromHandle(_Handle); }
    }

    /// <summary>
    /// The window class: for a Windows Forms control, the class its CreateParams names, else
    /// its type's name.
    /// </summary>
    public string ClassName
    {
      get
      {
        Control control = Control;
        if (control != null)
        {
          // CreateParams is protected, so it is read by reflection; when its ClassName is null or
          // empty, a control of a class MainForm gives "MainForm".
          PropertyInfo property = typeof(Control).GetProperty("CreateParams", BindingFlags.Instance | BindingFlags.NonPublic);
          CreateParams createParams = (CreateParams)property.GetValue(control, null);
          return String.IsNullOrEmpty(createParams.ClassName) ? control.GetType().Name : createParams.ClassName;
        }
        if (_Handle == IntPtr.Zero)
          return String.Empty;
        // Class names fit in 256 characters; if GetClassName fails the builder stays empty and
        // String.Empty comes back.
        StringBuilder builder = new StringBuilder(256);
        GetClassName(_Handle, builder, builder.Capacity);
        return builder.ToString();
      }
    }
    public HWND ParentHandle
    {
      get
      {
        Control control = Control;
        if (control != null)
          return control.Parent == null ? Empty : new HWND(control.Parent.Handle);
        return _Handle == IntPtr.Zero ? Empty : new HWND(GetParent(_Handle));
      }
    }
    public string WindowText
    {
      get
      {
        Control control = Control;
        if (control != null)
          return control.Text;
        if (_Handle == IntPtr.Zero)
          return String.Empty;
        // Text longer than 1023 characters is cut, since GetWindowText writes at most Capacity
        // minus one characters plus the terminator.
        StringBuilder builder = new StringBuilder(1024);
        GetWindowText(_Handle, builder, builder.Capacity);
        return builder.ToString();
      }
    }
    public RECT ClientRect
    {
      get
      {
        Control control = Control;
        // Client coordinates, so the result starts at 0,0 on both paths; a zero handle leaves
        // RECT.Empty.
        if (control != null)
          return control.ClientRectangle;
        RECT rect = RECT.Empty;
        if (_Handle != IntPtr.Zero)
          GetClientRect(_Handle, out rect);
        return rect;
      }
    }
    /// <summary>
    /// The window's bounds in screen coordinates.
    /// </summary>
    public RECT WindowRect
    {
      get
      {
        Control control = Control;
        // A control without a parent, such as a Form, already has Bounds in screen coordinates; a
        // child's Bounds are in its parent's client area, so the parent maps them to the screen.
        if (control != null)
          return control.Parent == null ? control.Bounds : control.Parent.RectangleToScreen(control.Bounds);
        RECT rect = RECT.Empty;
        if (_Handle != IntPtr.Zero)
          GetWindowRect(_Handle, out rect);
        return rect;
      }
    }

    /// <summary>
    /// The window related to this one (its next sibling, first child, ...).
    /// </summary>
    public HWND GetWindow(WindowRelationship relationship)
    {
      // No Control path here, so this always asks native code, even for a Windows Forms window.
      return NativeMethods.GetWindow(_Handle, relationship);
    }

    /// <summary>
    /// The DC of the whole window, frame included; the caller releases it (ReleaseDC).
    /// </summary>
    public HDC GetWindowDC()
    {
      // With a zero handle, user32 returns the DC of the whole screen rather than failing.
      return new HDC(GetWindowDC(_Handle));
    }

    public IntPtr Handle { get { return _Handle; } }
    public bool IsEmpty { get { return _Handle == IntPtr.Zero; } }
  }
}
